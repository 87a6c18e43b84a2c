/*
 * Plays one VideoAsset in a UI panel that fills its parent and reports playback start and end
 * through OnVideoEvent. Init finds the child MediaPlayer and DisplayUGUI, so it must run before
 * DataBind. DataBind opens the asset's path, shows its preview image as the default texture and
 * listens for player events. The event handler starts playback once the video is ready.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using RenderHeads.Media.AVProVideo;
using UnityEngine.UI;
using ContentEngine.Core.Assets;
using System.Collections;
using ContentEngine.Unity;

public class VideoUIData
{
	public VideoAsset video;
}

public class VideoUI : UI
{
	private MediaPlayer avproMovie;
	private DisplayUGUI avproGui;

    public event System.Action<bool> OnVideoEvent;
	public System.Action Click;

	public Button button;

	public override void Init()
	{
		avproMovie = GetComponentInChildren<MediaPlayer>();
		avproGui = GetComponentInChildren<DisplayUGUI>();
	}

	public override IEnumerator DataBind(object d, bool animated)
	{
		VideoUIData data = VerifyDataType(d);

		transform.SetParent(transform);
		GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		VideoAsset videoAsset = data.video;
		
		// With no asset, a null path is passed to the player.
		string path = videoAsset != null ? videoAsset.GetPath() : null;
		
		// The preview is set only when the asset, its image reference and the loaded image all
		// exist.
		if (videoAsset != null && videoAsset.PreviewImage != null && videoAsset.PreviewImage.Get() != null)
		{
			avproGui._defaultTexture = videoAsset.PreviewImage.Get().GetTexture();
		}
		
		avproMovie.OpenVideoFromFile(
		    MediaPlayer.FileLocation.AbsolutePathOrURL,
		    path,
		    true
		);
		
		// Looping is turned off, so FinishedPlaying is reached and reports false.
		avproMovie.Control.SetLooping(false);
		// Removed first, so a UI bound again handles each event once.
		avproMovie.Events.RemoveListener(OnMediaPlayerEvent);
		avproMovie.Events.AddListener(OnMediaPlayerEvent);
		        
		RectTransform rt = GetComponent<RectTransform>();
		rt.localPosition = Vector3.zero;
		// Anchors 0 to 1 with a zero size delta stretch the panel over its whole parent.
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.sizeDelta = Vector2.zero;
		rt.localScale = Vector2.one;
		
		yield break;
	}

	private void OnMediaPlayerEvent(MediaPlayer p, MediaPlayerEvent.EventType et, ErrorCode ec)
    {
        switch (et)
        {
            case MediaPlayerEvent.EventType.ReadyToPlay:
                // Playback starts here, and subscribers get true once the video is ready.
                p.Control.Play();
                if(OnVideoEvent != null)
                    OnVideoEvent(true);
                break;
            case MediaPlayerEvent.EventType.Started:
                break;
            case MediaPlayerEvent.EventType.FirstFrameReady:
                break;
            case MediaPlayerEvent.EventType.MetaDataReady:
                break;
            case MediaPlayerEvent.EventType.FinishedPlaying:
                // Subscribers get false when playback reaches the end.
                if(OnVideoEvent != null)
                    OnVideoEvent(false);
                break;
        }
    }

	public override IEnumerator Hide(bool animated)
	{
		yield break;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	void Update()
	{	
	}

	public void HandleButtonClick()
	{
		if (Click != null)
		{
			Click();
		}
	}

	private VideoUIData VerifyDataType(object data)
	{
		if (data.GetType() != GetDataType())
		{
			throw new Exception(GetType().ToString()+" expected an object of type "+GetDataType().ToString()+" from DataBind().");
		}
		return (VideoUIData)data;
	}

	public override Type GetDataType()
	{
		return typeof(VideoUIData);
	}


}
