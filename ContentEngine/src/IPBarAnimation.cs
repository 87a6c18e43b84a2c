/*
 * Animates two bars and two text labels according to the scan state, with the labels typing out
 * made-up dotted digit strings. The barA, barB, textA and textB properties create Icon wrappers
 * for the bars and texts lazily and reuse them until Clean drops them. Each state change kills the
 * wrappers' tweens. Idle then half-fills the bars, animate starts a self-repeating random fill on
 * each bar, and hidden empties them, while the typers run forward only in animate. Init gives each
 * typer a fresh random string, and Clean replaces both strings with "clean".
 */
using System;
using System.Linq;
using System.Text;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class IPBarAnimation : AnimationBase2
{
    public Image barImageA;
    public Image barImageB;
    public TextMeshProUGUI tmpTextA;
    public TextMeshProUGUI tmpTextB;

    /// <summary>
    /// Caches behind the lazy properties below; setting one to null makes the next property access
    /// build a new Icon.
    /// </summary>
    public Icon _barA;
    public Icon _barB;
    public Icon _textA;
    public Icon _textB;

    public SimpleTextTypingUnTyping stt_textA;
    public SimpleTextTypingUnTyping stt_textB;

    /// <summary>
    /// Bounds for DoRandomBarFill: a fill duration of 0.2 to 0.4 seconds, a target fill of 0 to 1,
    /// and a serialized delay of 1 to 3 seconds.
    /// </summary>
    Vector2 fillTimeRange = new Vector2(0.2f, 0.4f);
    Vector2 fillAmountRange = new Vector2(0, 1);
    public Vector2 delayRange = new Vector2(1f, 3);

    public Icon barA
    {
        get
        {
            if (_barA == null)
            {
                _barA = new Icon(barImageA);
            }
            return _barA;
        }
    }

    public Icon barB
    {
        get
        {
            if (_barB == null)
            {
                _barB = new Icon(barImageB);
            }
            return _barB;
        }
    }

    public Icon textA
    {
        get
        {
            if (_textA == null)
            {
                _textA = new Icon(tmpTextA);
            }
            return _textA;
        }
    }

    public Icon textB
    {
        get
        {
            if (_textB == null)
            {
                _textB = new Icon(tmpTextB);
            }
            return _textB;
        }
    }

    public override ARChromeUI.ScanState currentScanState
    {
        get { return _currentScanState; }
        set
        {
            if (_currentScanState == value)
                return;
            _currentScanState = value;

            // Kill runs before the switch on every change. The DoRandomBarFill chain restarts
            // itself from OnComplete, so these calls are the only place in this class that can
            // stop it when leaving animate.
            barA.Kill();
            barB.Kill();
            textA.Kill();
            textB.Kill();

            switch (value)
            {
                case ARChromeUI.ScanState.idle:
                    barA.Fill(0.5f, skipAnimations ? 0f : 0.2f);
                    barA.Fade(0.8f, skipAnimations ? 0f : 0.3f);
                    barB.Fill(0.5f, skipAnimations ? 0f : 0.2f);
                    barB.Fade(0.8f, skipAnimations ? 0f : 0.3f);
                    textA.Fade(0.8f, skipAnimations ? 0f : 0.3f);
                    // Typing clocks run at 10 in idle and animate and at 30 in hidden, or at 1000
                    // with skipAnimations.
                    stt_textA.SetClockSpeed(skipAnimations ? 1000 : 10);
                    stt_textA.SetMode(SimpleTextTypingUnTyping.Mode.back);
                    textB.Fade(0.8f, skipAnimations ? 0f : 0.3f);
                    stt_textB.SetClockSpeed(skipAnimations ? 1000 : 10);
                    stt_textB.SetMode(SimpleTextTypingUnTyping.Mode.back);

                    break;
                case ARChromeUI.ScanState.animate:
                    DoRandomBarFill(barA);
                    barA.Fade(1f, skipAnimations ? 0f : 0.3f);
                    DoRandomBarFill(barB);
                    barB.Fade(1f, skipAnimations ? 0f : 0.3f);
                    textA.Fade(1, skipAnimations ? 0f : 0.3f);
                    stt_textA.SetClockSpeed(skipAnimations ? 1000 : 10);
                    stt_textA.SetMode(SimpleTextTypingUnTyping.Mode.forward);
                    textB.Fade(1, skipAnimations ? 0f : 0.3f);
                    stt_textB.SetClockSpeed(skipAnimations ? 1000 : 10);
                    stt_textB.SetMode(SimpleTextTypingUnTyping.Mode.forward);

                    break;
                case ARChromeUI.ScanState.hidden:
                    barA.Fade(0, skipAnimations ? 0f : 0.3f);
                    barA.Fill(0, skipAnimations ? 0f : 0.2f);
                    barB.Fade(0, skipAnimations ? 0f : 0.3f);
                    barB.Fill(0, skipAnimations ? 0f : 0.2f);
                    textA.Fade(0, skipAnimations ? 0f : 0.3f);
                    stt_textA.SetClockSpeed(skipAnimations ? 1000 : 30);
                    stt_textA.SetMode(SimpleTextTypingUnTyping.Mode.back);
                    textB.Fade(0, skipAnimations ? 0f : 0.3f);
                    stt_textB.SetClockSpeed(skipAnimations ? 1000 : 30);
                    stt_textB.SetMode(SimpleTextTypingUnTyping.Mode.back);

                    break;
            }
        }
    }

    void Awake()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Picks a random target, duration and delay, and on completion calls itself with the same
    /// icon, so the bar keeps refilling until its tweens are killed. For example, values 0.7, 0.3
    /// and 2 wait 2 seconds, fill to 0.7 over 0.3 seconds, then draw again.
    /// </summary>
    public void DoRandomBarFill(Icon icon)
    {
        icon
            .Fill(Random.Range(fillAmountRange.x, fillAmountRange.y), Random.Range(fillTimeRange.x, fillTimeRange.y))
            .SetDelay(Random.Range(delayRange.x, delayRange.y))
            .OnComplete(() => DoRandomBarFill(icon));
    }

    /// <summary>
    /// Returns three dot-separated groups of three, four and four digits, such as "407.1288.0395".
    /// Each digit is 0 to 9 because the integer Random.Range excludes its upper bound.
    /// </summary>
    public string NewIPAddress()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(Random.Range(0, 10).ToString());
        sb.Append(Random.Range(0, 10).ToString());
        sb.Append(Random.Range(0, 10).ToString());
        sb.Append(".");
        sb.Append(Random.Range(0, 10).ToString());
        sb.Append(Random.Range(0, 10).ToString());
        sb.Append(Random.Range(0, 10).ToString());
        sb.Append(Random.Range(0, 10).ToString());
        sb.Append(".");
        sb.Append(Random.Range(0, 10).ToString());
        sb.Append(Random.Range(0, 10).ToString());
        sb.Append(Random.Range(0, 10).ToString());
        sb.Append(Random.Range(0, 10).ToString());

        return sb.ToString();
    }

    public override void Init()
    {
        stt_textA.fullText = NewIPAddress();
        stt_textB.fullText = NewIPAddress();
    }

    public override void Clean()
    {
        _barA = null;
        _barB = null;
        _textA = null;
        _textB = null;
        stt_textA.fullText = "clean";
        stt_textB.fullText = "clean";
    }
}
