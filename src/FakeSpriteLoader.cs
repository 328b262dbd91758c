/*
 * Hides or reveals the scene's sprites a batch per frame, in order of distance from a point.
 * HideSprites with a level name loads that scene once the last batch is hidden. Each call rebuilds
 * the sprite list, and the static instance gives other code access. With debug shortcuts on,
 * Ctrl+H hides everything at once and Ctrl+J reveals from the main camera's position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FakeSpriteLoader : MonoBehaviour 
{
	public static FakeSpriteLoader instance;

	List<SpriteRenderer> allSprites;

	string levelToLoad = "";

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		if(Sett.ings.enableDebugShortkeys)
		{
			if(Input.GetKey(KeyCode.LeftControl))
			{
				if(Input.GetKeyDown(KeyCode.H))
				{
					StopAllCoroutines();
					HideSprites();
				}
				if(Input.GetKeyDown(KeyCode.J))
				{
					StopAllCoroutines();
					ShowSprites(Camera.main.transform.position);
				}
			}
		}
	}

	void GetAllSprites()
	{
		allSprites = new List<SpriteRenderer>(FindObjectsOfType<SpriteRenderer>());
		for(int i=allSprites.Count-1; i>=0; i--)
		{
			// Layer 5 is Unity's built-in UI layer. Sprites on it, and those on a sorting layer
			// after the fifth, are left alone.
			if(allSprites[i].gameObject.layer == 5 || SortingLayer.GetLayerValueFromID(allSprites[i].sortingLayerID) > 4)
			{
				allSprites.RemoveAt(i);
			}
		}
	}

	public void HideSprites(Vector2 endPoint, string levelToLoad = "")
	{
		GetAllSprites();
		allSprites.Sort(
			(s1, s2 ) => ((Vector2)s1.transform.position - endPoint).sqrMagnitude.CompareTo(((Vector2)s2.transform.position - endPoint).sqrMagnitude)
		);
		// Sorting by squared distance and then reversing puts the farthest sprites first, so the
		// hiding closes in on endPoint.
		allSprites.Reverse();
		this.levelToLoad = levelToLoad;
		StartCoroutine("HideSpritesGrowing");
	}

	public void HideSprites()
	{
		GetAllSprites();
		for(int i=0;i<allSprites.Count;i++)
		{
			allSprites[i].enabled = false;
		}
	}

	public void ShowSprites(Vector2 startingPoint)
	{
		GetAllSprites();
		allSprites.Sort(
			(s1, s2 ) => ((Vector2)s1.transform.position - startingPoint).sqrMagnitude.CompareTo(((Vector2)s2.transform.position - startingPoint).sqrMagnitude)
		);
		// Nearest sprites come first, so the reveal spreads outward from startingPoint ten sprites
		// per step.
		StartCoroutine("ShowSpritesGrowing");
	}

	IEnumerator HideSpritesGrowing()
	{
		// At twenty per frame, 100 sprites disappear over five frames before any level load.
		int spritesPerTick = 20;
		for(int i=0; i<allSprites.Count; i+=spritesPerTick)
		{
			for(int j=0; i+j<allSprites.Count && j<spritesPerTick; j++)
			{
				allSprites[i+j].enabled = false;
			}
			yield return new WaitForEndOfFrame();
		}
		if(levelToLoad != "")
		{
			LevelManager.LoadScene(levelToLoad);
			levelToLoad = "";
		}
	}

	IEnumerator ShowSpritesGrowing()
	{
		int spritesPerTick = 10;
		for(int i=0; i<allSprites.Count; i+=spritesPerTick)
		{
			for(int j=0; i+j<allSprites.Count && j<spritesPerTick; j++)
			{
				allSprites[i+j].enabled = true;
			}
			yield return new WaitForSeconds(0);
		}
	}

}
