// Stand-in for Rewired's Unity UI integration: the EventSystem's input module, fed by Rewired actions.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : BaseInputModule
    {
        public bool allowMouseInput = true;
        public bool allowTouchInput = true;
        public string horizontalAxis = "UIHorizontal", verticalAxis = "UIVertical", submitButton = "UISubmit";

        // Touches drive the pointer while any are down; the mouse otherwise.
        public override bool allowsPointer { get { return Input.touchCount > 0 ? allowTouchInput : allowMouseInput; } }

        // Moves the selection on a push of the UI axes and submits the selected object.
        public override void Process()
        {
            EventSystem system = eventSystem;
            if (system == null || !system.sendNavigationEvents || system.currentSelectedGameObject == null) return;
            Player player = ReInput.players.GetPlayer(0);
            AxisEventData move = new AxisEventData(system);
            if (player.GetButtonDown(horizontalAxis))
                move.moveDir = player.GetAxisRaw(horizontalAxis) > 0f ? MoveDirection.Right : MoveDirection.Left;
            else if (player.GetButtonDown(verticalAxis))
                move.moveDir = player.GetAxisRaw(verticalAxis) > 0f ? MoveDirection.Up : MoveDirection.Down;
            if (move.moveDir != MoveDirection.None)
            {
                ExecuteEvents.Execute(system.currentSelectedGameObject, move, ExecuteEvents.moveHandler);
            }
            if (player.GetButtonDown(submitButton) && system.currentSelectedGameObject != null)
                ExecuteEvents.Execute(system.currentSelectedGameObject, new BaseEventData(system), ExecuteEvents.submitHandler);
        }
    }
}
