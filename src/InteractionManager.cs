/*
 * Turns a single press, from touch or mouse or from a controller button at the on-screen cursor,
 * into trigger events on 2D colliders under that point, plus tap feedback. Update reads the input
 * source chosen by ApplicationManager, then calls CheckTriggerDown on press and CheckTriggerUp on
 * release. The two share the triggersOnDown, triggered and forcedSingledOutTrigger state, so an up
 * only reaches triggers that received the matching down. A quick tap that no trigger answered
 * plays a sound and a smoke effect at the world point instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class InteractionManager : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake, so it points at whichever instance woke last.
    /// </summary>
    public static InteractionManager instance;

    public GameObject tapSmoke;

    public Sound tapSound = new Sound("Tap", true);

    /// <summary>
    /// Five reusable smoke effects used in rotation; tapParticleId is the slot the next quick tap
    /// will use.
    /// </summary>
    TapParticle[] tapParticles = new TapParticle[5];
    int tapParticleId;

    bool canInteract = true;

    /// <summary>
    /// Triggers that got a down on the current press and still await their up.
    /// </summary>
    List<TriggerBehaviour> triggersOnDown = new List<TriggerBehaviour>();
    /// <summary>
    /// Triggers whose down, up or quick-tap callback returned true during the current press; Update
    /// uses an empty list to decide on tap feedback.
    /// </summary>
    List<TriggerBehaviour> triggered = new List<TriggerBehaviour>();

    /// <summary>
    /// Shared raycast buffer, so at most ten colliders are considered per press.
    /// </summary>
    RaycastHit2D[] hits = new RaycastHit2D[10];
    bool waitForUpAfterUiInteraction;

    int hitCount;

    Rewired.Player input;

    [System.NonSerialized]
    public float tapStartTime;

    /// <summary>
    /// Set during a down and used at the next up, then cleared.
    /// </summary>
    TriggerBehaviour forcedSingledOutTrigger;

	void Awake () {
        instance = this;
        
        for (int i = 0; i < hits.Length; i++)
            hits[i] = new RaycastHit2D();

        for (int i = 0; i < tapParticles.Length; i++) {
            tapParticles[i] = new TapParticle();
            tapParticles[i].transform = Instantiate(tapSmoke).transform;
            tapParticles[i].animator = tapParticles[i].transform.GetComponent<SpriteSwapAnimator>();
            tapParticles[i].animator.playing = false;
        }

        input = Rewired.ReInput.players.GetPlayer(0);

        ApplicationManager.onInputTypeChange.AddListener(OnInputTypeChange);
    }

    /// <summary>
    /// Releases pending triggers without a quick tap, so a press begun under one input type is not
    /// left waiting for an up from the other.
    /// </summary>
    void OnInputTypeChange()
    {
        if (triggersOnDown.Count > 0)
        {
            CheckTriggerUp(false);
        }
    }

    /// <summary>
    /// Turning interaction off ends the current press at once, with no quick tap.
    /// </summary>
    public void SetInteractable(bool canInteract)
    {
        this.canInteract = canInteract;

        if (!canInteract)
        {
            CheckTriggerUp(false);
        }
    }

	void Update () {
        bool down = false;
        bool up = false; 
        bool quickTap = false;
        bool tapIsOnUi = false;
        Vector2 screenPosition = Vector2.zero;

        if (ApplicationManager.currentInputType == InputType.Controller)
        {
            down = input.GetButtonDown("Tap");
            up = input.GetButtonUp("Tap");
            // Measured from the last accepted press; a release within 0.4 seconds counts as a
            // quick tap.
            quickTap = Time.time - tapStartTime < 0.4f;
            bool longTap = input.GetButtonTimedPress("Tap", 0.4f);

            screenPosition = ControllerCursor.position;

            // After a UI event, the whole controller press counts as on UI until its button is
            // released, so it starts no world trigger.
            if (waitForUpAfterUiInteraction)
            {
                tapIsOnUi = true;
                if (up)
                    waitForUpAfterUiInteraction = false;
            }
        }
        else
        {
            if (Inp.ut.any)
            {
                down = Inp.ut.firstDown;
                up = Inp.ut.firstUp;
                quickTap = Inp.ut.firstQuickTap;
                bool longTap = Inp.ut.firstIsPastQuickTap;
                tapIsOnUi = Inp.ut.isOverUI;
                screenPosition = Inp.ut.firstPosition;
            }
        }

        // TouchDown
        if (canInteract && down && !tapIsOnUi)
        {
            tapStartTime = Time.time;

            // Clearing first means the lists only ever describe the press that is starting now.
            triggered.Clear();
            triggersOnDown.Clear();
            CheckTriggerDown(screenPosition);
        }

        // TouchUp
        if (up)
        {
            // Runs even while interaction is off, so a press already started still gets its up.
            CheckTriggerUp(quickTap);

            if (quickTap && !tapIsOnUi)
            {

                MobileVibrate.Tap();

                // Feedback only when no trigger answered the press, on the down, the up or the
                // quick tap.
                if (triggered.Count == 0)
                {
                    Vector3 worldPos = Inp.ut.To2DWorld(screenPosition, 0);
                    SoundManager.PlaySound(tapSound, worldPos, true);
                    tapParticles[tapParticleId].StartAtPosition(worldPos);
                    // Wraps within the pool, e.g. after slot 4 the next tap uses slot 0.
                    tapParticleId++;
                    if (tapParticleId > tapParticles.Length - 1)
                        tapParticleId = 0;
                }
            }
        }
    }

    /// <summary>
    /// Syncs transforms so colliders moved this frame are where the ray expects them, then casts up
    /// to 100 units from the camera through the screen point.
    /// </summary>
    void CheckTriggerDown(Vector2 screenPosition)
    {
        // update physics
        Physics2D.SyncTransforms();

        // check collisions
        hitCount = Physics2D.GetRayIntersectionNonAlloc(Camera.main.ScreenPointToRay(screenPosition), hits, 100f);
        if (hitCount > 0)
        {
            for (int i = 0; i < hitCount; i++)
            {
                // Every trigger on a hit object is considered, not just the first.
                TriggerBehaviour[] behaviours = hits[i].transform.GetComponents<TriggerBehaviour>();

                for (int j = 0; j < behaviours.Length; j++)
                {
                    TriggerBehaviour trigger = behaviours[j];

                    if (trigger.enabled && trigger.RequirementsMet())
                    {
                        // A singled-out trigger gets no down event; if several qualify, the last
                        // one found is kept.
                        if (trigger.ShouldBeOnlyObjectTriggered())
                        {
                            forcedSingledOutTrigger = trigger;
                        }
                        else
                        {
                            if (trigger.TriggerDown())
                            {
                                triggered.Add(trigger);
                            }

                            triggersOnDown.Add(trigger);
                        }
                    }
                }
            }
        }
    }

    void CheckTriggerUp(bool quickTap)
    {
        if (triggersOnDown.Count == 0 && forcedSingledOutTrigger == null)
            return;

        // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
        for (int i = triggersOnDown.Count - 1; i >= 0; i--)
        {
            if (triggersOnDown[i] == null)
            {
                triggersOnDown.RemoveAt(i);
                continue;
            }

            // Disabled triggers get no up and stay in the list until the next press clears it.
            if(triggersOnDown[i].enabled)
            {
                if (triggersOnDown[i].TriggerUp())
                {
                    triggered.Add(triggersOnDown[i]);
                }

                if(quickTap)
                {
                    if (triggersOnDown[i].TriggerQuickTap())
                    {
                        triggered.Add(triggersOnDown[i]);
                    }
                }

                triggersOnDown.RemoveAt(i);
            }
        }

        if (forcedSingledOutTrigger != null)
        {
            if (quickTap)
            {
                // The singled-out trigger only gets its quick tap when every trigger that answered
                // this press sits on its own GameObject.
                bool otherTriggered = false;
                for (int i = 0; i < triggered.Count; i++)
                {
                    if (triggered[i].gameObject != forcedSingledOutTrigger.gameObject)
                    {
                        otherTriggered = true;
                        break;
                    }
                }

                if (!otherTriggered && forcedSingledOutTrigger.TriggerQuickTap())
                {
                    triggered.Add(forcedSingledOutTrigger);
                }
            }

            // Cleared whether or not it fired, so it never carries into the next press.
            forcedSingledOutTrigger = null;
        }
    }

    

    /// <summary>
    /// Only the controller branch of Update reads this flag.
    /// </summary>
    public void AvoidInputAfterUIEvent() {
        waitForUpAfterUiInteraction = true;
    }

    class TapParticle {
        public Transform transform;
        public SpriteSwapAnimator animator;

        /// <summary>
        /// Flips the effect horizontally at random so repeated taps look less alike.
        /// </summary>
        public void StartAtPosition(Vector3 position) {
            if(Random.value > 0.5f)
                transform.localScale = new Vector3(-1, 1, 1);
            else
                transform.localScale = Vector3.one;
            transform.position = position;
            animator.Play();
        }
    };

    void OnDestroy()
    {
        // Unhooks the static event so it does not keep calling this destroyed object.
        ApplicationManager.onInputTypeChange.RemoveListener(OnInputTypeChange);
    }
}
