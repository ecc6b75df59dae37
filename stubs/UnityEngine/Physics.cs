// Stand-in for the Unity engine: Input (set by the host), Camera projection, raycasts against box colliders, Rigidbody (headless).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The host sets mousePosition.
    /// </summary>
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// An axis that was never set gives 0 in this stub, unlike Unity, which throws for an axis
        /// that is not set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float v;
            return axes.TryGetValue(axisName, out v) ? v : 0;
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        internal static void Reset()
        {
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;

        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    /// <summary>
    /// A pinhole camera over Screen.width x Screen.height; fieldOfView is vertical.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public bool orthographic;
        public float orthographicSize = 5;
        public RenderTexture targetTexture;

        /// <summary>
        /// Aspect here is read-only and always comes from the screen, and targetTexture is ignored;
        /// in Unity, aspect can be set and follows the target texture.
        /// </summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// The first enabled camera tagged MainCamera on an active object.
        /// </summary>
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); }
        }

        /// <summary>
        /// Half extents of the view at distance 1 (perspective) or of the view (orthographic).
        /// </summary>
        Vector2 Half
        {
            get
            {
                float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
                return new Vector2(h * aspect, h);
            }
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector2 half = Half;
            var view = new Vector3((2 * pos.x / Screen.width - 1) * half.x, (2 * pos.y / Screen.height - 1) * half.y, 0);
            Transform t = transform;
            if (orthographic)
            {
                return new Ray(t.position + t.rotation * view, t.rotation * Vector3.forward);
            }
            view.z = 1;
            return new Ray(t.position, t.rotation * view);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = Half;
            float d = orthographic ? 1 : v.z;
            return new Vector3((v.x / d / half.x + 1) / 2 * Screen.width, (v.y / d / half.y + 1) / 2 * Screen.height, v.z);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    /// <summary>
    /// No physics simulation runs on this Rigidbody, unlike Unity, which moves non-kinematic bodies
    /// under gravity and forces.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest enabled BoxCollider of an active object on a layer of the mask, within maxDistance.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            // Only BoxColliders are tested here, while Unity's raycast tests every collider type.
            foreach (var box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0)
                {
                    continue;
                }
                Matrix4x4 m = box.transform.worldToLocalMatrix;
                Vector3 o = m.MultiplyPoint3x4(ray.origin) - box.center, d = m.MultiplyVector(ray.direction);
                // Starting near at 0 makes a ray whose origin is inside a box hit that box at
                // distance 0, whereas Unity does not detect colliders that contain the ray origin.
                float near = 0, far = maxDistance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                    float h = (i == 0 ? box.size.x : i == 1 ? box.size.y : box.size.z) / 2;
                    if (Math.Abs(di) < 1e-9f)
                    {
                        if (Math.Abs(oi) > h)
                        {
                            near = far + 1;
                        }
                        continue;
                    }
                    float t1 = (-h - oi) / di, t2 = (h - oi) / di;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { collider = box, distance = near };
                }
            }
            if (hitInfo.collider == null)
            {
                hitInfo = new RaycastHit();
                return false;
            }
            return true;
        }
    }
}
