/*
 * Keeps arriving objects deactivated in a first-in, first-out queue and releases one per
 * EnableFirst call to nextAttachable. It raises events when an object arrives, when the queue
 * empties, and when a release is asked for with nothing queued.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttachableDisabler : Attachable
{
    public Attachable nextAttachable;
    public bool disableConveyorLoad = true;

    public UnityEngine.Events.UnityEvent onAttach = new UnityEngine.Events.UnityEvent();
    public UnityEngine.Events.UnityEvent onEmpty = new UnityEngine.Events.UnityEvent();
    public UnityEngine.Events.UnityEvent onAlreadyEmpty = new UnityEngine.Events.UnityEvent();

    List<Transform> objectsToToggle = new List<Transform>();

    private void Awake()
    {
        // Captures the initial load of a conveyor on the same GameObject. The conveyor keeps these
        // objects in its list but skips them while they are inactive.
        if (disableConveyorLoad)
        {
            var conveyor = GetComponent<AttachableConveyor>();

            if (conveyor)
            {
                foreach (Transform t in conveyor.load)
                {
                    Attach(t);
                }
            }
        }
    }

    public override void Attach(Transform obj)
    {
        objectsToToggle.Add(obj);
        obj.gameObject.SetActive(false);
        SetCurrentValueOnEndOfFrame(1);
        onAttach.Invoke();
    }

    public void EnableFirst()
    {
        if (objectsToToggle.Count > 0)
        {
            // The object is activated before it is handed on, so the next attachable receives an
            // active object.
            objectsToToggle[0].gameObject.SetActive(true);
            nextAttachable.Attach(objectsToToggle[0]);
            objectsToToggle.RemoveAt(0);
            if(objectsToToggle.Count == 0)
            {
                SetCurrentValueOnEndOfFrame(0);
                onEmpty.Invoke();
            }
        }
        else
        {
            onAlreadyEmpty.Invoke();
        }
    }
}
