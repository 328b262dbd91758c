/*
 * Routes attached transforms to the Attachable of the currently selected direction and shows that
 * direction's arrow sprite.
 */
using UnityEngine;
using UnityEngine.Events;

public class AttachableRedirector : Attachable {
	[System.Serializable]
	public class Direction  {
		public Sprite arrow;
		public Attachable attachingObject;
	}

	public SpriteRenderer arrowRenderer;

	public int currentDirection;
	public Direction[] directions;

	/// <summary>
	/// Shows the arrow for the starting index.
	/// </summary>
	void Awake() {
		SetDirection(currentDirection);
	}

	public override void Attach(Transform obj) {
		directions[currentDirection].attachingObject.Attach(obj);
	}

	/// <summary>
	/// Cycles to the next direction and wraps, so with three directions index 2 goes back to 0.
	/// </summary>
	public void ToggleDirection() {
		currentDirection++;
		if (currentDirection >= directions.Length)
			currentDirection = 0;
		SetDirection(currentDirection);
	}

	public void SetDirection(int directionIndex) {
		currentDirection = directionIndex;
		if (arrowRenderer != null)
			arrowRenderer.sprite = directions[currentDirection].arrow;
	}
}
