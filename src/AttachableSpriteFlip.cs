/*
 * Mirrors the attached object's first child sprite horizontally, then forwards it to
 * nextAttachable.
 */
using UnityEngine;

public class AttachableSpriteFlip : Attachable {

	public Attachable nextAttachable;

	public override void Attach(Transform obj) {
		SpriteRenderer flip = obj.GetComponentInChildren<SpriteRenderer>();
		flip.flipX = !flip.flipX;
		nextAttachable.Attach(obj);
	}
}
