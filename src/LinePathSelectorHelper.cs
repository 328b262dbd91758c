/*
 * An inspector-callable wrapper that passes its configured next selector and path to the current
 * selector's SetNextSelector.
 */
using UnityEngine;
using UnityEngine.Events;

public class LinePathSelectorHelper : ValueBehaviour {
	public LinePathSelector currentSelector;
	public LinePathSelector nextSelector;
	public LinePath nextPath;

	public void SetNextSelector () {
		currentSelector.SetNextSelector(nextSelector,nextPath);
	}
}
