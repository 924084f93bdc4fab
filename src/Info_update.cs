/// <summary>
/// One MasterArray slot of a stored base: level, grid corner and whether it is placed.
/// </summary>
public struct Info_update
{
    public int index;
    public byte lev;
    public byte x;
    public byte y;
    public byte onInMap;
}
