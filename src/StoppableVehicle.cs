/*
 * Moves the object along a MultiLinePath, one LinePath segment at a time, starting on the segment
 * nearest to it. SmoothDamp eases the speed up and down. When a segment ends, Update fires that
 * segment's PathEvent and then either stops, waiting for StartMoving, or moves on through
 * NextPath. Stepping past the first or last segment raises onEndOfAllPaths. After an optional
 * random pause, the vehicle teleports to the far end of the path and starts over. The sign of
 * speed decides which way the segment index runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniatureTools;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class StoppableVehicle : MonoBehaviour
{
  public float speed = 1f;
  float moveSpeed;
  float targetMoveSpeed;
  float timeToAccelerate = 0.3f;
  float moveSmoothDampVelocity;

  public MultiLinePath multiLinePath;

  /// <summary>
  /// Hooks for a single segment, matched by pathIndex; only the first entry with a given index is
  /// ever used.
  /// </summary>
  [System.Serializable]
  public class PathEvent
  {
    public int pathIndex;
    [FormerlySerializedAs("stop")]
    public bool alwaysStop;
    public UnityEvent onPass;
    [FormerlySerializedAs("onEndEvent")]
    public UnityEvent onStop;
  }
  public List<PathEvent> pathEvents;

  [FormerlySerializedAs("onStopped")]
  public UnityEvent onEveryStop;
  public UnityEvent onEndOfAllPaths;
  public bool pauseAtEnd;
  [HideWhenFalse("pauseAtEnd")]
  public float maxPauseTime = 10f;

  bool stopAtEndOfCurrentPath;

  List<LinePath> linePaths;
  LinePath currentStopPath { get { return linePaths[linePathIndex]; } }
  Vector3 offsetToMultiLinePath;
  int linePathIndex;

  bool waitingForPathToStart;

  Transform myTransform;

  void Awake()
  {
    myTransform = transform;
  }

  void Start()
  {
    linePaths = multiLinePath.linePaths;

    if (linePaths == null || linePaths.Count == 0)
    {
      Debug.LogWarning("This StoppableVehicle doesn't reference a multiline path.", gameObject);
      enabled = false;
      return;
    }

    // Picks the segment closest to the object and keeps the object's offset from it. That offset
    // is reapplied when teleporting, so the vehicle stays the same distance from the path.
    float smallestDist = float.MaxValue;
    for (int i = 0; i < linePaths.Count; i++)
    {
      LinePath currentPath = linePaths[i];
      Vector2 myPos = myTransform.position;
      Vector2 closestPoint = MathVector.ClosestPointOnLineSegment(
        currentPath.lowerPointWorldSpace,
        currentPath.higherPointWorldSpace,
        myPos
      );
      float dist = (closestPoint - myPos).magnitude;
      if (dist < smallestDist)
      {
        smallestDist = dist;
        linePathIndex = i;
        offsetToMultiLinePath = (Vector3)(myPos - closestPoint);
      }
    }

    targetMoveSpeed = speed;
    ValidatePathEndEvents();
  }

  void Update()
  {
    // While waiting, the target speed is 0. SmoothDamp eases the actual speed over about
    // timeToAccelerate seconds, and it snaps to exactly 0 below 0.001 so movement really ends.
    if (waitingForPathToStart)
    {
      targetMoveSpeed = 0f;
    }
    else
    {
      targetMoveSpeed = speed;
    }
    moveSpeed = Mathf.SmoothDamp(moveSpeed, targetMoveSpeed, ref moveSmoothDampVelocity, timeToAccelerate);
    if (Mathf.Abs(moveSpeed) < 0.001f)
    {
      moveSpeed = 0;
    }

    bool reachedEnd = false;
    if (moveSpeed != 0)
    {
      Vector3 nextPosition = myTransform.position;
      // GetNextPosition updates the position by ref and returns whether the segment's end was
      // reached.
      reachedEnd = currentStopPath.GetNextPosition(ref nextPosition, moveSpeed);
      myTransform.position = nextPosition;
    }

    // The waiting flag ensures that one arrival fires its events and its stop-or-continue choice
    // only once.
    if (reachedEnd && !waitingForPathToStart)
    {
      waitingForPathToStart = true;
      PathEvent currentPathEvent = GetPathEvent(linePathIndex);
      if (currentPathEvent != null)
      {
        currentPathEvent.onPass.Invoke();
        if (currentPathEvent.alwaysStop)
        {
          // alwaysStop makes this segment a stop even when StopMovingAtEndOfPath was not called.
          stopAtEndOfCurrentPath = true;
        }
      }

      if (stopAtEndOfCurrentPath)
      {
        if (currentPathEvent != null)
        {
          currentPathEvent.onStop.Invoke();
        }
        onEveryStop.Invoke();
      }
      else
      {
        NextPath();
      }
    }
  }

  void NextPath()
  {
    waitingForPathToStart = false;

    stopAtEndOfCurrentPath = false;

    // Positive speed walks toward lower indices and negative speed toward higher ones. For
    // example, with 3 segments and speed 1, index 0 becomes -1, wraps to 2, and the vehicle is
    // teleported to that segment's higher point.
    linePathIndex = (speed >= 0) ? linePathIndex - 1 : linePathIndex + 1;
    float waitTime = pauseAtEnd ? Random.value * maxPauseTime : 0f;

    if (linePathIndex < 0)
    {
      linePathIndex = linePaths.Count - 1;
      waitingForPathToStart = true;
      onEndOfAllPaths.Invoke();
      // Coroutines cannot start on an inactive object, so in that case the vehicle stays in the
      // waiting state.
      if (gameObject.activeInHierarchy)
      {
        StartCoroutine(TeleportToPath(waitTime, linePathIndex, false));
      }
    }

    if (linePathIndex >= linePaths.Count)
    {
      linePathIndex = 0;
      waitingForPathToStart = true;
      onEndOfAllPaths.Invoke();
      if (gameObject.activeInHierarchy)
      {
        StartCoroutine(TeleportToPath(waitTime, linePathIndex, true));
      }
    }
  }

  /// <summary>
  /// Also resumes after a stop, because NextPath clears the waiting flag and advances one segment.
  /// </summary>
  public void StartMoving()
  {
    NextPath();
  }

  public void StopMovingAtEndOfPath()
  {
    stopAtEndOfCurrentPath = true;
  }

  void ValidatePathEndEvents()
  {
    for (int i = 0; i < pathEvents.Count; i++)
    {
      // Only logs a warning; an event with an out-of-range index simply never matches.
      if (pathEvents[i].pathIndex >= linePaths.Count)
      {
        Debug.LogWarning(string.Format("Path end event defined for path index {0} in {1} but there are only {2} path(s)!", pathEvents[i].pathIndex, myTransform.name, linePaths.Count));
      }
    }
  }

  PathEvent GetPathEvent(int pathIndex)
  {
    if (pathEvents == null || pathEvents.Count == 0)
    {
      return null;
    }

    return pathEvents.FirstOrDefault(x => x.pathIndex == pathIndex);
  }

  IEnumerator TeleportToPath(float waitForSeconds, int pathIndex, bool higherPoint)
  {
    yield return new WaitForSeconds(waitForSeconds);

    waitingForPathToStart = false;
    LinePath linePath = linePaths[pathIndex];
    // Positions the vehicle at the path object's position plus the saved offset plus the chosen
    // endpoint of the segment.
    myTransform.position = multiLinePath.transform.position + offsetToMultiLinePath;
    myTransform.position += (Vector3)(higherPoint ? linePath.higherPoint : linePath.lowerPoint);
  }
}
