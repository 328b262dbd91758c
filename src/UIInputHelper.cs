using UnityEngine;
using System.Collections.Generic;
using Rewired.Integration.UnityUI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// While a controller is the active input, this turns off mouse and touch handling in the Rewired
/// UI module. For any other input type it turns them back on.
/// </summary>
public class UIInputHelper : MonoBehaviour {
	public RewiredStandaloneInputModule inputModule;

	void OnEnable()
	{
		// Applies the current input type at once, so the module is correct before any change event
		// arrives.
		OnInputTypeChanged();
		ApplicationManager.onInputTypeChange.AddListener(OnInputTypeChanged);
	}

	void OnDisable()
	{
		// Removing here pairs with adding in OnEnable, so each enable leaves exactly one listener.
		ApplicationManager.onInputTypeChange.RemoveListener(OnInputTypeChanged);
	}

	void OnInputTypeChanged()
	{
		if(ApplicationManager.currentInputType == InputType.Controller)
		{
			inputModule.allowMouseInput = false;
			inputModule.allowTouchInput = false;
			SetPointerHover(false);
		}
		else
		{
			inputModule.allowMouseInput = true;
			inputModule.allowTouchInput = true;
			SetPointerHover(true);
		}
	}

	/// <summary>
	/// Sends enter or exit events to every button under the mouse, so highlights match the input
	/// type. Without the exit, a button could stay highlighted after switching to a controller.
	/// </summary>
	void SetPointerHover(bool enableHover)
	{
		// Raycast to see which button we are over on the canvas
		PointerEventData pointerData;
		pointerData = new PointerEventData(EventSystem.current);
		pointerData.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointerData, results);

		if(results.Count == 0)
		{
			return;
		}

		for(int i=0;i<results.Count;i++) 
		{
			Button button;
			button = results[i].gameObject.GetComponent<Button>();
			if(button != null) // we've hit a button
			{
				if(enableHover == true) 
				{
					// Show visuals as if the pointer had entered the button
					button.OnPointerEnter(pointerData);
				}
				else
				{
					// Hide visuals as if the pointer had moved away from the button	
					button.OnPointerExit(pointerData);
				}
			}
		}
	}
}
