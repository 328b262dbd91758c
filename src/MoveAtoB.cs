/*
 * Places this object on the segment from its start position to a fixed offset b, by a normalized
 * amount. Awake caches both endpoints and Start moves the object to the first.
 * SetNormalizedPosition lerps by the absolute value, so -0.5 and 0.5 both land halfway.
 */
using UnityEngine;

public class MoveAtoB : ValueBehaviour {
	private Vector2 a = new Vector2(0f,0f);
	public Vector2 b = new Vector2(0f,0.5f);

	private Vector2 _aWorldSpace;
	public Vector2 aWorldSpace {
		get {
			if (Application.isPlaying) {
				return _aWorldSpace;
			}
			return a + (Vector2)transform.position;
		}
	}
	private Vector2 _bWorldSpace;
	public Vector2 bWorldSpace {
		get {
			if (Application.isPlaying) {
				return _bWorldSpace;
			}
			return b + (Vector2)transform.position;
		}
	}


	private void Awake() {
		_aWorldSpace = a + (Vector2)transform.position;
		_bWorldSpace = b + (Vector2)transform.position;
	}

	private void Start() {
		transform.position = aWorldSpace;
	}

	public void SetNormalizedPosition (float nPos) {
		nPos = Mathf.Abs(nPos);
		transform.position = Vector3.Lerp(aWorldSpace,bWorldSpace,nPos);
		currentValue = nPos;
	}
}
