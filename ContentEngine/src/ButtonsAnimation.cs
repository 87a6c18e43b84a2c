/*
 * Animates the SimpleButtons under buttonsRoot through ARChromeUI scan states. The buttons list is
 * built on demand: each button gets Button_Click subscribed and its starting anchored position
 * recorded, and a click replays a short drop-and-return bounce to that position. Setting the state
 * kills running tweens. Idle and animate then fade buttons in and slide them home with a per-index
 * stagger, while hidden disables clicks, fades them out and slides them 100 units left. Clean
 * unsubscribes and drops the list so the next access rebuilds it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class ButtonsAnimation : AnimationBase2
{

    /// <summary>
    /// Stagger per button index, in seconds. Example: the button at index 3 waits 0.15 s before its
    /// tweens start.
    /// </summary>
    private float delay = 0.05f;
    public GameObject buttonsRoot;

    private List<SimpleButton> _buttons;
    public List<SimpleButton> buttons
    {
        get
        {
            // Collects only the buttons active under buttonsRoot when the list is first read.
            // Their positions become the home that clicks and state changes return to, so this
            // must run while the buttons sit at rest.
            if (_buttons == null)
            {
                _buttons = new List<SimpleButton>();
                foreach (var btn in buttonsRoot.GetComponentsInChildren<SimpleButton>())
                {
                    _buttons.Add(btn);
                    btn.Click += Button_Click;
                    btn.cachedStartPosition = btn.image.rectTransform.anchoredPosition;
                }
            }
            return _buttons;
        }
        set
        {
            _buttons = value;
        }
    }

    private void Button_Click(SimpleButton button)
    {
        // Killing first lets a repeated click restart the bounce. The button drops 15 units below
        // its recorded start and eases back over 0.35 s.
        button.GetComponent<RectTransform>().DOKill();
        button.GetComponent<RectTransform>().anchoredPosition = new Vector2(button.cachedStartPosition.x, button.cachedStartPosition.y - 15);
        button.GetComponent<RectTransform>().DOAnchorPos(button.cachedStartPosition, 0.35f).SetEase(Ease.OutQuad);
    }

    public override ARChromeUI.ScanState currentScanState
    {
        get
        {
            return _currentScanState;
        }
        set
        {
            if (_currentScanState == value)
            {
                return;
            }

            _currentScanState = value;

            // Reading buttons here builds the list if needed. Killing the image, rect transform
            // and text tweens, plus the stored text fade, lets the switch start from the current
            // values.
            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].image.DOKill();
                buttons[i].image.rectTransform.DOKill();

                buttons[i].text.DOKill();
                if (buttons[i].tweener_fade_text != null)
                {
                    buttons[i].tweener_fade_text.Kill();
                }
            }

            switch (value)
            {
                case ARChromeUI.ScanState.idle:
                case ARChromeUI.ScanState.animate:
                    for (int i = 0; i < buttons.Count; i++)
                    {
                        buttons[i].clickable = true;

                        buttons[i].image.DOFade(1f, skipAnimations ? 0f : 0.6f).SetDelay(skipAnimations ? 0f : delay * i);
                        // The text fade tween is kept on the button so the next state change can
                        // kill it.
                        buttons[i].tweener_fade_text = Fade(buttons[i].text, 1f, skipAnimations ? 0f : 0.6f).SetDelay(skipAnimations ? 0f : delay * i);
                        buttons[i].image.rectTransform.DOAnchorPosX(buttons[i].cachedStartPosition.x, skipAnimations ? 0f : 0.4f).SetDelay(skipAnimations ? 0f : delay * i);
                    }
                    break;

                // Clicks are disabled at once, and hiding runs without the stagger used when
                // showing.
                case ARChromeUI.ScanState.hidden:
                    for (int i = 0; i < buttons.Count; i++)
                    {
                        buttons[i].clickable = false;
                        buttons[i].image.DOFade(0f, skipAnimations ? 0f : 0.5f);
                        buttons[i].tweener_fade_text = Fade(buttons[i].text, 0f, skipAnimations ? 0f : 0.5f);
                        buttons[i].image.rectTransform.DOAnchorPosX(buttons[i].cachedStartPosition.x - 100, skipAnimations ? 0f : 0.8f);
                    }
                    break;
            }
        }
    }

    public override void Init()
    {
    }

    public override void Clean()
    {
        // Unsubscribing avoids a second handler on each button after the list is rebuilt; setting
        // the list to null makes the next access rescan buttonsRoot.
        foreach (var btn in buttons)
        {
            btn.Click -= Button_Click;
        }
        buttons.Clear();
        buttons = null;
    }
}
