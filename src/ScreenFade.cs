/*
 * Fades a full-screen white image over scene changes and quitting, and scales game volume with it.
 * Awake starts fully white and silent, then fades out. FadeInAndLoadLevel and FadeInAndQuitGame
 * set a target and start a fade in. Update moves currentAlpha linearly, maps it through an ease
 * curve to the image alpha and sets volume to one minus that alpha. When a fade in ends, it loads
 * the scene or quits. All static entry points go through the single instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenFade : MonoBehaviour {

    private static ScreenFade instance;

    public Image image;
    private float fadeInDuration = 0.25f;
    private float fadeOutDuration = 0.5f;
    /// <summary>
    /// Update skips frames until currentFrame reaches this count; none of the fade methods changes
    /// currentFrame.
    /// </summary>
    private int frameWait = 3;
    private Color white = Color.white;
    private float currentAlpha = 1f;
    private float fadeStartTime = 0f;
    private int currentFrame = 0;
    private bool isFading = false;
    private bool fadeIn = false;
    private bool exitGame = false;
    private string levelToLoad = string.Empty;
    private AnimationCurve fadeCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    public GameObject loadingText;
	
    void Awake()
    {
        instance = this;
        image.color = white;
        image.enabled = true;
        SoundManager.SetVolumeMultiplier(0f);
        FadeOut();
    }

    void Update()
    {
        if (!isFading)
        {
            return;
        }
        
        // A delayed fade waits here until the start time that FadeInAndLoadLevel set.
        if(Time.time < fadeStartTime)
        {
            return;
        }

        if (currentFrame < frameWait)
        {
            currentFrame++;
            return;
        }

        if (fadeIn)
        {
            // Rates are per second: fade in is 1/0.25 = 4, about 15 frames at 60 fps, and fade out
            // is 1/0.5 = 2, about 30 frames.
            currentAlpha += Time.deltaTime * (1f / fadeInDuration);
        }
        else
        {
            currentAlpha -= Time.deltaTime * (1f / fadeOutDuration);
        }

        // On overshoot the value snaps to its end point and the fade stops; the final colour below
        // is still applied this frame.
        if (currentAlpha > 1f || currentAlpha < 0f)
        {
            isFading = false;
            currentAlpha = fadeIn ? 1f : 0f;
            if (fadeIn)
            {
                if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.Switch)
                {
                    instance.loadingText.SetActive(true);
                }

                if (exitGame)
                {
                    QuitGame();
                }
                else
                {
                    LevelManager.LoadScene(levelToLoad);
                }
            }
            else
            {
                // A transparent image is disabled so it no longer covers the screen.
                image.enabled = false;
            }
        }

        float alpha = fadeCurve.Evaluate(currentAlpha);
        image.color = MiniatureTools.ColorTools.WithAlpha(white, alpha);

        // Volume follows the visible fade: fully white is silent and fully clear is full volume.
        SoundManager.SetVolumeMultiplier(1f - alpha);
    }

    public static void FadeInAndLoadLevel(string levelToLoad, float delay = 0f)
    {
        instance.levelToLoad = levelToLoad;
        // The delay is measured in Time.time seconds; 0 lets the fade begin on the next Update.
        instance.fadeStartTime = Time.time + delay;
        FadeIn();
    }

    public static void FadeInAndQuitGame()
    {
        instance.exitGame = true;
        instance.fadeStartTime = Time.time;
        FadeIn();
    }

    private static void FadeIn()
    {
        instance.isFading = true;
        instance.fadeIn = true;
        instance.image.enabled = true;
    }

    public static void FadeOut()
    {
        instance.loadingText.SetActive(false);
        instance.isFading = true;
        instance.fadeIn = false;
    }

    public static void MakeWhite()
    {
        // Sets full white at once without starting a fade; RedoFadeOut does the same and then
        // fades out.
        instance.image.color = instance.white;
        instance.currentAlpha = 1f;
        instance.image.enabled = true;
        SoundManager.SetVolumeMultiplier(0f);
    }

    public static void RedoFadeOut()
    {
        instance.image.color = instance.white;
        instance.image.enabled = true;
        instance.currentAlpha = 1f;
        instance.isFading = true;
        instance.fadeIn = false;
    }

    private void QuitGame()
    {
        Application.Quit();
    }
}
