// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Transform,
// RectTransform, Behaviour, MonoBehaviour, ScriptableObject and the inspector attributes).
// Objects live in the host's scene (see Host.cs); a destroyed object compares equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        [NonSerialized] internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => Host.Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Host.Clone(original, position, rotation);

        /// <summary>Destroys the object at the end of the frame, or once t scaled seconds have passed.</summary>
        public static void Destroy(Object obj, float t = 0f) => Host.Destroy(obj, t);
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool prefab;
        bool active = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Host.objects.Add(this);
            foreach (Type t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null ? !prefab : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            if (!value && was) Host.Deactivate(this);
            active = value;
            if (value && activeInHierarchy) Host.Activate(this);
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            Component c = Attach((Component)Activator.CreateInstance(type, true));
            if (activeInHierarchy) Host.Awaken(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, bool inactive, List<T> found)
        {
            if (!inactive && !go.activeSelf) return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform) Collect(child.gameObject, inactive, found);
        }

        public bool CompareTag(string t) => tag == t;

        /// <summary>Calls the method on every script of this object (disabled ones too).</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            bool found = false;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                found |= Host.Call(b, methodName, value);
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// This stub compares a name containing '/' whole against object names, whereas Unity walks
        /// such a name as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Host.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// This stub gives null for a tag that is not defined, unlike Unity, which throws for an
        /// undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Host.Live().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        /// <summary>
        /// This stub gives an empty array for an undefined tag, where Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.Live().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] GameObject owner;
        public GameObject gameObject { get => owner; internal set => owner = value; }
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public string tag { get => owner.tag; set => owner.tag = value; }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public bool CompareTag(string t) => owner.tag == t;
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentField;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentField; set => SetParent(value, true); }
        public Transform root => parentField == null ? this : parentField.root;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            if (was && !gameObject.activeInHierarchy) Host.Deactivate(gameObject);
            if (!was && gameObject.activeInHierarchy) Host.Activate(gameObject);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
                if ((t = t?.children.FirstOrDefault(c => c.name == part)) == null) return null;
            return t;
        }

        public Vector3 lossyScale => parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale);
        public Quaternion rotation
        {
            get => parentField == null ? localRotation : parentField.rotation * localRotation;
            set => localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }
        public Vector3 position
        {
            get => parentField == null ? localPosition : parentField.TransformPoint(localPosition);
            set => localPosition = parentField == null ? value : parentField.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(v.x / s.x, v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }
        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
    }

    /// <summary>A UI object's transform; its anchored position is its local position.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour m && m.awoken && gameObject.activeInHierarchy)
                    Host.Call(m, value ? "OnEnable" : "OnDisable", null);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = Host.Method(GetType(), methodName);
            object routine = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Host.StartCoroutine(this, (IEnumerator)routine, methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Host.StopCoroutines(c => c.owner == this && c.root == routine);
        public void StopCoroutine(string methodName) => Host.StopCoroutines(c => c.owner == this && c.methodName == methodName);
        public void StopAllCoroutines() => Host.StopCoroutines(c => c.owner == this);
        public void CancelInvoke(string methodName) => StopCoroutine("Invoke:" + methodName);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Host.StartCoroutine(this, Repeat(methodName, time, repeatRate), "Invoke:" + methodName);
        IEnumerator Repeat(string methodName, float time, float rate)
        {
            yield return new WaitForSeconds(time);
            do
            {
                Host.Call(this, methodName, null);
                yield return new WaitForSeconds(rate);
            } while (true);
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type type;
        /// <summary>
        /// This stub takes one required type per attribute; Unity's attribute also has constructors
        /// that take two or three types.
        /// </summary>
        public RequireComponent(Type type) { this.type = type; }
    }
    public abstract class PropertyAttribute : Attribute { }
    /// <summary>
    /// The header text is discarded here; Unity's attribute keeps it in a public header field.
    /// </summary>
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class HideInInspector : Attribute { }
    public class SerializeField : Attribute { }
}
