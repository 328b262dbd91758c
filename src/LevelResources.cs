using UnityEngine;


public class LevelResources: MonoBehaviour{

    public static LevelResources instance;
    public bool overrideTargetsToBeFound;
    [HideWhenFalse("overrideTargetsToBeFound")] public int targetsToBeFound;
    public bool noInterface = false;
    void Awake(){
        // Each Awake overwrites instance, so the last LevelResources to wake wins.
        instance = this;
        // Only checked when the override is on; a zero or negative count warns but the level still
        // loads.
        if(overrideTargetsToBeFound && targetsToBeFound <= 0){
            Debug.LogWarning("targetsToBeFound still needs to be set!", gameObject);
        }
    }
}
