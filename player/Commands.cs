// The host's input and output: frames in step with the wall clock, the image target's tracking, presses, keys, and a
// text view of what the renderers show.
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using ContentEngine.Services.Navigation;
using TMPro;
using UIWidgets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vuforia;
using Object = UnityEngine.Object;

namespace Player
{
    public static class Commands
    {
        public const float Frame = 1f / 30;

        // The app in the (first) container.
        public static V3App App
        {
            get
            {
                var container = Object.FindObjectOfType<AppContainer>();
                return container != null ? container.CurrentApp : null;
            }
        }

        // Runs frames of simulated time, each paced to the wall clock, which the app's own waits and scheduler read.
        public static void Wait(double seconds)
        {
            var clock = Stopwatch.StartNew();
            for (double t = Frame; t <= seconds + 1e-6 && !Host.HasQuit; t += Frame)
            {
                Host.Step(Frame);
                var ahead = t - clock.Elapsed.TotalSeconds;
                if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        }

        // The image target is found (tracked) or lost.
        public static void Track(bool found)
        {
            Object.FindObjectOfType<TrackableBehaviour>().OnTrackerUpdate(found ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND);
        }

        // A press on the active object of that name (or path): its pointer-down then click handlers (the nearest
        // object up the hierarchy that has each, as the event system sends them); a node of a tree view is selected.
        public static bool Click(string name)
        {
            var go = GameObject.Find(name);
            if (go == null)
            {
                foreach (var tree in Object.FindObjectsOfType<TreeView>())
                {
                    int index = tree.DataSource.FindIndex(n => n.Node.Item.Name == name);
                    if (index >= 0) { Safely(() => tree.Select(index)); return true; }
                }
                return false;
            }
            var canvas = go.GetComponentInParent<Canvas>();
            var camera = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
            var data = new PointerEventData(EventSystem.current) { position = RectTransformUtility.WorldToScreenPoint(camera, go.transform.position) };
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            return true;
        }

        static void Send<T>(GameObject go, Action<T> call)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var handlers = t.GetComponents<T>().Where(h => ((Behaviour)(object)h).isActiveAndEnabled).ToArray();
                if (handlers.Length == 0) continue;
                foreach (var h in handlers) Safely(() => call(h));
                return;
            }
        }

        // Errors in handlers are logged, as the event system does.
        static void Safely(Action action)
        {
            try { action(); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }

        // Pressed and released: scripts see it in the next frame.
        public static void Key(KeyCode key)
        {
            Host.SetKey(key, true);
            Host.SetKey(key, false);
        }

        // The page shown on each layer, then the active objects under each renderer with their texts.
        public static string Describe()
        {
            var app = App;
            if (app == null || app.Renderers == null) return "no app loaded\n";
            var sb = new StringBuilder();
            foreach (var page in app.ActivePages.OrderBy(p => p.Context.FlowLayer))
                sb.AppendLine("page " + (FlowLayers)page.Context.FlowLayer + ": " + page.Name + " (" + page.Request + ")");
            foreach (var renderer in app.Renderers.Values) Describe(sb, renderer.transform, 0);
            return sb.ToString();
        }

        static void Describe(StringBuilder sb, Transform t, int depth)
        {
            if (!t.gameObject.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(t.name);
            foreach (var text in t.GetComponents<Text>()) Quote(sb, text.text);
            foreach (var text in t.GetComponents<TMP_Text>()) Quote(sb, text.text);
            foreach (var tree in t.GetComponents<TreeView>()) foreach (var node in tree.DataSource) Quote(sb, node.Node.Item.Name);
            sb.AppendLine();
            foreach (Transform child in t) Describe(sb, child, depth + 1);
        }

        static void Quote(StringBuilder sb, string text) { sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"'); }
    }
}
