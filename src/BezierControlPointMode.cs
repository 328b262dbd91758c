/// <summary>
/// How a BezierPath keeps the two handles around a middle point together. Saved as ints, so the
/// order must not change.
/// </summary>
public enum BezierControlPointMode {
	Free = 0,	// each handle moves on its own
	Aligned = 1,	// opposite directions, each handle keeps its own length
	Mirrored = 2	// opposite directions and equal lengths
}
