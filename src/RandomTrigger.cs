/*
 * Fires the quick tap of a randomly chosen TriggerBehaviour, along with onTrigger, at random
 * intervals. Each interval is drawn uniformly between minMaxWaitTime.x and minMaxWaitTime.y
 * seconds. Update compares the clock to the stored deadline each frame and draws a new deadline
 * after each fire. QuickFire instead runs a coroutine that fires roughly every 0.05 seconds until
 * the given time has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class RandomTrigger : MonoBehaviour
{
  [MinMax(0.5f, 30)]
  public Vector2 minMaxWaitTime = new Vector2(1f, 10f);
  [FormerlySerializedAs("triggers")]
  public TriggerBehaviour[] randomlyTriggered;

  public UnityEvent onTrigger;

  float nextTriggerTime;

  void Start()
  {
    // The wait is min plus a random fraction of the range; for example (1, 10) with Random.value
    // 0.5 gives a first trigger 5.5 seconds after Start.
    nextTriggerTime = Time.time + minMaxWaitTime.x + Random.value * (minMaxWaitTime.y - minMaxWaitTime.x);
  }

  void Update()
  {
    if (Time.time > nextTriggerTime)
    {
      Trigger();
      nextTriggerTime = Time.time + minMaxWaitTime.x + Random.value * (minMaxWaitTime.y - minMaxWaitTime.x);
    }
  }

  void Trigger()
  {
    // The integer Random.Range excludes its upper bound, so any index from 0 to Length - 1 can be
    // picked.
    randomlyTriggered[Random.Range(0, randomlyTriggered.Length)].TriggerQuickTap();
    onTrigger.Invoke();
  }

  public void QuickFire(float time = 2f)
  {
    StartCoroutine(QuickFireTriggers(time));
  }

  IEnumerator QuickFireTriggers(float time)
  {
    float seconds = time;
    while (seconds > 0)
    {
      Trigger();
      float lastTrigger = Time.time;
      yield return new WaitForSeconds(0.05f);
      float deltaT = Time.time - lastTrigger;
      // The measured time is subtracted rather than a flat 0.05, because WaitForSeconds resumes on
      // a frame boundary and may overshoot.
      seconds -= deltaT;
    }
  }
}
