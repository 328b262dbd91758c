/*
 * Plays a booted level through simulated clicks, drags, scroll commands and touches, and checks
 * what is found, which sounds start, what is written to the save files and where the camera ends
 * up. Run replaces plain frame stepping wherever sounds matter: after each frame it looks at every
 * AudioSource under SoundManager and records a clip name only when its source goes from silent to
 * playing. The played list and the wasPlaying map belong to each test instance, so each test
 * starts with both empty and clears played just before the actions whose sounds it compares.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Finding targets and looking around the level.</summary>
public class PlayTests : GameTest
{
    /// <summary>
    /// Clip names in the order they started; a clip started twice appears twice.
    /// </summary>
    readonly List<string> played = new List<string>();
    /// <summary>
    /// Last playing state seen for each source, so a sound that keeps playing across frames is
    /// counted once.
    /// </summary>
    readonly Dictionary<AudioSource, bool> wasPlaying = new Dictionary<AudioSource, bool>();

    /// <summary>Runs frames and notes each sound SoundManager starts.</summary>
    void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Program.Frames(1);
            foreach (AudioSource s in SoundManager.instance.GetComponentsInChildren<AudioSource>())
            {
                bool was;
                // A source not seen before counts as silent. Only a change between two checks
                // counts, so a sound that stops and starts again within one frame is recorded
                // once.
                if (s.isPlaying && !(wasPlaying.TryGetValue(s, out was) && was)) played.Add(s.clip.name);
                wasPlaying[s] = s.isPlaying;
            }
        }
    }

    /// <summary>
    /// Null when no findable with that name is registered.
    /// </summary>
    static Findable Target(int n) { return Findable.targets.Find(f => f.name == "Target" + n); }
    static string Centred { get { return ScrollViewSnappable.instance.GetRectClosestToCenter().name; } }
    /// <summary>
    /// Counts playing animators anywhere in the scene, which these tests treat as the number of
    /// smoke puffs.
    /// </summary>
    static int Smokes { get { return System.Array.FindAll(Object.FindObjectsOfType<SpriteSwapAnimator>(), a => a.playing).Length; } }

    [Fact]
    public void AClickOnATargetFindsItShowsItAndUnlocksTheNextLevel()
    {
        Boot();
        // Two seconds let the level settle; played is then cleared so boot sounds don't count.
        Run(120);
        played.Clear();
        // The screen point lies on Target3 in the starting view; the find is saved at once.
        Program.Click(1392f, 432f);
        Assert.Contains("\"name\":\"Target3\",\"found\":true", ReadData("targets.data"));
        FoundCircle circle = Object.FindObjectOfType<FoundCircle>();
        Assert.Equal("Target3(Clone)", circle.findableLocator.GetChild(0).name);
        Assert.Equal("Monkey", circle.targetName.GetComponent<UnityEngine.UI.Text>().text);
        // The preview's found mark appears only after the found sequence, which plays PrePling,
        // Hallo and Pling in that order.
        Assert.False(Target(3).interfacePreview.foundImage.activeSelf);
        Run(120);
        Assert.Equal(new[] { "PrePling", "Hallo", "Pling" }, played);
        Assert.True(Target(3).interfacePreview.foundImage.activeSelf);
        Assert.Equal("Target3", Centred);
        Assert.Equal("2", LevelProgressPanel.instance.targetsLeftToUnlockLabel.text);
        Run(200);
        Assert.Null(Object.FindObjectOfType<FoundCircle>());

        // The first of these clicks leaves the progress popup closed and the next level
        // unrecorded; the second writes the unlock to sessions.data.
        Program.Click(636f, 540f);
        Run(300);
        Assert.False(LevelProgressPopup.instance.panel.gameObject.activeSelf);
        Assert.DoesNotContain("\"level\":\"Jungle\"", ReadData("sessions.data"));
        Program.Click(960f, 702f);
        Run(300);
        Assert.Contains("\"level\":\"Jungle\",\"unlocked\":true", ReadData("sessions.data"));
        Assert.Contains("\"enoughFoundSetName\":[\"One\"],\"enoughFoundSetValue\":[true]", ReadData("sessions.data"));
        Assert.True(LevelProgressPopup.instance.panel.isAtOne);
        Assert.True(LevelProgressPanel.instance.nextAreaButton.activeSelf);
        Assert.Equal("", Errors);

        // After a restart the saved found state comes back, so every preview shows its found mark.
        Restart();
        Boot();
        Assert.All(Object.FindObjectsOfType<TargetPreview>(), p => Assert.True(p.foundImage.activeSelf));
    }

    [Fact]
    public void OnlyAQuickTapOffTheInterfaceFindsAndEmptyGroundSmokes()
    {
        Boot();
        Run(120);
        // Held past a quick tap: nothing found.
        Vector3 p = Screen(Scenes.TargetPositions[0]);
        // Thirty frames is half a second, longer than a quick tap.
        Input.SetMousePosition(p);
        Input.SetMouseButton(0, true);
        Run(30);
        Input.SetMouseButton(0, false);
        Run(2);
        Assert.False(Target(1).wasFound);

        // A target under the targets strip: the tap goes to the strip.
        Target(2).transform.position = Camera.main.ScreenToWorldPoint(new Vector3(1700f, 60f, 0f));
        played.Clear();
        // Screen point (1700, 60) lies on the targets strip, so the target moved under it is not
        // found and no tap sound or smoke follows.
        Program.Click(1700f, 60f);
        Run(2);
        Assert.False(Target(2).wasFound);
        Assert.DoesNotContain("Tap", played);
        Assert.Equal(0, Smokes);

        // Empty ground: the tap sound and a smoke puff there, which empties when done.
        played.Clear();
        Program.Click(300f, 800f);
        Run(1);
        Assert.Equal(new[] { "Tap" }, played);
        SpriteSwapAnimator smoke = System.Array.Find(Object.FindObjectsOfType<SpriteSwapAnimator>(), a => a.playing);
        // The puff appears at the world point under the tap.
        Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(300f, 800f, 0f)).x, smoke.transform.position.x, 3);
        Run(30);
        Assert.Null(smoke.spriteRenderer.sprite);

        // A found target tapped again replays its sound, with no new circle.
        ClickWorld(Scenes.TargetPositions[0]);
        // The first tap finds it, and 400 frames let the found sequence end before the second tap.
        Run(400);
        played.Clear();
        ClickWorld(Scenes.TargetPositions[0]);
        Run(2);
        Assert.Equal(new[] { "Hallo" }, played);
        Assert.Null(Object.FindObjectOfType<FoundCircle>());
    }

    [Fact]
    public void TriggersUnderOnePointAllFireButTheSingledOutOneOnlyAlone()
    {
        Boot();
        Run(120);
        // Two findables under one point: both found with one tap.
        Target(3).transform.position = Scenes.TargetPositions[0];
        // Target3 has just been moved onto Target1's position.
        ClickWorld(Scenes.TargetPositions[0]);
        Assert.True(Target(1).wasFound && Target(3).wasFound);

        // A spawner alone on empty ground fires instead of the tap smoke; over a findable it waits.
        GameObject spark = Engine.CreatePrefab("Spark");
        // The spawners are made directly, active at once, with a 1×1 collider and a rigidbody so
        // taps reach them; Run(1) lets them start before the clicks.
        TriggerSpawnParticle alone = Spawner(new Vector3(-8f, 3f, 0f), spark);
        TriggerSpawnParticle overTarget = Spawner(Scenes.TargetPositions[1], spark);
        Run(1);
        ClickWorld(new Vector3(-8f, 3f, 0f));
        ClickWorld(Scenes.TargetPositions[1]);
        // currentValue 1 marks the spawner that fired.
        Assert.Equal(1f, alone.currentValue);
        Assert.Equal(0f, overTarget.currentValue);
        Assert.True(Target(2).wasFound);
        Assert.Equal(0, Smokes);
    }

    static TriggerSpawnParticle Spawner(Vector3 position, GameObject spawn)
    {
        GameObject go = new GameObject("Spawner");
        go.transform.position = position;
        go.AddComponent<BoxCollider2D>().size = Vector2.one;
        go.AddComponent<Rigidbody2D>();
        TriggerSpawnParticle t = go.AddComponent<TriggerSpawnParticle>();
        t.objectToSpawn = spawn;
        return t;
    }

    [Fact]
    public void DragPansWheelZoomsAndTheViewComesBackLater()
    {
        Boot();
        Run(120);
        Program.Drag(900f, 500f, 1300f, 700f);
        // The camera moves against the drag: 400 px right and 200 px up, on a 1080 px high view
        // spanning 10 units, give -3.704 and -1.852.
        Assert.Equal(-400f * 10f / 1080f, Camera.main.transform.position.x, 4);
        Assert.Equal(-200f * 10f / 1080f, Camera.main.transform.position.y, 4);
        Program.Run("scroll 1");
        // One scroll step divides the orthographic size of 5 by 1.2, to about 4.167.
        Assert.Equal(5f / 1.2f, Camera.main.orthographicSize, 4);
        Vector3 view = Camera.main.transform.position;

        // Leaving the level and coming back, then quitting and starting again.
        LevelManager.LoadLevel("Jungle");
        // Another level starts at the origin; coming back to this one restores the saved view, and
        // so does a full quit and restart.
        Run(200);
        Assert.Equal(Vector2.zero, (Vector2)Camera.main.transform.position);
        LevelManager.LoadLevel("JungleTutorial");
        Run(200);
        Assert.Equal(view, Camera.main.transform.position);
        Program.Quit();
        Restart();
        Boot();
        Assert.Equal(view, Camera.main.transform.position);
        Assert.Equal(5f / 1.2f, Camera.main.orthographicSize, 4);

        // A quick pinch spreading from 200 to 300 px zooms in and finds nothing under its first finger.
        Run(120);
        Vector3 under = Screen(Target(1).transform.position);
        for (int i = 0; i <= 11; i++)
        {
            // half goes from 100 to 150 over steps 1 to 10 and holds on the end step. The fingers
            // spread from 200 to 300 px, a factor of 1.5 that divides the size again, and finger 0
            // starts exactly on Target1.
            float half = 100f + 50f * Mathf.Min(i, 10) / 10f;
            TouchPhase phase = i == 0 ? TouchPhase.Began : i == 11 ? TouchPhase.Ended : TouchPhase.Moved;
            Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(under.x + 100f - half, under.y), phase = phase },
                new Touch { fingerId = 1, position = new Vector2(under.x + 100f + half, under.y), phase = phase });
            Run(1);
        }
        Assert.Equal(5f / 1.2f / 1.5f, Camera.main.orthographicSize, 3);
        Assert.False(Target(1).wasFound);
    }

    [Fact]
    public void TheViewKeepsToTheLevelAndZoomLimitsUnlessLiftedOrHeld()
    {
        Boot();
        Run(120);
        Camera cam = Camera.main;
        CameraControls controls = CameraControls.instance;
        // Four large drags push the view to its lower left limit. For x that is the level's left
        // edge at -16 plus half the view width, 5 × aspect. For y it is the bottom at -9 plus half
        // the height, 5, less the strip's 200 of 1080 px in world units.
        for (int i = 0; i < 4; i++) Program.Drag(100f, 300f, 1800f, 1000f);
        // Left edge at the level's; the strip's 200 of 1080 may hang below it.
        Assert.Equal(-16f + 5f * cam.aspect, cam.transform.position.x, 3);
        Assert.Equal(-9f + 5f - 10f * 200f / 1080f, cam.transform.position.y, 3);
        // The strip moved to the left side, as the settings do it.
        PlayerPrefs2.SetInt("TargetsPanelPosition", (int)TargetsPanel.PanelPosition.Left);
        // With the strip on the left, x may go further left by 200 of 1920 px of the view width 10
        // × aspect, and y stops at -9 + 5 = -4.
        TargetsPanel.instance.DetermineTargetPanelPosition();
        controls.UpdateCameraBounds();
        Program.Drag(400f, 300f, 1800f, 1000f);
        Assert.Equal(-16f + 5f * cam.aspect - 10f * cam.aspect * 200f / 1920f, cam.transform.position.x, 3);
        Assert.Equal(-4f, cam.transform.position.y, 3);
        for (int i = 0; i < 10; i++) Program.Run("scroll -3");
        // Zooming out stops when the view width, 2 × size × aspect, equals the level width of 32.
        Assert.Equal(32f / 2f / cam.aspect, cam.orthographicSize, 3);
        for (int i = 0; i < 10; i++) Program.Run("scroll 3");
        Assert.Equal(controls.minOrthographicSize, cam.orthographicSize);

        controls.SetScrollSensitivity(0.4f);
        Program.Run("scroll -1");
        Assert.Equal(2.8f, cam.orthographicSize, 4);

        Vector3 held = cam.transform.position;
        // While not controllable, a drag leaves the camera where it was.
        controls.SetControllable(false);
        Program.Drag(900f, 500f, 1300f, 700f);
        Assert.Equal(held, cam.transform.position);
        controls.SetControllable(true);
        // A press taken by a dial or slider: still until released, then free again.
        Input.SetMousePosition(new Vector3(900f, 500f, 0f));
        Input.SetMouseButton(0, true);
        Run(1);
        // Called during a held press, it keeps the camera still until that press ends; the next
        // drag moves it again.
        controls.WaitForInteraction();
        Input.SetMousePosition(new Vector3(1300f, 700f, 0f));
        Run(5);
        Input.SetMouseButton(0, false);
        Run(2);
        Assert.Equal(held, cam.transform.position);
        Program.Drag(900f, 500f, 1000f, 500f);
        Assert.NotEqual(held, cam.transform.position);

        // With this setting the view may pass the level's left edge.
        Sett.ings.allowAnyZoomAndPosition = true;
        for (int i = 0; i < 10; i++) Program.Drag(400f, 300f, 1800f, 1000f);
        Assert.True(cam.transform.position.x < -16f);
    }
}
