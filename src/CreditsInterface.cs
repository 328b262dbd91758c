/*
 * Runs the credits screen. At start it scrambles where the credit characters stand, it hides the
 * on-screen back button while a controller is the input type, and it returns to the menu when the
 * first player presses UICancel or Next Area.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CreditsInterface : MonoBehaviour
{
    public GameObject buttonBack;
    public TextAsset creditNames;
    public GameObject characterPrefab;
    public float minDistBetweenCharacters;
    public float maxDistBetweenCharacters;
    [Header("Credit character randomization")]
    public int startShuffleAmount = 100;
    public float initialRadius = 2f;
    public float radiusIncrement = 0.8f;
    public float randomRadiusOffset = 0.1f;
    [Header("Sound randomization")]
    public List<Sound> possibleSounds = new List<Sound>();

    Player input;

    class CreditCharacter
    {
        public TriggerCredits.CreditsType role;
        public string name = string.Empty;
    }

    private void Awake() {
        // Applies the button state once before subscribing, so the state is right even if no
        // input-type change ever fires; OnDestroy removes the listener.
        input = ReInput.players.GetPlayer(0);
        OnInputTypeChanged();
        ApplicationManager.onInputTypeChange.AddListener(OnInputTypeChanged);
    }

    private void Start() {
        // Swaps the positions and sounds of the credit characters
        TriggerCredits[] allCredits = FindObjectsOfType<TriggerCredits>();
        for (int i = 0; i < allCredits.Length; i++)
        {
            Component current = allCredits[i];
            // Each character swaps with a random one, possibly itself. Position and quick-tap
            // sound are exchanged between the same pair, so each sound stays with its spot while
            // the characters move. Every TriggerCredits needs a TriggerSoundQuickTap here.
            TriggerCredits swap = allCredits[Random.Range(0, allCredits.Length)];
            Vector3 temp = current.transform.position;
            current.transform.position = swap.transform.position;
            swap.transform.position = temp;
            TriggerSoundQuickTap currentSound = current.GetComponent<TriggerSoundQuickTap>();
            TriggerSoundQuickTap swapSound = swap.GetComponent<TriggerSoundQuickTap>();
            Sound tempSound = currentSound.soundOnQuickTap;
            currentSound.soundOnQuickTap = swapSound.soundOnQuickTap;
            swapSound.soundOnQuickTap = tempSound;
        }
    }

    void OnInputTypeChanged()
    {
        if(ApplicationManager.currentInputType == InputType.Controller)
        {
            buttonBack.SetActive(false);
        }else{
            buttonBack.SetActive(true);
        }
    }

    void Update()
    {
        // Either action leaves the credits the same way as the back button.
        if(input.GetButtonDown("UICancel") || input.GetButtonDown("Next Area"))
        {
            BackToMenu();
        }
    }

    public void BackToMenu() {
        LevelManager.LoadMenu();
        SoundManager.PlayInterfaceSound(new Sound("Toot", true));
    }

    private void OnDestroy() {
        ApplicationManager.onInputTypeChange.RemoveListener(OnInputTypeChanged);
    }
}
