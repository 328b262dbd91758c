/*
 * Gathers the direct children at Awake and switches them all on or off together, recording the
 * state as currentValue 1 or 0.
 */
using UnityEngine;

public class ToggleChildren : ValueBehaviour
{
  GameObject[] objectsToToggle;
  public bool disableAfterAwake = true;

  void Awake()
  {
    // Only children that exist at Awake are tracked.
    objectsToToggle = new GameObject[transform.childCount];
    for (int i = 0; i < transform.childCount; i++)
    {
      objectsToToggle[i] = transform.GetChild(i).gameObject;
    }
    if (disableAfterAwake)
    {
      // The zero-delay Invoke defers the disabling instead of doing it inside Awake, so the
      // children stay active through this frame's startup.
      Invoke("DisableChildren", 0f);
      currentValue = 0;
    }
    else {
      currentValue = 1f;
    }
  }

  public void EnableChildren()
  {
    for (int i = 0; i < objectsToToggle.Length; i++)
    {
      objectsToToggle[i].SetActive(true);
    }
    currentValue = 1f;
  }

  public void DisableChildren()
  {
    for (int i = 0; i < objectsToToggle.Length; i++)
    {
      objectsToToggle[i].SetActive(false);
    }
    currentValue = 0;
  }
}
