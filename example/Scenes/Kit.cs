// Helpers that the scene builders share: objects, prefabs, layers and the filling of the
// inspector fields that a scene would set but no rule of the game reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Kit
    {
        /// <summary>A new object under parent (or at the root), with the given components.</summary>
        public static GameObject Obj(string name, Transform parent = null, params Type[] components)
        {
            bool ui = components.Any(t => typeof(Graphic).IsAssignableFrom(t) || typeof(Selectable).IsAssignableFrom(t)
                || t == typeof(CanvasGroup) || t == typeof(RectTransform));
            var go = new GameObject(name, ui ? new[] { typeof(RectTransform) }.Concat(components.Where(t => t != typeof(RectTransform))).ToArray() : components);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A new object holding a T, which is returned.</summary>
        public static T Add<T>(string name, Transform parent = null) where T : Component => Obj(name, parent, typeof(T)).GetComponent<T>();

        public static T Asset<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

        public static Text Label(string name, Transform parent, string text = "")
        {
            Text t = Add<Text>(name, parent);
            t.text = text;
            return t;
        }

        public static void At(this Component c, float x, float y) => c.transform.localPosition = new Vector3(x, y, c.transform.localPosition.z);

        /// <summary>Fills every null object field of the script with a fresh child named after the field
        /// (an asset for asset types); arrays of objects that the builder sized get their null entries filled.</summary>
        public static T Fill<T>(T script) where T : MonoBehaviour
        {
            foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                object value = f.GetValue(script);
                if (f.FieldType.IsArray && value is Array a && typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType.GetElementType()))
                {
                    for (int i = 0; i < a.Length; i++)
                        if (a.GetValue(i) == null || a.GetValue(i) is UnityEngine.Object o && !o)
                            a.SetValue(Make(f.FieldType.GetElementType(), f.Name + i, script.transform), i);
                }
                else if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) && (value == null || !(UnityEngine.Object)value))
                    f.SetValue(script, Make(f.FieldType, f.Name, script.transform));
            }
            return script;
        }

        static object Make(Type type, string name, Transform parent)
        {
            if (type == typeof(GameObject)) return Obj(name, parent);
            if (typeof(Component).IsAssignableFrom(type))
                return type == typeof(Transform) ? Obj(name, parent).transform : Obj(name, parent, type).GetComponent(type);
            var asset = (UnityEngine.Object)Activator.CreateInstance(type);
            asset.name = name;
            if (asset is AudioClip clip) clip.length = 0.2f;
            return asset;
        }

        public static IEnumerable<T> All<T>() where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>();

        /// <summary>Active, and under no CanvasGroup at alpha 0.</summary>
        public static bool Visible(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) return false;
            for (; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g.alpha <= 0) return false;
            return true;
        }
    }
}
