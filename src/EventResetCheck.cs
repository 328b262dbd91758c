/*
 * In event mode, watches for any player input and, after 20 seconds without it, shows a notice
 * counting down to 30 seconds, when it loads the first level and clears the save data. Start
 * disables the component outside event mode; StartChecking enables it again and reloads the
 * countdown text.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Rewired;
using UnityEngine.SceneManagement;
using I2.Loc;

public class EventResetCheck : MonoBehaviour
{
    public static EventResetCheck instance;
    public Text resetHeader;
    public GameObject noticePanel;
    private float lastInteractionTime;
    private string resetText;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        if (!Sett.ings || !Sett.ings.eventMode)
        {
            enabled = false;
            return;
        }
        StartChecking();
    }

    public static void StartChecking()
    {
        instance.enabled = true;
        instance.resetText = LocalizationManager.GetTermTranslation("Interface/ResettingInX");
        if (!LevelManager.CurrectLevelIsFirstLevel())
        {
            // Zero means the countdown is off, so 0.1 is used when Time.time is still 0; on the
            // first level the time is left alone and only input starts the countdown.
            instance.lastInteractionTime = Time.time == 0 ? 0.1f : Time.time;
        }
    }

    void Update()
    {
        if (Inp.ut.any || Input.anyKey || Inp.ut.firstDeltaPosition != Vector2.zero || ReInput.players.GetPlayer(0).GetAnyButton())
        {
            lastInteractionTime = Time.time;
        }
        if (lastInteractionTime != 0 && Time.time > lastInteractionTime + 20f)
        {
            if (!noticePanel.activeSelf)
            {
                noticePanel.SetActive(true);
            }
            // Example: last input at 100 s and now 123.4 s gives Ceil(6.6) = 7 for %count%.
            resetHeader.text = resetText.Replace("%count%", Mathf.Ceil(lastInteractionTime + 30f - Time.time).ToString());
            if (Time.time > lastInteractionTime + 30f)
            {
                // Resetting to zero before reloading stops the reset from firing again next frame.
                lastInteractionTime = 0;
                LevelManager.LoadFirstLevel();
                SaveGame.ClearAllData(false);
            }
        }
        else if (noticePanel.activeSelf)
        {
            noticePanel.SetActive(false);
        }
    }
}
