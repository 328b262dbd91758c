/*
 * Invokes onTimerEnd after a delay, running it as a coroutine, and can repeat with the same time.
 * StartTimer cancels any running timer before starting a new one. StopTimer ends all coroutines on
 * this component and can fire the event immediately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Timer : MonoBehaviour
{
  public bool isRunning;
  public float defaultTime = 1f;
  public bool repeat;
  [HideWhenFalse("repeat")]
  public bool randomTimeOffset;

  public UnityEvent onTimerEnd;

  void Start()
  {
    if (isRunning)
    {
      StartTimer(defaultTime);
    }
  }

  public void StartTimer()
  {
    StartTimer(defaultTime);
  }

  public void StartTimer(float time)
  {
    if (isRunning)
    {
      StopTimer(false);
    }
    isRunning = true;
    StartCoroutine(Timing(time));
  }

  IEnumerator Timing(float time)
  {
    float waitTime = time;
    if (randomTimeOffset)
    {
      // Adds up to defaultTime extra seconds, even when a different time was passed in.
      waitTime += defaultTime * Random.value;
    }
    yield return new WaitForSeconds(waitTime);

    if (onTimerEnd != null)
    {
      onTimerEnd.Invoke();
    }
    if (!repeat)
    {
      isRunning = false;
    }
    else
    {
      // Each repeat runs as a new coroutine and draws its own random offset.
      StartCoroutine(Timing(time));
    }
  }

  public void StopTimer(bool endWithInvoke)
  {
    isRunning = false;
    // Stops every coroutine started on this component, not only the timer.
    StopAllCoroutines();
    if (endWithInvoke && onTimerEnd != null)
    {
      onTimerEnd.Invoke();
    }
  }
}
