/*
 * At random intervals, puts a random number in front of the text the component started with, then
 * raises Refresh. Each call replaces the previous number instead of piling up.
 */
using UnityEngine;
using TMPro;

public class SimpleTextAppender : MonoBehaviour {

	public delegate void EventHandler();
	public event EventHandler Refresh;
	public TextMeshProUGUI text;
	string currentText;
	public int intToAppend = 1;
	public string textToAppend = "1";
	public int min = 1;
	public int max = 4;	
	public bool doIt = true;
	public Vector2 periodRange = new Vector2(1, 5);
	float period = 1.0f;
	float currentTime = 0;

	void Awake()
	{
		currentText = text.text;
		// Makes the first Update fire at once, because t is already at least 1.
		currentTime = period;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!doIt)
		{
			return;
		}

		currentTime += Time.deltaTime;
		float t = currentTime / period;
		if(t >= 1)
		{
			currentTime = 0;
			// The integer Range excludes max, so the defaults 1 and 4 give 1, 2 or 3.
			int rand = UnityEngine.Random.Range(min, max);
			SetTextToAppend(rand);	
			period = UnityEngine.Random.Range(periodRange.x, periodRange.y);
		}
	}

	public void SetTextToAppend(int intToAppend)
	{
	   this.intToAppend = intToAppend;
		textToAppend = intToAppend + "";
		// Builds on the text cached in Awake: with "abc", 3 gives "3abc".
		text.text = textToAppend + currentText;

		if(Refresh != null)
		{
			Refresh();
		}
	}
}
