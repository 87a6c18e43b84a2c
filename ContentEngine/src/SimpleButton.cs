/*
 * A UI button that raises Click on pointer down, not on release, and only while clickable. It can
 * be bound to a hotspot item whose localized button title becomes its label. Start copies the
 * label into message. cachedStartPosition is a write-once slot: reading it before the first write
 * logs a message and returns Vector2.zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using ContentEngine.Core.References;
using ContentEngine.Unity;
using Client.Data;
using TMPro;

public class SimpleButton : MonoBehaviour, IPointerDownHandler {


  public delegate void ClickHandler(SimpleButton button);
  public event ClickHandler Click;

  public bool clickable = true;
  public Image image;
  public TextMeshProUGUI text;

  public string message;
  public ScalarReference<ARHotspotItem> hotspotItem;

  public Tweener tweener_fade_image;
  public Tweener tweener_move_image;
  public Tweener tweener_fade_text;
  public Tweener tweener_move_text;

  Vector2 _cachedStartPosition = Vector2.zero;
  bool cachedStartPositionHasBeenInit;
  public Vector2 cachedStartPosition {
    get {
      if (!cachedStartPositionHasBeenInit) Debug.Log("cachedStartPositionHasBeenInit has NOT been init dummy!");
      return _cachedStartPosition;
    }
    set {
      // The first write is kept; any later write only logs a message.
      if (!cachedStartPositionHasBeenInit) {
          _cachedStartPosition = value;
      } else {
        Debug.Log("cachedStartPositionHasBeenInit has ALREADY been init dummy!  You can only init once!  This prevents drifting issue.");
      }
      // The flag is set after either branch, so the first write locks the value even if it is
      // zero.
      cachedStartPositionHasBeenInit = true;
    }
  }

  void Start () {
    message = text.text;
  }

  void Update () {
    
  }


  public void OnPointerDown(PointerEventData eventData) {
    // Click goes out only while clickable.
    if (clickable && Click != null) Click(this);
  }





  public void DataBind(ScalarReference<ARHotspotItem> hotspotItem) {
    this.hotspotItem = hotspotItem;
    // message is only set in Start, so it matches this title only if DataBind runs before Start.
    text.text = hotspotItem.Get().buttonTitle.Get().GetLocalizedString();
  }

}
