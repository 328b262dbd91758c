/*
 * Shows a countdown that starts at 100 seconds in two text meshes. Keypad plus adds a minute and
 * keypad minus takes off ten seconds, never going below zero.
 */
using UnityEngine;
using System;

public class CountdownTimer : MonoBehaviour 
{

	public TextMesh showStartsText;
	public TextMesh timerText;

	float secondsLeft = 100;

	void Start ()
	{
	}

	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.KeypadPlus))
		{
			secondsLeft += 60;
			showStartsText.text = "The show starts in";
		}

		if(Input.GetKeyDown(KeyCode.KeypadMinus))
		{
			secondsLeft = Mathf.Max(secondsLeft - 10, 0f);
		}

		if(secondsLeft < 0)
		{
			return;
		}

		secondsLeft -= Time.deltaTime;
		TimeSpan time = TimeSpan.FromSeconds(secondsLeft);
		// Only the minutes and seconds components are shown, so 100 seconds reads 01m, 40s.
		string niceTime = string.Format("{0:D2}m, {1:D2}s",  time.Minutes, time.Seconds);
		timerText.text = niceTime;



		if(secondsLeft < 0)
		{
			showStartsText.text = "Show starts";
			timerText.text = "any time now!!!";
		}
	}

}
