/*
 * Types and erases text one character at a time. Update accumulates time, and each time time
 * multiplied by keyClockSpeed reaches 1, Tick moves the visible prefix of fullText by one.
 * SwapFullText erases fast down to empty, then swaps in the new text and types it at the stored
 * speed.
 */
using UnityEngine;
using TMPro;

public class SimpleTextTypingUnTyping : MonoBehaviour {
	
	public delegate void DoneTypingTextHandler();
	public event DoneTypingTextHandler Done;

	public enum Mode
	{
	    none,
	    back,
	    forward
	}
	public TextMeshProUGUI text;
	public string fullText;
	string newFullText;
	float newClockSpeed = 0;
	int currentNumOfExposedChars = 0;
	public Mode currentMode = Mode.none;
	/// <summary>
	/// Speed 0 halts Update entirely; forward mode sets it when typing completes.
	/// </summary>
	float keyClockSpeed = 0.7f; //chars per second
	float keyClockTime = 0;
	public bool watchForSwapTextOnBack = false;

	void Awake()
	{
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(keyClockSpeed == 0)
		{
			return;
		}

		float speedMod = 1;
		if(currentMode == Mode.forward)
		{
			// This jitter makes forward typing irregular; at the default 0.7 a character takes
			// 1.43 to 2.86 seconds.
			speedMod = UnityEngine.Random.Range(0.5f, 1.0f);
		}
		keyClockTime += Time.deltaTime * speedMod;
		float keyClockStep = keyClockTime * keyClockSpeed;
		if(keyClockStep >= 1)
		{
			// At most one character per frame, so very high speeds are capped by the frame rate.
			Tick();
			keyClockTime = 0;

			if(watchForSwapTextOnBack)
			{
				// The check follows Tick, so the swap happens on the same frame the text becomes
				// empty.
				if(currentNumOfExposedChars == 0)
				{
					fullText = newFullText;
					currentMode = Mode.forward;
					SetClockSpeed(newClockSpeed);
					watchForSwapTextOnBack = false;
				}
			}

		}
	}

	public void Tick()
	{
		switch(currentMode)
		{
			case Mode.back:
				currentNumOfExposedChars--;
		    break;
		    case Mode.forward:
				currentNumOfExposedChars++;
		    break;
		}

		// Keeps the count within the text, so extra ticks at either end do nothing.
		currentNumOfExposedChars = Mathf.Clamp(currentNumOfExposedChars, 0, fullText.Length);
		text.text = fullText.Substring(0, currentNumOfExposedChars);

		// Done fires whenever the whole text is shown; in none mode it fires on every tick, and
		// empty text counts as complete.
		if(currentNumOfExposedChars == fullText.Length)
		{
			if(currentMode == Mode.forward)
			{
				//lock in
				SetClockSpeed(0);
			}

			if(Done != null)
			{
				Done();
			}
		}
	}

    public void SetClockSpeed(float speed)
   {
	   keyClockTime = 0;
		keyClockSpeed = speed;
   }

	public void SetMode(Mode mode)
	{
		keyClockTime = 0;
		currentMode = mode;
	}

	public void SwapFullText(string newFullText, float newClockSpeed)
	{
		this.newFullText = newFullText;
		watchForSwapTextOnBack = true;
		currentMode = Mode.back;
	   	// Resets the clock; newClockSpeed is applied only once erasing reaches empty.
	   	SetClockSpeed(40);
	   	this.newClockSpeed = newClockSpeed;
	}
}
