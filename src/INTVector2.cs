/// <summary>
/// An integer x,y grid cell, as the editor's row code builds.
/// </summary>
public struct INTVector2
{
    public int x;
    public int y;
}
