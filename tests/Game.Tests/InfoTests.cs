/*
 * Tests for the target info panel, language switching and the split storage of long settings. They
 * drive the booted tutorial scene with simulated taps, keys, drags and a plugged-in pad. Several
 * tests call Restart and boot again to check that what PlayerPrefs2 saved in the temp data folder
 * is read back.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InfoTests : GameTest
{
    static TargetInfo Info { get { return TargetInfo.instance; } }

    /// <summary>
    /// Cells are found by child name in the preview container of the targets strip.
    /// </summary>
    static RectTransform Cell(string name) { return (RectTransform)TargetsPanel.instance.previewContainer.Find(name); }

    static void Tap(RectTransform rt)
    {
        Vector2 p = Scenes.ScreenPoint(rt);
        Program.Click(p.x, p.y);
        // The thirty frames give the panel time to open before the caller asserts on it.
        Program.Frames(30);
    }

    static LanguagePickerPanel Picker { get { return InGameInterface.instance.settingsPanel.GetComponent<SettingsPanel>().languagePanel.GetComponent<LanguagePickerPanel>(); } }

    /// <summary>
    /// The extra frames let the tutorial settle, and the tests then expect the first target's
    /// description to be shown already.
    /// </summary>
    static void BootAndWait() { Boot(); Program.Frames(150); }

    [Fact]
    public void TappingAStripCellOpensItsDescriptionWhichClosesAndSwipes()
    {
        BootAndWait();
        Tap(Cell("Target2"));
        Assert.Equal(TargetInfo.InfoType.Target, Info.openedType);
        Assert.Equal("A <b>toucan</b> sits high up in a tree, guarding its nest.", Info.description.text);
        // The click goes to a world point outside the panel, and that closes the panel.
        ClickWorld(new Vector3(-8f, 3.5f, 0f));
        Assert.False(Info.gameObject.activeSelf);

        Tap(Cell("LevelProgress"));
        Assert.Equal("Find 3 more targets to unlock the next area.", Info.description.text);
        // With a description open, Escape closes it; a second Escape with nothing open opens the
        // options.
        Program.Run("key Escape");
        Assert.Equal(TargetInfo.InfoType.None, Info.openedType);
        Program.Run("key Escape");
        Assert.Equal(TargetInfo.InfoType.Options, Info.openedType);
        Assert.True(Info.optionsButtons[0].activeSelf);
        Assert.False(Info.description.gameObject.activeSelf);

        // The options cell comes to the centre; a swipe brings the first target there instead.
        Program.Frames(30);
        // This is a 200-pixel leftward swipe along the strip, which moves the centre from the
        // options to the first target.
        Program.Drag(960f, 100f, 760f, 100f);
        Assert.Equal(TargetInfo.InfoType.Target, Info.openedType);
        Assert.Contains("<b>explorer</b>", Info.description.text);

        // With a controller, pushing the second stick along the strip from the options does the same.
        Rewired.Joystick pad = Rewired.ReInput.controllers.PlugJoystick("Pad");
        // Pressing and releasing B returns to the options, so the stick push below starts from the
        // same place as the swipe did.
        pad.SetButton("B", true);
        Program.Frames(1);
        pad.SetButton("B", false);
        Program.Frames(30);
        Assert.Equal(TargetInfo.InfoType.Options, Info.openedType);
        pad.SetAxis("RightStickX", 1f);
        Program.Frames(2);
        Assert.Equal(TargetInfo.InfoType.Target, Info.openedType);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void AChosenLanguageTranslatesTheOpenInfoAndIsStillChosenAfterARestart()
    {
        BootAndWait();
        Assert.Contains("<b>explorer</b>", Info.description.text);
        Text area = Info.areaNameLocalize.GetComponent<Text>();
        Assert.Equal("Jungle Edge", area.text);

        Picker.SetLanguage("Japanese");
        Assert.Equal("<size=50>探検家</size>が川の近くで地図をなくしました。", Info.description.text);
        Assert.Equal("ジャングルの入り口", area.text);
        // The choice is written to PlayerPrefs2.json under "I2 Language", and this lets the
        // restart below come back in Japanese.
        Assert.Contains("\"I2 Language\"", ReadData("PlayerPrefs2.json"));

        Restart();
        BootAndWait();
        Assert.Equal("Japanese", LocalizationManager.CurrentLanguage);
        Assert.Equal("ja", LocalizationManager.CurrentLanguageCode);
        Assert.Equal("ジャングルの入り口", Info.areaNameLocalize.GetComponent<Text>().text);

        // Right-to-left: a bold span broken over lines is bolded line by line.
        Picker.SetLanguage("Arabic");
        Assert.True(LocalizationManager.IsRight2Left);
        // OpenForRect opens the third target's description directly, without a tap.
        Info.OpenForRect(Cell("Target3"));
        Assert.Equal("<b>قرد يتدلى من غصن</b>\n<b>يبحث</b> عن الموز.", Info.description.text);
        Picker.SetLanguage("Chinese (Simplified)");
        Assert.Equal("一只<size=50>猴子</size>挂在树枝上，\n正在找香蕉。", Info.description.text);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void TheNotTranslatedNoticeShowsOnceWhenADescriptionLacksTheLanguage()
    {
        BootAndWait();
        NotLocalizedPopup popup = NotLocalizedPopup.instance;
        Assert.False(popup.panel.gameObject.activeSelf);
        // The notice has not yet counted as shown.
        Assert.Equal(0, PlayerPrefs2.GetInt("NotLocalizedPopupShown", 0));

        // Japanese lacks the monkey's description; the no-targets hint is translated.
        LocalizationManager.SetLanguageAndCode("Japanese", "ja");
        // With no targets, toggling the popup off and on leaves the count at 0; the count is only
        // set once the restarted boot shows the notice.
        Findable.targets.Clear();
        popup.gameObject.SetActive(false);
        popup.gameObject.SetActive(true);
        Assert.Equal(0, PlayerPrefs2.GetInt("NotLocalizedPopupShown", 0));

        Restart();
        BootAndWait();
        Program.Frames(60);
        Assert.True(NotLocalizedPopup.instance.panel.gameObject.activeSelf);
        Assert.True(NotLocalizedPopup.instance.panel.isAtOne);
        Assert.False(Info.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs2.GetInt("NotLocalizedPopupShown", 0));
        // HelpTranslate opens a help page, and the panel is gone after 60 frames.
        NotLocalizedPopup.instance.HelpTranslate();
        Assert.Equal("https://game.example/translating", Application.lastOpenedURL);
        Program.Frames(60);
        Assert.False(NotLocalizedPopup.instance.panel.gameObject.activeSelf);

        Restart();
        BootAndWait();
        // Because the count reached 1, the next boot does not show the notice again.
        Assert.False(NotLocalizedPopup.instance.panel.gameObject.activeSelf);
    }

    [Fact]
    public void TheStorageSplitsLongValuesAndJoinsThemBack()
    {
        // Example: big has 16001 chars. It is stored as a header "[I2split]3" under "Big", and
        // parts are keyed "[I2split]" plus index plus key: part 1 holds the 8000 b's and part 2
        // holds "c". The 8000-char small value stays unsplit.
        I2CustomPersistentStorage storage = new I2CustomPersistentStorage();
        string small = new string('s', 8000), big = new string('a', 8000) + new string('b', 8000) + "c";
        storage.SetSetting_String("Small", small);
        storage.SetSetting_String("Big", big);
        Assert.Equal(small, PlayerPrefs2.GetString("Small", null));
        Assert.Equal("[I2split]3", PlayerPrefs2.GetString("Big", null));
        Assert.Equal(new string('b', 8000), PlayerPrefs2.GetString("[I2split]1Big", null));
        Assert.Equal("c", PlayerPrefs2.GetString("[I2split]2Big", null));
        // Restart clears memory, so the read has to join the parts from the saved prefs.
        Restart();
        Assert.Equal(big, storage.GetSetting_String("Big", null));
        Assert.True(storage.HasSetting("Big"));

        // Deleting removes the header and every part key.
        storage.DeleteSetting("Big");
        Assert.False(PlayerPrefs2.HasKey("Big"));
        Assert.False(PlayerPrefs2.HasKey("[I2split]0Big"));
        Assert.False(PlayerPrefs2.HasKey("[I2split]2Big"));

        // The part count after the marker is not a number, so the read logs an error and returns
        // the given default.
        PlayerPrefs2.SetString("Broken", "[I2split]x");
        Assert.Equal("fallback", storage.GetSetting_String("Broken", "fallback"));
        // Saving null does not store anything and logs an error.
        storage.SetSetting_String("Null", null);
        Assert.Contains("Error loading PlayerPrefs2 Broken", Errors);
        Assert.Contains("Error saving PlayerPrefs2 Null", Errors);
    }
}
