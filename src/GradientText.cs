/*
 * Recolors a UI graphic's vertices with a two-color gradient along the vertical or horizontal
 * axis. As a mesh effect, it runs whenever Unity rebuilds the graphic's mesh. ModifyMesh first
 * reads the vertex stream to find the geometry's extent on the chosen axis. It then rewrites each
 * vertex in the helper, blending from EndColor at the low edge to StartColor at the high edge,
 * shifted by Offset.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/Effects/Gradient")]
public class GradientText : BaseMeshEffect
{
    public enum Type
    {
        Vertical,
        Horizontal
    }

    [SerializeField]
    public Type GradientType = Type.Vertical;

    [SerializeField][Range(-1.5f, 1.5f)]
    public float Offset = 0f;

	public Color32 StartColor = Color.white;
	public Color32 EndColor = Color.black;
    UIVertex vert;

    public override void ModifyMesh (VertexHelper helper)
	{
		if (!IsActive ()|| helper.currentVertCount == 0)
		{
			return;
		}

		List<UIVertex> vertexes = new List<UIVertex> ();
		helper.GetUIVertexStream (vertexes);
		var count =  vertexes.Count;
		switch (GradientType)
		{
			case Type.Vertical:
                // Both bounds start at the first vertex, so the else-if is enough: no value can be
                // above the top and below the bottom at once.
                float bottomY = vertexes[0].position.y;
                float topY = vertexes[0].position.y;
                float yPos = 0;
            for (int i = count - 1; i >= 1; --i)
			{
				yPos = vertexes[i].position.y;
                if (yPos > topY)
                    topY = yPos;
                else if (yPos < bottomY)
                    bottomY = yPos;
			}

			float inverseHeight = 1f / (topY - bottomY);
                vert = new UIVertex();
                for (int i = 0; i < helper.currentVertCount; i++)
                {
                    helper.PopulateUIVertex(ref vert, i);                  
                    // Color32.Lerp clamps its factor to 0..1. Example: bottomY 0, topY 20 and a
                    // vertex at y 5 give 0.25, a quarter of the way from EndColor to StartColor.
                    // With Offset 0.25 the factor drops to 0 and that vertex gets pure EndColor,
                    // so a positive Offset pushes the gradient up.
                    vert.color = Color32.Lerp(EndColor, StartColor, ((vert.position.y - bottomY) * inverseHeight) - Offset);
                   
                    helper.SetUIVertex(vert, i);
                }

                break;
			case Type.Horizontal:
                float left = vertexes[0].position.x; 
                float right = vertexes[0].position.x;
                float xPos = 0;
                for (int i = count - 1; i >= 1; --i)
                {
                    xPos = vertexes[i].position.x;
                    if (xPos > right)
                        right = xPos;
                    else if (xPos < left)
                        left = xPos;
                }

                float inverseWidth = 1f / (right - left);
                vert = new UIVertex();
                for (int i = 0; i < helper.currentVertCount; i++)
                {
                    helper.PopulateUIVertex(ref vert, i);
                    vert.color = Color32.Lerp(EndColor, StartColor, ((vert.position.x - left) * inverseWidth) - Offset);
                    helper.SetUIVertex(vert, i);
                }
                break;
            default:
                break;
		}
	}
}
