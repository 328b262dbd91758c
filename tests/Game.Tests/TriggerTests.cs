/*
 * Builds small interactive props at run time inside the first level and drives them with simulated
 * taps, holds, drags and pad input. Each test then checks what the trigger components do: swap
 * sprites, turn dials, move sliders, step sequences, toggle objects, play animations, gate each
 * other and pass values down a chain. Props start inactive so Add can set component fields before
 * Awake, and Show then activates them and runs one frame. Probe and Counting record the calls from
 * UnityEvents and plain delegates. Positions are world units on the level camera, converted to
 * screen points by Screen before a click or drag.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class TriggerTests : GameTest
{
    /// <summary>Test-only listener: counts the calls it gets from a UnityEvent and keeps the last value.</summary>
    public class Probe : TriggerBehaviour
    {
        /// <summary>
        /// Counters read by the assertions; last keeps the most recent value passed to Value.
        /// </summary>
        public int hits, untriggers;
        public float last;
        public void Hit() { hits++; }
        public void Value(float v) { hits++; last = v; }
        /// <summary>
        /// Counts each untrigger and reports success, so a TriggerRoot can be seen to reach this
        /// probe.
        /// </summary>
        public override bool Untrigger() { untriggers++; return true; }
    }

    /// <summary>A drawn thing on the level: a blank sprite of size units with its collider, made inactive
    /// so the fields can be set before Awake (call Show).</summary>
    static GameObject Prop(string name, float x, float y, float size = 1f)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = new Vector3(x, y, 0f);
        // The blank sprite takes the object's name, so the renderer's sprite name can show later
        // that the original sprite is back.
        go.AddComponent<SpriteRenderer>().sprite = Sprite.Blank(name, size, size);
        go.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
        go.AddComponent<Rigidbody2D>();
        return go;
    }

    /// <summary>
    /// Adds a component and optionally sets it up at once; on an inactive object this happens
    /// before the component's Awake.
    /// </summary>
    static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        T c = go.AddComponent<T>();
        if (set != null) set(c);
        return c;
    }

    /// <summary>The first level, once its white fade has gone and taps reach the drawing.</summary>
    static void Level() { Boot(); Program.Frames(120); }

    /// <summary>
    /// Activates the object and runs one frame so the added components have started before the test
    /// uses them.
    /// </summary>
    static GameObject Show(GameObject go) { go.SetActive(true); Program.Frames(1); return go; }

    /// <summary>
    /// The object is shown before the probe is added, so the probe is active as soon as it exists.
    /// </summary>
    static Probe NewProbe() { return Show(new GameObject("Probe")).AddComponent<Probe>(); }

    static void Tap(GameObject go) { ClickWorld(go.transform.position); }

    /// <summary>
    /// Presses at the world point for the given frames, then releases and runs one more frame so
    /// the release is handled.
    /// </summary>
    static void Hold(Vector3 world, int frames)
    {
        Vector3 p = Screen(world);
        Input.SetMousePosition(p);
        Input.SetMouseButton(0, true);
        Program.Frames(frames);
        Input.SetMouseButton(0, false);
        Program.Frames(1);
    }

    static void DragWorld(Vector3 from, Vector3 to)
    {
        // Both ends are converted to screen points, since Program.Drag works in screen
        // coordinates.
        Vector3 a = Screen(from), b = Screen(to);
        Program.Drag(a.x, a.y, b.x, b.y);
    }

    [Fact]
    public void TapsSwapTheSpriteAndADragTurnsTheDialWithoutMovingTheView()
    {
        Level();
        GameObject lamp = Prop("Lamp", -6f, 2f);
        Sprite off = lamp.GetComponent<SpriteRenderer>().sprite, on = Sprite.Blank("LampOn", 1f, 1f);
        // The swap starts on the prop's own sprite, so one tap moves it on to the second sprite.
        Add<TriggerSpriteSwap>(lamp, s => s.sprites = new[] { off, on });
        Show(lamp);
        Tap(lamp);
        Assert.Same(on, lamp.GetComponent<SpriteRenderer>().sprite);

        GameObject dial = Prop("Dial", -6f, -1.5f);
        Probe probe = NewProbe();
        Add<TriggerRotate>(dial).OnRotationChange.AddPersistentListener(probe, "Value");
        Show(dial);
        Vector3 view = Camera.main.transform.position;
        // The drag starts 0.4 to the right of the dial's centre and ends 0.2 higher, so the dial
        // turns by atan2(0.2, 0.4), about 26.57 degrees.
        DragWorld(new Vector3(-5.6f, -1.5f), new Vector3(-5.6f, -1.3f));
        float turned = Mathf.Atan2(0.2f, 0.4f) * Mathf.Rad2Deg;
        Assert.Equal(turned, Mathf.DeltaAngle(0f, dial.transform.eulerAngles.z), 1);
        // With the default ±45 degree range mapped onto 0..1, 26.57 degrees sends (0.590 + 1) / 2,
        // about 0.795.
        Assert.Equal((turned / 45f + 1f) / 2f, probe.last, 2);
        // Dragging a dial must not pan the camera.
        Assert.Equal(view, Camera.main.transform.position);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void AQuickTapAHoldAndADragReachTheirOwnCalls()
    {
        Level();
        Probe quick = NewProbe(), down = NewProbe(), up = NewProbe(), downOnce = NewProbe();
        int holding = 0;
        GameObject box = Prop("Box", -6f, 2f);
        Add<TriggerScriptEventsQuickTap>(box, t => t.onTriggerQuickTap.AddPersistentListener(quick, "Hit"));
        Add<TriggerScriptEventsWhileHolding>(box, t => { t.onTriggerDown.AddPersistentListener(down, "Hit"); t.onTriggerUp.AddPersistentListener(up, "Hit"); t.onTriggerHolding.AddListener(() => holding++); });
        Add<TriggerScriptEvents>(box, t => t.onTriggerDown.AddPersistentListener(downOnce, "Hit"));
        Show(box);

        // A 30-frame hold calls down and up once each and holding about once per frame, but it is
        // not a quick tap.
        Hold(box.transform.position, 30);
        Assert.Equal(new[] { 0, 1, 1, 1 }, new[] { quick.hits, down.hits, up.hits, downOnce.hits });
        Assert.InRange(holding, 29, 31);
        Tap(box);
        DragWorld(box.transform.position, new Vector3(-3f, 3f));
        // The tap adds one quick tap and one down and up. The drag adds another down and up, but
        // no quick tap. The plain TriggerScriptEvents down listener stays at its single call
        // throughout.
        Assert.Equal(new[] { 1, 3, 3, 1 }, new[] { quick.hits, down.hits, up.hits, downOnce.hits });

        // A button shows its pressed sprite while held and fires on release, or on the press, or every held frame.
        GameObject button = Prop("Button", -6f, -1.5f);
        GameObject knob = new GameObject("Knob");
        knob.transform.SetParent(button.transform, false);
        Sprite pressed = Sprite.Blank("Pressed", 1f, 1f);
        int presses = 0;
        // The pressed sprite and a 0.1 downward shift of the children show while the button is
        // held.
        TriggerButton b = Add<TriggerButton>(button, t => { t.pressedSprite = pressed; t.pressDeltaForChildren = new Vector2(0f, -0.1f); t.OnButtonPress.AddListener(() => presses++); });
        Show(button);
        Vector3 p = Screen(button.transform.position);
        Input.SetMousePosition(p);
        Input.SetMouseButton(0, true);
        Program.Frames(5);
        Assert.Same(pressed, button.GetComponent<SpriteRenderer>().sprite);
        // The knob child sits at the button's y of -1.5, so the press shift puts it at -1.6.
        Assert.Equal(-1.6f, knob.transform.position.y, 4);
        Assert.Equal(0, presses);
        Input.SetMouseButton(0, false);
        Program.Frames(1);
        // Released: one press is counted, and the original sprite and child position return.
        Assert.Equal(1, presses);
        Assert.Equal("Button", button.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(-1.5f, knob.transform.position.y, 4);
        b.invokeOnDown = true;
        b.triggerWhileHolding = true;
        Hold(button.transform.position, 10);
        // With firing on the press and on every held frame, the ten-frame hold adds eleven presses
        // to the one from before.
        Assert.Equal(12, presses);

        // A trigger destroyed while pressed keeps no other from its release.
        GameObject crate = Prop("Crate", -3.5f, 3.5f);
        Probe released = NewProbe();
        Add<TriggerScriptEventsWhileHolding>(crate, t => t.onTriggerUp.AddPersistentListener(released, "Hit"));
        // Both triggers sit on the crate. The lid's down fires on the press; the other trigger's
        // up must still fire after the lid is destroyed mid-press.
        TriggerScriptEvents lid = Add<TriggerScriptEvents>(crate, t => t.onTriggerDown.AddPersistentListener(released, "Hit"));
        Show(crate);
        Input.SetMousePosition(Screen(crate.transform.position));
        Input.SetMouseButton(0, true);
        Program.Frames(2);
        UnityEngine.Object.Destroy(lid);
        Program.Frames(1);
        Input.SetMouseButton(0, false);
        Program.Frames(1);
        // Two hits: the lid's down on the press and the remaining trigger's up on the release.
        Assert.Equal(2, released.hits);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void EventsFireOnceOrAfterTheirCooldown()
    {
        Level();
        Probe once = NewProbe(), cool = NewProbe(), delayed = NewProbe();
        GameObject a = Prop("Once", -6f, 2f), c = Prop("Cooldown", -6f, -1.5f), d = Prop("Delayed", -4.5f, -1.5f);
        var onceOnly = Add<TriggerScriptEventsQuickTap>(a, t => { t.invokeQuickTapOnce = true; t.onTriggerQuickTap.AddPersistentListener(once, "Hit"); });
        var cooldown = Add<TriggerScriptEventsCooldown>(c, t => t.onTriggerQuickTap.AddPersistentListener(cool, "Hit"));
        Add<TriggerDelayedScriptEvent>(d, t => { t.delay = 0.5f; t.triggerOnce = true; t.scriptEvent.AddPersistentListener(delayed, "Hit"); });
        Show(a); Show(c); Show(d);

        // The second tap is ignored by a fire-once trigger. Its value stays 1 until ResetTriggered
        // clears it, after which a tap fires again.
        Tap(a); Tap(a);
        Assert.Equal(1, once.hits);
        Assert.Equal(1f, onceOnly.currentValue);
        onceOnly.ResetTriggered();
        Assert.Equal(0f, onceOnly.currentValue);
        Tap(a);
        Assert.Equal(2, once.hits);

        // The second tap falls within the cooldown; sixty frames later a tap fires again.
        Tap(c); Tap(c);
        Assert.Equal(1, cool.hits);
        Program.Frames(60);
        Tap(c);
        Assert.Equal(2, cool.hits);
        Assert.Equal(1f, cooldown.currentValue);

        // The delayed event has not fired at the tap. Thirty frames are enough for its 0.5 s
        // delay, and being fire-once it ignores a later tap.
        Tap(d);
        Assert.Equal(0, delayed.hits);
        Program.Frames(30);
        Assert.Equal(1, delayed.hits);
        Program.Frames(60);
        Tap(d);
        Program.Frames(60);
        Assert.Equal(1, delayed.hits);

        // A button with a cooldown finishes a quick release only when the cooldown is over.
        GameObject button = Prop("Button", -4.5f, 2f);
        int presses = 0;
        Add<TriggerButton>(button, t => { t.hasCooldown = true; t.cooldown = 1f; t.pressedSprite = Sprite.Blank("Pressed", 1f, 1f); t.OnButtonPress.AddListener(() => presses++); });
        Show(button);
        // Within the one-second cooldown, the quick release is held back and the button keeps its
        // pressed sprite. Once the cooldown is over, the press fires once and the sprite is
        // restored.
        Tap(button); Tap(button);
        Assert.Equal(0, presses);
        Assert.Equal("Pressed", button.GetComponent<SpriteRenderer>().sprite.name);
        Program.Frames(60);
        Assert.Equal(1, presses);
        Assert.Equal("Button", button.GetComponent<SpriteRenderer>().sprite.name);

        // One-shot triggers: destroy after a delay, sort once, spawn with a cooldown.
        GameObject doomed = Prop("Doomed", 6f, 3f), sorter = Prop("Sorter", -3f, 3f), spawner = Prop("Spawner", 1.5f, -2f);
        // The destroy trigger is added to the already active Once prop, so its next tap also
        // starts the 0.5 s countdown on doomed.
        Add<TriggerDestroy>(a, t => { t.objectToDestroy = doomed; t.delayed = true; t.delayTime = 0.5f; });
        SpriteRenderer other = doomed.GetComponent<SpriteRenderer>();
        sorter.GetComponent<SpriteRenderer>().sortingOrder = 5;
        Add<TriggerSetSortOrder>(sorter, t => { t.renderersToSort = new[] { other }; t.push = true; });
        GameObject smoke = Engine.CreatePrefab("Smoke");
        Add<TriggerSpawnParticle>(spawner, t => { t.objectToSpawn = smoke; t.cooldown = 1f; t.lifetime = 0.5f; });
        Show(sorter); Show(spawner);
        Tap(sorter);
        // With push set, the other renderer is sorted just above the sorter's order of 5, giving
        // 6. Raising the sorter to 9 and tapping again changes nothing, because the sort happens
        // once.
        Assert.Equal(6, other.sortingOrder);
        sorter.GetComponent<SpriteRenderer>().sortingOrder = 9;
        Tap(sorter);
        Assert.Equal(6, other.sortingOrder);
        Tap(a);
        // A destroyed Unity object compares equal to null, which is how the delayed destroy is
        // observed.
        Assert.True(doomed != null);
        Program.Frames(30);
        Assert.True(doomed == null);

        Vector3 at = spawner.transform.position + new Vector3(0.3f, 0.2f);
        // Two clicks at a point inside the spawner: the second falls in the cooldown, so only one
        // clone exists, placed at the tapped x.
        ClickWorld(at); ClickWorld(at);
        Transform[] spawned = Array.FindAll(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "Smoke(Clone)");
        Assert.Single(spawned);
        Assert.Equal(at.x, spawned[0].transform.position.x, 3);
        Assert.Equal(1f, spawner.GetComponent<TriggerSpawnParticle>().currentValue);
        Program.Frames(31);
        // After its 0.5 s lifetime the clone is gone and the spawner's value drops back to 0.
        Assert.True(spawned[0] == null);
        Assert.Equal(0f, spawner.GetComponent<TriggerSpawnParticle>().currentValue);
        Assert.Equal("", Errors);
    }

    /// <summary>
    /// DeltaAngle maps the stored z rotation of 0..360 onto -180..180, so a rotation of 315 reads
    /// as -45.
    /// </summary>
    static float Angle(GameObject go) { return Mathf.DeltaAngle(0f, go.transform.eulerAngles.z); }

    [Fact]
    public void TheDialStopsAtItsLimitsAndSendsItsValueOnlyWhileDragged()
    {
        Level();
        Probe probe = NewProbe(), full = NewProbe();
        GameObject dial = Prop("Dial", -6f, -1.5f), wheel = Prop("Wheel", -4f, -1.5f);
        TriggerRotate rotate = Add<TriggerRotate>(dial, r => { r.sendValueOnEnable = true; r.OnRotationChange.AddPersistentListener(probe, "Value"); });
        Add<TriggerRotate>(wheel, r => { r.maxAngles = 360f; r.sendValueOnEnable = true; r.OnRotationChange.AddPersistentListener(full, "Value"); });
        Show(dial); Show(wheel);
        // sendValueOnEnable reports the start value: 0.5 for the ±45 degree dial and 0 for the
        // full-circle wheel.
        Assert.Equal(0.5f, probe.last);
        Assert.Equal(0f, full.last);
        Vector3 c = dial.transform.position, view = Camera.main.transform.position;

        // From 0 degrees the drag ends at atan2(0.4, -0.2), about 116.6 degrees. The dial stops at
        // its 45 degree limit and sends 1.
        DragWorld(c + new Vector3(0.3f, 0f), c + new Vector3(-0.2f, 0.4f));
        Assert.Equal(45f, Angle(dial), 2);
        Assert.Equal(1f, probe.last, 4);
        int sent = probe.hits;
        Program.Frames(5);
        // Once the drag is over, no further values are sent.
        Assert.Equal(sent, probe.hits);
        rotate.centerIsZero = true;
        // This drag starts at 45 degrees and ends at -90, a change of -135 that takes the dial
        // from 45 down to the -45 limit. With centerIsZero the value range is -1..1, so it sends
        // -1.
        DragWorld(c + new Vector3(0.2f, 0.2f), c + new Vector3(0f, -0.4f));
        Assert.Equal(-45f, Angle(dial), 2);
        Assert.Equal(-1f, probe.last, 4);
        Assert.Equal(view, Camera.main.transform.position);

        // A full circle: a quarter turn is half the value.
        Vector3 w = wheel.transform.position;
        // Dragging from 0 degrees to atan2(0.3, 0.01), about 88 degrees, gives 88 / 180, about
        // 0.489.
        DragWorld(w + new Vector3(0.3f, 0f), w + new Vector3(0.01f, 0.3f));
        Assert.Equal(88f, Angle(wheel), 0);
        Assert.Equal(88f / 180f, full.last, 2);

        // A quick tap wiggles the dial and puts it back.
        Tap(dial);
        Program.Frames(3);
        // A few frames after the tap the dial is off its angle; twenty frames later it is back at
        // -45.
        Assert.NotEqual(-45f, Angle(dial), 1);
        Program.Frames(20);
        Assert.Equal(-45f, Angle(dial), 2);

        // A pad turns a dial under the crosshair by the stick's angle, from where a new press finds it.
        GameObject knob = Show(Prop("Knob", 0f, 0f, 0.6f));
        Add<TriggerRotate>(knob);
        // The console command plugs in the pad used below, reached as the first joystick.
        Program.Run("joystick Back");
        Rewired.Joystick pad = Rewired.ReInput.controllers.Joysticks[0];
        string angles = "";
        // Each step sets button A and the stick, runs the frames and records the angle. A stick
        // pointing at (1, 1) reads 45 degrees, and returning it to (1, 0) brings the knob back to
        // 0.
        foreach (var (a, x, y, frames) in new[] { (true, 1f, 0f, 25), (true, 1f, 1f, 25), (true, 1f, 0f, 25), (false, 1f, 0f, 1), (true, 1f, 0f, 25) })
        {
            pad.SetButton("A", a);
            pad.SetAxis("LeftStickX", x);
            pad.SetAxis("LeftStickY", y);
            Program.Frames(frames);
            angles += Mathf.RoundToInt(Angle(knob)) + " ";
        }
        // Releasing A leaves the knob where it was, and a new press with the stick at (1, 0) keeps
        // it at 0.
        Assert.Equal("0 45 0 0 0 ", angles);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void TheSliderFollowsTheFingerAlongItsTrackAndGlidesBack()
    {
        Level();
        Probe probe = NewProbe();
        GameObject knob = Prop("Knob", -6f, -1.5f, 0.6f);
        TriggerSlider slider = Add<TriggerSlider>(knob, s => { s.maxPosition = new Vector2(2f, 0f); s.OnSliderChange.AddPersistentListener(probe, "Value"); });
        Show(knob);
        // The slider sends its start value once when shown.
        Assert.Equal(1, probe.hits);
        Vector3 view = Camera.main.transform.position;
        Func<float> x = () => knob.transform.position.x;

        // The track runs 2 units along x from -6 to -4. A drag of 1 right and 0.5 up moves the
        // knob to -5 only along the track and sends 0.5.
        DragWorld(knob.transform.position, knob.transform.position + new Vector3(1f, 0.5f));
        Assert.Equal(-5f, x(), 3);
        Assert.Equal(-1.5f, knob.transform.position.y, 3);
        Assert.Equal(0.5f, probe.last, 3);
        // A drag past either end clamps the knob at -4 with value 1, or at -6 with value 0.
        DragWorld(knob.transform.position, knob.transform.position + new Vector3(3f, 0f));
        Assert.Equal(-4f, x(), 3);
        Assert.Equal(1f, probe.last, 3);
        DragWorld(knob.transform.position, knob.transform.position + new Vector3(-3f, 0f));
        Assert.Equal(-6f, x(), 3);
        Assert.Equal(0f, probe.last, 3);
        Assert.Equal(view, Camera.main.transform.position);

        slider.invertedControls = true;
        // Inverted: the knob moves to -5.5, a quarter along the track, and the value sent is 1
        // minus 0.25, which is 0.75.
        DragWorld(knob.transform.position, knob.transform.position + new Vector3(0.5f, 0f));
        Assert.Equal(0.75f, probe.last, 3);
        slider.invertedControls = false;
        slider.centerIsZero = true;
        // With centerIsZero, a drag ending 0.05 short of the centre still leaves the knob at -5
        // and sends exactly 0.
        DragWorld(knob.transform.position, knob.transform.position + new Vector3(0.45f, 0f));
        Assert.Equal(-5f, x(), 3);
        Assert.Equal(0f, probe.last);

        slider.animateBackToZero = true;
        slider.backToZeroDelay = 1f;
        // A drag of 0.5 from the centre gives 0.5, and after the one-second delay the knob glides
        // back to -5 and the value becomes 0.
        DragWorld(knob.transform.position, knob.transform.position + new Vector3(0.5f, 0f));
        Assert.Equal(0.5f, slider.currentValue, 3);
        Program.Frames(55);
        // After 55 frames the delay is not yet over, so the knob still sits where the drag left
        // it.
        Assert.Equal(-4.5f, x(), 3);
        Program.Frames(60);
        Assert.Equal(-5f, x(), 3);
        Assert.Equal(0f, slider.currentValue);
        Assert.Equal("", Errors);
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// Returns an event that increments counts[k] each time it is invoked, so one shared array can
    /// record several events by index.
    /// </summary>
    static UnityEvent Counting(int[] counts, int k)
    {
        UnityEvent e = new UnityEvent();
        e.AddListener(() => counts[k]++);
        return e;
    }

    [Fact]
    public void SequencesSwitchesAndTogglesStepAndWrap()
    {
        Level();
        int[] n = new int[6];
        GameObject looped = Prop("Looped", -6f, 2f), once = Prop("Once", -4.5f, 2f);
        TriggerSequence loop = Add<TriggerSequence>(looped, t => { t.loop = true; t.eventSequence = new[] { Counting(n, 0), Counting(n, 1), Counting(n, 2) }; });
        Add<TriggerSequence>(once, t => { t.tapsBeforeStart = 3; t.eventSequence = new[] { Counting(n, 3), Counting(n, 4) }; });
        Show(looped); Show(once);
        // Four taps on each. The looping sequence fires events 0, 1, 2 and then 0 again. The other
        // ignores three taps and fires its first event on the fourth.
        for (int i = 0; i < 4; i++) { Tap(looped); Tap(once); }
        Assert.Equal(new[] { 2, 1, 1, 1, 0, 0 }, n);
        // After the wrap the looping sequence stands at position 1 of 3, so its value is one
        // third.
        Assert.Equal(1f / 3f, loop.currentValue, 4);

        // A switch flips between 0 and 1 and sends it; a sprite swap steps and wraps, or stops at its end.
        Probe values = NewProbe();
        GameObject lever = Prop("Lever", -6f, -1.5f), swap = Prop("Swap", -4.5f, -1.5f), last = Prop("Last", -3f, -2.5f);
        Add<TriggerSwitch>(lever, t => t.valueEvents.AddPersistentListener(values, "Value"));
        Sprite[] sprites = { Sprite.Blank("A", 1f, 1f), Sprite.Blank("B", 1f, 1f), Sprite.Blank("C", 1f, 1f) };
        Add<TriggerSpriteSwap>(swap, t => { t.sprites = sprites; t.onEnd = Counting(n, 5); });
        TriggerSpriteSwap stop = Add<TriggerSpriteSwap>(last, t => { t.loop = false; t.sprites = (Sprite[])sprites.Clone(); t.onEnd = Counting(n, 5); });
        Show(lever); Show(swap); Show(last);
        Tap(lever);
        // After one tap the probe has had two calls, the last carrying 1; the second tap sends 0.
        Assert.Equal(new[] { 2f, 1f }, new[] { values.hits, values.last });
        Tap(lever);
        Assert.Equal(0f, values.last);
        string seen = "";
        // Both swaps start on the prop's own sprite. The looping one steps B, C, A, B, and the
        // non-looping one stops at C, giving the string asserted below.
        for (int i = 0; i < 4; i++) { Tap(swap); Tap(last); seen += swap.GetComponent<SpriteRenderer>().sprite.name + last.GetComponent<SpriteRenderer>().sprite.name + " "; }
        Assert.Equal("BB CC AC BC ", seen);
        Assert.Equal(1f, stop.currentValue);
        // The two onEnd calls are the total for both swaps together.
        Assert.Equal(2, n[5]);
        // A reset shows the first sprite on the renderer the swap was given.
        GameObject art = Child(last, "Art");
        art.AddComponent<SpriteRenderer>().sprite = sprites[2];
        stop.spriteRenderer = art.GetComponent<SpriteRenderer>();
        // The swap was pointed at the child's renderer, which shows C, so the reset writes A there
        // rather than on the prop itself.
        stop.ResetToFirstFrame();
        Assert.Equal("A", art.GetComponent<SpriteRenderer>().sprite.name);

        // Children: one at a time round the ring, or tapped through in order as a sequence.
        GameObject ring = Prop("Ring", -6f, 3.5f), steps = Prop("Steps", -4.5f, 3.5f);
        GameObject[] kids = { Child(ring, "R0"), Child(ring, "R1"), Child(ring, "R2") };
        Add<TriggerToggleChildrenActive>(ring, t => { t.oneByOne = true; t.keepFirstEnabled = true; });
        TriggerSwitch[] stepSwitches = { Child(steps, "S0").AddComponent<TriggerSwitch>(), Child(steps, "S1").AddComponent<TriggerSwitch>() };
        int ended = 0;
        TriggerChildrenAsSequence sequence = Add<TriggerChildrenAsSequence>(steps, t => t.onSequenceEnd.AddListener(() => ended++));
        Show(ring); Show(steps);
        seen = "";
        // The three children start active. The trigger keeps only the first one on, and each tap
        // moves to the next, wrapping back to R0.
        for (int i = 0; i < 4; i++) { seen += Array.FindIndex(kids, k => k.activeSelf); Tap(ring); }
        Assert.Equal("0120", seen);
        Tap(steps);
        // The first tap switches the first child on, which is half of the two-step sequence.
        Assert.Equal(new[] { 1f, 0f, 0.5f }, new[] { stepSwitches[0].currentValue, stepSwitches[1].currentValue, sequence.currentValue });
        Tap(steps); Tap(steps);
        // After three taps both switches are on, the sequence value is 1 and its end event has
        // fired once.
        Assert.Equal(new[] { 1f, 1f, 1f }, new[] { stepSwitches[0].currentValue, stepSwitches[1].currentValue, sequence.currentValue });
        Assert.Equal(1, ended);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void TogglesShowHideAndColourTheirObjects()
    {
        Level();
        GameObject flag = Prop("Flag", 6f, 3f), sign = Prop("Sign", 6f, 1f), back = Prop("Back", 6f, -3f);
        // Flag and sign start shown, yet after the toggles start up both are hidden and the colour
        // target is black.
        flag.SetActive(true); sign.SetActive(true);
        GameObject pole = Prop("Pole", -6f, 2f), bell = Prop("Bell", -4.5f, 2f), lamp = Prop("Lamp", -6f, -1.5f);
        TriggerToggleActive toggle = Add<TriggerToggleActive>(pole, t => { t.objectsToToggle = new[] { flag }; t.once = true; });
        TriggerToggleActiveAutoBack auto = Add<TriggerToggleActiveAutoBack>(bell, t => { t.objectsToToggle = new[] { sign }; t.minAutoBackTime = t.maxAutoBackTime = 1f; });
        SpriteRenderer backRenderer = back.GetComponent<SpriteRenderer>();
        TriggerToggleColor colour = Add<TriggerToggleColor>(lamp, t => t.spriteRenderersToToggle = new[] { backRenderer });
        Show(pole); Show(bell); Show(lamp);
        Program.Frames(1);
        Assert.False(flag.activeSelf || sign.activeSelf);
        Assert.Equal(Color.black, backRenderer.color);

        // A once-only toggle shows the flag and ignores the second tap.
        Tap(pole); Tap(pole);
        Assert.True(flag.activeSelf);
        Assert.Equal(1f, toggle.currentValue);
        // The second tap does not hide the sign; after the one-second auto-back it hides again and
        // the value returns to 0.
        Tap(bell); Tap(bell);
        Assert.True(sign.activeSelf);
        Program.Frames(60);
        Assert.False(sign.activeSelf);
        Assert.Equal(0f, auto.currentValue);
        // Each tap alternates the renderer between white and black.
        Tap(lamp);
        Assert.Equal(Color.white, backRenderer.color);
        Assert.Equal(1f, colour.currentValue);
        Tap(lamp);
        Assert.Equal(Color.black, backRenderer.color);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void AnimationsPlayOnATapAndBlockTapsUntilTheyEnd()
    {
        Level();
        GameObject door = Prop("Door", -6f, 2f), fan = Prop("Fan", -4.5f, 2f), bush = Prop("Bush", -6f, -1.5f), crate = Prop("Crate", -4.5f, -1.5f);
        Animator animator = Child(door, "DoorArt").AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController("Door", new AnimationClip("Closed", 1f), new AnimationClip("Open", 0.5f));
        TriggerAnimator opener = Add<TriggerAnimator>(door, t => { t.animator = animator; t.animationStateToPlay = "Open"; t.playOnce = false; t.disableAnimatorOnStop = true; });
        Probe curve = NewProbe();
        int forwardEnds = 0;
        TriggerAnimationCurve lid = Add<TriggerAnimationCurve>(fan, t => { t.animationLength = 0.5f; t.sendValue.AddPersistentListener(curve, "Value"); t.onForwardEnd.AddListener(() => forwardEnds++); });
        Show(door); Show(fan);

        // The first tap plays Open. With the state set to Closed by hand, the next tap plays
        // Closed, and after it stops the value is 0 and the animator's object is switched off.
        Tap(door);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Open"));
        Assert.Equal(1f, opener.currentValue);
        animator.Play("Closed");
        Tap(door);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Closed"));
        Program.Frames(30);
        Assert.Equal(0f, opener.currentValue);
        Assert.False(animator.gameObject.activeSelf);
        // A tap brings the switched-off animator object back and plays Open again.
        Tap(door);
        Assert.True(animator.gameObject.activeSelf);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Open"));

        // Mid-play the curve value lies strictly between its ends. The second tap during the
        // half-second play does not interrupt it, and the play finishes at 1 with one forward end.
        Tap(fan);
        Program.Frames(10);
        Assert.InRange(curve.last, 0.05f, 0.95f);
        Tap(fan);
        Program.Frames(25);
        Assert.Equal(new[] { 1f, 1f, 1f }, new[] { curve.last, lid.currentValue, forwardEnds });
        // The next tap plays the curve back down to 0.
        Tap(fan);
        Program.Frames(35);
        Assert.Equal(0f, curve.last);
        // Sent as changes, a play adds up to the curve's whole change.
        float total = 0f;
        lid.sendValueChange = true;
        lid.sendValue.AddListener(v => total += v);
        Tap(fan);
        Program.Frames(35);
        Assert.Equal(1f, total, 4);

        // A flipbook starts and stops; wiggles move the thing and put it back.
        SpriteSwapAnimator flipbook = Child(bush, "Leaves").AddComponent<SpriteSwapAnimator>();
        flipbook.gameObject.AddComponent<SpriteRenderer>();
        flipbook.frames = new[] { Sprite.Blank("L0", 1f, 1f), Sprite.Blank("L1", 1f, 1f) };
        flipbook.playing = false;
        TriggerSpriteSwapAnimator leaves = Add<TriggerSpriteSwapAnimator>(bush, t => t.animators = new[] { flipbook });
        Add<TriggerWiggle>(crate, t => t.wiggleType = TriggerWiggle.WiggleType.Directional);
        Show(bush); Show(crate);
        // Taps alternate the flipbook between playing and stopped; the trigger's value is 1 while
        // it plays.
        Tap(bush);
        Assert.True(flipbook.playing);
        Assert.Equal(1f, leaves.currentValue);
        Tap(bush);
        Assert.False(flipbook.playing);
        // A directional wiggle moves the crate and then returns it exactly to its start.
        Tap(crate);
        Program.Frames(5);
        Assert.NotEqual(-4.5f, crate.transform.position.x);
        Program.Frames(30);
        Assert.Equal(new Vector3(-4.5f, -1.5f, 0f), crate.transform.position);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void ATriggerFiresOnlyWhileItsRequirementIsInRange()
    {
        Level();
        Probe gated = NewProbe();
        GameObject lever = Prop("Lever", -6f, 2f), door = Prop("Door", -4.5f, 2f);
        TriggerSwitch leverSwitch = Add<TriggerSwitch>(lever);
        Add<TriggerScriptEventsQuickTap>(door, t => t.onTriggerQuickTap.AddPersistentListener(gated, "Hit"));
        InteractionRequirement requirement = Add<InteractionRequirement>(door, r => r.valueBehaviour = leverSwitch);
        Show(lever); Show(door);
        // The lever switch is at 0, outside the requirement's range, so the door's tap does
        // nothing. Once the lever reads 1 it passes.
        Tap(door);
        Assert.Equal(0, gated.hits);
        Tap(lever); Tap(door);
        Assert.Equal(1, gated.hits);
        // With the requirement removed, the door fires even though the lever has just been
        // switched back to 0.
        requirement.Remove();
        Tap(lever); Tap(door);
        Assert.Equal(2, gated.hits);

        // Dual: inside either range, or outside both.
        ValueBehaviour source = NewProbe();
        GameObject gate = Prop("Gate", -6f, -1.5f);
        Add<TriggerScriptEventsQuickTap>(gate, t => t.onTriggerQuickTap.AddPersistentListener(gated, "Hit"));
        InteractionRequirementDual dual = Add<InteractionRequirementDual>(gate, r => r.valueBehaviour = source);
        Show(gate);
        string passed = "";
        // The source value is set directly. With valueMustBeInside, 0.8, -0.8 and 0.7 pass and 0
        // does not; the outside mode gives exactly the opposite answers.
        foreach (bool inside in new[] { true, false })
            foreach (float v in new[] { 0.8f, -0.8f, 0f, 0.7f })
            {
                dual.valueMustBeInside = inside;
                source.currentValue = v;
                int before = gated.hits;
                Tap(gate);
                passed += gated.hits > before ? "y" : "n";
            }
        Assert.Equal("yyny nnyn", passed.Insert(4, " "));
        Assert.Equal("", Errors);
    }

    [Fact]
    public void TheValueChainPassesValuesOnToSwitchesTriggersAndSliders()
    {
        Level();
        int[] n = new int[8];
        GameObject chain = Prop("Chain", 6f, 3f);
        CurrentValueSwitch onOff = Add<CurrentValueSwitch>(chain, c => { c.onOn = Counting(n, 0); c.onOff = Counting(n, 1); });
        CurrentValueTrigger once = Add<CurrentValueTrigger>(chain, c => c.onTrigger = Counting(n, 2));
        CurrentValueTriggerDual dual = Add<CurrentValueTriggerDual>(chain, c => c.onTrigger = Counting(n, 3));
        GameObject knob = Prop("Knob", -6f, -1.5f, 0.6f);
        Add<TriggerSlider>(knob, t =>
        {
            t.maxPosition = new Vector2(2f, 0f);
            t.centerIsZero = true;
            // The slider's value is sent to the switch, the trigger and the dual trigger through
            // SetCurrentValue.
            foreach (UnityEngine.Object target in new UnityEngine.Object[] { onOff, once, dual }) t.OnSliderChange.AddPersistentListener(target, "SetCurrentValue");
        });
        Show(chain); Show(knob);
        // The centred track runs from -6 to -4, and the knob starts at the left end. Being shown
        // already fires the dual trigger once.
        Assert.Equal(new[] { 0, 0, 0, 1 }, new[] { n[0], n[1], n[2], n[3] });
        // The first drag brings the knob to the centre, which fires nothing. The second drag
        // reaches the right end, which switches on and fires the single trigger.
        DragWorld(knob.transform.position, knob.transform.position + new Vector3(1f, 0f));
        Assert.Equal(new[] { 0, 0, 0, 1 }, new[] { n[0], n[1], n[2], n[3] });
        DragWorld(knob.transform.position, knob.transform.position + new Vector3(1f, 0f));
        Assert.Equal(new[] { 1, 0, 1, 1 }, new[] { n[0], n[1], n[2], n[3] });
        Assert.Equal(1f, onOff.currentValue);
        once.ResetTriggered();
        // After ResetTriggered, the drag back to the centre switches off and lets the single
        // trigger fire a second time.
        DragWorld(knob.transform.position, knob.transform.position + new Vector3(-1f, 0f));
        Assert.Equal(new[] { 1, 1, 2, 1 }, new[] { n[0], n[1], n[2], n[3] });

        ValueBehaviour a = NewProbe(), b = NewProbe();
        a.currentValue = 1f; b.currentValue = 0.5f;
        ValueCollector collector = Add<ValueCollector>(chain, c => c.valueBehaviours = new[] { a, b });
        // The collector takes the average of its sources: (1 + 0.5) / 2 = 0.75.
        collector.UpdateCurrentValue();
        Assert.Equal(0.75f, collector.currentValue);

        // Smoothing, a manual slide with inertia, a delayed event and a repeating timer.
        Probe smooth = NewProbe(), slid = NewProbe();
        ValuePassSmooth pass = Add<ValuePassSmooth>(chain, c => { c.smoothTime = 0.2f; c.onPass.AddPersistentListener(smooth, "Value"); });
        GameObject rail = new GameObject("Rail");
        rail.SetActive(false);
        SlideManual slide = Add<SlideManual>(rail, c => { c.point1Green = new Vector2(2f, 0f); c.maxSpeed = 1f; c.onValueSet.AddPersistentListener(slid, "Value"); });
        DelayedEvent delayed = Add<DelayedEvent>(chain, c => c.scriptEvent = Counting(n, 4));
        Timer timer = Add<Timer>(chain, c => { c.repeat = true; c.defaultTime = 0.5f; c.onTimerEnd = Counting(n, 5); });
        // The rail is activated only after its SlideManual is set up, so the component starts with
        // these settings.
        Show(rail);
        pass.SmoothToValue(1f);
        slide.ChangeValue(1f);
        delayed.InvokeInSeconds(0.5f);
        timer.StartTimer();
        Program.Frames(10);
        Assert.InRange(smooth.last, 0.1f, 0.99f);
        Assert.InRange(slid.last, 0.1f, 0.5f);
        // The rail's x follows the slide value times the 2-unit offset of point1Green.
        Assert.Equal(2f * slid.last, rail.transform.position.x, 4);
        Assert.Equal(0, n[4]);
        Program.Frames(56);
        // After 66 frames the smoothing has reached 1, the half-second delayed event has fired
        // once and the repeating half-second timer has ended twice.
        Assert.Equal(new[] { 1f, 1f, 2f }, new[] { smooth.last, n[4], n[5] });
        Assert.InRange(slid.last, 0.15f, 0.5f);
        Program.Frames(30);
        timer.StopTimer(true);
        Program.Frames(60);
        // The totals after the stop and 60 more frames: the delayed event still once, the timer
        // four times.
        Assert.Equal(new[] { 1, 4 }, new[] { n[4], n[5] });

        // A random trigger taps one of its triggers now and then; a position match fires once.
        TriggerSwitch flip = Add<TriggerSwitch>(chain);
        Add<RandomTrigger>(chain, c => { c.minMaxWaitTime = new Vector2(0.5f, 0.5f); c.randomlyTriggered = new TriggerBehaviour[] { flip }; c.onTrigger = Counting(n, 6); });
        PositionMatchEvent match = Add<PositionMatchEvent>(chain, c => { c.transforms.Add(new PositionMatchEvent.Positions { transform = rail.transform, matchPosition = new Vector2(3f, 0f) }); c.onAllPositionsMatch = Counting(n, 7); });
        Program.Frames(40);
        // Within 40 frames the random trigger has fired once, tapping its single switch on.
        Assert.Equal(1, n[6]);
        Assert.Equal(1f, flip.currentValue);
        Assert.Equal(0, n[7]);
        // The rail is put 0.05 off the match point in y, which still counts as a match. The event
        // fires once and then disables its component.
        rail.transform.position = new Vector3(3f, 0.05f, 0f);
        Program.Frames(40);
        Assert.Equal(1, n[7]);
        Assert.False(match.enabled);
        // An inverted slide sends the value it is set to.
        slide.invertedValue = true;
        slide.SetSliderValue(0.25f);
        // Inverted: the value sent is 0.25, while the rail sits at 2 × (1 − 0.25) = 1.5.
        Assert.Equal(new[] { 0.25f, 1.5f }, new[] { slid.last, rail.transform.position.x });
        Assert.Equal("", Errors);
    }

    [Fact]
    public void StartEventsAndChildTogglesRunOnceTheObjectIsUp()
    {
        Level();
        int[] n = new int[1];
        GameObject box = new GameObject("Box");
        box.SetActive(false);
        GameObject[] kids = { Child(box, "K0"), Child(box, "K1") };
        ToggleChildren children = Add<ToggleChildren>(box);
        Add<OnStartEvent>(box, c => c.onStart = Counting(n, 0));
        Show(box);
        // The start event fires once the box is up, and ToggleChildren has switched both children
        // off by then.
        Program.Frames(2);
        Assert.Equal(1, n[0]);
        Assert.False(kids[0].activeSelf || kids[1].activeSelf);
        children.EnableChildren();
        Assert.True(kids[0].activeSelf && kids[1].activeSelf);
        Assert.Equal(1f, children.currentValue);

        // A root untriggers the other triggers it holds when one fires.
        Probe first = NewProbe(), second = NewProbe();
        TriggerRoot root = Add<TriggerRoot>(box);
        GameObject button = Prop("Button", -6f, 2f);
        // The quick tap calls the root's Triggered with the first probe as its argument.
        Add<TriggerScriptEventsQuickTap>(button, t => t.onTriggerQuickTap.AddPersistentListener(root, "Triggered", first));
        Show(button);
        root.RegisterTrigger(first); root.RegisterTrigger(second);
        Tap(button);
        // Only the second probe is untriggered; the probe passed as the one that fired is skipped.
        Assert.Equal(new[] { 0, 1 }, new[] { first.untriggers, second.untriggers });
        Assert.Equal("", Errors);
    }
}
