/*
 * Shows a status word (SEARCHING, SCANNING or FOUND, by scan state) followed by a row of 0 to 3
 * dots that changes every half second. Only the word text is faded. The setter picks the word and
 * the fade, and sets the timer so the next Update writes the text at once. Hidden clears both
 * texts, and Update then stops ticking.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using System.Text;

public class ScanningTextAnimation : AnimationBase {
  float period = 0.5f;
  string currentWord = "IAMAWARE";
  public TextMeshProUGUI text;
  public TextMeshProUGUI textDots;
  StringBuilder sb;
  Tweener tweener_fade;
  int periodCount;

  public override IdleUI.ScanState currentScanState {
    get {
      return _currentScanState;
    }
    set {
      if (_currentScanState == value) return; {
        _currentScanState = value;

        if (tweener_fade != null) tweener_fade.Kill();
        
        // Setting currentTime to period makes progress reach 1 on the next frame, so the new word
        // appears without a half-second wait.
        currentTime = period;

        switch (currentScanState) {
          case IdleUI.ScanState.idle:
            currentWord = "SEARCHING";
            tweener_fade = text.DOFade(1f, skipAnimations ? 0f : 1f);
            break;

          case IdleUI.ScanState.scanning:
            currentWord = "SCANNING";
            tweener_fade = text.DOFade(1f, skipAnimations ? 0f : 1f);
            break;

          case IdleUI.ScanState.found:
            currentWord = "FOUND";
            tweener_fade = text.DOFade(1f, skipAnimations ? 0f : 1f);
            break;

          case IdleUI.ScanState.hidden:
            text.text = string.Empty;
            textDots.text = string.Empty;
            tweener_fade = text.DOFade(0f, skipAnimations ? 0f : 1f);
            break;
        }
      }
    }
  }

	

	void Start () {


	}



  float currentTime;
	void Update () {
    // Early return keeps the texts that hidden cleared empty until the state changes.
    if (currentScanState == IdleUI.ScanState.hidden) return;

    currentTime += Time.deltaTime;
    var currentProgress = currentTime / period;
    if (currentProgress >= 1f) {
      currentTime = 0f;
      ++periodCount;
      // periodCount cycles 1, 2, 3, 0, giving ".", "..", "..." and then no dots.
      if (periodCount >= 4) periodCount = 0;

      text.text = currentWord;

			sb = new StringBuilder();
      for (int i = 0; i < periodCount; ++i) {
				sb.Append(".");
      }
      textDots.text = sb.ToString();
    }
  }
}
