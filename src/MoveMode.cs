// How a waypoint mover ends its run. Scenes store it as an int: add modes only at the end.
public enum MoveMode
{
    moveBackOnStart,
    thereAndBack,
    thereAndTeleport,
    thereAndDisable,
    pingPong
}
