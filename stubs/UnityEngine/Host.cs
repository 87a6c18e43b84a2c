// Not a Unity name: the host's side of the engine stand-in (Unity's player loop). The host (player/ or a test) runs
// frames on simulated time (tweens included), quits, resets all engine state, registers Resources assets and presses keys, buttons
// and IMGUI buttons. Also Unity's coroutine types (Coroutine, YieldInstruction, WaitForSeconds, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<(Object obj, float time)> s_PendingDestroys = new List<(Object, float)>();
        internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, List<Object>> s_Resources = new Dictionary<string, List<Object>>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        internal static bool s_QuitRequested;

        internal class Invocation { public MonoBehaviour owner; public string method; public float due; }

        /// <summary>True once Quit ran (or Application.Quit was called during a frame); frames no longer run.</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>Runs one frame: Start, Update, Invoke, coroutines, tweens, LateUpdate, OnGUI, end-of-frame
        /// coroutines, then pending Destroy calls. Time advances by deltaTime (scaled by Time.timeScale).</summary>
        public static void Step(float deltaTime)
        {
            if (HasQuit) return;
            Time.BeginFrame(deltaTime);
            Canvas.DriveAll();
            RunStarts();
            SendAll("Update");
            RunInvokes();
            RunCoroutines(false);
            DG.Tweening.DOTween.Update(Time.deltaTime);
            SendAll("LateUpdate");
            GUI.BeginPass();
            SendAll("OnGUI");
            GUI.EndPass();
            RunCoroutines(true);
            foreach (var d in s_PendingDestroys.ToArray())
                if (d.time <= Time.time) { s_PendingDestroys.Remove(d); DestroyNow(d.obj); }
            Input.EndFrame();
            if (s_QuitRequested) Quit();
        }

        /// <summary>Runs frames of frameDelta seconds until the given simulated time has passed.</summary>
        public static void Run(float seconds, float frameDelta = 1f / 30)
        {
            for (float t = 0; t < seconds - 1e-5f && !HasQuit; t += frameDelta) Frame(frameDelta);
        }

        /// <summary>Runs frames until done() holds or maxSeconds of simulated time have passed; says whether it held.</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds = 30, float frameDelta = 1f / 30)
        {
            for (float t = 0; !done(); t += frameDelta)
            {
                if (t >= maxSeconds || HasQuit) return false;
                Frame(frameDelta);
            }
            return true;
        }

        // While an http WWW is in flight, frames give it some real time.
        static void Frame(float dt)
        {
            Step(dt);
            if (WWW.s_InFlight > 0) Thread.Sleep(1);
        }

        /// <summary>Sends OnApplicationQuit to every active script, then destroys every object (OnDisable, OnDestroy).</summary>
        public static void Quit()
        {
            if (HasQuit) return;
            foreach (var mb in s_Behaviours.ToArray()) if (mb.m_OnEnableCalled && !mb.m_Destroyed) Send(mb, "OnApplicationQuit");
            DestroyAll();
            HasQuit = true;
        }

        /// <summary>Destroys every object (with OnDisable/OnDestroy) and resets time, input, screen, Application,
        /// Resources and IMGUI to their start values. Tests call it between tests.</summary>
        public static void Reset()
        {
            DestroyAll();
            s_Objects.Clear(); s_Behaviours.Clear(); s_PendingDestroys.Clear(); s_Invokes.Clear(); s_Coroutines.Clear(); s_Resources.Clear();
            HasQuit = false;
            s_QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            GUI.Reset();
            DG.Tweening.DOTween.Reset();
        }

        /// <summary>Registers an asset for Resources.Load(path) (path without extension, as Unity's). A GameObject becomes
        /// a prefab asset: it leaves the scene (not active, no Update, not found by Find*), and Instantiate copies it into
        /// the scene. Register a prefab root before adding its scripts (or build it inactive) so that they are not awoken.</summary>
        public static void AddResource(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                var before = ActiveStates(go);
                go.transform.Link(null);
                go.m_IsAsset = true;
                ApplyActiveChanges(before);
            }
            if (!s_Resources.TryGetValue(path, out var list)) s_Resources[path] = list = new List<Object>();
            list.Add(asset);
        }

        /// <summary>Presses or releases a key: GetKey holds while pressed; GetKeyDown/GetKeyUp hold for the next frame.</summary>
        public static void SetKey(KeyCode key, bool pressed) { Input.Set(Input.s_Keys, key, pressed); }

        /// <summary>Presses or releases a mouse button (0 left, 1 right, 2 middle), as SetKey.</summary>
        public static void SetMouseButton(int button, bool pressed) { Input.Set(Input.s_Buttons, button, pressed); }

        /// <summary>In the next frame's OnGUI pass, the first GUI.Button/GUILayout.Button with this label returns true.</summary>
        public static void PressGUIButton(string label) { GUI.s_Presses.Add(label); }

        /// <summary>The texts that the last frame's OnGUI pass drew (labels, boxes, buttons, text areas), in order.</summary>
        public static IList<string> GUITexts { get { return GUI.s_Drawn; } }

        // ---- lifecycle ----

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (s_Messages.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return s_Messages[(type, name)] = m;
        }

        // Errors in scripts are logged and the loop goes on, as in Unity.
        internal static void Send(MonoBehaviour mb, string message)
        {
            var m = FindMessage(mb.GetType(), message);
            if (m == null) return;
            try
            {
                if (m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator routine) StartCoroutine(mb, routine, null);
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void SendAll(string message)
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_OnEnableCalled && mb.m_Started && !mb.m_Destroyed) Send(mb, message);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var pending = s_Behaviours.Where(mb => mb.m_OnEnableCalled && !mb.m_Started).ToArray();
                if (pending.Length == 0) return;
                foreach (var mb in pending)
                    if (mb.m_OnEnableCalled && !mb.m_Started && !mb.m_Destroyed) { mb.m_Started = true; Send(mb, "Start"); }
            }
        }

        static void RunInvokes()
        {
            foreach (var inv in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(inv) || inv.due > Time.time || !inv.owner.gameObject.activeInHierarchy) continue;
                s_Invokes.Remove(inv);
                Send(inv.owner, inv.method);
            }
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.m_Awoken) { mb.m_Awoken = true; Send(mb, "Awake"); }
            if (mb.enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) SetEnabledState(mb, true);
        }

        internal static void SetEnabledState(MonoBehaviour mb, bool on)
        {
            if (mb.m_OnEnableCalled == on) return;
            mb.m_OnEnableCalled = on;
            Send(mb, on ? "OnEnable" : "OnDisable");
        }

        // The active state of a subtree before a change; ApplyActiveChanges then sends Awake/OnEnable/OnDisable.
        internal static List<(GameObject go, bool active)> ActiveStates(GameObject root)
        {
            var list = new List<(GameObject, bool)>();
            void Walk(Transform t) { list.Add((t.gameObject, t.gameObject.activeInHierarchy)); foreach (var c in t.m_Children) Walk(c); }
            Walk(root.transform);
            return list;
        }

        internal static void ApplyActiveChanges(List<(GameObject go, bool active)> before)
        {
            foreach (var (go, was) in before)
            {
                if (go.m_Destroyed || go.activeInHierarchy == was) continue;
                foreach (var mb in go.m_Components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.m_Destroyed) continue;
                    if (!was) { Activate(mb); continue; }
                    SetEnabledState(mb, false);
                    StopCoroutines(mb, c => true);
                }
            }
        }

        internal static Component SwapToRectTransform(GameObject go)
        {
            var old = go.transform;
            var rt = new RectTransform();
            rt.m_GameObject = go;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent is not null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            rt.m_Children.AddRange(old.m_Children);
            foreach (var c in rt.m_Children) c.m_Parent = rt;
            go.m_Components[0] = rt;
            old.m_Destroyed = true;
            return rt;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                var all = ActiveStates(go).Select(s => s.go).ToList();
                foreach (var g in all) foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToArray()) SetEnabledState(mb, false);
                foreach (var g in all)
                {
                    foreach (var c in g.m_Components.ToArray()) TearDown(c);
                    g.m_Destroyed = true;
                    s_Objects.Remove(g);
                }
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component comp) { TearDown(comp); comp.m_GameObject.m_Components.Remove(comp); }
            else obj.m_Destroyed = true;
        }

        static void TearDown(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                SetEnabledState(mb, false);
                StopCoroutines(mb, r => true);
                s_Invokes.RemoveAll(i => i.owner == mb);
                if (mb.m_Awoken) Send(mb, "OnDestroy");
                s_Behaviours.Remove(mb);
            }
            c.m_Destroyed = true;
        }

        static void DestroyAll()
        {
            foreach (var go in s_Objects.ToArray()) if (!go.m_Destroyed && go.transform.m_Parent is null) DestroyNow(go);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Root = routine };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in s_Coroutines) if (c.m_Owner == owner && !c.m_Done && which(c)) c.m_Done = true;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested, as in Unity.
        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                var e = c.m_Stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.m_Done = true; return; }
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count > 0) continue;
                    c.m_Done = true;
                    foreach (var waiter in s_Coroutines.ToArray()) if (!waiter.m_Done && waiter.m_Wait == c) Advance(waiter);
                    return;
                }
                var y = e.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = y;
                c.m_WaitFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.m_WaitUntil = Time.time + w.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.m_Wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (c.m_Wait is Coroutine other) return other.m_Done;
            if (Time.frameCount <= c.m_WaitFrame) return false;
            switch (c.m_Wait)
            {
                case WaitForSeconds _: return Time.time >= c.m_WaitUntil;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return true; // null, or anything Unity doesn't know: the next frame
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
                if (!c.m_Done && !c.m_Owner.m_Destroyed && Ready(c, endOfFrame)) Advance(c);
            s_Coroutines.RemoveAll(c => c.m_Done || c.m_Owner.m_Destroyed);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal float m_WaitUntil;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // Waits while keepWaiting is true, checked once a frame.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
