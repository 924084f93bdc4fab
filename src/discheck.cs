/// <summary>
/// A candidate target and its distance.
/// </summary>
public struct discheck
{
    public float distance;
    public OBJs target;
}
