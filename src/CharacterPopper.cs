/*
 * Debug tool that hides every Character at Start and brings them back with the keypad: 0 hides
 * all, 1 shows one random character, and 2 and 3 reveal all remaining ones at one or four per
 * frame, each with an appear sound. Two lists split the managed characters into shown and hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniatureTools;

public class CharacterPopper : MonoBehaviour 
{

	public Sound appearSound;

	List<Character> shown = new List<Character>();
	List<Character> hidden = new List<Character>();

	void Start () 
	{
		// FindObjectsOfType finds only active objects, so characters that are already inactive
		// here are never managed.
		Character[] allCharacters = FindObjectsOfType<Character>();
		for(int i=0;i<allCharacters.Length;i++)
		{
			hidden.Add(allCharacters[i]);
			allCharacters[i].gameObject.SetActive(false);
		}
	}

	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Keypad0))
		{
			HideAll();
		}
		if(Input.GetKeyDown(KeyCode.Keypad1))
		{
			ShowOne();
		}
		if(Input.GetKeyDown(KeyCode.Keypad2))
		{
			ShowAllAtSpeed(1);
		}
		if(Input.GetKeyDown(KeyCode.Keypad3))
		{
			ShowAllAtSpeed(4);
		}
	}

	void HideAll()
	{
		// Stops a running reveal so it cannot show characters again after this.
		StopAllCoroutines();
		for(int i=shown.Count-1;i>=0;i--)
		{
			hidden.Add(shown[i]);
			shown[i].gameObject.SetActive(false);
			shown.RemoveAt(i);
		}
	}

	void ShowOne()
	{
		// Shuffling and then taking index 0 picks a random character, if any is hidden.
		if(hidden.Count == 0)
		{
			return;
		}
		ListTools.Shuffle(hidden);
		shown.Add(hidden[0]);
		Show(hidden[0]);
		hidden.RemoveAt(0);
	}

	void ShowAllAtSpeed(int amountPerFrame)
	{
		ListTools.Shuffle(hidden);
		StopAllCoroutines();
		StartCoroutine(ShowAllCharacters(amountPerFrame));
	}

	IEnumerator ShowAllCharacters(int amountPerFrame)
	{
		int currentFrame = 0;
		for(int i=hidden.Count-1;i>=0;i--)
		{
			shown.Add(hidden[i]);
			Show(hidden[i]);
			hidden.RemoveAt(i);

			currentFrame ++;

			// For example, 10 hidden characters at speed 4 pause after the 4th and the 8th and
			// finish within three frames.
			if(currentFrame >= amountPerFrame)
			{
				yield return new WaitForSeconds(Time.deltaTime);
				currentFrame = 0;
			}
		}
	}

	void Show(Character c)
	{
		c.gameObject.SetActive(true);
	
		// This starts the animation and forces a recalculation of everything
		c.PlayAnimation(c.currentAnimation, -1);

		SoundManager.PlayInterfaceSound(appearSound);
	}

}
