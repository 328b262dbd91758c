/*
 * Advances a walker through the segments of a MultiLinePath in list order, and wraps from the last
 * segment back to the first.
 */
using UnityEngine;

public class CharacterWalkerMultipath : CharacterWalker {
	public MultiLinePath multiLinePath;

	void Start () {
		if (multiLinePath == null) {
			Debug.LogWarning("This Multipath walker doesn't have a Multipath!", gameObject);
		}
	}

	protected override void OnPathEnd () {
		if (path != multiLinePath.linePaths[multiLinePath.linePaths.Count - 1]) {
			for (int i = 0; i < multiLinePath.linePaths.Count;i++) {
				if (path == multiLinePath.linePaths[i]) {
					path = multiLinePath.linePaths[i+1];
					break;
				}
			}
		}
		//back to the start
		else {
			path = multiLinePath.linePaths [0];
			// Adds the summed lowerToHigher of every segment to the walker's position; for
			// example, segments (1,0) and (0,1) shift it by (1,1).
			Vector3 totalDistance = Vector3.zero;
			for (int i = 0; i < multiLinePath.linePaths.Count; i++) {
				totalDistance += multiLinePath.linePaths [i].lowerToHigher;
			}
			transform.position += totalDistance;
		}
		walkAfterEndInvoke = true;
	}
}
