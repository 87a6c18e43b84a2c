/*
 * Moves a facts panel through scan states. Each state change stops running tweens, then moves the
 * info icon, scales and fades the bar, fades the texts and configures a typing component. Animate
 * types in a fact; after the typing component raises Done, Update waits period seconds before
 * typing the next one, and any state change cancels that wait. Init hooks up the Done handler and
 * Clean removes it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class FactsAnimation : AnimationBase2
{
    public TextMeshProUGUI factsText;
    public Image iImage;
    public Image barImage;
    public TextMeshProUGUI bodyText;
    public CustomAnimationBase.Icon _facts;
    public CustomAnimationBase.Icon _iIcon;
    public CustomAnimationBase.Icon _bar;
    public CustomAnimationBase.Icon _body;
    public SimpleTextTypingUnTyping simpleTextTypingUnTyping;


    List<string> allFacts = new List<string>(new string[] {
        "Most worker and soldier termites are completely blind.",
        "Workers feed nestmates via a process called trophallaxis.",
        "Many soldiers have large heads with highly modified powerful jaws.",
        "Termites are detritivores, consuming dead plants at any level of decomposition.",
        "Among all predators, ants are the greatest enemy to termites.",
        "Termites rely on alarm pheromones to defend a colony."
        });

    
    /// <summary>
    /// currentTime counts seconds only while textIsQuedForNewText is set. sampleIndex starts at -1,
    /// so the first call to GetRandomText returns entry 0.
    /// </summary>
    float currentTime = 0.0f;
    float period = 7.0f;
    bool textIsQuedForNewText;
    int sampleIndex = -1;

    /// <summary>
    /// Each wrapper is created on first access, so its cached size and position are whatever the UI
    /// shows at that moment; bar's wrapper scales width only.
    /// </summary>
    public CustomAnimationBase.Icon facts
    {
        get
        {
            if (_facts == null)
                _facts = new CustomAnimationBase.Icon(factsText);
            return _facts;
        }
    }
    public CustomAnimationBase.Icon iIcon
    {
        get
        {
            if (_iIcon == null)
                _iIcon = new CustomAnimationBase.Icon(iImage);
            return _iIcon;
        }
    }
    public CustomAnimationBase.Icon bar
    {
        get
        {
            if (_bar == null)
                _bar = new CustomAnimationBase.Icon(barImage, true);
            return _bar;
        }
    }
    public CustomAnimationBase.Icon body
    {
        get
        {
            if (_body == null)
                _body = new CustomAnimationBase.Icon(bodyText);
            return _body;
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
            facts.Kill();
            iIcon.Kill();
            bar.Kill();
            body.Kill();
            // Clearing the flag and timer drops any pending swap, so a Done from the previous
            // state can't start a new fact after the change.
            this.textIsQuedForNewText = false;
            this.currentTime = 0.0f;
            this.simpleTextTypingUnTyping.watchForSwapTextOnBack = false;

            switch (value)
            {
                case ARChromeUI.ScanState.idle:

                    // skipAnimations turns every duration to zero and the typing clock to 1000, so
                    // the state is reached almost at once.
                    iIcon.Move(new Vector3(-40.0f, 0.0f, 0.0f), (skipAnimations) ? 0.0f : 0.2f);
                    // Idle keeps everything visible but pulls the icon 40 units left and shortens
                    // the bar to 0.8 of its width.
                    bar.Scale(0.8f, (skipAnimations) ? 0.0f : 0.2f);

                    facts.Fade(1.0f, (skipAnimations) ? 0.0f : 0.3f);
                    iIcon.Fade(1.0f, (skipAnimations) ? 0.0f : 0.3f);
                    bar.Fade(1.0f, (skipAnimations) ? 0.0f : 0.3f);
                    body.Fade(1.0f, (skipAnimations) ? 0.0f : 0.3f);
                    simpleTextTypingUnTyping.SetMode(SimpleTextTypingUnTyping.Mode.back);
                    simpleTextTypingUnTyping.SetClockSpeed((skipAnimations) ? 1000.0f : 30.0f);
                    break;
                case ARChromeUI.ScanState.animate:

                    iIcon.Move(new Vector3(0.0f, 0.0f, 0.0f), (skipAnimations) ? 0.0f : 0.2f);
                    bar.Scale(1.0f, (skipAnimations) ? 0.0f : 0.2f);

                    facts.Fade(1.0f, (skipAnimations) ? 0.0f : 0.3f);
                    iIcon.Fade(1.0f, (skipAnimations) ? 0.0f : 0.3f);
                    bar.Fade(0.8f, (skipAnimations) ? 0.0f : 0.3f);
                    body.Fade(1.0f, (skipAnimations) ? 0.0f : 0.3f);
                    // Only this state asks for a fact directly; later ones come through Done and
                    // Update.
                    simpleTextTypingUnTyping.SwapFullText(GetRandomText(), 15.0f);

                    break;
                case ARChromeUI.ScanState.hidden:

                    iIcon.Move(new Vector3(-40.0f, 0.0f, 0.0f), (skipAnimations) ? 0.0f : 0.2f);
                    // Hidden shrinks the bar to 0.1 of its width and fades all four elements out,
                    // with a clock of 40 instead of idle's 30.
                    bar.Scale(0.1f, (skipAnimations) ? 0.0f : 0.2f);

                    facts.Fade(0.0f, (skipAnimations) ? 0.0f : 0.3f);
                    iIcon.Fade(0.0f, (skipAnimations) ? 0.0f : 0.3f);
                    bar.Fade(0.0f, (skipAnimations) ? 0.0f : 0.3f);
                    body.Fade(0.0f, (skipAnimations) ? 0.0f : 0.3f);
                    simpleTextTypingUnTyping.SetMode(SimpleTextTypingUnTyping.Mode.back);
                    simpleTextTypingUnTyping.SetClockSpeed((skipAnimations) ? 1000.0f : 40.0f);
                    break;
            }
        }
    }

    void SimpleTextTypingUnTyping_Done()
    {
        textIsQuedForNewText = true;
    }

    void Update()
    {
        if(textIsQuedForNewText)
        {
            currentTime += Time.deltaTime;
            if (currentTime >= period)
            {
                textIsQuedForNewText = false;
                currentTime = 0.0f;
                simpleTextTypingUnTyping.SwapFullText(GetRandomText(), 15.0f);
            }
        }
    }

    public string GetRandomText()
    {
        sampleIndex++;
        // With six facts, calls return indices 0 to 5; the seventh call resets to 0 and calls
        // Shuffle.
        if(sampleIndex >= allFacts.Count)
        {
            sampleIndex = 0;
            var lastFact = allFacts[allFacts.Count - 1];
            allFacts.Shuffle();
            // If the first fact of the new order is the one just shown, it is swapped with the
            // last, so the same fact doesn't appear twice in a row.
            if(allFacts[0] == lastFact)
            {
                // swap position
                var _f1 = allFacts[0];
                var _f2 = allFacts[allFacts.Count - 1];
                allFacts[0] = _f2;
                allFacts[allFacts.Count - 1] = _f1;
            }
        }
        return allFacts[sampleIndex];
    }

    public override void Init()
    {
        // Calling Init twice without Clean subscribes the handler twice.
        simpleTextTypingUnTyping.Done += SimpleTextTypingUnTyping_Done;
    }

    public override void Clean()
    {
        simpleTextTypingUnTyping.Done -= SimpleTextTypingUnTyping_Done;
    }
}
