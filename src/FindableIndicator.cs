/*
 * Debug toggle on Ctrl+T that places an indicator copy on each Findable target, made to follow it
 * through PositionFollow, and removes them all on the next press.
 */
using UnityEngine;

public class FindableIndicator : MonoBehaviour 
{

	public GameObject indicator;

	GameObject[] indicators;

	void Update () 
	{
		if(Sett.ings && Sett.ings.enableDebugShortkeys)
		{
			if(Input.GetKey(KeyCode.LeftControl))
			{
				if(Input.GetKeyDown(KeyCode.T))
				{
					if(indicators == null || indicators.Length == 0)
					{
						CreateIndicatorsAtFindables();
					}
					else
					{
						// A destroyed first indicator compares equal to null, so the set is
						// rebuilt instead of toggled off.
						if(indicators[0] == null)
						{
							DestroyIndicators();
							CreateIndicatorsAtFindables();
						}
						else
						{
							DestroyIndicators();
						}
					}
				}
			}
		}
	}

	void CreateIndicatorsAtFindables()
	{
		indicators = new GameObject[Findable.targets.Count];
		for(int i=0; i<Findable.targets.Count;i++)
		{
			indicators[i] = Instantiate(indicator, Findable.targets[i].transform.position, Quaternion.identity);
			indicators[i].GetComponent<PositionFollow>().meFollowObject = Findable.targets[i].transform;
		}
	}

	void DestroyIndicators()
	{
		foreach(GameObject item in indicators)
		{
			if(item != null)
			{
				Destroy(item);
			}
		}
		// An empty array makes the next press create a fresh set.
		indicators = new GameObject[0];
	}
}
