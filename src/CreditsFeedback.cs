/*
 * Spawns a credits circle under this object for a trigger and starts its animation; Show relies on
 * the static instance that Awake sets.
 */
using UnityEngine;

public class CreditsFeedback : MonoBehaviour
{
    public static CreditsFeedback instance;
    public GameObject creditsCirclePrefab;
    public RectTransform canvasRect;


    private void Awake()
    {
        instance = this;
    }

    public static void Show(TriggerCredits trigger)
    {
        GameObject clone = Instantiate(instance.creditsCirclePrefab);
        clone.transform.SetParent(instance.transform, false);
        clone.GetComponent<CreditsCircle>().PlayFoundAnimation(trigger);
    }
}
