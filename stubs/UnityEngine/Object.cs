// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform), headless.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// Unity's null: a destroyed object equals null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Gives the short type name, as in "Player (GameObject)", while Unity writes the namespace
        /// too, as in "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, false, true, position, rotation);
        }

        /// <summary>
        /// Copies the whole hierarchy, then its serialized fields, references into it pointing at the copy;
        /// Awake and OnEnable run once the copy is complete.
        /// </summary>
        static Object Clone(Object original, Transform parent, bool stays, bool place, Vector3 pos, Quaternion rot)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            PlayerLoop.suspend++;
            try
            {
                copy = CopyTree(src, map);
                foreach (var pair in map)
                {
                    if (pair.Key is Component)
                    {
                        Serial.CopyFields(pair.Key, pair.Value, map, 0);
                    }
                }
                copy.name = src.name + "(Clone)";
                Transform t = copy.transform;
                if (place)
                {
                    t.localPosition = pos;
                    t.localRotation = rot;
                }
                else if (parent == null || stays)
                {
                    t.localPosition = src.transform.position;
                    t.localRotation = src.transform.rotation;
                    if (stays)
                    {
                        t.localScale = src.transform.lossyScale;
                    }
                }
                if (parent != null)
                {
                    t.SetParent(parent, stays);
                }
            }
            finally
            {
                PlayerLoop.suspend--;
            }
            copy.Refresh();
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform.GetType());
            go.active = src.activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0); }

        /// <summary>
        /// Takes effect at the end of the frame in which t seconds have passed.
        /// </summary>
        public static void Destroy(Object obj, float t)
        {
            if (obj != null)
            {
                PlayerLoop.destroys.Add(Tuple.Create(obj, Time.timeD + t));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            var go = obj as GameObject;
            if (go != null)
            {
                go.transform.SetParentRaw(null);
                go.DestroyTree();
            }
            else if (obj is Component c && !(obj is Transform))
            {
                c.Kill();
                c.gameObject.components.Remove(c);
            }
            else
            {
                // A Transform ends up here and is only marked destroyed: it stays on its object
                // but now compares equal to null. Unity refuses to destroy a Transform and logs an
                // error instead.
                obj.destroyed = true;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            // Marks the root of the hierarchy even when a child object is given, while Unity
            // applies DontDestroyOnLoad only to root objects and warns when handed a child.
            go.transform.root.gameObject.keep = true;
        }

        /// <summary>
        /// The objects of that type on active game objects (T may be GameObject).
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var go in GameObject.all.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    found.AddRange(go.components.OfType<T>());
                    if (go is T g)
                    {
                        found.Add(g);
                    }
                }
            }
            return found.ToArray();
        }
    }

    /// <summary>
    /// Copies serialized fields as Unity's Instantiate does.
    /// </summary>
    static class Serial
    {
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        static readonly object skip = new object();

        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] list;
            if (!fields.TryGetValue(type, out list))
            {
                var found = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    found.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly));
                }
                fields[type] = list = found.ToArray();
            }
            return list;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(from.GetType()))
            {
                object v = Copy(f.GetValue(from), f.FieldType, map, depth);
                if (v != skip)
                {
                    f.SetValue(to, v);
                }
            }
        }

        static object Copy(object v, Type type, Dictionary<Object, Object> map, int depth)
        {
            // A null array or List stays null on the copy, while Unity's serializer gives the copy
            // an empty one.
            if (v == null || v is string || type.IsValueType)
            {
                return v;
            }
            if (v is Object o)
            {
                Object m;
                return map.TryGetValue(o, out m) ? m : o;
            }
            Type t = v.GetType();
            if (v is IList list && (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var a = Array.CreateInstance(et, list.Count);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = Copy(list[i], et, map, depth);
                    a.SetValue(e == skip ? null : e, i);
                }
                return t.IsArray ? a : Activator.CreateInstance(t, a);
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
                && !typeof(Delegate).IsAssignableFrom(t) && depth < 10)
            {
                object n = Activator.CreateInstance(t, true);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return skip;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, keep;

        /// <summary>
        /// Any int is accepted here, while Unity rejects a layer outside 0 to 31.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in the
        /// project.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            all.Add(this);
            foreach (var t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active != value)
            {
                active = value;
                Refresh();
            }
        }

        /// <summary>
        /// Runs Awake, OnEnable and OnDisable as the active state of this hierarchy asks.
        /// </summary>
        internal void Refresh()
        {
            if (PlayerLoop.suspend > 0 || destroyed)
            {
                return;
            }
            foreach (var c in components.ToArray())
            {
                (c as Behaviour)?.Refresh();
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Refresh();
            }
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour m)
            {
                PlayerLoop.behaviours.Add(m);
            }
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            foreach (var c in components)
            {
                c.Kill();
            }
            destroyed = true;
            all.RemoveAll(g => (object)g == this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.type) == null)
                {
                    AddComponent(r.type);
                }
            }
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform))
                {
                    transform.MoveTo(new RectTransform());
                }
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (PlayerLoop.suspend == 0)
            {
                (c as Behaviour)?.Refresh();
            }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
            {
                found.AddRange(components.OfType<T>());
                foreach (Transform child in transform.children)
                {
                    child.gameObject.Collect(found, includeInactive);
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    foreach (var c in t.gameObject.components.OfType<T>())
                    {
                        return c;
                    }
                }
            }
            return default(T);
        }

        /// <summary>
        /// Calls the method of that name (any access, none or one parameter) on every script here.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (var m in components.OfType<MonoBehaviour>().ToArray())
            {
                var method = PlayerLoop.Method(m.GetType(), methodName, value != null ? 1 : 0) ?? PlayerLoop.Method(m.GetType(), methodName, 1 - (value != null ? 1 : 0));
                if (method != null)
                {
                    received = true;
                    PlayerLoop.Call(m, method, method.GetParameters().Length == 1 ? new[] { value } : null);
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>
        /// The first active game object of that name.
        /// </summary>
        public static GameObject Find(string name)
        {
            // The name is compared whole. Unity also reads a name with slashes as a path through
            // the hierarchy, which here finds nothing unless an object is named exactly so.
            return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

        internal virtual void Kill()
        {
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        bool m_Enabled = true;
        internal bool awoken, live, started;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    Refresh();
                }
            }
        }

        public bool isActiveAndEnabled { get { return live; } }

        internal void Refresh()
        {
            if (destroyed || PlayerLoop.suspend > 0)
            {
                return;
            }
            var mb = this as MonoBehaviour;
            if (!awoken && gameObject.activeInHierarchy)
            {
                awoken = true;
                if (mb != null)
                {
                    PlayerLoop.Send(mb, "Awake");
                }
            }
            bool on = m_Enabled && !destroyed && gameObject.activeInHierarchy, changed = on != live;
            live = on;
            if (mb != null && changed)
            {
                PlayerLoop.Send(mb, on ? "OnEnable" : "OnDisable");
            }
            if (mb != null && !gameObject.activeInHierarchy)
            {
                PlayerLoop.Stop(mb);
            }
        }

        internal override void Kill()
        {
            var mb = this as MonoBehaviour;
            if (live && mb != null)
            {
                live = false;
                PlayerLoop.Send(mb, "OnDisable");
            }
            live = false;
            if (awoken && mb != null)
            {
                PlayerLoop.Send(mb, "OnDestroy");
            }
            if (mb != null)
            {
                PlayerLoop.Stop(mb);
                PlayerLoop.invokes.RemoveAll(i => i.Item1 == mb);
            }
            destroyed = true;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine); }

        public void StopAllCoroutines() { PlayerLoop.Stop(this); }

        /// <summary>
        /// Calls the method of that name (no parameters) after time seconds.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            PlayerLoop.invokes.Add(Tuple.Create(this, methodName, Time.timeD + time));
        }

        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        Transform parentT;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
            set { localPosition = parentT == null ? value : parentT.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return parentT == null ? local : parentT.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                var s = localScale;
                var local = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1 / s.x, 1 / s.y, 1 / s.z))
                    * Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(localRotation), Vector3.one) * Matrix4x4.TRS(-localPosition, Quaternion.identity, Vector3.one);
                return parentT == null ? local : local * parentT.worldToLocalMatrix;
            }
        }

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public Transform root { get { return parentT == null ? this : parentT.root; } }
        public int childCount { get { return children.Count; } }

        /// <summary>
        /// An index out of range throws List's ArgumentOutOfRangeException, while Unity throws its
        /// own exception for a Transform child out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            SetParentRaw(p);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            gameObject.Refresh();
        }

        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        internal void SetParentRaw(Transform p)
        {
            if (parentT != null)
            {
                parentT.children.Remove(this);
            }
            parentT = p;
            if (p != null)
            {
                p.children.Add(this);
            }
        }

        /// <summary>
        /// Hands this place in the hierarchy to n (a Transform replaced by a RectTransform).
        /// </summary>
        internal void MoveTo(Transform n)
        {
            n.localPosition = localPosition;
            n.localRotation = localRotation;
            n.localScale = localScale;
            n.parentT = parentT;
            if (parentT != null)
            {
                parentT.children[parentT.children.IndexOf(this)] = n;
            }
            n.children = children;
            foreach (var c in children)
            {
                c.parentT = n;
            }
            n.gameObject = gameObject;
            gameObject.components[0] = n;
            destroyed = true;
        }

        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    /// <summary>
    /// Anchors and pivot sit in the centre: anchoredPosition is the local x, y and rect is sizeDelta around the pivot.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }
}
