/*
 * Hides the sprite at Start but keeps the renderer component; the renderer reference is filled by
 * Reset in the editor.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class DisableSpriteRendererAfterAwake : MonoBehaviour {
	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	private void Start() {
		spriteRenderer.enabled = false;
	}

	private void Reset () {
		spriteRenderer = GetComponent<SpriteRenderer>();
	}
}
