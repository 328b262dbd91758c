/*
 * Decides where a CharacterWalkerRedirectable goes when it reaches the end of a path. In sequence
 * mode it moves the walker to the neighbouring path in linePathsInOrder, and at either end it
 * reverses direction or, if waitOnEnd is set, waits. Otherwise it stops the walker and waits.
 * SetNextSelector releases a waiting walker toward a new selector and path; a request that comes
 * before any walker waits is queued and retried in Update.
 */
using UnityEngine;
using UnityEngine.Events;

public class LinePathSelector : MonoBehaviour {
	public bool waitOnEnd;
	public UnityEvent onWait;
	public bool isLinePathSequence;
	public LinePath[] linePathsInOrder;

	private LinePathSelector queuedSelector;
	private LinePath queuedPath;
	private CharacterWalkerRedirectable waitingWalker;

	void Awake () {
		if (linePathsInOrder.Length == 0) {
			Debug.LogError("This selector doesn't have enough paths to select from!", gameObject);
			return;
		}
	}

	void Update () {
		//Gotta hack around here, the unity eventes won't run in the same frame
		if (waitingWalker != null && queuedSelector != null) {
			// Retried each frame until a walker is waiting, and then the queue is cleared so the
			// handoff happens once.
			SetNextSelector (queuedSelector, queuedPath);
			queuedSelector = null; 
			queuedPath = null;
		}
	}

	public bool SetNextSelector (LinePathSelector selector, LinePath path) {
		if (waitingWalker == null) {
			queuedSelector = selector;
			queuedPath = path;
			//Let the queue do its work
			return false;
		}
		SetSpeedToWalkPath (waitingWalker, path);
		waitingWalker.currentSelector = selector;
		waitingWalker.path = path;
		waitingWalker.walkAfterEndInvoke = true;
		//Start next walk
		waitingWalker.StartWalking ();
		waitingWalker = null;
		return true;
	}

	public void ArrivedAtEnd (CharacterWalkerRedirectable walker) {
		//Go through the list
		if (isLinePathSequence) {
			WalkPath (walker);
		}
		else {
			Wait (walker);
		}
	}

	private void Wait (CharacterWalkerRedirectable walker) {
		waitingWalker = walker;
		waitingWalker.StopWalking ();
		onWait.Invoke ();
	}

	private void WalkPath (CharacterWalkerRedirectable walker) {
		//Find current index
		int currentIndex = System.Array.IndexOf (linePathsInOrder, walker.path);
		if (currentIndex == -1) {
			Debug.LogError("This path isn't in the list of this selector.", gameObject);
			return;
		}
		//See if we are at the end
		int endIndex = walker.walkingForward ? linePathsInOrder.Length - 1 : 0;
		if (currentIndex == endIndex) {
			if (waitOnEnd) {
				Wait (walker);
			}
			//We just bounce around 
			else {
				walker.walkingForward = !walker.walkingForward;
			}
		}
		else {
			//Walk to the next path
			int nextIndex = walker.walkingForward ? currentIndex + 1 : currentIndex - 1;
			//Start next path
			walker.walkAfterEndInvoke = true;
			walker.path = linePathsInOrder [nextIndex];
			//set speed to where were at
			SetSpeedToWalkPath (walker, linePathsInOrder [nextIndex]);
			walker.UpdateAnimation ();
		}
	}

	private void SetSpeedToWalkPath (CharacterWalkerRedirectable walker, LinePath path) {
		Vector2 closestPoint = MiniatureTools.MathVector.ClosestPointOnLineSegment (path.lowerPointWorldSpace, path.higherPointWorldSpace, walker.transform.position);
	
		bool gotoHigher = true;
		// A walker at the lower end is sent toward the higher end (positive speed), and one at the
		// higher end toward the lower end. In between, it heads to the farther endpoint.
		if (closestPoint == path.lowerPointWorldSpace) {
			gotoHigher = true;
		}
		else if (closestPoint == path.higherPointWorldSpace) {
			gotoHigher = false;
		}
		else {
			float distToHigher = Vector2.Distance(closestPoint,path.higherPointWorldSpace);
			float distToLower = Vector2.Distance(closestPoint,path.lowerPointWorldSpace);
			gotoHigher = distToHigher > distToLower ? true : false;
		}

		if (gotoHigher) {
			walker.speed = Mathf.Abs (walker.speed);
		}
		else {
			walker.speed = Mathf.Abs (walker.speed) * -1f;
		}
	}
}
