/*
 * Holds a chain of cubic Bézier curves as one local-space point array, each curve ending where the
 * next starts, and samples it in world space. Indices 0, 3, 6 and so on are curve ends with a
 * handle on each side. The modes array holds one rule per end, which EnforceMode applies to the
 * opposite handle after each edit.
 */
using UnityEngine;

public class BezierPath : MonoBehaviour {

	[SerializeField]
	Vector3[] points;

	[SerializeField]
	BezierControlPointMode[] modes;

	public int ControlPointCount {
		get {
			return points.Length;
		}
	}

	public int CurveCount {
		get {
			// Four points make one curve and each further three add one, e.g. 7 points give 2.
			return (points.Length - 1) / 3;
		}
	}

	Transform myTransform;

	void Awake() {
		myTransform = transform;
	}

	public Vector3 GetControlPoint (int index) {
		return points[index];
	}

	public void SetControlPoint (int index, Vector3 point) {
		// Moving a curve end drags both its handles by the same offset.
		if (index % 3 == 0) {
			Vector3 delta = point - points[index];
			if (index > 0) {
				points[index - 1] += delta;
			}
			if (index + 1 < points.Length) {
				points[index + 1] += delta;
			}
		}
		points[index] = point;
		EnforceMode(index);
	}

	public BezierControlPointMode GetControlPointMode (int index) {
		// Each curve end and its two handles share one mode, e.g. indices 2, 3 and 4 all use
		// modes[1].
		return modes[(index + 1) / 3];
	}

	public void SetControlPointMode (int index, BezierControlPointMode mode) {
		int modeIndex = (index + 1) / 3;
		modes[modeIndex] = mode;
		EnforceMode(index);
	}

	void EnforceMode (int index) {
		int modeIndex = (index + 1) / 3;
		BezierControlPointMode mode = modes[modeIndex];
		if (mode == BezierControlPointMode.Free) {
			return;
		}

		int middleIndex = modeIndex * 3;
		int fixedIndex, enforcedIndex;
		// The handle on the edited side, or the one before the end when the end itself moved,
		// stays fixed and the opposite one is adjusted; indices past either end wrap around the
		// array.
		if (index <= middleIndex) {
			fixedIndex = middleIndex - 1;
			if (fixedIndex < 0) {
				fixedIndex = points.Length - 2;
			}
			enforcedIndex = middleIndex + 1;
			if (enforcedIndex >= points.Length) {
				enforcedIndex = 1;
			}
		}
		else {
			fixedIndex = middleIndex + 1;
			if (fixedIndex >= points.Length) {
				fixedIndex = 1;
			}
			enforcedIndex = middleIndex - 1;
			if (enforcedIndex < 0) {
				enforcedIndex = points.Length - 2;
			}
		}

		Vector3 middle = points[middleIndex];
		Vector3 enforcedTangent = middle - points[fixedIndex];
		// Aligned keeps the adjusted handle's own length but points it opposite the fixed one; any
		// mode other than Free or Aligned mirrors the fixed handle exactly.
		if (mode == BezierControlPointMode.Aligned) {
			enforcedTangent = enforcedTangent.normalized * Vector3.Distance(middle, points[enforcedIndex]);
		}
		points[enforcedIndex] = middle + enforcedTangent;
	}

	public Vector3 GetPoint (float t) {
		int curveIndex;
		// A t of 1 or more maps to the end of the last curve, since scaling would otherwise index
		// one curve past the end. Otherwise, e.g. with 2 curves, t = 0.75 becomes 1.5, so curve 1
		// (points 3 to 6) is evaluated at local t = 0.5.
		if (t >= 1f) {
			t = 1f;
			curveIndex = points.Length - 4;
		}
		else {
			t = Mathf.Clamp01(t) * CurveCount;
			curveIndex = (int)t;
			t -= curveIndex;
			curveIndex *= 3;
		}
		return myTransform.TransformPoint(Bezier.GetPoint(points[curveIndex], points[curveIndex + 1], points[curveIndex + 2], points[curveIndex + 3], t));
	}

	public Vector3 GetVelocity (float t) {
		int curveIndex;
		if (t >= 1f) {
			t = 1f;
			curveIndex = points.Length - 4;
		}
		else {
			t = Mathf.Clamp01(t) * CurveCount;
			curveIndex = (int)t;
			t -= curveIndex;
			curveIndex *= 3;
		}
		// Subtracting the transform's position turns the transformed derivative into a direction,
		// applying rotation and scale but not translation.
		return myTransform.TransformPoint(Bezier.GetFirstDerivative(points[curveIndex], points[curveIndex + 1], points[curveIndex + 2], points[curveIndex + 3], t)) - myTransform.position;
	}

	public Vector3 GetDirection (float t) {
		return GetVelocity(t).normalized;
	}

	public void AddCurvePart () {
		Vector3 lastPoint = points[points.Length - 1];
		System.Array.Resize(ref points, points.Length + 3);
		lastPoint.x += 0.3f;
		lastPoint.y += 0.5f;
		points[points.Length - 3] = lastPoint;
		lastPoint.x += 0.3f;
		points[points.Length - 2] = lastPoint;
		lastPoint.x += 0.4f;
		lastPoint.y -= 0.5f;
		points[points.Length - 1] = lastPoint;

		System.Array.Resize(ref modes, modes.Length + 1);
		modes[modes.Length - 1] = modes[modes.Length - 2];
		EnforceMode(points.Length - 4);
	}
	
	public void RemoveCurvePart () {
		if (points.Length > 4) {
			System.Array.Resize(ref points, points.Length - 3);
			System.Array.Resize(ref modes, modes.Length - 1);
		}
		else {
			Debug.LogWarning("can't delete the first part of the bezier, yo!");
		}
	}

	void Reset () {
		name = "BezierPath";
		points = new Vector3[] {
				new Vector3(0f, 0f, 0f),
				new Vector3(0.3f, 0.5f, 0f),
				new Vector3(0.6f, 0.5f, 0f),
				new Vector3(1f, 0f, 0f)
			};
		modes = new BezierControlPointMode[] {
				BezierControlPointMode.Free,
				BezierControlPointMode.Free
			};
	}
}
