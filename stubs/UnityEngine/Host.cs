// Stand-in for Unity's player loop: the scene's objects, script messages (Awake, OnEnable, Start,
// FixedUpdate, Update, LateUpdate, OnDisable), coroutines, end-of-frame destroys and scene loads.
// The host program (example/, tests/) registers the build's scenes and calls Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>The build's scene list: each scene's name and the code that builds it.</summary>
        public static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        /// <summary>Set when the host was started as the editor (Application.platform).</summary>
        public static bool isEditor;
        /// <summary>Set by Application.Quit: the host ends.</summary>
        public static bool quitRequested;
        /// <summary>How many exceptions the scripts threw; each is logged as Unity's console would.</summary>
        public static int exceptions;
        public static string activeScene = "";
        public static int frameCount;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static string sceneToLoad;
        static bool loading;
        static float fixedAccumulator;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed && !g.transform.root.gameObject.prefab).ToList();

        /// <summary>Keeps an object and its children out of the scene, as a prefab asset.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.prefab = true;
            return go;
        }

        /// <summary>Clears the scene, the time, the input and the saved prefs.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects) g.destroyed = true;
            objects.Clear(); coroutines.Clear(); doomed.Clear();
            sceneToLoad = null; activeScene = ""; frameCount = 0; fixedAccumulator = 0;
            quitRequested = false; exceptions = 0;
            Time.Reset(); Input.Reset(); PlayerPrefs.DeleteAll(); Physics2D.Reset();
            EventSystems.EventSystem.current = null;
        }

        internal static void RequestLoad(string name)
        {
            if (!scenes.Any(s => s.Key == name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            sceneToLoad = name;
        }

        /// <summary>Unloads the scene and builds the named one.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject g in objects.ToList()) DestroyNow(g);
            doomed.RemoveAll(d => d.Key.destroyed);
            activeScene = name;
            loading = true;
            int before = objects.Count;
            try { scenes.First(s => s.Key == name).Value(); }
            finally { loading = false; }
            foreach (GameObject g in objects.Skip(before).Where(g => g.transform.parent == null).ToList())
                if (g.activeInHierarchy) Activate(g);
        }

        /// <summary>Runs one frame of 1/60 s unscaled time.</summary>
        public static void Frame()
        {
            frameCount++;
            Time.BeginFrame();
            Input.BeginFrame();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.timeScale > 0)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            RunStarts();
            Broadcast("Update");
            RunCoroutines(false);
            Broadcast("LateUpdate");
            RunCoroutines(true);
            foreach (var d in doomed.Where(d => d.Value <= Time.time).ToList())
            {
                doomed.Remove(d);
                DestroyNow(d.Key);
            }
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                LoadScene(name);
            }
        }

        static IEnumerable<MonoBehaviour> Scripts() =>
            Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static void RunStarts()
        {
            foreach (MonoBehaviour b in Scripts())
                if (b.awoken && !b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Call(b, "Start", null);
                }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Scripts())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, message, null);
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message method if the script has it; an exception is logged, as Unity does.</summary>
        internal static bool Call(MonoBehaviour b, string name, object arg)
        {
            MethodInfo m = Method(b.GetType(), name);
            if (m == null) return false;
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && arg is string text && ps[0].ParameterType != typeof(string))
                    arg = Convert.ChangeType(text, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
                object result = m.Invoke(b, ps.Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine)
                    StartCoroutine(b, routine, name);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            return true;
        }

        internal static void LogException(Exception e)
        {
            exceptions++;
            Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static void Awaken(Component c)
        {
            if (loading || !(c is MonoBehaviour b) || b.awoken) return;
            b.awoken = true;
            Call(b, "Awake", null);
            if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable", null);
        }

        /// <summary>Wakes every script under the object that has just become active in the hierarchy.</summary>
        internal static void Activate(GameObject go)
        {
            if (loading) return;
            foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>())
            {
                if (!b.gameObject.activeInHierarchy) continue;
                if (!b.awoken) Awaken(b);
                else if (b.enabled) Call(b, "OnEnable", null);
            }
        }

        /// <summary>Called before an object leaves the hierarchy: its scripts are disabled and their coroutines end.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>())
            {
                coroutines.RemoveAll(c => c.owner == b);
                if (b.awoken && b.enabled) Call(b, "OnDisable", null);
            }
        }

        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            // Anything but a GameObject or a Component throws here, unlike Unity, whose
            // Instantiate also clones other Objects such as a ScriptableObject.
            if (!(original is GameObject) && !(original is Component))
                throw new ArgumentException("Instantiate takes a GameObject or a Component here");
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                CopyFields(pair.Key, pair.Value, map);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            if (copy.activeInHierarchy) Activate(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            bool rect = source.transform is RectTransform;
            var copy = new GameObject(source.name, rect ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { tag = source.tag, layer = source.layer };
            map[source] = copy;
            map[source.transform] = copy.transform;
            Transform from = source.transform, to = copy.transform;
            to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
            foreach (Component c in source.components.Skip(1))
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (Transform child in source.transform)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentField = to;
                to.children.Add(childCopy.transform);
            }
            if (!source.activeSelf) copy.SetActive(false);
            return copy;
        }

        /// <summary>Copies what Unity would serialize: public and [SerializeField] fields of scripts,
        /// all the state of engine components; references into the cloned hierarchy point to the clone.</summary>
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Host).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object c) ? c : o;
            if (value is Array a)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // An instance of a plain serializable class comes back as the same reference, so the
            // clone and the original share it, unlike Unity, whose Instantiate gives the clone its
            // own copy.
            return value;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                // The scripts get OnDisable here but never OnDestroy, unlike Unity, which sends
                // OnDestroy to each woken script of a destroyed object.
                if (go.activeInHierarchy) Deactivate(go);
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (Component c in go.components) c.destroyed = true;
                go.transform.parentField?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                // A script destroyed on its own gets neither OnDisable nor OnDestroy in this stub,
                // unlike Unity, which sends OnDisable to an enabled one and OnDestroy to one that
                // has woken.
                coroutines.RemoveAll(x => x.owner == c);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines.Where(x => which(x)).ToList()) { c.done = true; coroutines.Remove(c); }
        }

        static void Advance(Coroutine c)
        {
            c.wait = null;
            while (c.stack.Count > 0 && !c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); more = false; c.stack.Clear(); }
                if (!more) { c.stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = current;
                c.readyFrame = frameCount + 1;
                if (current is WaitForSeconds ws) c.readyTime = Time.time + ws.seconds;
                if (current is WaitForSecondsRealtime wr) c.readyTime = Time.unscaledTime + wr.waitTime;
                return;
            }
            c.done = true;
            coroutines.Remove(c);
        }

        static void RunCoroutines(bool atEndOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || !coroutines.Contains(c)) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
                if ((c.wait is WaitForEndOfFrame) != atEndOfFrame) continue;
                if (c.wait is WaitForEndOfFrame || Ready(c)) Advance(c);
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.time >= c.readyTime;
                case WaitForSecondsRealtime _: return Time.unscaledTime >= c.readyTime;
                // Any other yielded value resumes the coroutine on the next frame, including a
                // Coroutine or an AsyncOperation, unlike Unity, which waits until that coroutine
                // finishes or that operation is done.
                default: return frameCount >= c.readyFrame;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int readyFrame;
        internal float readyTime;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        public float waitTime;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction { }
}
