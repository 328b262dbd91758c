/// <summary>
/// This tells what kind of input the game is using.
/// </summary>
public enum InputType
{
    /// <summary>
    /// Player is using multi-touch.
    /// </summary>
    Touch = 0,

    /// <summary>
    /// Player is using mouse and keyboard.
    /// </summary>
    MouseAndKeyboard = 1,
    
    /// <summary>
    /// Player is using a controller.
    /// </summary>
    Controller = 2
}
