/*
 * Unity UI for a sliding control panel with general and settings tabs, app info text, a
 * last-update label and a fading sync icon. DataBind sizes the inner panel to this UI and records
 * an open position one panel height down. Open and Close then tween the panel between that
 * position and the origin, and Escape toggles between them. Open also raises OnWillAppear, which
 * ControlPanelPageController uses to refresh the label.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using System;
using PELVENIX;


public class ControlPanelUI : UI
{
    public delegate void WillAppear();
	/// <summary>
	/// Raised by Open as the slide starts, not when it ends.
	/// </summary>
	public event WillAppear OnWillAppear;


    public GameObject omniPanel;
	public GameObject generalPanel;
	public GameObject settingsPanel;
	public Text screenSaverDurationText;
	public Text companyName;
	public Text productName;
	public Text versionNumber;
	public Text lastUpdated;
	public Button generalBtn;
	public Button settingsBtn;
	public Button showCursorBtn;
	public Button leftArrowBtn;
	public Button rightArrowBtn;
	public Button closeApplicationBtn;
	public Button cancelBtn;
	public Image checkImage;
	public Image syncImage;

    /// <summary>
    /// Target position for Open; it stays Vector2.zero until DataBind runs, so Open has no visible
    /// motion before then.
    /// </summary>
    Vector2 omniPanelStartPosition;
	bool isOpen;

	public override void Init()
	{
		settingsPanel.SetActive(false);
		companyName.text = Application.companyName;
		productName.text = Application.productName;
		versionNumber.text = Application.version;
	}

	/// <summary>
	/// Waits one frame before reading this UI's rect size, then puts the panel back at the origin
	/// and starts fading out the sync icon.
	/// </summary>
	public override IEnumerator DataBind(object d, bool animated)
	{
		yield return null;

		Vector2 panelSize = GetComponent<RectTransform>().rect.size;
		omniPanel.GetComponent<RectTransform>().sizeDelta = panelSize;
		omniPanelStartPosition = new Vector2(0f, -panelSize.y);

		omniPanel.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		HideSyncUI();
	}

	public override IEnumerator Hide(bool animated)
	{
		yield break;
	}

	protected override void Start()
    {
        base.Start();
    }

    protected override void Awake()
	{
		base.Awake();
	}

    /// <summary>
    /// Listeners are added on every enable and cleared on every disable, so re-enabling does not
    /// stack duplicate handlers. RemoveAllListeners clears only listeners added from code.
    /// </summary>
    void OnEnable()
	{
		cancelBtn.onClick.AddListener(HandleCancelClick);
		closeApplicationBtn.onClick.AddListener(HandleCloseApplicationClick);
		generalBtn.onClick.AddListener(HandleGeneralClick);
		settingsBtn.onClick.AddListener(HandleSettingsClick);
		showCursorBtn.onClick.AddListener(HandleShowCursorClick);
	}

    void OnDisable()
	{
		cancelBtn.onClick.RemoveAllListeners();
		closeApplicationBtn.onClick.RemoveAllListeners();
		generalBtn.onClick.RemoveAllListeners();
		settingsBtn.onClick.RemoveAllListeners();
		showCursorBtn.onClick.RemoveAllListeners();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (isOpen == true)
				Close();
			else
				Open();
		}
	}

	void HandleDoSwipe()
	{
		Open();
	}

	public void HandleCloseApplicationClick()
	{
		Application.Quit();
	}

	public void HandleCancelClick()
	{
		Close();
	}

	public void HandleGeneralClick()
	{
		generalPanel.SetActive(true);
		settingsPanel.SetActive(false);
	}

	public void HandleSettingsClick()
	{
		generalPanel.SetActive(false);
		settingsPanel.SetActive(true);
	}

	public void HandleShowCursorClick()
	{
		// IsActive is false while the image is disabled, so each click flips enabled.
		checkImage.enabled = !checkImage.IsActive();
	}

    public void Open()
    {
        isOpen = true;
        omniPanel.transform.GetComponent<RectTransform>().DOAnchorPos(omniPanelStartPosition, 0.5f).SetEase(Ease.OutExpo);

        if (OnWillAppear != null)
            OnWillAppear();

    }

    public void Close()
	{
		isOpen = false;
        omniPanel.transform.GetComponent<RectTransform>().DOAnchorPos(Vector2.zero, 0.5f).SetEase(Ease.OutExpo);
	}

	public void SetLastUpdateText(string value)
	{
		if (lastUpdated != null)
			lastUpdated.text = value;
	}

	/// <summary>
	/// Fades the sync icon's alpha to 1 over 0.25 seconds, or at once when immediate is true;
	/// HideSyncUI fades to 0 the same way.
	/// </summary>
	public void ShowSyncUI(bool immediate = false)
	{
		syncImage.DOFade(1f, immediate ? 0f : 0.25f);
	}

	public void HideSyncUI(bool immediate = false)
	{
		syncImage.DOFade(0f, immediate ? 0f : 0.25f);
	}

	private ControlPanelUIData VerifyDataType(object data)
	{
		if (data.GetType() != GetDataType())
			throw new Exception(GetType() + " expected an object of type " + GetDataType() + " from DataBind().");

		return data as ControlPanelUIData;
	}

	public override Type GetDataType()
	{
		return typeof(ControlPanelUIData);
	}

}
