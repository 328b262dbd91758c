/*
 * Keeps one persistent cursor component on non-mobile platforms that swaps the hardware cursor
 * image between named states as the Tap button or a touch is pressed, held and released, and
 * passes each change to ControllerCursor. It listens to ApplicationManager.onInputTypeChange to
 * show either the system cursor or the controller cursor. The static helpers work through the
 * single instance and return at once when there is none.
 */
using UnityEngine;
using Rewired;
using UnityEngine.Events;
using System;

public class CustomCursor : MonoBehaviour
{
	public static CustomCursor instance;

	/// <summary>
	/// Order matters: entry 0 is the default and released state, 1 the pressed state, 2 the held
	/// state, and on Switch entry 4 is applied every frame, so the array needs at least three
	/// entries, five on Switch.
	/// </summary>
	public CursorState[] cursors;
	/// <summary>
	/// Name of the last applied state; SetCursor returns early when a new state has the same name,
	/// so entries that share a name cannot replace each other.
	/// </summary>
	private string currentState = "";
	
	[Serializable]
	public class CursorState
	{
		public string name = "Default";
		public Texture2D cursor;
		public Texture2D cursorHD;
		public Vector2 hotspot;
	}
	
	private Player input;

	private void Awake()
	{
		if (Application.isMobilePlatform)
		{
			// On mobile only this component is removed, before it registers as instance or
			// listener.
			Destroy(this);
			return;
		}

		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		input = ReInput.players.GetPlayer(0);

		ApplicationManager.onInputTypeChange.AddListener(OnInputTypeChange);
	}

    // Use this for initialization
    void Start () {
        SetCursor(cursors[0]);
		OnInputTypeChange();
	}

	// Update is called once per frame
	void Update()
	{
		bool any = false;
		bool down = false;
		bool up = false;
		bool held = false;
		if (ApplicationManager.currentInputType == InputType.Touch)
		{
			any = Inp.ut.any;
			down = Inp.ut.firstDown;
			up = Inp.ut.firstUp;
			held = Inp.ut.firstIsPastQuickTap;
		}
		else
		{
			any = input.GetButton("Tap");
			down = input.GetButtonDown("Tap");
			up = input.GetButtonUp("Tap");
			// Held turns true once Tap has been held for 0.4 seconds.
			held = input.GetButtonTimedPress("Tap", 0.4f);
		}
		// Press, hold and release are checked in that order, so when a release comes in the same
		// frame, the default cursor wins.
		if (down)
		{
			SetCursor(cursors[1]);
		}
		if(any && held)
		{
			SetCursor(cursors[2]);
		}
		if(up)
		{
			SetCursor(cursors[0]);
		}

		if(Application.platform == RuntimePlatform.Switch)
		{
			// Reapplies the fifth entry's image each frame, overriding the image set above while
			// currentState keeps the other state's name.
			Cursor.SetCursor(cursors[4].cursor, cursors[4].hotspot, CursorMode.Auto);
		}
	}

	/// <summary>
	/// Called when one can play with either a mouse or a controller.
	/// </summary>
	private void OnInputTypeChange()
	{
		if (ApplicationManager.currentInputType == InputType.Controller)
		{
			ControllerCursor.SetCursorVisible(true);
			Cursor.visible = false;
		}
		else if (ApplicationManager.currentInputType == InputType.MouseAndKeyboard)
		{
			ControllerCursor.SetCursorVisible(false);
			Cursor.visible = true;
		}
		else if (ApplicationManager.currentInputType == InputType.Touch)
		{
			ControllerCursor.SetCursorVisible(false);
			Cursor.visible = false;
		}
	}

	public static void SetCursorVisible(bool visible)
	{
        if(instance == null)
        {
            return;
        }
		// First restores the visibility for the current input type, then overrides only the cursor
		// of that type; under touch both stay hidden.
		instance.OnInputTypeChange();

		if (ApplicationManager.currentInputType == InputType.Controller)
		{
			ControllerCursor.SetCursorVisible(visible);
		}
		else if (ApplicationManager.currentInputType == InputType.MouseAndKeyboard)
		{
			Cursor.visible = visible;
		}
	}

	public static void SetCursor(string state)
	{
        if(instance == null)
        {
            return;
        }
        SetCursor(GetState(state));
	}

    public static void SetCursor(CursorState state)
    {
        if(instance == null)
        {
            return;
        }
        if (state.name == instance.currentState)
        {
            return;
        }
        instance.currentState = state.name;

        ControllerCursor.SetCursor(state);

        Cursor.SetCursor(state.cursor, state.hotspot, CursorMode.Auto);
    }

	/// <summary>
	/// Linear search by name; an unknown name logs a warning and falls back to the first entry.
	/// </summary>
	static CursorState GetState(string state)
	{
		for (int i = 0; i < instance.cursors.Length; i++)
		{
			if (instance.cursors[i].name == state)
			{
				return instance.cursors[i];
			}
		}
		Debug.LogWarning("Couldn't find cursor state: " + state);
		return instance.cursors[0];
	}

    public static CursorState GetDefaultState()
    {
        return instance.cursors[0];
    }

	void OnDestroy()
	{
		// The event is static and outlives this object, so the listener must be removed here.
		ApplicationManager.onInputTypeChange.RemoveListener(OnInputTypeChange);
	}
}
