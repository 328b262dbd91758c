/*
 * Gathers the object's children in Awake and, on a quick tap, either flips every child's active
 * state or moves a single active child one step forward in child order. Children may be hidden
 * shortly after Awake, with the first one optionally left on.
 */
using UnityEngine;

public class TriggerToggleChildrenActive : TriggerBehaviour
{
  GameObject[] objectsToToggle;
  [HideWhenTrue("oneByOne")]
  public bool once; // cannot be turned off again
  [HideWhenTrue("once")]
  public bool oneByOne;
  [HideWhenFalse("oneByOne")]
  public bool keepFirstEnabled;
  public bool disableOnAwake = true;

  bool wasActivated;

  void Awake()
  {
    // Children are captured only here, so children added later are never toggled.
    objectsToToggle = new GameObject[transform.childCount];
    for (int i=0; i < transform.childCount; i++)
    {
      objectsToToggle[i] = transform.GetChild(i).gameObject;
    }

    if (disableOnAwake)
    {
      Invoke("DisableChildren", 0f); // whait for one frame, because OnAwake wouldn't disable immediately
      currentValue = 0;
    }
    else
    {
      currentValue = 1;
    }
  }

  public override bool TriggerQuickTap()
  {
    if(objectsToToggle.Length == 0)
    {
      return false;
    }

    if (once && wasActivated)
    {
      return false;
    }

    // The first active child is switched off and the next one on, and the last wraps to the first.
    // If no child is active nothing changes, yet true is returned; currentValue and wasActivated
    // stay unchanged in this mode.
    if (oneByOne)
    {
      // search for active object
      for (int i=0; i < objectsToToggle.Length; i++)
      {
        if (objectsToToggle[i].activeInHierarchy)
        {
          // handle next or wrap around
          if (i < objectsToToggle.Length - 1)
          {
            objectsToToggle[i].SetActive(false);
            objectsToToggle[i+1].SetActive(true);
            break;
          }
          else
          {
            objectsToToggle[i].SetActive(false);
            objectsToToggle[0].SetActive(true);
            break;
          }
        }
      }
    }
    else
    {
      // toggle
      foreach (GameObject obj in objectsToToggle)
      {
        bool state = obj.activeSelf == true ? false : true;
        obj.SetActive(state);
      }

      // Flipping happens regardless of how many children are actually active.
      currentValue = currentValue == 1 ? 0 : 1; // use this for toggling only one object
      wasActivated = true;
    }

    return true;
  }

  void DisableChildren()
  {
    // Starting at 1 leaves the first child on, which gives oneByOne an active child to step from.
    for(int i=keepFirstEnabled?1:0; i < objectsToToggle.Length; i++)
    {
      objectsToToggle[i].SetActive(false);
    }
  }
}
