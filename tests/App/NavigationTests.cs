/*
 * Tests for the navigation map, which turns page requests into pages, and for the navigation
 * history, which records visits on each flow layer. The map tests build a NavigationMap over a
 * TestEngine repository. They round-trip a request through its string form and check the resolved
 * page's name, content, layer, upstream pages, siblings and controller type. The history tests
 * feed bare pages from Page into a NavigationHistory and check back, forward and back-to moves per
 * layer, skip lists, the length cap and Repair against a map.
 */
using System;
using System.Linq;
using System.Threading;
using Client.Data;
using Client.Navigation;
using ContentEngine.Core.References;
using ContentEngine.Services.Navigation;
using Tests.ContentEngine;
using Xunit;

namespace Tests.App
{
    public class NavigationTests : AppTest
    {
        /// <summary>
        /// Name and request type are both the given string, so the history tests can match pages by
        /// type without resolving anything through a map.
        /// </summary>
        static NavigationPage Page(string type) { return new NavigationPage { Name = type, Request = new PageRequest(type, null), Context = new PageContext(1, null) }; }

        [Fact]
        public void NavigationMap_RegistersTheProvidersAndRoundTripsRequestsThroughTheirStrings()
        {
            using var e = new TestEngine();
            // The item is in the repository when the request is resolved, so a request that
            // carries only the item's id can be turned back into this same instance.
            var item = new ARHotspotItem { UID = Guid.NewGuid(), hologramID = "beetle" };
            e.Repo.Add(item);
            var map = new NavigationMap(e.Repo);

            // Sorted before comparing, so the test does not depend on the order in which the
            // providers register their root pages.
            Assert.Equal(new[] { "ControlPanelPage", "IdlePage", "VideoPage" }, map.RootPages.Select(r => r.ToString()).OrderBy(s => s));
            var request = new PageRequest("HologramPage", new HotspotPageArgs { item = new ScalarReference<ARHotspotItem>(item) });
            // The args serialize to the item's UID under "id", giving the page type, a question
            // mark and that query.
            Assert.Equal("HologramPage?id=" + item.UID, request.ToString());
            // FromString needs the map to learn the args type for "HologramPage"; Get then
            // resolves the id, and the content must hold the very same item object.
            var page = map.Get(PageRequest.FromString(map, request.ToString()));
            Assert.Equal("Hologram (beetle)", page.Name);
            Assert.Same(item, ((HotspotPageContent)page.Content).item);
            // Each provider puts its pages on a layer: hologram pages on Popups, the control panel
            // on Modals and video on Content.
            Assert.Equal(FlowLayers.Popups, (FlowLayers)page.Context.FlowLayer);
            Assert.Equal(FlowLayers.Modals, (FlowLayers)map.Get(PageRequest.FromString(map, "ControlPanelPage")).Context.FlowLayer);
            // A request string with an empty query still parses; the video's upstream request
            // prints the same way, with a bare trailing question mark.
            var video = map.Get(PageRequest.FromString(map, "VideoPage?"));
            Assert.Equal(FlowLayers.Content, (FlowLayers)video.Context.FlowLayer);
            Assert.Equal("IdlePage?", video.Context.UpstreamPages.ToString());
            // Siblings are resolved through the map; the video page has exactly one, named "Floor
            // Video".
            Assert.Equal(new[] { "Floor Video" }, video.GetSiblingPages(map).Select(p => p.Name));
            Assert.Equal(typeof(HotspotPageController), page.Content.GetPageControllerType());
            Assert.Equal(typeof(VideoPageController), video.Content.GetPageControllerType());
        }

        [Fact]
        public void NavigationMap_RefusesUnknownPagesAndAHotspotWithoutItsItem()
        {
            using var e = new TestEngine();
            var map = new NavigationMap(e.Repo);
            // Without args a HologramPage has no item to look up, so Get gives null instead of a
            // page, as it does for an unknown type.
            Assert.Null(map.Get(new PageRequest("HologramPage", null)));
            Assert.Null(map.Get(new PageRequest("Nowhere", null)));
            Assert.Null(map.GetPageArgsType("Nowhere"));
            Assert.Equal(typeof(IdlePageArgs), map.GetPageArgsType("IdlePage"));
        }

