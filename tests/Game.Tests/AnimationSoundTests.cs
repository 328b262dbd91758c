/*
 * Tests, through a simulated host run at 60 frames per second, that sprite and picture flipbooks,
 * flag flips and tappable characters animate as expected and that pooled sounds, ambient loops and
 * sound triggers play at the right volume. Each test first calls Level to boot and settle the
 * scene. It then builds prefabs in code and clones them with Spawn, and drives time with
 * Program.Frames and input with ClickWorld, Drag or Hold. Helpers such as Sample, Shown, Playing
 * and State turn each frame into text, so a run can be compared with a fixed string. Most tests
 * end by checking that Errors is empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class AnimationSoundTests : GameTest
{
    /// <summary>
    /// Shared sprites. Flipbooks receive a cloned array, so changing a flipbook's frames leaves
    /// this array untouched.
    /// </summary>
    static readonly Sprite[] abc = { Sprite.Blank("A", 1f, 1f), Sprite.Blank("B", 1f, 1f), Sprite.Blank("C", 1f, 1f) };
    static readonly Sprite armDown = Sprite.Blank("ArmDown", 0.2f, 0.5f), armUp = Sprite.Blank("ArmUp", 0.2f, 0.5f);

    /// <summary>The level as the host builds it, after its fade (the volume multiplier is back at 1)
    /// and the strip's first sound.</summary>
    static void Level()
    {
        // Boots first, then runs 120 frames (two seconds) so the scene has settled before any test
        // acts.
        Boot();
        Program.Frames(120);
    }

    static T Spawn<T>(GameObject prefab, Vector3 position) where T : Component
    {
        // Works on the clone, not the prefab. Callers must use the returned component, as the
        // reassignments of same and flip further down do.
        GameObject go = Object.Instantiate(prefab);
        go.transform.position = position;
        return go.GetComponent<T>();
    }

    static SpriteSwapAnimator Flipbook(int fps, bool loop = true, bool random = false)
    {
        GameObject prefab = Engine.CreatePrefab("Flipbook");
        SpriteSwapAnimator flipbook = prefab.AddComponent<SpriteSwapAnimator>();
        flipbook.spriteRenderer = prefab.AddComponent<SpriteRenderer>();
        // Array.Clone gives each flipbook its own array holding the same three sprites.
        flipbook.frames = (Sprite[])abc.Clone();
        flipbook.framesPerSecond = fps;
        flipbook.loop = loop;
        flipbook.randomFrameOrder = random;
        // Kept off so that, as the test expects right after spawning, the first frame shown is A.
        flipbook.randomTimeOffset = false;
        return Spawn<SpriteSwapAnimator>(prefab, Vector3.zero);
    }

    /// <summary>What shows at each 1/60 s frame, for n frames.</summary>
    static string Sample(int n, System.Func<string> what)
    {
        // One character is appended per frame, so the result has length n and index i is the state
        // after i + 1 frames.
        string s = "";
        for (int i = 0; i < n; i++)
        {
            Program.Frames(1);
            s += what();
        }
        return s;
    }

    /// <summary>The frame orders of 400 cycles of a 3-frame flipbook at 30 fps (a frame shows 3 frames).</summary>
    static string[] Cycles(System.Func<string> frame)
    {
        // 3600 samples, taking every third one, give 1200 characters. These are cut into 400
        // slices of three, one per cycle.
        string s = string.Concat(Sample(3600, frame).Where((c, i) => i % 3 == 0));
        return Enumerable.Range(0, 400).Select(i => s.Substring(3 * i, 3)).ToArray();
    }

    /// <summary>
    /// A null sprite is written as "-". This is how a cleared flipbook shows up in the expected
    /// strings.
    /// </summary>
    static string Shown(SpriteRenderer renderer, int n) { return Sample(n, () => renderer.sprite != null ? renderer.sprite.name : "-"); }

    /// <summary>A character (Idle, Wave, PointLeft, Cheering states; arms down) that changes its animation when tapped.</summary>
    static GameObject CharacterPrefab(string name, params string[] animations)
    {
        GameObject prefab = Engine.CreatePrefab(name);
        prefab.AddComponent<SpriteRenderer>().sprite = Sprite.Blank(name, 1f, 2f);
        Animator animator = prefab.AddComponent<Animator>();
        // Idle lasts 2 s and the other clips 1 s. State names given to the trigger must match
        // these clips, or the trigger is expected to switch itself off.
        animator.runtimeAnimatorController = new RuntimeAnimatorController(name, new AnimationClip("Idle", 2f), new AnimationClip("Wave", 1f), new AnimationClip("PointLeft", 1f), new AnimationClip("Cheering", 1f));
        Character character = prefab.AddComponent<Character>();
        character.animator = animator;
        character.armL = Arm("ArmL", prefab);
        character.armR = Arm("ArmR", prefab);
        prefab.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
        prefab.AddComponent<Rigidbody2D>();
        TriggerCharacterAnimation trigger = prefab.AddComponent<TriggerCharacterAnimation>();
        trigger.characters = new[] { character };
        trigger.onAnimationSwap = new UnityEvent();
        // Each named animation replaces both arms with armUp, so a tapped character is expected to
        // show ArmUp on both sides.
        trigger.animations = animations.Select(a => new TriggerCharacterAnimation.ReplacementAnimation { animationName = a, replacementArms = new[] { armUp } }).ToArray();
        return prefab;
    }

    static SpriteRenderer Arm(string name, GameObject parent)
    {
        GameObject arm = new GameObject(name);
        // Passing false keeps the local transform, so the arm sits at the parent's origin.
        arm.transform.SetParent(parent.transform, false);
        SpriteRenderer sprite = arm.AddComponent<SpriteRenderer>();
        sprite.sprite = armDown;
        return sprite;
    }

    /// <summary>
    /// Formats a character as "state/armCurve/left,right", for example "Idle/Down/ArmDown,ArmDown".
    /// </summary>
    static string State(Character c) { return c.currentAnimation.stateName + "/" + c.currentAnimation.armCurve + "/" + c.armL.sprite.name + "," + c.armR.sprite.name; }

    /// <summary>
    /// Looks only at layer 0 of the animator.
    /// </summary>
    static bool Plays(Animator animator, string state) { return animator.GetCurrentAnimatorStateInfo(0).IsName(state); }

    // ---- animate sprites and characters ----

    [Fact]
    public void AFlipbookCyclesItsFramesAndATappedCharacterSwapsAndRestoresItsArms()
    {
        Level();
        // At 4 fps a sprite lasts 60 / 4 = 15 frames. The expected strip therefore runs about
        // fifteen A's, then B's, then C's, and wraps back to A.
        SpriteSwapAnimator flipbook = Flipbook(4);
        Assert.Equal("A", flipbook.spriteRenderer.sprite.name);
        string shown = Shown(flipbook.spriteRenderer, 120);
        Assert.StartsWith("AAAAAAAAAAAAAAABBBBBBBBBBBBBBBBCCCCCCCCCCCCCCCCAAAA", shown);

        Character character = Spawn<Character>(CharacterPrefab("Person", "Wave"), new Vector3(2f, 3f, 0f));
        // One frame passes before the first state check.
        Program.Frames(1);
        Assert.Equal("Idle/Down/ArmDown,ArmDown", State(character));
        // The first tap swaps in the trigger's Wave with raised arms. The second tap restores the
        // base Idle pose and the lowered arms.
        ClickWorld(character.transform.position);
        Assert.Equal("Wave/Up/ArmUp,ArmUp", State(character));
        Assert.True(Plays(character.animator, "Wave"));
        ClickWorld(character.transform.position);
        Assert.Equal("Idle/Down/ArmDown,ArmDown", State(character));
        Assert.True(Plays(character.animator, "Idle"));
        Assert.Equal("", Errors);
    }

    // ---- hear the level ----

    /// <summary>The pooled voices of the SoundManager that play now, as "clip@volume heard".</summary>
    static string Playing()
    {
        return string.Join(" ", SoundManager.instance.GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name + "@" + Heard(s).ToString("0.##")));
    }

    /// <summary>
    /// The loudness actually heard is the source's own volume times the global listener volume.
    /// </summary>
    internal static float Heard(AudioSource source) { return source.volume * AudioListener.volume; }

    static T Tappable<T>(string name, Vector3 position) where T : TriggerBehaviour
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        // A one-unit collider and a rigidbody make the object hittable by ClickWorld and Hold.
        go.AddComponent<BoxCollider2D>().size = Vector2.one;
        go.AddComponent<Rigidbody2D>();
        return go.AddComponent<T>();
    }

    /// <summary>A looping ambient source (maxDistance 8) at x, on the level's mixer group.</summary>
    static AmbientSource Ambient(float x, string sound = "Toot", float maxTimeBetweenPlays = 0f, bool disregardDistance = false)
    {
        GameObject prefab = Engine.CreatePrefab("Ambient");
        AudioSource source = prefab.AddComponent<AudioSource>();
        source.maxDistance = 8f;
        source.volume = 0.8f;
        // The mixer group comes from a fresh mixer that has a single group named Ambient.
        source.outputAudioMixerGroup = new AudioMixer("Mixer", "Ambient").FindMatchingGroups("Ambient")[0];
        AmbientSource ambient = prefab.AddComponent<AmbientSource>();
        ambient.sound = new Sound(sound);
        ambient.maxTimeBetweenPlays = maxTimeBetweenPlays;
        ambient.disregardDistanceMuting = disregardDistance;
        return Spawn<AmbientSource>(prefab, new Vector3(x, 0f, 0f));
    }

    [Fact]
    public void ATappedSoundTriggerPlaysItsGroupAtTheVolumeAndAFarAmbientLoopIsMutedUntilTheViewComesNear()
    {
        Level();
        // A volume of 0.5 halves every sound, so a click source at full volume is heard at 0.5.
        SoundManager.SetVolume(0.5f);
        TriggerSound trigger = Tappable<TriggerSound>("Bell", new Vector3(2f, 3f, 0f));
        trigger.soundOnQuickTap = new Sound("Click");
        // Empty down and up sounds leave the quick-tap sound as the only one that plays.
        trigger.soundOnDown = new Sound("");
        trigger.soundOnUp = new Sound("");
        ClickWorld(trigger.transform.position);
        // The Click group holds Click01 and Click02, and either may play.
        Assert.Matches("^Click0[12]@0.5$", Playing());

        // At x 14 the source lies outside its maxDistance of 8 from the starting view, so its loop
        // is expected to stay silent.
        AmbientSource ambient = Ambient(14f);
        AudioSource loop = ambient.GetComponent<AudioSource>();
        Program.Frames(3);
        Assert.False(loop.isPlaying);
        // A drag from screen x 1700 to 200 is expected to move the view close enough to x 14 for
        // the loop to start.
        Program.Drag(1700f, 540f, 200f, 540f);
        Program.Frames(3);
        Assert.True(loop.isPlaying);
        Assert.Equal("Toot", loop.clip.name);
        Assert.Equal("", Errors);
    }

    // ---- the rules beneath them ----

    [Fact]
    public void FlipbooksLoopStopOrShuffleTheirFramesAndFlipsFollowTheirRate()
    {
        Level();
        // A fixed seed makes the shuffled orders and random choices repeat from run to run.
        Random.InitState(3);
        SpriteSwapAnimator once = Flipbook(4, loop: false);
        // Without loop the strip is 15 A's and 16 B's, and C then holds. The animator stops with
        // playing false and currentValue 0.
        Assert.Equal("AAAAAAAAAAAAAAABBBBBBBBBBBBBBBBCCCCCCCCCCCCCCCCCCCCC", Shown(once.spriteRenderer, 52));
        Assert.False(once.playing);
        Assert.Equal(0f, once.currentValue);
        once.emptySpriteOnStop = true;
        // Play restarts at A. With emptySpriteOnStop set, the sprite is cleared after the last
        // frame, so the sample ends "C-".
        once.Play();
        Assert.Equal("A", once.spriteRenderer.sprite.name);
        Assert.EndsWith("C-", Shown(once.spriteRenderer, 48));

        SpriteSwapAnimator slow = Flipbook(-2);
        // The first B is expected at sample index 121 of 130.
        Assert.Equal(121, Shown(slow.spriteRenderer, 130).IndexOf("B"));

        // Shuffled: each cycle shows every frame once, never the last one twice in a row, in varied orders.
        SpriteSwapAnimator shuffled = Flipbook(30, random: true);
        string[] orders = Cycles(() => shuffled.spriteRenderer.sprite.name);
        for (int i = 0; i < orders.Length; i++)
        {
            // Sorting each cycle's three letters must give ABC, so every frame appears exactly
            // once per cycle.
            Assert.Equal("ABC", string.Concat(orders[i].OrderBy(c => c)));
            if (i > 0) Assert.NotEqual(orders[i - 1][2], orders[i][0]);
        }
        // Three frames allow 3 × 2 × 1 = 6 orders, and all of them must occur within the 400
        // cycles.
        Assert.Equal(6, orders.Distinct().Count());
        GameObject picture = Engine.CreatePrefab("Picture");
        picture.AddComponent<Image>();
        ImageSwapAnimator images = picture.AddComponent<ImageSwapAnimator>();
        images.frames = (Sprite[])abc.Clone();
        images.framesPerSecond = 30;
        images.randomFrameOrder = true;
        images.randomTimeOffset = false;
        Image image = Spawn<Image>(picture, Vector3.zero);
        orders = Cycles(() => image.sprite.name);
        // A picture flipbook reshuffles its later frames too: some cycle keeps the first frame in a new order.
        Assert.True(orders.Skip(1).Where((o, i) => o[0] == orders[i][0] && o != orders[i]).Any());

        // Frames all alike are shown as they are; a single frame to restore on stop still plays.
        GameObject alike = Engine.CreatePrefab("Alike");
        SpriteSwapAnimator same = alike.AddComponent<SpriteSwapAnimator>();
        same.spriteRenderer = alike.AddComponent<SpriteRenderer>();
        same.frames = new[] { abc[1], abc[1] };
        same.randomFrameOrder = true;
        same = Spawn<SpriteSwapAnimator>(alike, Vector3.zero);
        // Two copies of B shuffled still show B on every one of the four frames.
        Assert.Equal("BBBB", Sample(4, () => same.spriteRenderer.sprite.name));
        images.frames = new[] { abc[1], abc[1] };
        // The frames are changed on the picture prefab, so this new clone starts with B.
        Assert.Equal("B", Spawn<Image>(picture, Vector3.zero).sprite.name);
        same.frames = new[] { abc[1] };
        same.setOriginalSpriteOnStop = true;
        // Disabling and re-enabling the component runs its stop and start path with a single frame
        // and restore-on-stop set, and it must end up playing.
        same.enabled = false;
        same.enabled = true;
        Assert.True(same.playing);
        Assert.Equal("", Errors);

        GameObject prefab = Engine.CreatePrefab("Flag");
        SpriteRenderer flag = prefab.AddComponent<SpriteRenderer>();
        SpriteFlipAnimator flip = prefab.AddComponent<SpriteFlipAnimator>();
        // Both offsets are off, so the flip timing matches the fixed string below.
        flip.randomStartOffset = flip.randomSpeedOffset = false;
        flip = Spawn<SpriteFlipAnimator>(prefab, Vector3.zero);
        flag = flip.GetComponent<SpriteRenderer>();
        System.Func<string> flipped = () => flag.flipX ? "1" : "0";
        // 15 + 16 + 16 + 16 + 1 = 64 samples. flipX toggles about every 16 frames, and the first
        // run is one frame shorter because sampling starts after one frame.
        Assert.Equal(new string('0', 15) + new string('1', 16) + new string('0', 16) + new string('1', 16) + "0", Sample(64, flipped));
        // After Stop, flipX stays false for all 20 frames.
        flip.Stop();
        Assert.Equal("00000000000000000000", Sample(20, flipped));
    }

    [Fact]
    public void CharacterTriggersRestoreArmsAnimationsAndDisabledAnimatorsAndFollowTheirSequence()
    {
        Level();
        Random.InitState(5);
        // A chance of 0 keeps the left and right arms alike until the chance is raised to 1
        // further down.
        new GameObject("Randomizer").AddComponent<CharacterRandomizer>().differentArmsChance = 0f;
        GameObject prefab = CharacterPrefab("Pointer");
        // The base pose is set on the prefab before spawning, so the clone returns to PointLeft
        // with a Forward arm curve.
        prefab.GetComponent<Character>().currentAnimation = new Character.CharacterAnimation("PointLeft", Character.ArmCurve.Forward);
        Character pointer = Spawn<Character>(prefab, new Vector3(-2f, 3f, 0f));
        Character still = Spawn<Character>(CharacterPrefab("Still"), new Vector3(-4f, 3f, 0f));
        // With its animator disabled, this character tests that the trigger turns the animator on
        // for the swap and off again on restore.
        still.animator.enabled = false;
        TriggerCharacterAnimation both = Tappable<TriggerCharacterAnimation>("Both", new Vector3(2f, 3f, 0f));
        both.characters = new[] { pointer, still };
        both.animations = new[] { new TriggerCharacterAnimation.ReplacementAnimation { animationName = "Wave", replacementArms = new[] { armUp } } };
        both.onAnimationSwap = new UnityEvent();
        Program.Frames(1);
        Assert.True(Plays(pointer.animator, "PointLeft"));

        ClickWorld(both.transform.position);
        Assert.Equal("Wave/Up/ArmUp,ArmUp", State(pointer));
        Assert.Equal("Wave/Up/ArmUp,ArmUp", State(still));
        Assert.True(Plays(still.animator, "Wave") && still.animator.enabled);
        // While swapped, the animator always animates. On restore it goes back to CullCompletely.
        Assert.Equal(AnimatorCullingMode.AlwaysAnimate, still.animator.cullingMode);
        ClickWorld(both.transform.position);
        Assert.Equal("PointLeft/Forward/ArmDown,ArmDown", State(pointer));
        Assert.True(Plays(pointer.animator, "PointLeft") && pointer.animator.enabled);
        Assert.Equal("Idle/Down/ArmDown,ArmDown", State(still));
        Assert.True(Plays(still.animator, "Idle") && !still.animator.enabled);
        Assert.Equal(AnimatorCullingMode.CullCompletely, still.animator.cullingMode);

        // A sequence without loop stops at its last animation; a pose of the same arm curve keeps the arms.
        TriggerCharacterAnimation sequence = Spawn<TriggerCharacterAnimation>(CharacterPrefab("Seq", "Wave", "Cheering"), new Vector3(2f, -1f, 0f));
        Sprite other = Sprite.Blank("ArmOther", 0.2f, 0.5f);
        // The second step gets different arms. Wave and Cheering share the Up curve, so the arms
        // shown are expected to stay ArmUp.
        sequence.animations[1].replacementArms = new[] { other };
        sequence.animationsAreASequence = true;
        sequence.loop = false;
        Character seq = sequence.characters[0];
        Program.Frames(1);
        string states = "";
        for (int i = 0; i < 3; i++)
        {
            ClickWorld(seq.transform.position);
            states += State(seq) + "=" + sequence.currentValue.ToString("0.##") + " ";
        }
        // currentValue reads 0.5 after the first of two steps and 1 after the second. The third
        // click stays on Cheering because loop is off.
        Assert.Equal("Wave/Up/ArmUp,ArmUp=0.5 Cheering/Up/ArmUp,ArmUp=1 Cheering/Up/ArmUp,ArmUp=1 ", states);

        // Different arms by the randomizer's chance; an unfilled trigger switches itself off.
        CharacterRandomizer.instance.differentArmsChance = 1f;
        TriggerCharacterAnimation mixed = Spawn<TriggerCharacterAnimation>(CharacterPrefab("Mixed", "Wave"), new Vector3(-4f, -1f, 0f));
        mixed.animations[0].replacementArms = new[] { armUp, armDown, other };
        Program.Frames(1);
        int differ = 0;
        for (int i = 0; i < 20; i++)
        {
            // The first call swaps in Wave with arms drawn from three sprites. The second goes
            // back to the base pose, so each of the 20 rounds starts alike.
            mixed.SetNextAnimation();
            if (mixed.characters[0].armL.sprite != mixed.characters[0].armR.sprite) differ++;
            mixed.SetNextAnimation();
        }
        // With a chance of 1 and three arm sprites, at least 5 of the 20 rounds must show a
        // mismatched pair.
        Assert.InRange(differ, 5, 20);
        // The name None matches no clip in the controller, so the trigger is expected to disable
        // itself and log a warning.
        TriggerCharacterAnimation unfilled = Spawn<TriggerCharacterAnimation>(CharacterPrefab("Unfilled", "None"), new Vector3(6f, 3f, 0f));
        Program.Frames(1);
        Assert.False(unfilled.enabled);
        Assert.Contains("Warning: This character animation trigger hasn't been filled in properly.", log);
    }

    [Fact]
    public void AGroupPlaysAnyOfItsClipsAnExactNamePlaysThatClipAndUnknownNamesPlayNothing()
    {
        Level();
        Random.InitState(7);
        HashSet<string> any = new HashSet<string>();
        // Twenty plays from the seeded random group must produce both clips.
        for (int i = 0; i < 20; i++) any.Add(SoundManager.PlayInterfaceSound(new Sound("Click")).name);
        Assert.Equal(new[] { "Click01", "Click02" }, any.OrderBy(n => n));
        for (int i = 0; i < 5; i++) Assert.Equal("Click02", SoundManager.PlayInterfaceSound(new Sound("Click02", false)).name);
        // With false the group name yields Click01, the group's first clip.
        Assert.Equal("Click01", SoundManager.PlayInterfaceSound(new Sound("Click", false)).name);
        Assert.Equal(new[] { "Click01", "Click02" }, SoundManager.GetAllClips(new Sound("Click")).Select(c => c.name));
        Assert.Equal(new[] { "Click02" }, SoundManager.GetAllClips(new Sound("Click02")).Select(c => c.name));
        // An unknown name gives null both here and when played, and playing it logs a warning.
        Assert.Null(SoundManager.GetAllClips(new Sound("Nope")));
        Assert.Null(SoundManager.PlayInterfaceSound(new Sound("Nope")));
        Assert.Contains("Warning: There is no sound named Nope", log);
        Assert.Null(SoundManager.PlayInterfaceSound(new Sound(null)));
        // A null name played in the world must return without a thrown exception.
        new Sound(null).PlayInWorld(Vector3.zero);

        // World sounds sit where they play; interface sounds have no position. A finished voice is reused.
        SoundManager.PlaySound(new Sound("Toot"), new Vector3(3f, 2f, 0f));
        AudioSource toot = SoundManager.instance.GetComponentsInChildren<AudioSource>().Single(s => s.isPlaying && s.clip.name == "Toot");
        // A world voice is fully 3D (spatialBlend 1) and is moved to where it plays.
        Assert.Equal((1f, 3f, 2f), (toot.spatialBlend, toot.transform.position.x, toot.transform.position.y));
        int voices = SoundManager.instance.GetComponentsInChildren<AudioSource>().Length;
        // After 40 frames, the first pooled voice is expected to have finished and to be reused
        // for Error as a 2D voice, with the voice count unchanged.
        Program.Frames(40);
        AudioSource error = SoundManager.instance.GetComponentsInChildren<AudioSource>()[0];
        Assert.Equal("Error", SoundManager.PlayInterfaceSound(new Sound("Error")).name);
        Assert.Equal(("Error", 0f), (error.clip.name, error.spatialBlend));
        Assert.Equal(voices, SoundManager.instance.GetComponentsInChildren<AudioSource>().Length);
    }

    [Fact]
    public void TheVolumeIsKeptAndScalesEverySoundAndAmbientTogetherWithTheFadeMultiplier()
    {
        Level();
        SoundManager.SetVolume(0.5f);
        GameObject prefab = Engine.CreatePrefab("Bird");
        PlaySound play = prefab.AddComponent<PlaySound>();
        play.sound = new Sound("Toot");
        // 0.8 times the volume of 0.5 is heard as 0.4.
        play.volume = 0.8f;
        play = Spawn<PlaySound>(prefab, Vector3.zero);
        play.Play();
        AmbientSource ambient = Ambient(0f);
        AudioSource loop = ambient.GetComponent<AudioSource>();
        // At x −14 this source is far from the view, yet it plays because it disregards distance.
        AudioSource always = Ambient(-14f, disregardDistance: true).GetComponent<AudioSource>();
        Program.Frames(1);
        Assert.Equal("Toot@0.4", Playing());
        Assert.Equal((0.4f, 0.4f), (Heard(loop), Heard(always)));
        // A 0.1 s fade lasts 6 frames, so after 10 frames the loop is back at 0.4.
        ambient.FadeIn(0.1f);
        Program.Frames(10);
        Assert.Equal(0.4f, Heard(loop), 3);

        // The multiplier scales on top of the volume: 0.8 × 0.5 × 0.5 = 0.2.
        SoundManager.SetVolumeMultiplier(0.5f);
        Assert.Equal("Toot@0.2", Playing());
        Assert.Equal(0.2f, Heard(loop), 3);
        SoundManager.SetVolumeMultiplier(0f);
        // A multiplier of 0 silences even the distance-disregarding source.
        Assert.Equal(0f, Heard(always));
        SoundManager.SetVolumeMultiplier(1f);
        SoundManager.SetVolume(1f);
        // With the multiplier and the volume both back at 1, the sounds are heard at their own
        // 0.8.
        Assert.Equal("Toot@0.8", Playing());
        Assert.Equal(0.8f, Heard(loop), 3);
        // A pitch fade leaves a running volume fade to end.
        ambient.FadeOutToZeroInTime(0.5f);
        Program.Frames(5);
        // The pitch fade starts 5 frames into a 30-frame volume fade. 40 frames later, the volume
        // must have reached 0 and the pitch 1.2.
        ambient.FadePitchInHalfASecond(1.2f);
        Program.Frames(40);
        Assert.Equal((0f, 1.2f), (loop.volume, loop.pitch));

        SoundManager.SetVolume(0.3f);
        // The volume set before Restart must still read 0.3 afterwards.
        Restart();
        Assert.Equal(0.3f, SoundManager.GetVolume(), 3);
    }

    [Fact]
    public void AmbientSourcesFollowTheViewsDistanceUnlessTheyDisregardIt()
    {
        Level();
        AudioSource far = Ambient(14f).GetComponent<AudioSource>();
        AudioSource always = Ambient(-14f, disregardDistance: true).GetComponent<AudioSource>();
        AudioSource shots = Ambient(14f, "Error", 0.5f).GetComponent<AudioSource>();
        System.Func<string> heard = () => (far.isPlaying ? "L" : "-") + (shots.isPlaying ? "S" : "-");
        // 120 frames of two characters each make 240 dashes: both far sources stay silent.
        Assert.Equal(new string('-', 240), Sample(120, heard));
        Program.Drag(1700f, 540f, 200f, 540f);
        string near = Sample(120, heard);
        // The loop plays on every sampled frame. The intermittent Error shots, with up to 0.5 s
        // between plays, must sound at least once.
        Assert.Matches("^(L.)+$", near);
        Assert.Contains("LS", near);
        Assert.True(always.isPlaying);
        // Dragging back must silence both sources from the very first sampled frame.
        Program.Drag(200f, 540f, 1700f, 540f);
        Assert.Equal(new string('-', 120), Sample(60, heard));
        // Destroying a source and running on must log no error.
        Object.Destroy(far.gameObject);
        Program.Frames(5);
        Assert.Equal("", Errors);
    }

    static void Hold(Vector3 world, int frames)
    {
        // Presses at the screen point of the world position and holds for the given frames. The
        // extra frame after release lets the release be processed.
        Input.SetMousePosition(Screen(world));
        Input.SetMouseButton(0, true);
        Program.Frames(frames);
        Input.SetMouseButton(0, false);
        Program.Frames(1);
    }

    [Fact]
    public void SoundComponentsPlayInOrderInSequenceOnPressReleaseHoldAndWithinTheirValueRange()
    {
        Level();
        GameObject prefab = Engine.CreatePrefab("Sounds");
        PlaySoundsInOrder inOrder = prefab.AddComponent<PlaySoundsInOrder>();
        inOrder.sounds = new[] { new Sound("Toot"), new Sound("Error") };
        inOrder.volume = 0.5f;
        inOrder.playIn3D = false;
        PlaySoundSequence sequence = prefab.AddComponent<PlaySoundSequence>();
        sequence.sounds = new[] { new Sound("Toot"), new Sound("Hallo") };
        sequence.startDelay = 0.5f;
        sequence.onSequenceEnd = new UnityEvent();
        GameObject sounds = Object.Instantiate(prefab);
        inOrder = sounds.GetComponent<PlaySoundsInOrder>();
        string played = "";
        // Each Play moves to the next sound and wraps after the last, at 0.5. The 40-frame gap is
        // expected to let the previous clip end.
        for (int i = 0; i < 3; i++) { inOrder.Play(); played += Playing() + " "; Program.Frames(40); }
        Assert.Equal("Toot@0.5 Error@0.5 Toot@0.5 ", played);

        sequence = sounds.GetComponent<PlaySoundSequence>();
        int ended = 0;
        sequence.onSequenceEnd.AddListener(() => ended++);
        sequence.Play();
        sequence.Play();
        // 29 + 30 + 6 + 60 + 6 + 1 = 132 frames. The 0.5 s start delay is 30 frames, one of them
        // spent before sampling begins. E marks the frame on which the end event has fired.
        Assert.Equal(new string('-', 29) + new string('T', 30) + new string('-', 6) + new string('H', 60) + new string('-', 6) + "E", Sample(132, () => ended > 0 ? "E" : Playing() == "" ? "-" : Playing().Substring(0, 1)));
        // Play was called twice, yet the end event fires exactly once.
        Assert.Equal(1, ended);

        // Down and up sounds of a held press; the loop of a while-holding trigger fades in and out.
        TriggerSound press = Tappable<TriggerSound>("Press", new Vector3(2f, 3f, 0f));
        press.soundOnQuickTap = new Sound("");
        press.soundOnDown = new Sound("Toot");
        press.soundOnUp = new Sound("Error");
        // After 27 held frames, both the down sound and the up sound must still be playing.
        Hold(press.transform.position, 27);
        Assert.Equal("Toot@1 Error@1", Playing());

        AmbientSource ambient = Ambient(-2f);
        prefab = Engine.CreatePrefab("Holder");
        prefab.AddComponent<BoxCollider2D>();
        TriggerSoundWhileHolding holder = prefab.AddComponent<TriggerSoundWhileHolding>();
        holder.soundOnDown = new Sound("");
        holder.soundOnUp = new Sound("");
        holder = Spawn<TriggerSoundWhileHolding>(prefab, new Vector3(-2f, 3f, 0f));
        holder.ambientToEnable = ambient;
        Program.Frames(2);
        // The ambient is switched off before the hold and turned on only while it lasts.
        Assert.False(ambient.enabled);
        AudioSource loop = ambient.GetComponent<AudioSource>();
        Hold(holder.transform.position, 30);
        Assert.True(ambient.enabled && loop.isPlaying);
        Program.Frames(20);
        // Twenty frames after release, the loop has faded to silence.
        Assert.Equal(0f, loop.volume);

        // A value trigger sounds only while its value lies in range.
        TriggerSoundBasedOnValue ranged = Tappable<TriggerSoundBasedOnValue>("Drum", new Vector3(6f, 3f, 0f));
        ranged.soundOnQuickTap = new Sound("Toot");
        // The press trigger's currentValue is what this trigger checks.
        ranged.valueBehaviour = press;
        // Sixty frames pass so that the earlier press sounds have ended and Playing shows only the
        // new voice.
        Program.Frames(60);
        press.currentValue = 0.5f;
        ClickWorld(ranged.transform.position);
        // At 0.5 the test expects a clip named Tap rather than the configured Toot.
        Assert.Equal("Tap@1", Playing());
        press.currentValue = 0.9f;
        Program.Frames(40);
        ClickWorld(ranged.transform.position);
        // At 0.9, after 40 frames for the previous voice to end, the configured Toot plays.
        Assert.Equal("Toot@1", Playing());
    }
}
