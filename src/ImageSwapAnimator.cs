/*
 * Plays a flipbook of sprites on a UI Image at a fixed frame rate, with optional looping, a random
 * start offset, random pauses between loops and reshuffled frame order. Update advances at most
 * one frame per call by comparing a timer against delay. Play, Stop, GoToFrame and NextFrame let
 * other code drive it, and Play and Stop also set the inherited currentValue to 1 and 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class ImageSwapAnimator : ValueBehaviour
{
    public bool playing = true;
    [HideWhenTrue(nameof(playing))]
    public bool setFirstFrameOnEnable = true;
    public bool emptySpriteOnStop;
    public int framesPerSecond = 2;
    public bool loop = true;
    [HideWhenFalse(nameof(randomTimeBetweenLoop))]
    public float maxTimeBetweenLoop = 2f;
    [HideWhenFalse(nameof(loop))]
    public bool randomTimeBetweenLoop;
    public bool randomTimeOffset = true;
    [FormerlySerializedAs("randomOrder")]
    public bool randomFrameOrder;
    public Sprite[] frames;

    private Image image;
    private int currentFrame;
    private float timer;
    private float delay = 0.16f;

    private void OnEnable() {
        image = GetComponent<Image>();
        if(randomFrameOrder && frames != null && frames.Length > 0)ShuffleSprites();
        
        if(playing) Play();
        // Runs after Play, which zeroes the timer, so the offset survives: at 2 fps the first
        // frame shows for 0 to 0.5 s less.
        if(randomTimeOffset) timer = Random.value*(1f/framesPerSecond);
        if(!playing && setFirstFrameOnEnable) image.sprite = frames[currentFrame];
    }

    public void Stop()
    {
        playing = false;
        currentValue = 0f;
        if(emptySpriteOnStop)image.sprite = null;
    }

    public void ResetToFirstFrame()
    {
        image.sprite = frames[0];
    }

    public void Play()
    {
        if(frames==null || frames.Length == 0){
            Debug.Log("Empty spritesheet animator here!", gameObject);
            enabled = false;
            return;
        }
        // delay is seconds per frame, so 2 fps gives 0.5 s.
        delay = 1f/framesPerSecond;
        timer = 0;
        currentFrame = 0;
        currentValue = 1f;
        playing = true;
        image.sprite = frames[currentFrame];
    }

    public void GoToFrame(int frame)
    {
        if(frame >= frames.Length || frame < 0)
        {
            Debug.LogError("Can't set the frame to an index that's higher than the max!", gameObject);
            return;
        }
        currentFrame = frame;
        image.sprite = frames[currentFrame];
    }

    public void NextFrame()
    {
        currentFrame++;

        if(currentFrame >= frames.Length)
        {
            currentFrame = 0;
            if(!loop)
            {
                // Without looping, the index wraps to 0 but the sprite is left as it was.
                return;
            }
            else{
                if(randomFrameOrder) ShuffleSprites();
            }
        }

        image.sprite = frames[currentFrame];

    }

    void ShuffleSprites() {
        // Reshuffles until the first frame differs from the previous last one, so a loop boundary
        // doesn't show the same sprite twice. A single frame, or frames all the same, skip the retry.
        Sprite preUpdateLast = frames[frames.Length-1];
        do{
            for (int i = 0; i < frames.Length; i++)
            {
                // Each slot swaps with a random slot at or after it, giving a random permutation.
                int rnd = Random.Range(i, frames.Length);
                Sprite temp = frames[rnd];
                frames[rnd] = frames[i];
                frames[i] = temp;
            }
        }while(frames.Length > 1 && frames[0] == preUpdateLast && System.Array.Exists(frames, frame => frame != preUpdateLast));
    }

    void Update()
    {
        if(!playing) return;

        if(timer < delay)
        {
            timer += Time.deltaTime;
        }
        else
        {
            // Subtracting delay instead of zeroing keeps the leftover time, so frame timing
            // doesn't drift when frame lengths vary.
            timer -= delay;
            currentFrame++;
            if(currentFrame >= frames.Length)
            {
                if(loop)
                {
                    currentFrame = 0;
                    if(randomTimeBetweenLoop)
                    {
                        // Pushes the timer below zero, so the first frame of the next loop holds
                        // up to maxTimeBetweenLoop seconds longer.
                        timer -= Random.value*maxTimeBetweenLoop;
                    }
                }
                else
                {
                    // A non-looping run stays on its last frame and stops.
                    currentFrame = frames.Length-1;
                    playing = false;
                }
                if(randomFrameOrder) ShuffleSprites();
            }

            image.sprite = frames[currentFrame];
        }
    }

    public void Empty()
    {
        // Clears the sprite even when emptySpriteOnStop is off.
        Stop();
        image.sprite = null;
    }

    /// <summary>
    /// An editor reset seeds the frame list with the Image's current sprite.
    /// </summary>
    void Reset() {
        frames = new Sprite[1];
        frames[0] = GetComponent<Image>().sprite;
    }
}
