/*
 * Tests for a pool that preloads and recycles UI prefab instances, and for the main-thread
 * scheduler and the coroutine and yield types it runs. The pool tests register prefabs on Host and
 * run the pool's Init coroutine to the end with Drain before calling Get and Put. The scheduler
 * test queues delayed tasks and coroutines, advances real time with RunReal and then reads the
 * order of entries in a shared log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PELVENIX.Async;
using UnityEngine;
using Xunit;

namespace Tests.App
{
    public class SchedulingTests : AppTest
    {
        [Fact]
        public void UIPool_PreloadsHandsOutPooledThenFreshUIsAndTakesThemBack()
        {
            // Registered as "App/IdleUI" so that Init with the prefix "App" finds the prefab by
            // the short name "IdleUI".
            var prefab = new GameObject("IdleUI", typeof(RectTransform));
            Host.AddResource("App/IdleUI", prefab);
            prefab.AddComponent<IdleUI>().RendererName = "Canvas";
            var pool = new GameObject("UIPool").AddComponent<UIPool>();
            // A count of 1 preloads one instance, which is parented under the pool.
            Drain(pool.Init("App", new Dictionary<string, int> { { "IdleUI", 1 } }));
            var preloaded = pool.pool["IdleUI"][0];
            Assert.Same(pool.transform, preloaded.transform.parent);

            // The first Get hands out the preloaded instance with fresh false; the pool is then
            // empty, so the next Get creates a new instance that starts inactive and copies the
            // prefab's RendererName.
            Assert.Same(preloaded, pool.Get<IdleUI>("IdleUI", out bool fresh).gameObject);
            Assert.False(fresh);
            var second = pool.Get<IdleUI>("IdleUI", out fresh);
            Assert.True(fresh);
            Assert.False(second.gameObject.activeSelf);
            Assert.NotSame(preloaded, second.gameObject);
            Assert.Equal("Canvas", second.RendererName);

            second.gameObject.SetActive(true);
            // Putting the same instance twice leaves one entry; Put also deactivates the instance
            // and parents it back under the pool.
            pool.Put("IdleUI", second);
            pool.Put("IdleUI", second);
            Assert.Single(pool.pool["IdleUI"]);
            Assert.False(second.gameObject.activeSelf);
            Assert.Same(pool.transform, second.transform.parent);
        }

        [Fact]
        public void UIPool_GivesNullForAMissingPrefabOrComponentAndKeepsTheInstance()
        {
            var prefab = new GameObject("IdleUI", typeof(RectTransform));
            Host.AddResource("App/IdleUI", prefab);
            var pool = new GameObject("UIPool").AddComponent<UIPool>();
            Drain(pool.Init("App", null));
            // "ARUI" has no prefab, so Get gives null; this IdleUI prefab has no IdleUI component,
            // so the typed Get also gives null, yet the instance stays pooled.
            Assert.Null(pool.Get("ARUI", out bool fresh));
            Assert.Null(pool.Get<IdleUI>("IdleUI", out fresh));
            Assert.Single(pool.pool["IdleUI"]);
        }

        /// <summary>
        /// Logs the start, waits on the given instruction and then one more frame before logging
        /// the end; a null wait is simply two frames.
        /// </summary>
        IEnumerator Waiting(List<string> log, V3YieldInstruction wait, string name)
        {
            log.Add(name + " started");
            yield return wait;
            yield return null;
            log.Add(name + " done");
        }

        [Fact]
        public void RunOnMainThread_RunsDelayedNamedTasksAndCoroutinesOnFrames()
        {
            var s = Shell.ThreadScheduler;
            var log = new List<string>();
            // Scheduled for 0.4 s, so it runs only during the second RunReal; "c" is cancelled
            // before it is due, and the second "dup" replaces the first under the same name.
            s.Schedule(() => log.Add("late"), "late", 0.4f);
            s.Schedule(() => log.Add("cancelled"), "c", 0.05f);
            s.Cancel("c");
            s.Schedule(() => log.Add("replaced"), "dup", 0.05f);
            s.Schedule(() => log.Add("dup"), "dup", 0.05f);
            // YieldAll ends once both of its waits have ended, after 0.15 s, which is why "co
            // done" comes last within the first 0.2 s.
            var both = new YieldAll(new V3WaitForSeconds(0.1f), new V3WaitForSeconds(0.15f));
            var co = s.ScheduleCoroutine(Waiting(log, both, "co"));
            // Each coroutine's first step runs when it is scheduled, so "stopped started" is
            // logged before StopCoroutine; scheduling "kept" under "named2" replaces "stopped2"
            // the same way.
            s.ScheduleCoroutine(Waiting(log, new V3WaitForSeconds(0.05f), "stopped"), "named");
            s.StopCoroutine("named");
            s.ScheduleCoroutine(Waiting(log, new V3WaitForSeconds(0.05f), "stopped2"), "named2");
            s.ScheduleCoroutine(Waiting(log, null, "kept"), "named2");

            RunReal(0.2);
            Assert.True(co.Done());
            // Expected order: "kept" ends after two frames, "dup" at 0.05 s and "co" after 0.15 s.
            Assert.Equal(new[] { "co started", "stopped started", "stopped2 started", "kept started", "kept done", "dup", "co done" }, log);
            RunReal(0.25);
            Assert.Equal("late", log[log.Count - 1]);
            Assert.DoesNotContain("cancelled", log);
        }

        /// <summary>
        /// Yields one value so the test can see how V3Coroutine treats it.
        /// </summary>
        IEnumerator Yielding(object value) { yield return value; }

        [Fact]
        public void V3Coroutine_WaitsForUnityOperationsAndRefusesOtherYields()
        {
            // The op's isDone is set through reflection. Update reports false while the op is
            // pending and true once it is done; a Unity WaitForSeconds is refused with an
            // exception as soon as the coroutine is built.
            var op = new AsyncOperation();
            var c = new V3Coroutine(Yielding(op));
            Assert.False(c.Update());
            typeof(AsyncOperation).GetProperty("isDone").SetValue(op, true);
            Assert.True(c.Update());
            Assert.Throws<Exception>(() => new V3Coroutine(Yielding(new WaitForSeconds(1))));
            // With no members YieldAny never ends, while YieldAll counts as done at once.
            Assert.False(new YieldAny().Done());
            Assert.True(new YieldAll().Done());
        }
    }
}
