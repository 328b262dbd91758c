/*
 * Each accepted quick tap creates a copy of objectToSpawn, either at the input point or near the
 * object, plays an optional sound, and destroys the copy after lifetime seconds, while
 * currentValue reads 1 for that same span.
 */
using UnityEngine;
using System.Collections;

public class TriggerSpawnParticle : TriggerBehaviour
{
  public GameObject objectToSpawn;
  public Sound soundOnSpawn;

  public float lifetime = 3f;
  public float cooldown;

  public bool spawnAtInput = true;
  [HideWhenTrue("spawnAtInput")]
  public float spawnRadius = 0.4f;
  [HideWhenTrue("spawnAtInput")]
  public Vector2 spawnPosition;

  float lastTapTime;

  public override bool ShouldBeOnlyObjectTriggered()
  {
    return true;
  }

  public override bool TriggerQuickTap()
  {
    // A cooldown of 0 or less turns the limit off. With cooldown 2 and a spawn at time 10, taps
    // before 12 are refused and do not restart the timer.
    if(cooldown > 0 && Time.time < lastTapTime + cooldown)
    {
      return false;
    }

    SpawnParticle();
    lastTapTime = Time.time;
    return true;
  }

  public void SpawnParticle()
  {
    Vector3 pos = transform.position + (Vector3)spawnPosition + (Vector3)Random.insideUnitCircle * spawnRadius;
    if(spawnAtInput)
    {
      if(ApplicationManager.currentInputType == InputType.Controller)
      {
        pos = Inp.ut.To2DWorld(ControllerCursor.position);
      }
      else
      {
        pos = Inp.ut.To2DWorld(Inp.ut.firstPosition);
      }
    }

    GameObject spawner = Instantiate(objectToSpawn, pos, Quaternion.identity);
    // Activating the copy lets a template kept inactive in the scene still appear.
    spawner.SetActive(true);
    if(soundOnSpawn != null && !string.IsNullOrEmpty(soundOnSpawn.name))
    {
      SoundManager.PlaySound(soundOnSpawn, pos);
    }

    currentValue = 1f;
    // Cancelling the earlier reset keeps the value at 1 for a full lifetime after the latest
    // spawn.
    StopAllCoroutines();
    StartCoroutine(ResetCurrentValue());
    Destroy(spawner, lifetime);
  }

  IEnumerator ResetCurrentValue()
  {
    yield return new WaitForSeconds(lifetime);
    currentValue = 0f;
  }
}
