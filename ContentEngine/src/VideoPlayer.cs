using UnityEngine;
using UnityEngine.UI;
using RenderHeads.Media.AVProVideo;
using ContentEngine.App;
using ContentEngine.Core;

/// <summary>
/// Holds references to an AVPro media player and its uGUI display, and adds no behaviour of its
/// own.
/// </summary>
public class VideoPlayer : MonoBehaviour {
	public RenderHeads.Media.AVProVideo.MediaPlayer avproMovie;
	public RenderHeads.Media.AVProVideo.DisplayUGUI avproGui;
		

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
