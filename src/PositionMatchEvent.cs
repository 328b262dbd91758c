/*
 * Every 11 frames, removes each tracked transform that lies within 0.1 units of its target point
 * and fires onEachPositionMatch for it. Once the list is empty, it fires onAllPositionsMatch and
 * disables itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class PositionMatchEvent : ValueBehaviour {
	public List<Positions> transforms = new List<Positions>();

	[System.Serializable]
	public class Positions {
		public Transform transform;
		public Vector2 matchPosition;
	}

	public UnityEvent onEachPositionMatch;
	[FormerlySerializedAs("onPositionMatch")]
	public UnityEvent onAllPositionsMatch;

	private int frameCounter;

	void Start () {
		//Make all position checks run at random spots
		frameCounter += Random.Range(0,10);
	}

	void Update () {
		//every 10 frame
		if (frameCounter < 10) {
			frameCounter++;
			return;
		}
		frameCounter = 0;

		for(int i = transforms.Count - 1; i >= 0; i--) {
			if (Vector2.Distance(transforms[i].transform.position, transforms[i].matchPosition) < 0.1f) {
				transforms.RemoveAt(i);
				onEachPositionMatch.Invoke();
			}
		}
		if (transforms.Count == 0) {
			onAllPositionsMatch.Invoke();
			this.enabled = false;
		}
	}
}
