/*
 * A pressable trigger that fires OnButtonPress on press or on release, swaps its sprite and shifts
 * its children while held, and plays click sounds. TriggerDown records the press time. If the
 * button is released before the cooldown has passed, TriggerUp defers the release and Update
 * finishes it later.
 */
using UnityEngine;

public class TriggerButton : TriggerBehaviour
{
	public UnityEngine.Events.UnityEvent OnButtonPress;
	public bool invokeOnDown = false;
	public bool triggerWhileHolding = false;
	public bool hasCooldown = false;
	[HideWhenFalse ("hasCooldown")] public float cooldown = 1f;
	/// <summary>
	/// The time of the last accepted press; the cooldown is counted from here.
	/// </summary>
	private float pressDownTime = 0f;
	private bool waitForCooldown = false;

	public Vector2 pressDeltaForChildren = Vector2.zero;
	public Sprite pressedSprite;
	private SpriteRenderer spriteRenderer;
	private Sprite unpressedSprite;


	public Sound soundOnDown = new Sound("Click01", false);
	public Sound soundOnUp = new Sound("Click02", false);

	protected bool isHeld = false;


	void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer> ();
		if (spriteRenderer != null) {
			unpressedSprite = spriteRenderer.sprite;
		}
	}

	public override bool TriggerDown ()
	{
		// New presses are refused while a deferred release is still pending.
		if (waitForCooldown)
			return false;
		
		isHeld = true;
		pressDownTime = Time.time;

		SetVisuals (true);
		if (invokeOnDown)
			OnButtonPress.Invoke ();

		soundOnDown.PlayInWorld (transform.position);

		return true;
	}

	public override bool TriggerUp ()
	{
		if (!isHeld)
			return false;
		isHeld = false;

		// Example: with a cooldown of 1, a press at 3.0 and a release at 3.4 set waitForCooldown,
		// and Update completes the release after 4.0.
		if (hasCooldown && Time.time < pressDownTime + cooldown) {
			waitForCooldown = true;
			return false;
		}

		if (!hasCooldown || Time.time > pressDownTime + cooldown) {
			if (!invokeOnDown)
				OnButtonPress.Invoke ();
			SetVisuals (false);

			soundOnUp.PlayInWorld (transform.position);
		}

		return true;
	}

	void Update()
	{
		// This fires every frame while the button is held, on top of the press or release invoke.
		if (isHeld && triggerWhileHolding) {
			OnButtonPress.Invoke ();
		}

		if (waitForCooldown && Time.time > pressDownTime + cooldown) {
			waitForCooldown = false;
			if (!invokeOnDown)
				OnButtonPress.Invoke ();
			SetVisuals (false);

			soundOnUp.PlayInWorld (transform.position);
		}
	}

	void SetVisuals(bool pressed)
	{
		//switching sprites
		if (spriteRenderer != null && pressedSprite != null) {
			spriteRenderer.sprite = pressed ? pressedSprite : unpressedSprite;
		}

		//moving children
		if (pressDeltaForChildren != Vector2.zero) {
			for (int i = 0; i < transform.childCount; i++) {
				// Press and release must come in pairs, or the children drift by the delta.
				if (pressed)
					transform.GetChild (i).position += (Vector3)pressDeltaForChildren;
				else
					transform.GetChild (i).position -= (Vector3)pressDeltaForChildren;
			}
		}
	}

	//to be used in a UnityEvent
	public void CompleteCooldown()
	{
		// This makes pressDownTime + cooldown equal 0, so a pending release completes on the next
		// Update.
		pressDownTime = -cooldown;
	}
}
