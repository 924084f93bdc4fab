/// <summary>
/// Values pinned explicitly to 0 and 1; IDLE is the default.
/// </summary>
public enum UNIT_POTISION
{
    IDLE = 0,
    ATTACK = 1
}
