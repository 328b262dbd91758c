using UnityEngine;

/// <summary>
/// This class is responsible for activating and deactivating visibility of GameObjects.
/// Example of use: having a flag on/off.
/// </summary>
public class TriggerToggleActive : TriggerBehaviour
{
  public GameObject[] objectsToToggle;
  public bool once;
  public bool disableOnAwake = true;

  bool wasTriggered;

  void Awake()
  {
    if (disableOnAwake)
    {
      Invoke("DisableAll", 0f); // whait for one frame, because OnAwake wouldn't disable immediately
      currentValue = 0;
      return;
    }

    // check awake state, so it can be used in a switch
    bool allActive = true;
    // Without disabling on awake, the value is 1 only if every object starts active. A single
    // inactive object leaves it at 0.
    for (int i=0; i < objectsToToggle.Length; i++)
    {
      if (objectsToToggle[i].activeSelf == false)
      {
        allActive = false;
        break;
      }
    }
    if (allActive)
    {
      currentValue = 1;
    }
  }

  public override bool TriggerQuickTap()
  {
    // With once, only the first tap has any effect.
    if (wasTriggered && once)
    {
      return false;
    }

    wasTriggered = true;

    // toggle
    foreach (GameObject obj in objectsToToggle)
    {
      bool state = (obj.activeSelf == true ? false : true);
      obj.SetActive(state);
    }

    // With one object, the value follows that object's real state. With several, each object flips
    // separately, so only a flipped flag is kept.
    if(objectsToToggle.Length == 1)
    {
      currentValue = (objectsToToggle[0].activeSelf) ? 1f : 0f;
    }
    else
    {
      currentValue = currentValue == 1 ? 0 : 1;
    }

    return true;
  }

  void DisableAll()
  {
    foreach (GameObject obj in objectsToToggle)
    {
      obj.SetActive(false);
    }
  }
}
