using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using ContentEngine.App;
using ContentEngine.Services.Navigation;
using Player;
using Tests.App;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Player
{
    // Boots the player's scene (player/Scene.cs) from Shell.Start over a copy of the example StreamingAssets; the
    // console (Debug) is kept in Log.
    public abstract class PlayerTest : AppTest
    {
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
        protected string Data { get { return Path.Combine(Root, "data"); } }
        protected string Streaming { get { return Path.Combine(Root, "streaming"); } }
        protected readonly StringWriter Log = new StringWriter();
        readonly TextWriter console = Console.Out;

        protected PlayerTest()
        {
            var example = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            foreach (var file in Directory.GetFiles(example, "*", SearchOption.AllDirectories))
            {
                var to = Path.Combine(Streaming, Path.GetRelativePath(example, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            Console.SetOut(TextWriter.Synchronized(Log));
        }

        protected static V3App App { get { return Commands.App; } }

        // Loads the scene as the player does and runs until the app shows a page (with idle: until the idle page has
        // bound, about 3.5 s of wall clock, and begun). The shell's config and the app's local data are process-wide.
        protected void Boot(bool editor = false, bool idle = true)
        {
            typeof(Shell).GetField("_defaultAppConfig", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(AppLocalData).GetField("_ref", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            CE.Data = null;
            Scene.Load(Data, Streaming, editor);
            if (idle) Until(() => ActiveStateAnnouncer.instance != null && ActiveStateAnnouncer.instance.StateChanged != null);
            else Until(() => App != null && App.ActivePages.Length > 0);
        }

        // Quits (OnApplicationQuit), clears the scene and boots again over the same folders.
        protected void Restart(bool idle = true)
        {
            Host.Quit();
            Host.Reset();
            Boot(false, idle);
        }

        protected static void Until(Func<bool> done, double seconds = 10)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
                Commands.Wait(Commands.Frame);
            }
        }

        protected static NavigationPage Page(FlowLayers layer) { return App.ActivePages.FirstOrDefault(p => p.Context.FlowLayer == (int)layer); }
        protected static string PageName(FlowLayers layer) { return Page(layer) != null ? Page(layer).Name : null; }
        protected static T Active<T>() where T : Object { return Object.FindObjectOfType<T>(); }
        protected static T Find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

        public override void Dispose()
        {
            Host.Quit();
            Console.SetOut(console);
            base.Dispose();
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
