using UnityEngine;
using UnityEngine.SceneManagement;

public class Sett : MonoBehaviour
{
  /// <summary>
  /// Single instance, assigned in Awake. SaveGame reads eventMode through it, and Unity's null
  /// check makes a destroyed instance count as absent.
  /// </summary>
  public static Sett ings;
  
  public bool enableLogHandler = true;
  [HideInInspector]
  public int buildNumber;

  [Header("Hacks")]
  public bool playOpenScene = false; // whether the intro cutscene plays when the game starts
  public Findable.Set targetSetInEditor; // which set of targets the editor starts with. The editor needs to know because the game setup happens from the main menu.
  public bool unlockAllLevels = false; // whether all levels are immediately available (a location finder may still be required for that level to be visible in the level selection)
  public bool enableDebugShortkeys = false; // enables quick shortkeys that can help during debugging
  public bool allowAnyZoomAndPosition = false; // allows the player to zoom in/out outside of the 'assumed' borders without the camera 'snapping' back in
  public bool hideInterface = false; // hide all game UI elements

  [Header("Language")]
  public bool translationBuild = false;
  
  /// <summary>
  /// When set, SaveGame clears and rewrites saved progress whenever it loads.
  /// </summary>
  [Header("Events")]
  public bool eventMode = false;

  private void Awake()
  {
    // A later copy destroys its own GameObject, so the first one persists across scene loads.
    if (ings != null && ings != this)
    {
      Destroy(gameObject);
      return;
    }
    else
    {
      ings = this;
    }
    
    DontDestroyOnLoad(gameObject);
  }

  private void Update()
  {
    // shortcut to trigger debug functions by a key combination we wouldn't accidentally hit by mistake!
    if (enableDebugShortkeys == false && Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.F) && Input.GetKey(KeyCode.G) && Input.GetKeyDown(KeyCode.H))
    {
      // This path only turns shortkeys on. Nothing here turns them off.
      enableDebugShortkeys = true;
    }
  }
}
