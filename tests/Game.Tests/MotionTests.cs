/*
 * Builds small scenes of paths, vehicles, walkers, idle movers, conveyors and sorting helpers,
 * steps frames at 60 per second, and checks positions, sorting orders and event counts against
 * values worked out from speeds and lengths. Every object is made through Add under one inactive
 * root. Live activates that root, so all components start only after their fields are set, and
 * then drops it, so objects made later get a fresh root that needs its own Live. Count hooks a
 * counter onto an event, Until steps frames up to a limit, and Sink records hand-offs as
 * "sink:object" strings so routing order can be compared as a list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>Paths, vehicles, walkers, idle motion and conveyors in a booted level: made
/// under an inactive root whose activation runs Awake once all fields are set, as a scene load does.</summary>
public class MotionTests : GameTest
{
    /// <summary>
    /// Inactive holder for objects made since the last Live; null means the next Add creates a new
    /// one.
    /// </summary>
    GameObject root;

    /// <summary>
    /// Creates a child of the given parent, or else of the current root, first making an inactive
    /// root if there is none. SetParent keeps local values and the root sits at the origin, so x
    /// and y are world coordinates for root children and offsets from the parent otherwise.
    /// </summary>
    T Add<T>(string name, float x = 0f, float y = 0f, Transform parent = null) where T : Component
    {
        if (root == null) { root = new GameObject("Motion"); root.SetActive(false); }
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent != null ? parent : root.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go.AddComponent<T>();
    }

    T On<T>(Component c) where T : Component { return c.gameObject.AddComponent<T>(); }

    /// <summary>
    /// Activating the root starts every component added under it in one go. Dropping the reference
    /// means objects added afterwards wait for a later Live, as the lane in the chained-path test
    /// does.
    /// </summary>
    void Live() { root.SetActive(true); root = null; }

    /// <summary>
    /// Seconds are rounded to whole frames at 60 per second: 1.5 s is 90 frames, 0.51 s is 31 and
    /// 0.34 s is 20.
    /// </summary>
    static void Seconds(float s) { Program.Frames(Mathf.RoundToInt(s * 60f)); }

    LinePath Line(float x1, float y1, float x2, float y2, Transform parent = null)
    {
        var p = Add<LinePath>("Path", 0f, 0f, parent);
        p.lowerPoint = new Vector2(x1, y1);
        p.higherPoint = new Vector2(x2, y2);
        return p;
    }

    Vehicle Drive(string name, float x1, float x2, float y, float speed)
    {
        // A positive speed starts the vehicle at x1, otherwise at x2, so it begins at the end it
        // leaves from.
        var v = Add<Vehicle>(name, speed > 0f ? x1 : x2, y);
        v.path = Line(x1, y, x2, y);
        v.speed = speed;
        return v;
    }

    W Walker<W>(string name, LinePath path, float speed) where W : CharacterWalker
    {
        // Same rule as Drive: a positive speed starts at lowerPoint, any other speed at
        // higherPoint.
        Vector2 start = speed > 0f ? path.lowerPoint : path.higherPoint;
        var w = Add<W>(name, start.x, start.y);
        w.path = path;
        w.speed = speed;
        return w;
    }

    SpriteRenderer Sprite(Component c, float size = 0.4f, int order = 0)
    {
        // Reuses a renderer already on the object rather than adding a second one; the blank
        // sprite takes the object's name.
        SpriteRenderer sr = c.GetComponent<SpriteRenderer>() ?? On<SpriteRenderer>(c);
        sr.sprite = UnityEngine.Sprite.Blank(c.name, size, size);
        sr.sortingOrder = order;
        return sr;
    }

    SpriteRenderer Thing(string name, float x, float y, float size = 0.4f, int order = 0, Transform parent = null)
    {
        return Sprite(Add<Transform>(name, x, y, parent), size, order);
    }

    /// <summary>Runs frames until the condition holds, for at most max seconds.</summary>
    static void Until(System.Func<bool> condition, float max = 5f)
    {
        // The condition is checked before each frame, so a condition that already holds costs no
        // frames; max 5 allows 300 frames. The final assert re-checks, so a timeout fails with the
        // limit in its message.
        for (int frames = 0; !condition() && frames < max * 60f; frames++) Program.Frames(1);
        Assert.True(condition(), "not within " + max + " s");
    }

    /// <summary>
    /// The counter lives in the closure; only invocations after this call are counted, and calling
    /// the returned function reads the current total.
    /// </summary>
    static System.Func<int> Count(UnityEvent e) { int n = 0; e.AddListener(() => n++); return () => n; }

    static float X(Component c) { return c.transform.position.x; }
    static float Y(Component c) { return c.transform.position.y; }

    [Fact]
    public void VehiclesLoopOrTurnAndATapRedirectsAWaitingWalker()
    {
        Boot();
        // Path -6..-2 at speed 2: after 1.5 s it has covered 3 units and is near -3. After 2.5 s
        // it has covered 5, so it passed the end once and restarted from -6, ending near -5.
        Vehicle looping = Drive("Looping", -6f, -2f, 3f, 2f);
        var loops = Count(looping.onEnd);
        // Same length on 2..6: it reaches 6 at 2 s and turns, so at 2.5 s it is near 5 with a
        // negative speed.
        Vehicle turning = Drive("Turning", 2f, 6f, 3f, 2f);
        turning.backAndForth = true;

        LinePathSelector first = Add<LinePathSelector>("First"), second = Add<LinePathSelector>("Second");
        LinePath road = Line(-6f, -3f, -2f, -3f);
        LinePath branch = Line(-2f, -3f, -2f, -6f);
        first.linePathsInOrder = new[] { road };
        second.linePathsInOrder = new[] { branch };
        // The road takes 2 s at speed 2, and the asserts expect the walker to stand at its end
        // (-2, -3) until the tap.
        var walker = Walker<CharacterWalkerRedirectable>("Walker", road, 2f);
        walker.currentSelector = first;
        var sign = Add<TriggerLinePathSelection>("Sign", -5f, 2f);
        // The collider and rigidbody give the click at (-5, 2) something to hit.
        On<BoxCollider2D>(sign).size = new Vector2(1f, 1f);
        On<Rigidbody2D>(sign);
        sign.currentSelector = first;
        sign.nextSelector = second;
        sign.nextPath = branch;
        Live();

        Seconds(1.5f);
        Assert.Equal(0, loops());
        Assert.InRange(X(looping), -3.2f, -2.8f);
        Seconds(1f);
        Assert.Equal(1, loops());
        Assert.InRange(X(looping), -5.8f, -5f);
        Assert.True(X(turning) < 5.2f && turning.speed < 0f);
        Seconds(2f);
        Assert.InRange(X(walker), -2.05f, -1.95f);
        Assert.Equal(-3f, Y(walker), 2);
        // The tap moves the waiting walker from the first selector to the second and onto the
        // branch running down from (-2, -3). At speed 2, 0.5 s would take it to about y -4; the
        // assert asks only for below -3.5.
        ClickWorld(new Vector3(-5f, 2f, 0f));
        Seconds(0.5f);
        Assert.Same(second, walker.currentSelector);
        Assert.Same(branch, walker.path);
        Assert.True(Y(walker) < -3.5f);
        Assert.Equal("", Errors);
    }

    /// <summary>
    /// A belt whose green end lies (dx, dy) from its position, moving at 2 units per second, with a
    /// 2.5-unit square sprite.
    /// </summary>
    AttachableConveyor Belt(string name, float x, float y, float dx, float dy)
    {
        var belt = Add<AttachableConveyor>(name, x, y);
        belt.greenPoint = new Vector2(dx, dy);
        belt.speed = 2f;
        Sprite(belt, 2.5f);
        return belt;
    }

    [Fact]
    public void CreatedItemsRideTheBeltsAndTheirDestroyFreesTheCreator()
    {
        Boot();
        SpriteRenderer item = Sprite(Add<Transform>("Item"));
        var creator = Add<Creator>("Creator", -6f, -2f);
        // The template sits under the same root; the assert after Live expects it inactive, so
        // only clones ride.
        creator.objectToCreate = item.gameObject;
        creator.maxObjectCount = 1;
        // Belt1 runs from -6 to its green end at -4 on y -2; belt2 runs from (-4, -2) up to (-4,
        // 0), where End sits.
        AttachableConveyor belt1 = Belt("Belt1", -6f, -2f, 2f, 0f);
        AttachableConveyor belt2 = Belt("Belt2", -4f, -2f, 0f, 2f);
        var end = Add<AttachableDestroy>("End", -4f, 0f);
        creator.objectToAttachTo = belt1;
        belt1.attachableAfterGreen = belt2;
        belt2.attachableAfterGreen = end;
        // End tells this creator when it destroys an item, which lets a creator capped at one
        // object make another.
        end.creatorsToNotify = new[] { creator };
        var timer = On<Timer>(creator);
        timer.isRunning = true;
        timer.repeat = true;
        // The timer fires at 1.5, 3.0 and 4.5 s. The first clone is still alive at 3.0 s, so with
        // maxObjectCount 1 the new clone found on belt1 at 4.8 s comes from the 4.5 s firing.
        timer.defaultTime = 1.5f;
        timer.onTimerEnd.AddPersistentListener(creator, "CreateObject");
        Live();
        Assert.False(item.gameObject.activeSelf);

        // At 2.1 s the clone made at 1.5 s has ridden about 0.6 s and is near -5.
        Seconds(2.1f);
        Transform clone = Assert.Single(belt1.load);
        Assert.InRange(clone.position.x, -5.2f, -4.8f);
        Seconds(1f);
        Assert.Empty(belt1.load);
        Assert.Same(clone, Assert.Single(belt2.load));
        // Handed over at belt1's green end, it is on belt2's line x -4 and has climbed about 1
        // unit.
        Assert.InRange(clone.position.x, -4.05f, -4f);
        Assert.InRange(clone.position.y, -1.2f, -0.8f);
        Seconds(0.9f);
        // A destroyed Unity object compares equal to null even though the reference is still held.
        Assert.True(clone == null);
        Assert.Empty(belt2.load);
        Seconds(0.8f);
        Assert.NotSame(clone, Assert.Single(belt1.load));
        Assert.Equal("", Errors);
    }

    [Fact]
    public void VehiclesFindEndsEitherWayTurnOncePauseAndChainPaths()
    {
        Boot();
        // A negative speed starts at -2 heading for -6: at 0.6 s it has gone 2.4 units to -4.4. It
        // reaches -6 at 1.0 s, and the 1.1 s check expects it to have restarted from -2, at about
        // -2.4.
        Vehicle backwards = Drive("Backwards", -6f, -2f, 1f, -4f);
        Vehicle once = Drive("Once", 2f, 6f, 1f, 4f);
        // Speed 4 on 2..6 reaches 6 at 1.0 s and turns. Back at 2 at 2.0 s it fires onEnd once and
        // stops, with its speed positive again, as the 2.2 s asserts expect.
        once.backAndForth = once.backAndForthOnce = true;
        var onceEnds = Count(once.onEnd);
        Vehicle pausing = Drive("Pausing", 2f, 6f, 4f, 8f);
        pausing.backAndForth = pausing.pauseAtEnd = true;
        pausing.maxPauseTime = 1f;
        pausing.isDriving = false;
        var chain = Add<MultiLinePath>("Chain");
        // The chain lists the right-hand segment first, yet the asserts expect the car to run -6,
        // -4, -2, passing at -4 at 0.5 s and ending at -2 at 1.0 s.
        chain.linePaths = new List<LinePath> { Line(-4f, -2f, -2f, -2f, chain.transform), Line(-6f, -2f, -4f, -2f, chain.transform) };
        // The car starts half a unit above the line and keeps that height while driving, as the y
        // -1.5 check shows; SetPathAndTeleport below puts it on the line instead.
        var car = Add<VehicleMultiLinePath>("Car", -6f, -1.5f);
        car.multiLinePath = chain;
        car.speed = 4f;
        car.loop = true;
        var passes = Count(car.onPass);
        var carEnds = Count(car.onEnd);
        Live();

        Seconds(0.6f);
        Assert.InRange(X(backwards), -4.5f, -4.3f);
        Assert.Equal(-1.5f, Y(car), 3);
        Assert.Equal(1, passes());
        Seconds(0.5f);
        Assert.InRange(X(backwards), -3.9f, -2f);
        Assert.InRange(X(car), -6f, -5f);
        Assert.Equal(1, carEnds());
        Assert.Equal(0, onceEnds());
        Assert.True(once.speed < 0f);
        Seconds(1.1f);
        Assert.Equal(1, onceEnds());
        Assert.True(!once.isDriving && once.speed > 0f);
        Assert.InRange(X(once), 1.9f, 2.1f);
        // With looping off, the third end, at 3.0 s, leaves the car stopped at -2 with drive
        // false.
        car.loop = false;
        Seconds(1f);
        Assert.False(car.drive);
        Assert.Equal(3, carEnds());
        Assert.InRange(X(car), -2.1f, -1.9f);
        // Put on a new chain, the car starts on its first segment, on the line.
        var lane = Add<MultiLinePath>("Lane");
        // Made after the earlier Live, so it needs a Live of its own before the car uses it.
        lane.linePaths = new List<LinePath> { Line(-6f, 3f, -2f, 3f, lane.transform) };
        Live();
        car.SetPathAndTeleport(lane);
        car.SetDrive(true);
        Seconds(0.5f);
        // 0.5 s at speed 4 is 2 units from the lane's start at -6.
        Assert.Equal(-4f, X(car), 2);
        Assert.Equal(3f, Y(car), 3);

        // Speed 8 on 2..6 reaches 6 after 0.5 s, where the speed drops to 0 for at most
        // maxPauseTime. The 1.02 s limit (61 frames) leaves one frame of slack over that 1 s
        // before the speed returns reversed as -8.
        pausing.ToggleDriving(true);
        Until(() => pausing.speed == 0f);
        Assert.InRange(X(pausing), 5.8f, 6.2f);
        Until(() => pausing.speed != 0f, 1.02f);
        Assert.Equal(-8f, pausing.speed);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void StoppableVehicleWaitsAtAStopForATapAndWraps()
    {
        Boot();
        var route = Add<MultiLinePath>("Route");
        // Segments listed right-hand first, as in the chained car test; the stop is on list index
        // 1, the -6..-4 segment.
        route.linePaths = new List<LinePath> { Line(-4f, 2f, -2f, 2f, route.transform), Line(-6f, 2f, -4f, 2f, route.transform) };
        var bus = Add<StoppableVehicle>("Bus", -6f, 2f);
        bus.multiLinePath = route;
        bus.speed = 1f;
        // The events are created here because Count attaches listeners to them directly.
        StoppableVehicle.PathEvent stop = new StoppableVehicle.PathEvent { pathIndex = 1, alwaysStop = true, onPass = new UnityEvent(), onStop = new UnityEvent() };
        bus.pathEvents = new List<StoppableVehicle.PathEvent> { stop };
        var stops = Count(stop.onStop);
        var passes = Count(stop.onPass);
        var ends = Count(bus.onEndOfAllPaths);
        Sprite(bus, 1f);
        On<BoxCollider2D>(bus).size = new Vector2(1f, 1f);
        On<Rigidbody2D>(bus);
        // The quick-tap trigger, with the collider and rigidbody above, turns a tap on the bus
        // into StartMoving.
        On<TriggerScriptEventsQuickTap>(bus).onTriggerQuickTap.AddPersistentListener(bus, "StartMoving");
        Live();

        Until(() => stops() == 1, 3f);
        Assert.Equal(1, passes());
        // Two more seconds leave the bus where it stopped, near -3.7, so it is waiting for the tap
        // and not for a timer.
        Seconds(2f);
        Assert.InRange(X(bus), -3.71f, -3.69f);
        ClickWorld(bus.transform.position);
        // After the tap it finishes at -2 and fires onEndOfAllPaths. Within 0.1 s it is back near
        // the route start at -6, and it reaches the stop again from there.
        Until(() => ends() == 1, 3f);
        Assert.InRange(X(bus), -2.05f, -1.95f);
        Seconds(0.1f);
        Assert.InRange(X(bus), -6f, -5.5f);
        Until(() => stops() == 2, 3f);
        Assert.Equal(2, passes());
        Assert.Equal("", Errors);
    }

    [Fact]
    public void WalkersTurnFollowSelectorsBounceWaitAndWrap()
    {
        Boot();
        // Path -6..-3 at speed 3: it reaches -3 at 1 s and turns, so at 1.5 s it is at -4.5 facing
        // left (scale x -1). At 2 s it is back at -6, and at 2.5 s it is near -4.5 again, facing
        // right.
        var plain = Walker<CharacterWalker>("Plain", Line(-6f, -4f, -3f, -4f), 3f);
        var sequence = Add<LinePathSelector>("Sequence");
        sequence.isLinePathSequence = true;
        // The sequence runs right to (4, -4), then up to (4, -2). At speed 2 the bouncer is at (4,
        // -3) at 1.5 s, reaches the top at 2 s and walks back, so at 2.5 s it is at (4, -3) going
        // backwards. It is back at x 2 at 4 s and heading forward at x 3 by 4.5 s.
        sequence.linePathsInOrder = new[] { Line(2f, -4f, 4f, -4f), Line(4f, -4f, 4f, -2f) };
        var bouncer = Walker<CharacterWalkerRedirectable>("Bouncer", sequence.linePathsInOrder[0], 2f);
        bouncer.currentSelector = sequence;

        var stop = Add<LinePathSelector>("Stop");
        // A sequence that waits at its end: the waiter reaches (-4, -1) at 1 s and fires onWait.
        // The helper's earlier SetNextSelector then sends it up the onward path, to y 0 by 1.5 s
        // and to y 1 by 2 s, where it idles.
        stop.isLinePathSequence = stop.waitOnEnd = true;
        stop.linePathsInOrder = new[] { Line(-6f, -1f, -4f, -1f) };
        var waits = Count(stop.onWait);
        var onward = Add<LinePathSelector>("Onward");
        onward.linePathsInOrder = new[] { Line(-4f, -1f, -4f, 1f) };
        var waiter = Walker<CharacterWalkerRedirectable>("Waiter", stop.linePathsInOrder[0], 2f);
        waiter.currentSelector = stop;
        waiter.walkAnimation = "Walk";
        waiter.idleAnimation = "Idle";
        var person = On<Character>(waiter);
        var helper = Add<LinePathSelectorHelper>("Helper");
        helper.currentSelector = stop;
        helper.nextSelector = onward;
        helper.nextPath = onward.linePathsInOrder[0];

        var loop = Add<MultiLinePath>("Loop");
        // Both segments have lowerPoint on the right. With speed -2 the walker starts at
        // higherPoint (-6, 4), covers path 0 to -4 in 1 s and path 1 to -2 by 2 s, then wraps to
        // path 0. That puts it near -3 on path 1 at 1.5 s and near -5 on path 0 at 2.5 s.
        loop.linePaths = new List<LinePath> { Line(-4f, 4f, -6f, 4f), Line(-2f, 4f, -4f, 4f) };
        var rounds = Walker<CharacterWalkerMultipath>("Rounds", loop.linePaths[0], -2f);
        rounds.multiLinePath = loop;
        Live();

        // One frame is enough for the character to show its walk animation.
        Program.Frames(1);
        Assert.Equal("Walk", person.currentAnimation.stateName);
        // Called long before the waiter reaches the end of its stop path.
        helper.SetNextSelector();
        Seconds(1.5f);
        Assert.InRange(X(plain), -4.6f, -4.4f);
        Assert.Equal(-1f, plain.transform.localScale.x);
        Assert.Equal(4f, X(bouncer), 2);
        Assert.InRange(Y(bouncer), -3.1f, -2.9f);
        Assert.InRange(X(rounds), -3.1f, -2.9f);
        Assert.Same(loop.linePaths[1], rounds.path);
        Assert.Equal(1, waits());
        Assert.Same(onward, waiter.currentSelector);
        Assert.InRange(Y(waiter), -0.1f, 0.1f);
        Seconds(1f);
        Assert.True(X(plain) < -4.4f && plain.speed > 0f && plain.transform.localScale.x == 1f);
        Assert.True(bouncer.speed < 0f && !bouncer.walkingForward);
        Assert.InRange(Y(bouncer), -3.1f, -2.9f);
        Assert.InRange(X(rounds), -5.1f, -4.9f);
        Assert.Same(loop.linePaths[0], rounds.path);
        Assert.Equal("Idle", person.currentAnimation.stateName);
        Seconds(2f);
        Assert.Same(sequence.linePathsInOrder[0], bouncer.path);
        Assert.True(bouncer.speed > 0f && bouncer.walkingForward);
        Assert.InRange(X(bouncer), 2.9f, 3.1f);
        Assert.Equal(1f, Y(waiter), 2);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void IdleMotionMovesSwingsShakesStretchesAndFollows()
    {
        Boot();
        var drift = Add<MoveSimple>("Drift");
        // Moving up at 2 units per second with a 1.5 travel distance, the bird finishes a leg at
        // 0.75 s, fires onEnd and restarts, so at 1 s it is 0.5 above its start.
        var bird = Add<MovementLoop>("Bird", 2f, 0f);
        bird.speed = 2f;
        bird.direction = 90f;
        bird.travelDistance = 1.5f;
        var loops = Count(bird.onEnd);
        // With loopTime 1 and height 1 the asserts expect y 0.5 at a quarter second, -0.5 at three
        // quarters and 0 at one second: a sine of half the height.
        var buoy = Add<MoveOnSinus>("Buoy", 4f, 0f);
        buoy.loopTime = 1f;
        buoy.angle = 90f;
        buoy.height = 1f;
        buoy.addRandomOffset = false;
        var wheel = Add<Rotator>("Wheel", 0f, 2f);
        // A full turn every 2 s gives 180 degrees at 1 s.
        wheel.loopTime = 2f;
        // The asserts expect the swing to cross 0 degrees at 1 s and to be near 30 degrees, half
        // of sineAngle, a quarter loop later.
        var swing = Add<Rotator>("Swing", 2f, 2f);
        swing.sineAngle = 60f;
        swing.loopTime = 1f;
        var shaker = Add<Shaker>("Shaker", 4f, 2f);
        // Intensity 0.2 keeps each offset within 0.1 of the start, which is the range the shaker
        // assert checks.
        shaker.shakeIntensity = new Vector2(0.2f, 0.2f);
        var stretcher = Add<Stretcher>("Stretcher", 0f, 4f);
        // With loopTime 1 the y scale reaches 2 at a quarter loop and is back at 1 at three
        // quarters.
        stretcher.loopTime = 1f;
        var follower = Add<PositionFollow>("Follower", 3f, 4f);
        follower.meFollowObject = bird.transform;
        // With maintainOffset the follower keeps its starting offset from the bird: (3, 4) minus
        // (2, 0) is (1, 4).
        follower.maintainOffset = true;
        var slide = Add<MoveAtoB>("Slide", -2f, 4f);
        slide.b = new Vector2(2f, 0f);
        Live();

        Program.Frames(15);
        Assert.Equal(0.5f, Y(buoy), 3);
        Assert.Equal(2f, stretcher.transform.localScale.y, 3);
        Program.Frames(30);
        Assert.Equal(-0.5f, Y(buoy), 3);
        Assert.Equal(0.75f, swing.currentValue, 2);
        Assert.Equal(1f, stretcher.transform.localScale.y, 3);
        Assert.True(Mathf.Abs(X(shaker) - 4f) <= 0.1f && Mathf.Abs(Y(shaker) - 2f) <= 0.1f && X(shaker) != 4f);
        Program.Frames(15);
        Assert.Equal(bird.transform.position + new Vector3(1f, 4f), follower.transform.position);
        Assert.Equal(0.5f, Y(drift), 3);
        Assert.Equal(1, loops());
        Assert.InRange(Y(bird), 0.4f, 0.6f);
        Assert.Equal(0f, Y(buoy), 2);
        Assert.Equal(180f, wheel.transform.eulerAngles.z, 0);
        Assert.InRange(Mathf.DeltaAngle(0f, swing.transform.eulerAngles.z), -1f, 1f);
        Program.Frames(15);
        Assert.InRange(Mathf.DeltaAngle(0f, swing.transform.eulerAngles.z), 29f, 30f);
        slide.SetNormalizedPosition(-0.25f);
        Assert.Equal(-1.5f, X(slide), 3);
        // Without shaking, the thing rests where it started.
        shaker.SetShakeIntensity(0f);
        Program.Frames(10);
        Assert.Equal(new Vector3(4f, 2f, 0f), shaker.transform.position);
        Assert.Equal("", Errors);
    }

    WaterWaves Waves(string name, float x, float y)
    {
        var waves = Add<WaterWaves>(name, x, y);
        waves.maxTimeBetweenLoops = 0.5f;
        for (int i = 0; i < 2; i++)
        {
            SpriteSwapAnimator wave = Add<SpriteSwapAnimator>("Wave", i, 0f, waves.transform);
            wave.frames = new[] { Sprite(wave).sprite, UnityEngine.Sprite.Blank("Crest", 0.4f, 0.4f) };
            wave.framesPerSecond = 10;
        }
        return waves;
    }

    Transform Rain(float x, float y)
    {
        var cloud = Add<RainCloud>("Cloud", x, y);
        // Both values are -2. The near drop's lowest y of about 1 shows it starts over once it is
        // 2 units below its cloud at y 3.
        cloud.fallSpeed = cloud.destroyHeight = -2f;
        // The drop starts half a unit right of and below its cloud, so the idle far drop stays at
        // y 7.5.
        return Add<Transform>("Drop", 0.5f, -0.5f, cloud.transform);
    }

    [Fact]
    public void WavesAndRainIdleOutsideTheVisibleCircle()
    {
        Boot();
        // The near cloud and the sea lie close to the camera at the origin. The far cloud and the
        // pond are 15 units out and idle until the camera moves toward them.
        Transform nearDrop = Rain(0f, 3f), farDrop = Rain(15f, 8f);
        WaterWaves sea = Waves("Sea", 2f, -2f), pond = Waves("Pond", -15f, -8f);
        Live();

        float lowest = 3f;
        HashSet<string> seen = new HashSet<string>();
        for (int i = 0; i < 120; i++)
        {
            Program.Frames(1);
            lowest = Mathf.Min(lowest, nearDrop.position.y);
            // Collects the sprite names seen on the sea's renderers over 2 s, with "none" for a
            // renderer without a sprite; three distinct names must turn up.
            foreach (SpriteRenderer sr in sea.GetComponentsInChildren<SpriteRenderer>()) seen.Add(sr.sprite ? sr.sprite.name : "none");
        }
        Assert.InRange(lowest, 1f, 1.1f);
        Assert.Equal(7.5f, farDrop.position.y, 3);
        Assert.Equal(3, seen.Count);
        Assert.All(pond.GetComponentsInChildren<SpriteSwapAnimator>(), a => Assert.False(a.enabled));

        // Moving the camera toward the far cloud lets its drop fall; moving it to the pond turns
        // the pond's animators on within three frames.
        Camera.main.transform.position = new Vector3(8f, 4f, -10f);
        Seconds(0.5f);
        Assert.True(farDrop.position.y < 7f);
        Camera.main.transform.position = new Vector3(-8f, -4f, -10f);
        Program.Frames(3);
        Assert.All(pond.GetComponentsInChildren<SpriteSwapAnimator>(), a => Assert.True(a.enabled));
        Assert.Equal("", Errors);
    }

    [Fact]
    public void MovingSpritesSortByOverlapOrDepth()
    {
        Boot();
        // The house covers x -4.5..-3.5 at order 10; the fence, 0.4 wide at -3.4, has order 3.
        SpriteRenderer house = Thing("House", -4f, -4f, 1f, 10);
        SpriteRenderer fence = Thing("Fence", -3.4f, -4f, 0.4f, 3);
        // The walker crosses -6..-2 at speed 2: clear of both at 0.25 s (x -5.5), over the house
        // at 1 s (x -4) and over the fence at 1.3 s (x -3.4).
        var walker = Walker<CharacterWalker>("Walker", Line(-6f, -4f, -2f, -4f), 2f);
        SpriteRenderer body = Sprite(walker);
        SpriteRenderer arm = Thing("Arm", 0f, 0f, 0.2f, 1, walker.transform);
        SpriteRenderer box = Thing("Box", 0.2f, 0f, 0.2f, 0, walker.transform);
        // Body, arm and carried box come out as base, +1 and +2 in every check: 0 alone, just
        // above the house's 10, then just above the fence's 3.
        walker.carriedRenderers = new[] { box };
        On<Character>(walker);
        On<SortWhileMoving>(walker).relativeToRenderers = new[] { house, fence };
        // With its renderers set directly, the cart overlaps both and is expected at order 2,
        // though it starts at 50.
        var cart = On<SortWhileMoving>(Thing("Cart", -3.4f, -4.2f, 0.4f, 50));
        cart.SetRenderers(new[] { house, fence }, true);
        SpriteRenderer ball = Thing("Ball", 4f, -2f, 0.4f, 5);
        // With nothing to overlap, the ball sorts by depth; the assert expects 200 at y -2.
        On<SortWhileMoving>(ball).relativeToRenderers = new SpriteRenderer[0];
        // The check point lies inside the house. While the house exists the value is 0; once it is
        // destroyed, the check drops it from its list and reports 1.
        var check = Add<VisibilityCheck>("Check", -4.3f, -3.7f);
        check.renderersToCheck = new[] { fence, house };
        Live();

        Seconds(0.25f);
        Assert.Equal(new[] { 0, 1, 2 }, new[] { body.sortingOrder, arm.sortingOrder, box.sortingOrder });
        Assert.Equal(2, cart.GetComponent<SpriteRenderer>().sortingOrder);
        Assert.Equal(200, ball.sortingOrder);
        Assert.Equal(0f, check.GetCurrentValue());
        Seconds(0.75f);
        Assert.Equal(new[] { 11, 12, 13 }, new[] { body.sortingOrder, arm.sortingOrder, box.sortingOrder });
        Object.Destroy(house.gameObject);
        Program.Frames(1);
        Assert.Equal(1f, check.GetCurrentValue());
        Assert.Single(check.renderersToCheck);
        Seconds(0.3f);
        Assert.Equal(new[] { 4, 5, 6 }, new[] { body.sortingOrder, arm.sortingOrder, box.sortingOrder });
        Assert.Equal("", Errors);
    }

    [Fact]
    public void BezierVehiclesHandleModesAndJamsTakeTurns()
    {
        Boot();
        var curve = Add<BezierPath>("Curve", -6f, 2f);
        // Seven points form two cubic segments through (0, 0), (3, 0) and (6, 0) local. Seen from
        // the path at (-6, 2), a car ends at world x 0.
        Scenes.Set(curve, "points", new[] { new Vector3(0f, 0f), new Vector3(1f, 1f), new Vector3(2f, 1f), new Vector3(3f, 0f), new Vector3(4f, -1f), new Vector3(5f, -1f), new Vector3(6f, 0f) });
        Scenes.Set(curve, "modes", new BezierControlPointMode[3]);
        // Each car takes 1 s for the whole path, so all three pass the middle point by 0.51 s.
        VehicleBezier[] cars = new VehicleBezier[3];
        int[] points = new int[3], ends = new int[3];
        for (int i = 0; i < 3; i++)
        {
            int n = i;
            cars[i] = Add<VehicleBezier>("Bezier" + i, 0f, 0f);
            cars[i].path = curve;
            cars[i].pathDuration = 1f;
            cars[i].isDriving = true;
            cars[i].onPointPass.AddListener(() => points[n]++);
            cars[i].onEnd.AddListener(() => ends[n]++);
        }
        cars[1].backAndForth = true;
        cars[2].increaseSpeedEveryPoint = true;
        var jam = Add<TrafficJam>("Jam", 0f, 0f);
        jam.redPointInWorldSpace = new Vector2(-6f, -6f);
        jam.greenPointInWorldSpace = new Vector2(-2f, -6f);
        jam.speed = 2f;
        Transform[] jammed = new Transform[3];
        for (int i = 0; i < 3; i++) jammed[i] = Thing("Car" + i, -3f - i, -6f, 0.8f, 0, jam.transform).transform;
        Live();

        // At 0.51 s the plain car is about halfway, near x -3.
        Seconds(0.51f);
        Assert.Equal(new[] { 1, 1, 1 }, points);
        Assert.InRange(X(cars[0]), -3f, -2.85f);
        Seconds(0.34f);
        // The car that speeds up at every point has already ended by 0.85 s. At 1.05 s the plain
        // car has stopped at x 0, and the back-and-forth car is driving back.
        Assert.Equal(1, ends[2]);
        Seconds(0.2f);
        Assert.Equal(new[] { 1, 0, 1 }, ends);
        Assert.Equal(new[] { 2, 2, 2 }, points);
        Assert.True(!cars[0].isDriving && X(cars[0]) == 0f);
        Assert.True(cars[1].isDriving && X(cars[1]) < -0.1f);

        // Moving the middle point up by 1 carries both neighbours with it: (2, 1) to (2, 2) and
        // (4, -1) to (4, 0).
        curve.SetControlPoint(3, new Vector3(3f, 1f));
        Assert.Equal(new Vector3(2f, 2f), curve.GetControlPoint(2));
        Assert.Equal(new Vector3(4f, 0f), curve.GetControlPoint(4));
        curve.SetControlPointMode(3, BezierControlPointMode.Mirrored);
        // Mirrored: point 4 becomes point 3 minus (point 2 - point 3), that is (3, 1) - (-1, 2) =
        // (4, -1).
        curve.SetControlPoint(2, new Vector3(2f, 3f));
        Assert.Equal(new Vector3(4f, -1f), curve.GetControlPoint(4));
        curve.SetControlPointMode(4, BezierControlPointMode.Aligned);
        // Aligned: point 2 keeps its distance √5 from (3, 1) but lies opposite point 4's direction
        // (1, 0), at (3 - √5, 1).
        curve.SetControlPoint(4, new Vector3(5f, 1f));
        Assert.Equal(new Vector3(3f - Mathf.Sqrt(5f), 1f), curve.GetControlPoint(2));

        // The jammed cars start at -3, -4 and -5, between the red end at -6 and the green end at
        // -2, and move at 2 units per second once driven.
        jam.DriveVehicle(jammed[1]);
        jam.DriveNextVehicle();
        Seconds(1.1f);
        Assert.Equal(-4f, jammed[1].position.x, 3);
        Assert.InRange(jammed[0].position.x, -2.1f, -1.9f);
        jam.DriveVehicle(jammed[1]);
        jam.DriveNextVehicle();
        Seconds(1.1f);
        Assert.InRange(jammed[2].position.x, -4.1f, -3.9f);
        jam.DriveNextVehicle();
        Seconds(2.2f);
        Assert.InRange(jammed[0].position.x, -4.2f, -3.8f);
        Assert.Equal("", Errors);
    }

    /// <summary>
    /// Records each attach as "sink name:object name" in the shared list, so hand-offs can be
    /// compared in order.
    /// </summary>
    AttachableEvent Sink(string name, List<string> into)
    {
        var sink = Add<AttachableEvent>(name);
        sink.onAttach.AddListener(t => into.Add(name + ":" + t.name));
        return sink;
    }

    [Fact]
    public void ConveyorsHandOverAtEitherEndAndSortTheirLoad()
    {
        Boot();
        List<string> got = new List<string>();
        // The belt runs from -6 to its green end at -4. With automatic off it is moved by the Move
        // calls below, each one frame at speed 2, that is 2/60.
        AttachableConveyor belt = Belt("Belt", -6f, -2f, 2f, 0f);
        belt.GetComponent<SpriteRenderer>().sortingOrder = 5;
        belt.automatic = false;
        AttachableConveyor back = Belt("Back", 2f, -2f, 2f, 0f);
        back.GetComponent<SpriteRenderer>().sortingOrder = 20;
        belt.attachableAfterGreen = Sink("Green", got);
        belt.attachableAfterRed = back;
        back.attachableAfterRed = Sink("Red", got);
        back.attachableAfterGreen = Sink("Far", got);
        Transform crate = Thing("Crate", -5f, -2f, 0.4f).transform;
        Transform barrel = Thing("Barrel", -4.5f, -2f, 0.4f).transform;
        belt.load = new List<Transform> { crate, barrel };
        Live();

        // After a frame the load sorts one above its belt: 6 here, and later 21 on the back belt.
        Program.Frames(1);
        Assert.Equal(6, crate.GetComponent<SpriteRenderer>().sortingOrder);
        // Twenty steps of 2/60 move the load about 0.67: the barrel, from -4.5, passes the green
        // end at -4 and goes to Green, and the crate ends near -4.33.
        for (int i = 0; i < 20; i++) { belt.Move(1f); Program.Frames(1); }
        Assert.Equal(new[] { "Green:Barrel" }, got);
        Assert.InRange(crate.position.x, -4.35f, -4.3f);
        // Running backwards, the crate reaches the red end at -6 and passes to the back belt.
        for (int i = 0; i < 60; i++) { belt.Move(-1f); Program.Frames(1); }
        Assert.Same(crate, Assert.Single(back.load));
        crate.position = new Vector3(3f, -2f, 0f);
        Program.Frames(3);
        Assert.Equal(21, crate.GetComponent<SpriteRenderer>().sortingOrder);
        // During the three frames above, the back belt carried the crate forward to about 3.1.
        // Reversed, 27 frames at 2 units per second bring it to about 2.2, and the next 0.1 s
        // takes it past the red end at 2, where it goes to Red.
        back.ToggleSpeed();
        Seconds(0.45f);
        Assert.InRange(crate.position.x, 2.15f, 2.25f);
        Seconds(0.1f);
        Assert.Equal(new[] { "Green:Barrel", "Red:Crate" }, got);
        Assert.Empty(back.load);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void SplittersRouteRoundRobinHoldsReleaseInOrderAndCarriersPassOn()
    {
        Boot();
        List<string> got = new List<string>();
        Transform[] items = new Transform[4];
        for (int i = 0; i < 4; i++) items[i] = Thing("I" + i, -6f, -6f).transform;
        var hold = Add<AttachableHold>("Hold");
        hold.load = new[] { items[0] };
        hold.nextAttachable = Sink("Held", got);
        var pusher = Add<AttachableHold>("Pusher");
        pusher.pushOnAttach = true;
        pusher.nextAttachable = Sink("Pushed", got);
        AttachableConveyor belt = Belt("Belt", -6f, -6f, 2f, 0f);
        belt.load = new List<Transform> { items[3] };
        belt.attachableAfterGreen = Sink("Released", got);
        var disabler = On<AttachableDisabler>(belt);
        disabler.nextAttachable = belt;
        var empty = Count(disabler.onEmpty);
        var alreadyEmpty = Count(disabler.onAlreadyEmpty);
        var teleporter = Add<AttachableTeleporter>("Teleporter", 4f, 4f);
        teleporter.positionToTeleportTo = new Vector2(1f, 0f);
        teleporter.randomDelayMax = 0.5f;
        teleporter.nextObjectToAttachTo = Sink("Teleported", got);
        Vehicle carrier = Drive("Carrier", 2f, 6f, -6f, 4f);
        carrier.backAndForth = true;
        var pickup = On<AttachablePickup>(carrier);
        pickup.greenDropLocation = new Vector2(4f, 0f);
        pickup.attachableAfterGreen = Sink("Dropped", got);
        pickup.sortOnPickup = true;
        Sprite(carrier, 0.4f, 7);
        var splitter = Add<AttachableDistributer>("Splitter");
        // Every second item goes to a branch, taking the branches in turn; the rest go forward.
        splitter.objCountToBranch = 2;
        splitter.forwardAttachable = Sink("Ahead", got);
        splitter.branches = new Attachable[] { Sink("Left", got), Sink("Right", got) };
        var switcher = Add<AttachableRedirector>("Switch");
        Sprite up = UnityEngine.Sprite.Blank("Up", 1f, 1f), down = UnityEngine.Sprite.Blank("Down", 1f, 1f);
        switcher.directions = new[] { new AttachableRedirector.Direction { arrow = up, attachingObject = Sink("Up", got) }, new AttachableRedirector.Direction { arrow = down, attachingObject = Sink("Down", got) } };
        // Direction 1 is down, so Live shows the down arrow; each toggle switches between the two
        // directions.
        switcher.currentDirection = 1;
        switcher.arrowRenderer = Sprite(switcher);
        var match = Add<AttachableMatch>("Match");
        var flip = Add<AttachableSpriteFlip>("Flip");
        match.nextAttachable = flip;
        flip.nextAttachable = Sink("Flipped", got);
        var matches = Count(match.onMatch);
        var random = Add<AttachableRandomNext>("Random");
        random.objectsToAttachTo = new Attachable[] { Sink("R0", got), Sink("R1", got) };
        // Only I1 matches, but every item goes on to the flipper, which flips once per pass. I0
        // therefore ends flipped, and I1, passed twice, ends unflipped.
        match.match = items[1];
        Live();
        Assert.Same(down, switcher.arrowRenderer.sprite);
        foreach (Transform item in items) splitter.Attach(item);
        Assert.Equal(new[] { "Ahead:I0", "Left:I1", "Ahead:I2", "Right:I3" }, got);
        got.Clear();
        switcher.Attach(items[0]);
        switcher.ToggleDirection();
        Assert.Same(up, switcher.arrowRenderer.sprite);
        switcher.Attach(items[1]);
        switcher.ToggleDirection();
        switcher.Attach(items[2]);
        Assert.Equal(new[] { "Down:I0", "Up:I1", "Down:I2" }, got);
        got.Clear();
        match.Attach(items[0]);
        match.Attach(items[1]);
        match.Attach(items[1]);
        Assert.Equal(2, matches());
        Assert.Equal(new[] { "Flipped:I0", "Flipped:I1", "Flipped:I1" }, got);
        Assert.True(items[0].GetComponent<SpriteRenderer>().flipX);
        Assert.False(items[1].GetComponent<SpriteRenderer>().flipX);
        got.Clear();
        // Forty random picks are expected to reach both targets; once disabled, the picker passes
        // nothing on.
        for (int i = 0; i < 40; i++) random.Attach(items[0]);
        Assert.True(got.Contains("R0:I0") && got.Contains("R1:I0") && got.Count == 40);
        random.enabled = false;
        random.Attach(items[0]);
        Assert.Equal(40, got.Count);
        got.Clear();

        // The hold already holds I0, so it queues I0, I1 and I2, and each Push releases the
        // oldest; the fourth Push finds it empty. The pusher passes I2 on at once.
        hold.Attach(items[1]);
        hold.Attach(items[2]);
        for (int i = 0; i < 4; i++) hold.Push();
        pusher.Attach(items[2]);
        Assert.Equal(new[] { "Held:I0", "Held:I1", "Held:I2", "Pushed:I2" }, got);
        got.Clear();

        // The disabler has turned the belt's load off at start. While off, I3 stays put, and
        // currentValue 1 marks items waiting.
        Assert.False(items[3].gameObject.activeSelf);
        disabler.Attach(items[1]);
        Program.Frames(30);
        Assert.Equal(-6f, items[3].position.x, 3);
        Assert.Equal(1f, disabler.currentValue);
        // The first EnableFirst releases I3, the second, 15 frames later, releases I1, and the
        // third finds nothing left. Both items then ride to the green end in that order, and
        // onEmpty and onAlreadyEmpty have each fired once.
        disabler.EnableFirst();
        Program.Frames(15);
        disabler.EnableFirst();
        disabler.EnableFirst();
        Seconds(1.1f);
        Assert.Equal(new[] { "Released:I3", "Released:I1" }, got);
        Assert.Equal(new[] { 1, 1 }, new[] { empty(), alreadyEmpty() });
        Assert.Equal(0f, disabler.currentValue);
        got.Clear();

        // The delay is random up to 0.5 s, so nothing arrives at once; by 0.52 s the item is at
        // the teleporter's (4, 4) plus (1, 0).
        teleporter.Attach(items[0]);
        Assert.Empty(got);
        Seconds(0.52f);
        Assert.Equal(new Vector3(5f, 4f, 0f), items[0].position);
        Assert.Equal(new[] { "Teleported:I0" }, got);
        got.Clear();

        // The item waits at the carrier's path start (2, -6). The carrier picks it up, sorts it
        // one above its own order 7, carries it and drops it near x 6, its drop location 4 units
        // right of the path start.
        items[2].position = new Vector3(2f, -6f, 0f);
        pickup.Attach(items[2]);
        Until(() => items[2].parent == carrier.transform, 2.1f);
        Assert.Equal(8, items[2].GetComponent<SpriteRenderer>().sortingOrder);
        Seconds(0.5f);
        Assert.InRange(X(carrier) - X(items[2]), -0.25f, 0.25f);
        Until(() => got.Count == 1, 1f);
        Assert.Equal(new[] { "Dropped:I2" }, got);
        Assert.Null(items[2].parent);
        Assert.InRange(X(items[2]), 5.5f, 6.2f);
        Assert.Equal("", Errors);
    }
}
