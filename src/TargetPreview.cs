using System;
using MiniatureTools;
using UnityEngine;

/// <summary>
/// One entry in the targets strip, linked both ways to the findable it shows.
/// </summary>
public class TargetPreview : MonoBehaviour
{
    // public properties inspector
    public RectTransform findableLocator;
    public GameObject foundImage;

    [NonSerialized] public RectTransform rectTransform;
    [NonSerialized] public Findable connectedFindable;

    // functions

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    // add the findable to the panel
    public void SetFindable(Findable findable)
    {
        connectedFindable = findable;
        // Back link used by TargetsPanel to find and scroll to this entry.
        findable.interfacePreview = this;

        InterfaceTools.CreateInterfaceFindable(findableLocator, findable, true);

        SetFound(findable.wasFound);
    }

    // grey out findable image, and show found image
    public void SetFound(bool isFound)
    {
        // The found image greys the entry; SetFindable seeds it from saved state.
        foundImage.SetActive(isFound);
    }
}
