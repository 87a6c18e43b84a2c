/*
 * Shows a scan panel whose image, white overlay and two texts respond to the scan state, with the
 * white overlay's fill tracking a text appender's value. Each state change kills the DOTween
 * tweens on the four visuals. Idle then passes 0.5, animate 1 and hidden 0 to the inherited Fade,
 * and each state also switches the typing direction and clock speed. Between Init and Clean, every
 * Refresh from the appender retargets the overlay's fill.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class HomeScanAnimation : AnimationBase2
{
    public RawImage image;
    public Image imageWhite;
    public Texture texA;
    public Texture texB;
    public Texture texC;
    public TextMeshProUGUI textA;
    public TextMeshProUGUI textB;
    public SimpleTextTypingUnTyping typeUntype;
    public SimpleTextAppender textAppender;
    Tweener tweener_fill;

    public override ARChromeUI.ScanState currentScanState
    {
        get { return _currentScanState; }
        set
        {
            // Setting the same state again returns here, so running tweens are not restarted.
            if (_currentScanState == value)
                return;
            _currentScanState = value;

            DOTween.Kill(image);
            DOTween.Kill(imageWhite);
            DOTween.Kill(textA);
            DOTween.Kill(textB);

            Debug.Log(value);

            switch (value)
            {
                case ARChromeUI.ScanState.idle:
                    // When skipAnimations is set every duration becomes 0 and the typing clock
                    // jumps to 1000; otherwise idle, animate and hidden use clock speeds 30, 15
                    // and 40.
                    Fade(image, 0.5f, skipAnimations ? 0 : 0.3f);
                    Fade(imageWhite, 0.5f, skipAnimations ? 0 : 0.3f);
                    Fade(textA, 0.5f, skipAnimations ? 0 : 0.3f);
                    // Idle and hidden both stop the appender and call SetTextToAppend(0); only
                    // animate turns it on.
                    textAppender.doIt = false;
                    textAppender.SetTextToAppend(0);
                    Fade(textB, 0.5f, skipAnimations ? 0 : 0.3f);
                    typeUntype.currentMode = SimpleTextTypingUnTyping.Mode.back;
                    typeUntype.SetClockSpeed(skipAnimations ? 1000 : 30);

                    break;
                case ARChromeUI.ScanState.animate:
                    Fade(image, 1f, skipAnimations ? 0 : 0.3f);
                    Fade(imageWhite, 1f, skipAnimations ? 0 : 0.3f);
                    Fade(textA, 1, skipAnimations ? 0 : 0.3f);
                    textAppender.doIt = true;
                    Fade(textB, 1, skipAnimations ? 0 : 0.3f);
                    typeUntype.currentMode = SimpleTextTypingUnTyping.Mode.forward;
                    typeUntype.SetClockSpeed(skipAnimations ? 1000 : 15);

                    break;
                case ARChromeUI.ScanState.hidden:
                    Fade(image, 0, skipAnimations ? 0 : 0.3f);
                    Fade(imageWhite, 0, skipAnimations ? 0 : 0.3f);
                    Fade(textA, 0, skipAnimations ? 0 : 0.3f);
                    textAppender.doIt = false;
                    textAppender.SetTextToAppend(0);
                    Fade(textB, 0, skipAnimations ? 0 : 0.3f);
                    typeUntype.currentMode = SimpleTextTypingUnTyping.Mode.back;
                    typeUntype.SetClockSpeed(skipAnimations ? 1000 : 40);

                    break;
            }
        }
    }

    public void HandleTextAppenderRefresh()
    {
        // Dividing by 100f gives a float fill; an intToAppend of 45 becomes 0.45.
        float amount = textAppender.intToAppend / 100f;
        // Only the previous fill tween is killed, so rapid refreshes do not stack fill tweens and a
        // fade started by the state setter runs on.
        if (tweener_fill != null) tweener_fill.Kill();
        tweener_fill = imageWhite.DOFillAmount(amount, skipAnimations ? 0 : 0.2f);
    }

    public override void Init()
    {
        // Subscribing twice without Clean in between adds the handler twice, so each Refresh would
        // then run it twice.
        textAppender.Refresh += HandleTextAppenderRefresh;
    }

    public override void Clean()
    {
        textAppender.Refresh -= HandleTextAppenderRefresh;
    }
}
