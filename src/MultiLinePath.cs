/*
 * Holds an ordered list of LinePath segments and applies or restores a shared speed multiplier
 * across them.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiLinePath : MonoBehaviour {
	public List<LinePath> linePaths;

	public void SetSpeedMultiplier (float speedMultiplier) {
		for (int i = 0; i < linePaths.Count; i++) {
			linePaths[i].SetSpeedMultiplier(speedMultiplier);
		}
	}
	public void ResetSpeedMultiplier () {
		for (int i = 0; i < linePaths.Count; i++) {
			linePaths[i].ResetSpeedMultiplier();
		}
	}
}
