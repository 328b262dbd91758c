using System;
using UnityEngine;

/// <summary>
/// Forces local positions, rotations or scales on transforms after the Animator has posed them, so
/// a shared animation can be corrected per object. Disabling it keeps the last applied pose.
/// </summary>
public class OverrideAnimatedTransforms : MonoBehaviour {
	[Serializable]
	public class TransformOverride {
		public Transform target;
		public bool overridePosition;
		public Vector3 localPosition;
		public bool overrideRotation;
		public Vector3 localEulerAngles;
		public bool overrideScale;
		public Vector3 localScale = Vector3.one;
	}

	public TransformOverride[] overrides = new TransformOverride[0];

	// LateUpdate runs after the Animator has written this frame's pose.
	void LateUpdate () {
		for (int i = 0; i < overrides.Length; i++) {
			TransformOverride o = overrides[i];
			if (o == null || o.target == null) {
				continue;
			}
			if (o.overridePosition) {
				o.target.localPosition = o.localPosition;
			}
			if (o.overrideRotation) {
				o.target.localEulerAngles = o.localEulerAngles;
			}
			if (o.overrideScale) {
				o.target.localScale = o.localScale;
			}
		}
	}
}
