/*
 * Renders cam into a RenderTexture the size of this RawImage's rect times scale, and shows that
 * texture in the image. The texture is rebuilt at start and whenever the rect changes size.
 */
using UnityEngine;

public class Pixelation : MonoBehaviour
{
    public Camera cam;

    [Range(1, 10)]
    public float scale = 1;

    // Use this for initialization
    void Start()
    {
        UpdateLayout();
    }

    void OnRectTransformDimensionsChange()
    {
        UpdateLayout();
    }

    void UpdateLayout()
    {
        // Frees the old texture's GPU memory before it is replaced.
        if (cam.targetTexture != null)
            cam.targetTexture.Release();

        Rect rect = GetComponent<UnityEngine.UI.RawImage>().rectTransform.rect;

        // A rect that rounds to zero, such as a width of 0.3 at scale 1, keeps the released old
        // texture assigned.
        if (Mathf.RoundToInt(rect.width * (scale)) <= 0 || Mathf.RoundToInt(rect.height * (scale)) <= 0)
            return;

        // For example, a 400x300 rect at scale 2 gives an 800x600 texture with a 24-bit depth
        // buffer.
        cam.targetTexture = new RenderTexture(Mathf.RoundToInt(rect.width * (scale)), Mathf.RoundToInt(rect.height * (scale)), 24);
        GetComponent<UnityEngine.UI.RawImage>().texture = cam.targetTexture;
    }
}
