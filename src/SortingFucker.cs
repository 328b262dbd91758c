/*
 * Debug toggle on Ctrl+S that sets every SpriteRenderer's sorting order to zero while recording
 * the old orders, and restores them on the next press.
 */
using UnityEngine;
using System.Collections.Generic;

public class SortingFucker : MonoBehaviour 
{
	/// <summary>
	/// Holds the orders recorded when flattening. It is emptied on restore, so the next flatten
	/// starts fresh and Add meets no duplicate key.
	/// </summary>
	Dictionary<SpriteRenderer, int> sortedObjects = new Dictionary<SpriteRenderer, int>();
	bool sortFucked;

	void Start () 
	{
	}

	void Update () 
	{
		if(Sett.ings.enableDebugShortkeys)
		{

			if(Input.GetKey(KeyCode.LeftControl))
			{
				if(Input.GetKeyDown(KeyCode.S))
				{
					ToggleEverythingSorted();
				}
			}
		}
	}

	void ToggleEverythingSorted()
	{
		SpriteRenderer[] everything = FindObjectsOfType<SpriteRenderer>();

		if(sortFucked)
		{
			for(int i=0;i<everything.Length;i++)
			{
				// A renderer created since flattening has no entry and keeps its order.
				int order;
				if(sortedObjects.TryGetValue(everything[i], out order))
				{
					everything[i].sortingOrder = order;
				}
			}
			sortedObjects.Clear();
			sortFucked = false;
		}
		else
		{
			for(int i=0;i<everything.Length;i++)
			{
				sortedObjects.Add(everything[i], everything[i].sortingOrder);
				everything[i].sortingOrder = 0;
			}
			sortFucked = true;
		}
	}
}
