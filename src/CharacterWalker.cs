using UnityEngine;

/// <summary>
/// Walks its transform along a LinePath. The sign of speed picks the direction: positive goes
/// toward the path's higher point. At a path end it turns around, unless OnPathEnd stopped it or
/// gave it a new path and set walkAfterEndInvoke.
/// </summary>
public class CharacterWalker : MonoBehaviour {
	public LinePath path;
	public float speed = 1f;
	/// <summary>
	/// Set during or after OnPathEnd when a new path is ready: the walker keeps walking instead of
	/// turning around. Cleared when the next path end is reached.
	/// </summary>
	[System.NonSerialized]
	public bool walkAfterEndInvoke;
	[Header("Optional:")]
	public string walkAnimation = "";
	public string idleAnimation = "";
	// Items carried by the walker, kept in front of it after every sort.
	public SpriteRenderer[] carriedRenderers = new SpriteRenderer[0];

	private bool isWalking = true;

	private Character character;
	private Animator animator;
	private float startScaleSign;
	private float startDirectionX;
	private bool animationPending = true;

	// Protected so the subclasses, which declare their own Start, still get these messages.
	protected void Awake () {
		character = GetComponent<Character>();
		animator = GetComponent<Animator>();
		startScaleSign = Mathf.Sign(transform.localScale.x);
	}

	protected void Update () {
		// The first refresh waits for the first frame, once the paths have run their Awake.
		if (animationPending) {
			animationPending = false;
			UpdateAnimation();
		}
		if (!isWalking || path == null) {
			return;
		}
		Vector3 position = transform.position;
		bool reachedEnd = path.GetNextPosition(ref position, speed);
		transform.position = position;
		if (reachedEnd) {
			walkAfterEndInvoke = false;
			OnPathEnd();
			if (walkAfterEndInvoke) {
				walkAfterEndInvoke = false;
				UpdateAnimation();
			}
		}
	}

	/// <summary>
	/// Turns around on the same path, unless a new path was set or the walker was stopped.
	/// </summary>
	protected virtual void OnPathEnd () {
		if (walkAfterEndInvoke || !isWalking) {
			return;
		}
		speed = -speed;
		UpdateAnimation();
	}

	public void StartWalking () {
		isWalking = true;
		UpdateAnimation();
	}

	public void StopWalking () {
		isWalking = false;
		UpdateAnimation();
	}

	/// <summary>
	/// Faces the walking direction on horizontal paths and plays the walk or idle state. The
	/// drawing is taken to face the way it first walks horizontally; the other way mirrors it.
	/// </summary>
	public void UpdateAnimation () {
		if (path != null && path.isHorizontal && path.lowerToHigher.x != 0f) {
			float directionX = Mathf.Sign(path.lowerToHigher.x * speed);
			if (startDirectionX == 0f) {
				startDirectionX = directionX;
			}
			Vector3 scale = transform.localScale;
			scale.x = Mathf.Abs(scale.x) * startScaleSign * (directionX == startDirectionX ? 1f : -1f);
			transform.localScale = scale;
		}
		string state = isWalking ? walkAnimation : idleAnimation;
		if (string.IsNullOrEmpty(state)) {
			return;
		}
		if (character != null) {
			if (character.currentAnimation.stateName != state) {
				character.PlayAnimation(state);
			}
		}
		else if (animator != null) {
			animator.Play(state);
		}
	}

	/// <summary>
	/// Called after the walker's depth sort: puts the carried items just in front of its own
	/// sprites.
	/// </summary>
	public void OnSort () {
		if (carriedRenderers.Length == 0) {
			return;
		}
		int front = int.MinValue;
		SpriteRenderer[] own = GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < own.Length; i++) {
			if (System.Array.IndexOf(carriedRenderers, own[i]) < 0) {
				front = Mathf.Max(front, own[i].sortingOrder);
			}
		}
		if (front == int.MinValue) {
			return;
		}
		for (int i = 0; i < carriedRenderers.Length; i++) {
			if (carriedRenderers[i] != null) {
				carriedRenderers[i].sortingOrder = front + 1 + i;
			}
		}
	}
}
