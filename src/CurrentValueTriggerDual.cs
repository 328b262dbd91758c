/*
 * Lets a value in either of two inclusive ranges fire the one-shot trigger; with the defaults,
 * both 0.8 and -0.8 qualify.
 */
using UnityEngine;

public class CurrentValueTriggerDual : CurrentValueTrigger {
	[MinMax( -1f, 1f )]
	public Vector2 valueRange2 = new Vector2(-1f,-0.75f);

	public override bool IsInRange (float val) {
		return (val >= valueRange.x && val <= valueRange.y || val >= valueRange2.x && val <= valueRange2.y);
	}
}
