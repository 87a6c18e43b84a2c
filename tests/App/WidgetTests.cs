/*
 * Tests for scroll, scrollbar, text and motion widgets. Each test builds a GameObject hierarchy
 * with Add and fills private fields with Set. It then advances frames with Host.Step or Host.Run
 * and checks positions, values, colours and counts.
 */
using System.Collections.Generic;
using PELVENIX;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.App
{
    public class WidgetTests : AppTest
    {
        [Fact]
        public void V3ScrollRect_StepsCellsWithItsArrowsAndPagerIndicators()
        {
            // Registered as the resource "Indicator" and used as the pager's prefab; the pager
            // makes one indicator per cell, three after the first frame.
            var indicator = new GameObject("Indicator", typeof(RectTransform));
            Host.AddResource("Indicator", indicator);
            var indicatorButton = indicator.AddComponent<V3Button>();
            indicatorButton.image = indicator.AddComponent<Image>();
            var scroll = Add<V3ScrollRect>(null, "Scroll");
            var content = Add<HorizontalLayoutGroup>(scroll.gameObject, "Content");
            content.spacing = 10;
            for (int i = 0; i < 3; i++) Add<Image>(content.gameObject, "Cell" + i);
            var pager = Add<V3ScrollPager>(scroll.gameObject, "Pager");
            Set(pager, "pageIndicatorPrefab", indicatorButton);
            Button left = Add<Button>(scroll.gameObject, "Left"), right = Add<Button>(scroll.gameObject, "Right");
            scroll.content = (RectTransform)content.transform;
            scroll.vertical = false;
            // One step is the 100 snap width plus the 10 spacing, so two presses of the right
            // arrow move the content to -220.
            Set(scroll, "snapSize", new Vector2(100, 0));
            Set(scroll, "leftButton", left);
            Set(scroll, "rightButton", right);
            Set(scroll, "paginated", true);
            Set(scroll, "pager", pager);
            var indices = new List<Vector2>();
            scroll.IndexChanged += indices.Add;
            scroll.gameObject.SetActive(true);
            Host.Step(1f / 30);
            Assert.Equal(3, pager.transform.childCount);

            right.onClick.Invoke();
            Host.Run(0.3f);
            right.onClick.Invoke();
            Host.Run(0.3f);
            Near(new Vector2(-220, 0), scroll.content.anchoredPosition);
            // IndexChanged reports the cell each step lands on: 1 and then 2.
            Assert.Equal(new[] { new Vector2(1, 0), new Vector2(2, 0) }, indices);
            // On the last cell the right arrow is hidden, the current indicator is white and the
            // first shows the default disabled colour.
            Assert.False(right.gameObject.activeSelf);
            Assert.Equal(ColorBlock.defaultColorBlock.disabledColor, pager.transform.GetChild(0).GetComponent<Image>().color);
            Assert.Equal(Color.white, pager.transform.GetChild(2).GetComponent<Image>().color);

            // The current page's cell goes: the last remaining indicator takes the highlight.
            Object.Destroy(content.transform.GetChild(2).gameObject);
            // With one cell fewer, the pager keeps two indicators, and the one now last is
            // highlighted.
            Host.Run(0.3f);
            Assert.Equal(2, pager.transform.childCount);
            Assert.Equal(Color.white, pager.transform.GetChild(1).GetComponent<Image>().color);

            // Pressing an indicator scrolls to its cell; back at cell 0 the left arrow hides and
            // the right one shows again.
            pager.transform.GetChild(0).GetComponent<V3Button>().onClick.Invoke();
            Host.Run(0.3f);
            Near(Vector2.zero, scroll.content.anchoredPosition);
            Assert.False(left.gameObject.activeSelf);
            Assert.True(right.gameObject.activeSelf);
        }

        [Fact]
        public void V3Scrollbar_StepsItsValueByButtonsAlongItsDirection()
        {
            var bar = Add<V3Scrollbar>(null, "Scrollbar");
            Button left = Add<Button>(bar.gameObject, "Left"), right = Add<Button>(bar.gameObject, "Right"), up = Add<Button>(bar.gameObject, "Up");
            Set(bar, "leftButton", left);
            Set(bar, "rightButton", right);
            Set(bar, "upButton", up);
            // Worked example: each press moves the value by 0.1, so two right presses take 0.5 to
            // 0.7. Up has no effect on a horizontal bar.
            bar.value = 0.5f;
            bar.gameObject.SetActive(true);

            right.onClick.Invoke();
            right.onClick.Invoke();
            up.onClick.Invoke();
            Host.Run(0.3f);
            Assert.Equal(0.7f, bar.value, 4);
            // Ten left presses would go below zero; the value stops at 0.
            for (int i = 0; i < 10; i++) left.onClick.Invoke();
            Host.Run(0.3f);
            Assert.Equal(0f, bar.value);
            // A step goes from where a drag left the value.
            bar.value = 0.5f;
            // The step starts from the 0.5 that was set, not from 0, giving 0.6.
            right.onClick.Invoke();
            Host.Run(0.3f);
            Assert.Equal(0.6f, bar.value, 4);
        }

        [Fact]
        public void SimpleTextHelpers_TypeUntypeAndAppendOverFrames()
        {
            // Types "scan" forward at clock speed 20; midway the text is partial, by 0.5 s it is
            // complete and Done has fired once.
            var typing = Add<SimpleTextTypingUnTyping>(null, "Typing");
            typing.text = Add<TextMeshProUGUI>(typing.gameObject, "Text");
            typing.fullText = "scan";
            var appender = Add<SimpleTextAppender>(typing.gameObject, "Appender");
            appender.text = Add<TextMeshProUGUI>(appender.gameObject, "Text");
            appender.text.text = " colonies";
            int done = 0, refreshed = 0;
            typing.Done += () => done++;
            appender.Refresh += () => refreshed++;
            typing.gameObject.SetActive(true);

            typing.SetMode(SimpleTextTypingUnTyping.Mode.forward);
            typing.SetClockSpeed(20);
            Host.Run(0.2f);
            Assert.NotEqual("scan", typing.text.text);
            Host.Run(0.3f);
            Assert.Equal("scan", typing.text.text);
            Assert.Equal(1, done);
            // Swapping the full text retypes it to "found" within 1.2 s.
            typing.SwapFullText("found", 20);
            Host.Run(1.2f);
            Assert.Equal("found", typing.text.text);

            // The appender puts a single digit from 1 to 3 before the existing text and raises
            // Refresh at least once.
            Assert.Matches("^[123] colonies$", appender.text.text);
            Assert.True(refreshed >= 1);
        }

        [Fact]
        public void SimpleMotionHelpers_BlinkRotateToggleAndFollowOverFrames()
        {
            // All helpers share one root and run through the same frames, so each check below
            // reads a state reached after 2.3 s, 2.6 s or 4.6 s.
            var root = new GameObject("Root", typeof(RectTransform));
            var blinker = Add<SimpleBlinker>(root, "Blinker");
            blinker.target = Add<Image>(blinker.gameObject, "Image");
            var rotater = Add<SimpleRotater>(root, "Rotater");
            rotater.image = Add<Image>(rotater.gameObject, "Image");
            rotater.rotateSpeed = 10;
            var toggle = Add<SimpleToggleWidget>(root, "Toggle");
            toggle.box = (RectTransform)Add<Image>(toggle.gameObject, "Box").transform;
            toggle.dot = (RectTransform)Add<Image>(toggle.gameObject, "Dot").transform;
            toggle.box.sizeDelta = new Vector2(80, 30);
            toggle.dot.sizeDelta = new Vector2(30, 30);
            var fade = Add<SimpleFadeSinLerp>(root, "Fade");
            var ticks = new List<float>();
            fade.Tick += ticks.Add;
            var follow = Add<SimpleFollowRectTransform>(root, "Follower");
            follow.target = (RectTransform)Add<Image>(root, "Target").transform;
            follow.target.position = new Vector3(100, 0, 0);
            var marker = Add<SimpleNormalizedScreenPosition>(root, "Marker");
            marker.transform.position = new Vector3(960, 270, 0);
            Vector2 normalized = Vector2.zero;
            marker.NormalizedPosition += (m, np) => normalized = np;
            var splitter = Add<SimpleDoubleColorSplitter>(root, "Splitter");
            splitter.root = (RectTransform)splitter.transform;
            splitter.top = Add<Image>(splitter.gameObject, "Top");
            splitter.bottom = Add<Image>(splitter.gameObject, "Bottom");
            splitter.MoveToNewRandFill();
            // A random fill first, then a move to 0.2; after 4.6 s currentFill has settled at 0.2.
            splitter.MoveToNewFill(0.2f, true);

            // Pressing the toggle slides the dot to 50, the box width 80 minus the dot width 30.
            toggle.OnPointerDown(new PointerEventData(null));
            // The blinker is off at 2.3 s and on again at 2.6 s.
            Host.Run(2.3f);
            Assert.False(blinker.target.enabled);
            Host.Run(0.3f);
            Assert.True(blinker.target.enabled);
            Assert.Equal(50f, toggle.dot.anchoredPosition.x, 3);
            // At 2.6 s the rotation is about 26 degrees, matching a speed of 10 per second.
            Assert.Equal(26f, rotater.image.transform.localEulerAngles.z, 0);
            // The fade has ticked more than 30 times, every value between 0 and 1, and the
            // follower has moved to x = 100.
            Assert.True(ticks.Count > 30 && ticks.TrueForAll(t => t >= 0 && t <= 1));
            Assert.True(follow.transform.position.x > 99);
            // A marker at (960, 270) is reported at the normalized position (0.5, 0.25).
            Near(new Vector2(0.5f, 0.25f), normalized);
            Host.Run(2f);
            Assert.Equal(0.2f, splitter.currentFill, 4);
        }
    }
}
