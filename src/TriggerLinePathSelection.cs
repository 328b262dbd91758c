/// <summary>
/// A quick tap passes the next selector and path to the current selector and returns that call's
/// result.
/// </summary>
public class TriggerLinePathSelection : TriggerBehaviour
{
	public LinePathSelector currentSelector;

	public LinePathSelector nextSelector;

	public LinePath nextPath;

	public override bool TriggerQuickTap()
	{
		return currentSelector.SetNextSelector(nextSelector, nextPath);
	}
}
