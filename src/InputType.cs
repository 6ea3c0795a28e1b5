/// <summary>
/// Four control schemes, named by joystick and button layout.
/// </summary>
public enum InputType
{
    twoJoysticks,
    floatJoysticks,
    moveAndShoot,
    joyAndButs
}
