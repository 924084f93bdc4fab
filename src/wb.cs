/// <summary>
/// A wall breaker's candidate target and its distance, pooled by gmdata.GetWb.
/// </summary>
public class wb
{
    public OBJs bobj;
    public float dis;
    public bool usethis;
}
