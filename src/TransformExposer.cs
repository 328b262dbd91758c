/*
 * Wraps transform and sprite changes in public methods that take one parameter or none, so UI
 * events can call them. Moves use world axes. The SpriteRenderer used for flipping and for sprite
 * swaps is looked up on first use and then cached.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransformExposer : MonoBehaviour
{

	//for moving plan with buttons in editor scene

	SpriteRenderer spriteRenderer;

	public void ChangePositionX(float x)
	{
		transform.Translate(Vector3.right * x, Space.World);
	}

	public void ChangePositionY(float y)
	{
		transform.Translate(Vector3.up * y, Space.World);
	}

	public void ChangeRotationZ(float change)
	{
		// The argument is a fraction of a full turn: 0.25 rotates 90 degrees about z.
		transform.Rotate(Vector3.forward, change * 360f);
	}

	public void SetParent(Transform t)
	{
		transform.SetParent(t);
	}

	public void CopyPosition(Transform t)
	{
		transform.position = t.position;
	}


	public void ToggleSpriteRenderers(bool active)
	{
		// Includes this object's own renderer. Renderers on inactive children are skipped by the
		// default GetComponentsInChildren.
		SpriteRenderer[] sr = transform.GetComponentsInChildren<SpriteRenderer>();
		for(int i = 0; i < sr.Length; i++)
		{
			sr[i].enabled = active;
		}
	}


	public void ToggleGameObjectActive()
	{
		gameObject.SetActive(!gameObject.activeSelf);
	}

	public void ToggleSpriteFlipX()
	{
		// Looked up only once. This object must carry a SpriteRenderer, or the next line throws.
		if(!spriteRenderer)
			spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.flipX = !spriteRenderer.flipX;
	}

	public void ToggleScaleX()
	{
		// Negating the x scale mirrors the whole child hierarchy, while flipX affects only this
		// one renderer.
		transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
	}



	public void SetSprite(Sprite sprite)
	{
		if(!spriteRenderer)
			spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = sprite;
	}

}
