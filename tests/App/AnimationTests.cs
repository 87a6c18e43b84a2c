using System.Collections.Generic;
using Client.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.App
{
    public class AnimationTests : AppTest
    {
        /// <summary>
        /// Images start at alpha 0, so a fade-in shows up as alpha reaching 1 in the asserts.
        /// </summary>
        static Image Transparent(Image image) { image.color = new Color(1, 1, 1, 0); return image; }

        [Fact]
        public void IdleUI_TakesItsAnimationsAndScanningSoundToEachScanState()
        {
            var audio = NewAudioManager("scanning", "signal-found", "lock-on", "signal-lost");
            var ui = Add<IdleUI>(null, "IdleUI");
            var grid = Add<GridlinesIdleUIAnimation>(ui.gameObject, "Grid");
            grid.gridImage = Transparent(Add<Image>(grid.gameObject, "Image"));
            // Starts at 200 by 100. After hiding it ends at 240 by 120, which is a 1.2 scale: 200
            // × 1.2 = 240 and 100 × 1.2 = 120.
            grid.gridImage.rectTransform.sizeDelta = new Vector2(200, 100);
            var circle = Add<CircleGridAnimation>(ui.gameObject, "Circle");
            circle.image = Transparent(Add<Image>(circle.gameObject, "Image"));
            var rings = Add<FourRingsAnimation>(ui.gameObject, "Rings");
            // All four rings share one image, so checking ringAImage covers every ring. The ticks
            // below work the same way.
            rings.ringAImage = rings.ringBImage = rings.ringCImage = rings.ringDImage = Transparent(Add<Image>(rings.gameObject, "Image"));
            var ticks = Add<TickLinesAnimation>(ui.gameObject, "Ticks");
            ticks.tick1Image = ticks.tick2Image = ticks.tick3Image = ticks.tick4Image = Transparent(Add<Image>(ticks.gameObject, "Image"));
            ui.gameObject.SetActive(true);
            Drain(ui.DataBind(new IdleUIData(), true));

            ui.currentScanState = IdleUI.ScanState.scanning;
            // Runs just past one second, so the asserts read end values rather than values in the
            // middle of a tween.
            Host.Run(1.1f);
            Assert.Equal(1f, grid.gridImage.color.a);
            Assert.Equal(1f, circle.image.color.a);
            var scanning = audio.GetComponents<AudioSource>()[0];
            Assert.True(scanning.isPlaying && scanning.loop);
            // While scanning, the loop plays at half volume. When hidden it is faded to 0 rather
            // than asserted as stopped.
            Assert.Equal(0.5f, scanning.volume);

            ui.currentScanState = IdleUI.ScanState.hidden;
            Host.Run(1.1f);
            Assert.Equal(0f, grid.gridImage.color.a);
            Near(new Vector2(240, 120), grid.gridImage.rectTransform.sizeDelta);
            Assert.Equal(0f, circle.image.color.a);
            Assert.Equal(0f, scanning.volume);

            // Back to idle while scanning's scale and move tweens run: their ends no longer fade the rings and ticks out.
            ui.currentScanState = IdleUI.ScanState.scanning;
            // Only 0.1 s in, so the scanning tweens are still running when the state changes.
            Host.Run(0.1f);
            ui.currentScanState = IdleUI.ScanState.idle;
            Host.Run(1.1f);
            Assert.Equal(1f, rings.ringAImage.color.a);
            Assert.Equal(1f, ticks.tick1Image.color.a);
        }

        [Fact]
        public void ARChromeUI_TakesItsAnimationsToEachScanState()
        {
            NewAudioManager();
            var ui = Add<ARChromeUI>(null, "ARChromeUI");
            ui.buttonsRoot = new GameObject("Buttons", typeof(RectTransform)).transform;
            ui.buttonsRoot.SetParent(ui.transform, false);
            var buttons = Add<ButtonsAnimation>(ui.gameObject, "ButtonsAnimation");
            buttons.buttonsRoot = ui.buttonsRoot.gameObject;
            var button = Add<SimpleButton>(buttons.buttonsRoot, "Button");
            button.image = Add<Image>(button.gameObject, "Image");
            button.image.rectTransform.anchoredPosition = new Vector2(30, 40);
            button.text = Add<TextMeshProUGUI>(button.gameObject, "Text");
            var logo = Add<LogoAnimation>(ui.gameObject, "Logo");
            logo.logoImage = Transparent(Add<Image>(logo.gameObject, "Image"));
            ui.gameObject.SetActive(true);
            Host.Step(1f / 30);
            Drain(ui.DataBind(new ARChromeUIData { arHotspotItems = new List<ARHotspotItem>() }, true));

            // Skipping animations makes the hidden layout land within a single frame.
            ui.SetSkipAnimations(true);
            ui.currentScanState = ARChromeUI.ScanState.hidden;
            Host.Step(1f / 30);
            // Hidden moves the button 100 to the left of its laid-out x: 30 - 100 = -70. Its text
            // is faded out and it stops being clickable.
            Near(new Vector2(-70, 40), button.image.rectTransform.anchoredPosition);
            Assert.Equal(0f, button.text.color.a);
            Assert.False(button.clickable);

            ui.SetSkipAnimations(false);
            ui.currentScanState = ARChromeUI.ScanState.animate;
            Host.Run(0.2f);
            // After 0.2 s the button is partway back: strictly between -70 and 30.
            Assert.True(button.image.rectTransform.anchoredPosition.x > -70 && button.image.rectTransform.anchoredPosition.x < 30);
            Host.Run(0.6f);
            Near(new Vector2(30, 40), button.image.rectTransform.anchoredPosition);
            Assert.Equal(1f, button.image.color.a);
            Assert.Equal(1f, logo.logoImage.color.a);
            ui.currentScanState = ARChromeUI.ScanState.idle;
            Host.Run(0.4f);
            // Idle dims the logo to half alpha instead of hiding it.
            Assert.Equal(0.5f, logo.logoImage.color.a);
        }
    }
}