        [Fact]
        public void NavigationHistory_GoesBackForwardAndBackToPerLayerAndDropsForwardItemsOnANewPage()
        {
            // The argument caps how many entries are kept; 20 is more than this test records.
            var history = new NavigationHistory(20);
            // An empty history has no targets and answers null rather than throwing.
            Assert.Null(history.GetNavigateBackTarget());
            Assert.Null(history.GetNavigateForwardTarget());
            NavigationPage a = Page("A"), b = Page("B"), c = Page("C"), d = Page("D"), pop = Page("Pop");
            foreach (var p in new[] { a, b, c }) history.RecordNavigate(p, null, FlowLayers.Content);
            history.RecordNavigate(pop, null, FlowLayers.Popups);

            // Only one popup has been recorded, so the Popups layer has nothing behind it.
            Assert.False(history.CanGoBack(FlowLayers.Popups));
            // Back on Content passes over the popup's entry and lands on B, the content page
            // before C.
            Assert.Same(b, history.GetNavigateBackTarget(FlowLayers.Content));
            Assert.Same(b, history.NavigateBack(FlowLayers.Content).page);
            Assert.Same(c, history.NavigateForward(FlowLayers.Any).page);
            // Pop was recorded after C, so once forward has returned to C it lies ahead, not
            // behind.
            Assert.False(history.CanGoBackTo(pop));
            // NavigateBackTo jumps several steps at once, from C to A, leaving B, C and Pop as
            // forward entries.
            Assert.Same(a, history.NavigateBackTo(a).page);
            Assert.True(history.CanGoForward());
            // Recording a page while forward entries exist drops them, so back from D goes
            // straight to A.
            history.RecordNavigate(d, null, FlowLayers.Content);
            Assert.False(history.CanGoForward());
            Assert.Same(a, history.NavigateBack().page);
        }

        [Fact]
        public void NavigationHistory_SkipsPageTypesCapsItsLengthAndGoesBackOnTheLayerVisitedLast()
        {
            var history = new NavigationHistory(3);
            NavigationPage a = Page("A"), skip = Page("Skip"), c = Page("C"), d = Page("D");
            foreach (var p in new[] { a, skip, c }) history.RecordNavigate(p, null, FlowLayers.Content);
            // The skip list matches on the page type, so back from C passes over the "Skip" entry
            // and reaches A.
            Assert.Same(a, history.NavigateBack(FlowLayers.Content, new[] { "Skip" }).page);

            // Worked through: after going back to A, recording C drops Skip and the old C, leaving
            // A, C, D, E; the cap of 3 then drops A, so A is unreachable and C remains.
            foreach (var p in new[] { c, d, Page("E") }) history.RecordNavigate(p, null, FlowLayers.Content);
            Assert.False(history.CanGoBackTo(a, FlowLayers.Content));
            Assert.True(history.CanGoBackTo(c, FlowLayers.Content));

            // The sleep keeps the popup visits from sharing a clock reading with the content
            // visits, so Popups is plainly the layer visited last.
            Thread.Sleep(2);
            history.RecordNavigate(Page("P1"), null, FlowLayers.Popups);
            history.RecordNavigate(Page("P2"), null, FlowLayers.Popups);
            // With no layer given, back moves on the layer visited last, from P2 to P1, not on
            // Content.
            Assert.Equal("P1", history.GetNavigateBackTarget().Name);
            Assert.Equal("P1", history.NavigateBack().page.Name);
        }

        [Fact]
        public void NavigationHistory_RepairRewindsOnlyTheLayersWithPagesFromTheFirstOneGoneOn()
        {
            using var e = new TestEngine();
            var history = new NavigationHistory(20);
            // These three names are page types the map knows; "Gone", recorded last, is not.
            NavigationPage idle = Page("IdlePage"), video = Page("VideoPage"), panel = Page("ControlPanelPage");
            history.RecordNavigate(idle, null, FlowLayers.Content);
            history.RecordNavigate(video, null, FlowLayers.Content);
            Thread.Sleep(2);
            history.RecordNavigate(panel, null, FlowLayers.Modals);
            Thread.Sleep(2);
            history.RecordNavigate(Page("Gone"), null, FlowLayers.Modals);

            // Repair finds the first entry the map cannot rebuild and rewinds only the layers that
            // have pages from that entry on. Modals falls back to the panel, which is returned,
            // while Content still stands on the video with the idle page behind it.
            Assert.Equal(new[] { panel }, history.Repair(new NavigationMap(e.Repo)));
            Assert.False(history.CanGoForward());
            Assert.False(history.CanGoBack(FlowLayers.Modals));
            Assert.Same(idle, history.GetNavigateBackTarget(FlowLayers.Content));
        }
    }
}
