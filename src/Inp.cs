using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Pointer input for touch and mouse alike, reached through Inp.ut. "first" is the primary
/// pointer: the first touch, or else the left mouse button. The state is worked out once per
/// frame, on the first read in that frame, so no scene object is needed.
/// </summary>
public class Inp
{
    public static Inp ut = new Inp();

    // A press shorter than this, that also moved less than quickTapDistance pixels and had no second
    // finger on the screen, is a quick tap.
    const float quickTapTime = 0.4f;
    const float quickTapDistance = 150f;

    int frame = -1;
    bool down, up, active, pastQuickTap, fromTouch;
    Vector2 position, lastPosition, delta, startPosition;
    float startTime;
    int historyCount;
    Dictionary<int, Vector2> touchPositions = new Dictionary<int, Vector2>();
    Dictionary<int, Vector2> touchDeltas = new Dictionary<int, Vector2>();

    /// <summary>
    /// The primary pointer is pressed, or was pressed or released this frame.
    /// </summary>
    public bool any { get { Refresh(); return active; } }
    public bool firstDown { get { Refresh(); return down; } }
    public bool firstUp { get { Refresh(); return up; } }
    /// <summary>
    /// In the release frame: the press was shorter and moved less than a quick tap allows, with one
    /// finger only.
    /// </summary>
    public bool firstQuickTap { get { Refresh(); return up && !pastQuickTap; } }
    /// <summary>
    /// The current press has outlasted or out-moved a quick tap; still true in its release frame.
    /// </summary>
    public bool firstIsPastQuickTap { get { Refresh(); return active && pastQuickTap; } }
    public Vector2 firstPosition { get { Refresh(); return position; } }
    /// <summary>
    /// Pixels moved since the last frame; zero in the frame of the press.
    /// </summary>
    public Vector2 firstDeltaPosition { get { Refresh(); return delta; } }
    /// <summary>
    /// Frames sampled for the current press, counting its first frame.
    /// </summary>
    public int firstHistoryCount { get { Refresh(); return historyCount; } }
    public int touchCount { get { return Input.touchCount; } }

    public bool isOverUI
    {
        get
        {
            Refresh();
            if (EventSystem.current == null)
            {
                return false;
            }
            return fromTouch ? EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId) : EventSystem.current.IsPointerOverGameObject();
        }
    }

    public Touch GetTouch(int index)
    {
        return Input.GetTouch(index);
    }

    /// <summary>
    /// Pixels that finger moved since the last frame; zero for an unknown finger.
    /// </summary>
    public Vector2 DeltaPosition(int fingerId)
    {
        Refresh();
        Vector2 d;
        return touchDeltas.TryGetValue(fingerId, out d) ? d : Vector2.zero;
    }

    /// <summary>
    /// Maps a screen point through the main camera onto the world plane at z.
    /// </summary>
    public Vector3 To2DWorld(Vector2 screenPosition, float z = 0f)
    {
        Vector3 world = screenPosition;
        if (Camera.main != null)
        {
            world = Camera.main.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f));
        }
        world.z = z;
        return world;
    }

    void Refresh()
    {
        if (frame == Time.frameCount)
        {
            return;
        }
        frame = Time.frameCount;

        // Per-finger movement since the last frame.
        Dictionary<int, Vector2> positions = new Dictionary<int, Vector2>();
        touchDeltas.Clear();
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            Vector2 last;
            touchDeltas[touch.fingerId] = touch.phase != TouchPhase.Began && touchPositions.TryGetValue(touch.fingerId, out last) ? touch.position - last : Vector2.zero;
            positions[touch.fingerId] = touch.position;
        }
        touchPositions = positions;

        bool wasActive = active, held;
        fromTouch = Input.touchCount > 0;
        if (fromTouch)
        {
            Touch touch = Input.GetTouch(0);
            position = touch.position;
            down = touch.phase == TouchPhase.Began;
            up = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
            held = !up;
        }
        else
        {
            position = Input.mousePosition;
            down = Input.GetMouseButtonDown(0);
            up = Input.GetMouseButtonUp(0);
            held = Input.GetMouseButton(0);
        }
        active = held || down || up;

        // A press first seen while already held (the first touch changed fingers) starts anew.
        if (down || (held && !wasActive))
        {
            down = true;
            startTime = Time.unscaledTime;
            startPosition = position;
            pastQuickTap = false;
            historyCount = 0;
            delta = Vector2.zero;
        }
        else
        {
            delta = position - lastPosition;
        }
        lastPosition = position;

        if (active)
        {
            historyCount++;
            if (Time.unscaledTime - startTime >= quickTapTime || (position - startPosition).magnitude >= quickTapDistance || Input.touchCount > 1)
            {
                pastQuickTap = true;
            }
        }
        else
        {
            historyCount = 0;
        }
    }
}
