/*
 * Drives a popup panel's enter, idle and exit choreography from a scan state. Each visual part
 * (title, body, info, background, bar, close button) is wrapped in a CustomAnimationBase.Icon the
 * first time its property is read. The currentScanState setter kills every running tween on those
 * wrappers and on mainPanel, then starts fades, moves and a bar fill staggered by small delays.
 * With skipAnimations set, every duration and delay becomes zero, so the state applies at once.
 * Separately, Update eases the bar's width toward the title text's rendered width, and Clean
 * clears the title, body, info, background and bar wrappers so they are rebuilt on next read.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using TMPro;
using DG.Tweening;
using Newtonsoft.Json;


public class PopupAnimation : AnimationBase2 {
  public TextMeshProUGUI titleText;
  public TextMeshProUGUI bodyText;
  public TextMeshProUGUI infoText;
  public Image bgImage;
  public Image barImage;
  public RectTransform mainPanel;
  public SimpleTextHug simpleTextHug;
  public Image closeButtonImage;


  /// <summary>
  /// Public backing field; the property below builds a new Icon only while this is null, so an
  /// assigned wrapper is kept as is.
  /// </summary>
  public CustomAnimationBase.Icon _title;
  public CustomAnimationBase.Icon title {
    get {
      if (_title == null) _title = new CustomAnimationBase.Icon(titleText, false);
      return _title;
    }
  }

  public CustomAnimationBase.Icon _body;
  public CustomAnimationBase.Icon body {
    get {
      if (_body == null) _body = new CustomAnimationBase.Icon(bodyText, false);
      return _body;
    }
  }

  public CustomAnimationBase.Icon _info;
  public CustomAnimationBase.Icon info {
    get {
      if (_info == null) _info = new CustomAnimationBase.Icon(infoText, false);
      return _info;
    }
  }

  public CustomAnimationBase.Icon _bg;
  public CustomAnimationBase.Icon bg {
    get {
      if (_bg == null) _bg = new CustomAnimationBase.Icon(bgImage, false);
      return _bg;
    }
  }

  public CustomAnimationBase.Icon _bar;
  public CustomAnimationBase.Icon bar {
    get {
      if (_bar == null) _bar = new CustomAnimationBase.Icon(barImage, false);
      return _bar;
    }
  }

  public CustomAnimationBase.Icon _close;
  public CustomAnimationBase.Icon close {
    get {
      if (_close == null) _close = new CustomAnimationBase.Icon(closeButtonImage, false);
      return _close;
    }
  }


  public override ARChromeUI.ScanState currentScanState {
    get {
      return _currentScanState;
    }
    set {
      // Assigning the current state again returns here, so running tweens are not restarted; the
      // braces that follow only open a scope.
      if (_currentScanState == value) return; {
        _currentScanState = value;
    
        // Killing every wrapper's tweens first stops the previous state's fades and moves from
        // fighting the new ones.
        title.Kill();
        body.Kill();
        info.Kill();
        bg.Kill();
        bar.Kill();
        close.Kill();

        DOTween.Kill(mainPanel, false);

        float fadeTime = 0.2f;
        float slideTime = 0.20f;
        float fillTime = 0.2f;
        // totalSlideTime is the longest of the three durations; with all at 0.2 it stays 0.2 s.
        float totalSlideTime = Mathf.Max(fadeTime, slideTime);
        totalSlideTime = Mathf.Max(totalSlideTime, fillTime);
        float offsetTime = 0.05f;

        var contentOffset = new Vector2(-20f, 0f);
        var bgOffset = new Vector2(0f, -20f);

        switch (value) {
          case ARChromeUI.ScanState.animate:
            // The background comes in first with no delay. Content follows after totalSlideTime,
            // one offsetTime step apart: title at 0.2 s, bar at 0.25, body at 0.3, info and close
            // at 0.35.
            bg.Fade(1f, skipAnimations ? 0f : slideTime);
            title.Fade(1f, skipAnimations ? 0f : slideTime).SetDelay(skipAnimations ? 0f : totalSlideTime);
            bar.Fade(1f, skipAnimations ? 0f : slideTime).SetDelay(skipAnimations ? 0f : totalSlideTime + (offsetTime * 1f));
            body.Fade(1f, skipAnimations ? 0f : slideTime).SetDelay(skipAnimations ? 0f : totalSlideTime + (offsetTime * 2f));
            info.Fade(1f, skipAnimations ? 0f : slideTime).SetDelay(skipAnimations ? 0f : totalSlideTime + (offsetTime * 3f));
            close.Fade(1f, skipAnimations ? 0f : slideTime).SetDelay(skipAnimations ? 0f : totalSlideTime + (offsetTime * 3f));
            
            //IMPORTANT NOTE: if fading aint see no points in animating out the pos (if/then check in function Move), cause if you move out -x, u 'll see the elements on the sides

            //content offset production
            bg.Move(bg.cachedAnchoredPos, skipAnimations ? 0f : fadeTime);
            // Each element returns to its cached anchored position, undoing the offsets that
            // hidden applies; close is only faded, never moved.
            title.Move(title.cachedAnchoredPos, skipAnimations ? 0f : fadeTime).SetDelay(skipAnimations ? 0f : totalSlideTime);
            bar.Move(bar.cachedAnchoredPos, skipAnimations ? 0f : fadeTime).SetDelay(skipAnimations ? 0f : totalSlideTime + (offsetTime * 1f));
            body.Move(body.cachedAnchoredPos, skipAnimations ? 0f : fadeTime).SetDelay(skipAnimations ? 0f : totalSlideTime + (offsetTime * 2f));
            info.Move(info.cachedAnchoredPos, skipAnimations ? 0f : fadeTime).SetDelay(skipAnimations ? 0f : totalSlideTime + (offsetTime * 3f));

            // The fill starts with the bar's own fade, at 0.25 s.
            bar.Fill(1f, skipAnimations ? 0f : fillTime).SetDelay(skipAnimations ? 0f : totalSlideTime + (offsetTime * 1f));

            break;

          case ARChromeUI.ScanState.hidden:
            // The order is reversed: content fades out right away with delays of 0, 0.05, 0.1 and
            // 0.15 s, and the background waits 0.35 s so it goes last.
            title.Fade(0f, skipAnimations ? 0f : slideTime);
            bar.Fade(0f, skipAnimations ? 0f : slideTime).SetDelay(skipAnimations ? 0f : offsetTime * 1f);
            body.Fade(0f, skipAnimations ? 0f : slideTime).SetDelay(skipAnimations ? 0f : offsetTime * 2f);
            info.Fade(0f, skipAnimations ? 0f : slideTime).SetDelay(skipAnimations ? 0f : offsetTime * 3f);
            close.Fade(0f, skipAnimations ? 0f : slideTime).SetDelay(skipAnimations ? 0f : offsetTime * 3f);
            bg.Fade(0f, skipAnimations ? 0f : slideTime).SetDelay(skipAnimations ? 0f : totalSlideTime + (offsetTime * 3f));

            //content offset production
            title.Move(title.cachedAnchoredPos + bgOffset, skipAnimations ? 0f : fadeTime);
            // Content drifts 20 units down (bgOffset) with the same stagger as the fades, while
            // the background moves 40 units up (bgOffset * -2) after 0.35 s.
            bar.Move(bar.cachedAnchoredPos + bgOffset, skipAnimations ? 0f : fadeTime).SetDelay(skipAnimations ? 0f : offsetTime * 1f);
            body.Move(body.cachedAnchoredPos + bgOffset, skipAnimations ? 0f : fadeTime).SetDelay(skipAnimations ? 0f : offsetTime * 2f);
            info.Move(info.cachedAnchoredPos + bgOffset, skipAnimations ? 0f : fadeTime).SetDelay(skipAnimations ? 0f : offsetTime * 3f);

            //BG just lags behind.  just an empty shell
            bg.Move(bg.cachedAnchoredPos + (bgOffset * -2f), skipAnimations ? 0f : fadeTime).SetDelay(skipAnimations ? 0f : totalSlideTime + (offsetTime * 3f));

            bar.Fill(0f, skipAnimations ? 0f : fillTime).SetDelay(skipAnimations ? 0f : totalSlideTime + (offsetTime * 1f));
            break;

          case ARChromeUI.ScanState.idle:
            // Idle dims everything to 0.7 alpha instead of hiding it, uses the hidden-style
            // stagger, and puts positions back to their cached values.
            title.Fade(0.7f, skipAnimations ? 0f : slideTime);
            bar.Fade(0.7f, skipAnimations ? 0f : slideTime).SetDelay(skipAnimations ? 0f : offsetTime * 1f);
            body.Fade(0.7f, skipAnimations ? 0f : slideTime).SetDelay(skipAnimations ? 0f : offsetTime * 2f);
            info.Fade(0.7f, skipAnimations ? 0f : slideTime).SetDelay(skipAnimations ? 0f : offsetTime * 3f);
            close.Fade(0.7f, skipAnimations ? 0f : slideTime).SetDelay(skipAnimations ? 0f : offsetTime * 3f);
            bg.Fade(0.7f, skipAnimations ? 0f : slideTime).SetDelay(skipAnimations ? 0f : totalSlideTime + (offsetTime * 3f));

            //content offset production
            title.Move(title.cachedAnchoredPos, skipAnimations ? 0f : fadeTime);
            bar.Move(bar.cachedAnchoredPos, skipAnimations ? 0f : fadeTime).SetDelay(skipAnimations ? 0f : offsetTime * 1f);
            body.Move(body.cachedAnchoredPos, skipAnimations ? 0f : fadeTime).SetDelay(skipAnimations ? 0f : offsetTime * 2f);
            info.Move(info.cachedAnchoredPos, skipAnimations ? 0f : fadeTime).SetDelay(skipAnimations ? 0f : offsetTime * 3f);
            bg.Move(bg.cachedAnchoredPos, skipAnimations ? 0f : fadeTime).SetDelay(skipAnimations ? 0f : totalSlideTime + (offsetTime * 3f));

            // The bar settles at 0.85 fill here, against 1 in animate and 0 in hidden.
            bar.Fill(0.85f, skipAnimations ? 0f : fillTime).SetDelay(skipAnimations ? 0f : totalSlideTime + (offsetTime * 1f));
            break;
        }
      }
    }
  }


  void Awake() {

  }



  void Update() {
    // Each frame the bar closes 20% of the gap to the title width: a 100-wide bar and a 200-wide
    // title give 120, then 136. The factor is not scaled by Time.deltaTime, so the speed depends
    // on the frame rate.
    Vector2 titleSize = titleText.bounds.size;
    Vector2 barSize = new Vector2(barImage.rectTransform.sizeDelta.x, barImage.rectTransform.sizeDelta.y);
    barImage.rectTransform.sizeDelta = new Vector2(Mathf.Lerp(barSize.x, titleSize.x, 0.2f), barSize.y);   
  }



  public override void Init() {

  }

  /// <summary>
  /// _close is not cleared here and keeps its wrapper.
  /// </summary>
  public override void Clean() {
    _title = null;
    _body = null;
    _info = null;
    _bg = null;
    _bar = null;
  }
}
