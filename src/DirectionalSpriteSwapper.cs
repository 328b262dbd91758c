/*
 * Shows the sprite entry whose direction is closest in angle to the movement reported by a
 * VehicleMultiLinePath or, if there is none, a VehicleBezier on the same object, and applies that
 * entry's flipX. It runs once in Start and again whenever UpdateDirection is called.
 */
using UnityEngine;
using MiniatureTools;

/// <summary>
/// Changes the sprite facing based on movement
/// </summary>
public class DirectionalSpriteSwapper : MonoBehaviour {
	[System.Serializable]
	public class DirectionalSprite {
		public Vector2 direction = Vector2.zero;
		public Sprite sprite;
		public bool flipX;	
	}

	private VehicleMultiLinePath vehicleMultiLine;
	private VehicleBezier vehicleBezier;	

	public SpriteRenderer spriteRenderer;
	public DirectionalSprite[] sprites;

	void Awake () {
		vehicleMultiLine = GetComponent<VehicleMultiLinePath> ();
		vehicleBezier = GetComponent<VehicleBezier> ();
	}

	void Start () {
		UpdateDirection();
	}

	/// <summary>
	/// Updates the sprite based on the direction
	/// </summary>
	public void UpdateDirection () {
		if (sprites.Length == 0) {
			Debug.Log("No sprite directions!", gameObject);
			return;
		}
		Vector2 moveDir = Vector2.zero;
		if (vehicleMultiLine != null) {
			moveDir = vehicleMultiLine.GetMoveDirection ();
		}
		else if (vehicleBezier != null) {
			moveDir = vehicleBezier.GetMoveDirection ();
		}
		float angleDif = 360f;
		int index = -1;
		// The move angle is shifted by 180 degrees before the comparison, so an entry matches a
		// movement whose angle is 180 degrees away from the entry's own.
		float angle = MathVector.ToAngle(moveDir) - 180f;
		// Mathf.DeltaAngle wraps the difference into -180..180, so 350 and 10 degrees count as 20
		// apart. The strict comparison keeps the first entry when two differences tie.
		for (int i = 0; i < sprites.Length; i++) {
			float deltaAngle = Mathf.Abs(Mathf.DeltaAngle(angle, MathVector.ToAngle(sprites[i].direction)));
			if (deltaAngle < angleDif) {
				angleDif = deltaAngle;
				index = i;
			}
		}
		spriteRenderer.sprite = sprites  [index].sprite;
		spriteRenderer.flipX = sprites [index].flipX;
	}
}
