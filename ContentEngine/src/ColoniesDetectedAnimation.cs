/*
 * Drives a scan-result display made of a warning image, a tick, a bar, two texts, a typing effect,
 * a text appender and a set of bug images found under bugRoot. Each element is wrapped in a
 * CustomAnimationBase.Icon on first use. Setting currentScanState kills all their tweens, fades
 * them toward that state's alphas, and switches the typer's direction and clock speed. The bug
 * images fade in pairs, each pair fainter than the one before, divided in the animate state by 3
 * minus the appender's intToAppend. Init subscribes UpdateBugFades to the appender's Refresh
 * event, and Clean unsubscribes it and drops the cached bug lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ColoniesDetectedAnimation : AnimationBase2
{
    [Header("TextAppend")]

    [SerializeField]
    public Image warningImage;

    [SerializeField]
    public Image tickImage;

    [SerializeField]
    public Image barImage;

    [SerializeField]
    public TMPro.TextMeshProUGUI textAText;

    [SerializeField]
    public TMPro.TextMeshProUGUI textBText;

    [SerializeField]
    public SimpleTextTypingUnTyping typeUntype;

    [SerializeField]
    public SimpleBlinker blinker;

    [SerializeField]
    public SimpleTextAppender textAppender;
    
    [SerializeField]
    public CustomAnimationBase.Icon _warning;

    [SerializeField]
    public CustomAnimationBase.Icon _tick;

    [SerializeField]
    public CustomAnimationBase.Icon _bar;

    [SerializeField]
    public CustomAnimationBase.Icon _textA;

    [SerializeField]
    public CustomAnimationBase.Icon _textB;

    [SerializeField]
    public GameObject bugRoot;

    /// <summary>
    /// These lists are built on first access and reset to null by Clean.
    /// </summary>
    List<UnityEngine.UI.Image> _bugImages = null;
    List<CustomAnimationBase.Icon> _bugs = null;

    /// <summary>
    /// Each wrapper is created on first read while its field is null and reused after that, so
    /// later state changes kill and restart tweens on the same object.
    /// </summary>
    public CustomAnimationBase.Icon warning
    {
        get
        {
            if (_warning == null)
            {
                _warning = new CustomAnimationBase.Icon(warningImage, false);
            }

            return _warning;
        }
    }


    public CustomAnimationBase.Icon tick
    {
        get
        {
            if (_tick == null)
            {
                _tick = new CustomAnimationBase.Icon(tickImage, false);
            }

            return _tick;
        }
    }

    public CustomAnimationBase.Icon bar
    {
        get
        {
            if (_bar == null)
            {
                _bar = new CustomAnimationBase.Icon(barImage, false);
            }

            return _bar;
        }
    }

    public CustomAnimationBase.Icon textA
    {
        get
        {
            if (_textA == null)
            {
                _textA = new CustomAnimationBase.Icon(textAText, false);
            }

            return _textA;
        }
    }

    public CustomAnimationBase.Icon textB
    {
        get
        {
            if (_textB == null)
            {
                _textB = new CustomAnimationBase.Icon(textBText, false);
            }

            return _textB;
        }
    }

    public List<UnityEngine.UI.Image> bugImages
    {
        get
        {
            if (_bugImages == null)
            {
                _bugImages = new List<UnityEngine.UI.Image>();
                // GetComponentsInChildren also returns an Image on bugRoot itself and, with no
                // argument, skips inactive children. The list follows hierarchy order, which
                // decides how the bugs pair up for fading.
                foreach (UnityEngine.UI.Image item in bugRoot.GetComponentsInChildren<UnityEngine.UI.Image>())
                {
                    _bugImages.Add(item);
                }
            }

            return _bugImages;
        }

        set
        {
            _bugImages = value;
        }
    }

    public List<CustomAnimationBase.Icon> bugs
    {
        get
        {
            if (_bugs == null)
            {
                _bugs = new List<CustomAnimationBase.Icon>();
                // Builds one Icon per image in the same order, so bugs[i] wraps bugImages[i].
                for (int i = 0; i < bugImages.Count; i++)
                {
                    _bugs.Add(new CustomAnimationBase.Icon(bugImages[i], false));
                }
            }

            return _bugs;
        }

        set
        {
            _bugs = value;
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

            warning.Kill();
            tick.Kill();
            bar.Kill();
            textA.Kill();
            textB.Kill();

            // Reading bugs here builds the bug list on the first state change if nothing has built
            // it yet.
            for (int a = 0; a < bugs.Count; a++)
            {
                bugs[a].Kill();
            }

            int fontsCount = 0;
            // Divisor for the bug alphas in the animate state: an intToAppend of 1 gives 2, and an
            // intToAppend of 2 gives 1.
            float totalTexts = 3 - textAppender.intToAppend;

            switch (value)
            {
                case ARChromeUI.ScanState.idle:
                    tick.Fade(0.5f, skipAnimations ? 0 : 0.3f);
                    bar.Fade(0.5f, skipAnimations ? 0 : 0.3f);
                    textA.Fade(0.5f, skipAnimations ? 0 : 0.3f);
                    textB.Fade(0.5f, skipAnimations ? 0 : 0.3f);

                    textAppender.doIt = false;
                    textAppender.SetTextToAppend(1);

                    for (int a = 0; a < bugs.Count; a++)
                    {
                        // fontsCount rises on even indices, so bugs 0 and 1 get 1, bugs 2 and 3
                        // get 2, and so on. In idle that gives alphas of 0.2, 0.2, 0.1, 0.1, about
                        // 0.067, and so on.
                        if (a % 2 == 0)
                            fontsCount += 1;


                        bugs[a].Fade(0.2f / fontsCount, skipAnimations ? 0 : 0.3f);
                    }

                    typeUntype.currentMode = SimpleTextTypingUnTyping.Mode.back;
                    typeUntype.SetClockSpeed(skipAnimations ? 1000 : 30);

                    break;
                case ARChromeUI.ScanState.animate:

                    tick.Fade(1f, skipAnimations ? 0 : 0.3f);
                    bar.Fade(1f, skipAnimations ? 0 : 0.3f);
                    textA.Fade(1f, skipAnimations ? 0 : 0.3f);
                    textB.Fade(1f, skipAnimations ? 0 : 0.3f);

                    textAppender.doIt = true;

                    for (int a = 0; a < bugs.Count; a++)
                    {
                        if (a % 2 == 0)
                            fontsCount += 1;

                        // With intToAppend 1 (totalTexts 2), bugs 0 and 1 fade to 0.5 and bugs 2
                        // and 3 fade to 0.25.
                        bugs[a].Fade((1f / fontsCount) / totalTexts, skipAnimations ? 0 : 0.3f);
                    }

                    typeUntype.currentMode = SimpleTextTypingUnTyping.Mode.forward;
                    typeUntype.SetClockSpeed(skipAnimations ? 1000 : 15);
                    break;
                case ARChromeUI.ScanState.hidden:
                    tick.Fade(0f, skipAnimations ? 0 : 0.3f);
                    bar.Fade(0f, skipAnimations ? 0 : 0.3f);
                    textA.Fade(0f, skipAnimations ? 0 : 0.3f);
                    textB.Fade(0f, skipAnimations ? 0 : 0.3f);

                    textAppender.doIt = false;
                    textAppender.SetTextToAppend(1);

                    for (int a = 0; a < bugs.Count; a++)
                    {
                        bugs[a].Fade(0, skipAnimations ? 0 : 0.3f);
                    }

                    typeUntype.currentMode = SimpleTextTypingUnTyping.Mode.back;
                    typeUntype.SetClockSpeed(skipAnimations ? 1000 : 40);
                    break;
            }
        }
    }

    /// <summary>
    /// Recomputes only the bug and warning alphas from the current state and the appender's
    /// intToAppend, leaving the other elements alone. mult scales the same pair formula: 0.5 in
    /// idle, 1 in animate and 0 in hidden, so an idle bug pair k gets 0.5 / k / totalTexts.
    /// </summary>
    public void UpdateBugFades()
    {
        warning.Kill();

        for (int a = 0; a < bugs.Count; a++)
        {
            bugs[a].Kill();
        }

        float mult = 1f;

        switch (currentScanState)
        {
            case ARChromeUI.ScanState.idle:
                mult = 0.5f;
                break;
            case ARChromeUI.ScanState.animate:
                mult = 1f;
                break;
            case ARChromeUI.ScanState.hidden:
                mult = 0;
                break;
        }

        int fontsCount = 0;
        float totalTexts = 3 - textAppender.intToAppend;

        for (int a = 0; a < bugs.Count; a++)
        {
            if (a % 2 == 0)
                fontsCount += 1;

            bugs[a].Fade((mult / fontsCount) / totalTexts, skipAnimations ? 0 : 0.3f);
        }

        // The warning shows only once intToAppend reaches 2. The state setter kills the warning's
        // tween but does not fade it, so this method alone sets its alpha.
        if (textAppender.intToAppend >= 2)
        {
            warning.Fade(1f, skipAnimations ? 0 : 0.1f);
        } else
        {
            warning.Fade(0f, skipAnimations ? 0 : 0.1f);
        }
    }

    /// <summary>
    /// Pairs with Clean, which removes the same handler. Calling Init twice without Clean would run
    /// UpdateBugFades twice per Refresh.
    /// </summary>
    public override void Init()
    {
        textAppender.Refresh += UpdateBugFades;
    }
    
    public override void Clean()
    {
        // Nulling the caches makes the next access rebuild them, which picks up any bug images
        // added under bugRoot or removed from it since.
        bugImages = null;
        bugs = null;

        textAppender.Refresh -= UpdateBugFades;
    }
}
