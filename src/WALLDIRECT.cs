/// <summary>
/// ROOT is no direction; the eight directions run clockwise from UP (y+1), each 45 degrees.
/// </summary>
public enum WALLDIRECT
{
    ROOT = 0,
    UP,
    UPRIGHT,
    RIGHT,
    DOWNRIGHT,
    DOWN,
    DOWNLEFT,
    LEFT,
    UPLEFT
}
