/*
 * Animates a reticle made of a grey background image and a yellow image through the ARChromeUI
 * scan states. Each image is wrapped on demand in an Icon. Setting currentScanState kills both
 * icons' running tweens and starts scale and fade tweens for the new state, using zero durations
 * when skipAnimations is set. Init turns the yellow image by a random angle about z.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BGReticleAnimation : AnimationBase2
{
    public Image bgGrey;
    public Image yellow;

    public CustomAnimationBase.Icon _bgGreyIcon;
    /// <summary>
    /// Built from bgGrey on first access, so bgGrey must be assigned before any state change or
    /// Init reads it.
    /// </summary>
    public CustomAnimationBase.Icon bgGreyIcon
    {
        get
        {
            if (_bgGreyIcon == null)
            {
                _bgGreyIcon = new CustomAnimationBase.Icon(bgGrey);
            }
            return _bgGreyIcon;
        }
    }

    public CustomAnimationBase.Icon _yellowIcon;
    public CustomAnimationBase.Icon yellowIcon
    {
        get
        {
            if (_yellowIcon == null)
            {
                _yellowIcon = new CustomAnimationBase.Icon(yellow);
            }
            return _yellowIcon;
        }
    }

    public override ARChromeUI.ScanState currentScanState
    {
        get
        {
            return _currentScanState;
        }
        set
        {
            // Assigning the current state again returns early and leaves running tweens untouched.
            if (_currentScanState == value)
            {
                return;
            }

            _currentScanState = value;

            // Killing first stops tweens from the previous state, so they do not compete with the
            // ones started below.
            bgGreyIcon.Kill();
            yellowIcon.Kill();


            // Idle shows the grey layer at 0.8 alpha with the yellow faded out at 1.03 scale.
            // Animate brings yellow to full alpha at scale 1. Hidden scales both up by about a
            // fifth while fading them out.
            switch (value)
            {
                case ARChromeUI.ScanState.idle:
                    bgGreyIcon.Scale(1f, skipAnimations ? 0f : 0.5f).SetEase(Ease.InOutQuart);
                    yellowIcon.Scale(1.03f, skipAnimations ? 0f : 0.5f).SetEase(Ease.InOutQuart);
                    yellowIcon.Fade(0f, skipAnimations ? 0f : 0.5f);
                    bgGreyIcon.Fade(0.8f, skipAnimations ? 0f : 0.3f);
                    break;

                case ARChromeUI.ScanState.animate:
                    bgGreyIcon.Scale(1f, skipAnimations ? 0f : 0.5f).SetEase(Ease.InOutQuart);
                    yellowIcon.Scale(1f, skipAnimations ? 0f : 0.5f).SetEase(Ease.InOutQuart);
                    yellowIcon.Fade(1f, skipAnimations ? 0f : 0.3f);
                    bgGreyIcon.Fade(0.8f, skipAnimations ? 0f : 0.5f);
                    break;

                case ARChromeUI.ScanState.hidden:
                    bgGreyIcon.Scale(1.2f, skipAnimations ? 0f : 0.5f).SetEase(Ease.InOutQuart);
                    yellowIcon.Scale(1.23f, skipAnimations ? 0f : 0.5f).SetEase(Ease.InOutQuart);
                    bgGreyIcon.Fade(0f, skipAnimations ? 0f : 0.5f);
                    yellowIcon.Fade(0f, skipAnimations ? 0f : 0.3f);
                    break;
            }
        }
    }

    public SimpleRotater rotater;

    public override void Init()
    {
        // Adds a random 0 to 360 degree turn about z to the yellow image's current world rotation.
        Vector3 e = yellowIcon.target.transform.rotation.eulerAngles;
        Vector3 rand = new Vector3(0, 0, Random.Range(0, 360f));
        Vector3 result = e + rand;
        yellowIcon.target.transform.rotation = Quaternion.Euler(result);
    }

    public override void Clean()
    {
    }
}
