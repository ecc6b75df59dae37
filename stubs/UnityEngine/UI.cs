// Stand-in for the Unity engine: UI components (UnityEngine.UI), CanvasGroup, UIBehaviour and UnityEvent; they hold state and draw nothing (headless).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }

    [Serializable]
    public class RectOffset
    {
        public int left, right;
    }

    public enum FontStyle
    {
        Normal,
        Italic
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var c in calls.ToArray())
            {
                c(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public List<UIVertex> vertices = new List<UIVertex>();

        /// <summary>
        /// Builds the drawn mesh, a quad over the rect, through the object's mesh effects, as the
        /// canvas does before the first frame is drawn.
        /// </summary>
        void Start()
        {
            var size = rectTransform ? rectTransform.sizeDelta : new Vector2(2, 2);
            var vh = new VertexHelper();
            foreach (var corner in new[] { new Vector3(-size.x, -size.y), new Vector3(-size.x, size.y), new Vector3(size.x, size.y), new Vector3(size.x, -size.y) })
            {
                vh.AddVert(new UIVertex { position = corner, color = color });
            }
            foreach (var effect in gameObject.GetComponents<BaseMeshEffect>())
            {
                effect.ModifyMesh(vh);
            }
            vh.GetUIVertexStream(vertices);
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
        public FontStyle fontStyle;

        /// <summary>
        /// Half the font size per character, rich-text tags left out.
        /// </summary>
        public float preferredWidth { get { return Regex.Replace(text ?? string.Empty, "<[^>]*>", string.Empty).Length * fontSize * 0.5f; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
    }

    /// <summary>
    /// Setting isOn to a new value invokes onValueChanged.
    /// </summary>
    public class Toggle : Selectable
    {
        [SerializeField]
        bool m_IsOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class InputField : Selectable
    {
        public string text = string.Empty;
    }

    public class ScrollRect : UIBehaviour
    {
        public Vector2 velocity;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth = -1, preferredHeight = -1;
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class VertexHelper
    {
        readonly List<UIVertex> verts = new List<UIVertex>();

        public int currentVertCount { get { return verts.Count; } }

        public void AddVert(UIVertex vertex) { verts.Add(vertex); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = verts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { verts[i] = vertex; }

        /// <summary>
        /// Copies the vertices as added, four for the quad Graphic builds. Unity instead expands
        /// the helper's triangle indices into three vertices per triangle.
        /// </summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            stream.AddRange(verts);
        }
    }
}
