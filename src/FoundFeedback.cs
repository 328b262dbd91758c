/*
 * Spawns a found circle under this object for a findable and starts its animation; Show uses the
 * static instance set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class FoundFeedback : MonoBehaviour
{
    static FoundFeedback instance;
    public GameObject foundCirclePrefab;

    private void Awake() {
        instance = this;
    }

    public static void Show(Findable findable)
    {
        GameObject clone = Instantiate(instance.foundCirclePrefab);
        clone.transform.SetParent(instance.transform, false);
        clone.GetComponent<FoundCircle>().PlayFoundAnimation(findable);
    }
}
