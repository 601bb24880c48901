/*
 * The ship's input actions. In Unity this class is generated from the input-actions asset; here it
 * is written by hand: Player holds the actions and their bindings, Enable turns them all on.
 */
using UnityEngine.InputSystem;

public class PlayerShipActions
{
    public PlayerActions Player { get; } = new PlayerActions();

    public void Enable()
    {
        Player.Enable();
    }

    public class PlayerActions
    {
        public InputAction SwayPitchRoll { get; } = new InputAction("SwayPitchRoll", InputActionType.Value, "<Joystick>/stick");
        public InputAction Thrust { get; } = new InputAction("Thrust", InputActionType.Value, "<Joystick>/throttle");
        public InputAction Reorient { get; } = new InputAction("Reorient", InputActionType.Button, "<Keyboard>/r");
        public InputAction Retarget { get; } = new InputAction("Retarget", InputActionType.Button, "<Keyboard>/t");
        public InputAction Pause { get; } = new InputAction("Pause", InputActionType.Button, "<Keyboard>/escape");

        public void Enable()
        {
            SwayPitchRoll.Enable();
            Thrust.Enable();
            Reorient.Enable();
            Retarget.Enable();
            Pause.Enable();
        }
    }
}
