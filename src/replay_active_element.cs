/// <summary>
/// A recorded action of a unit that lasts until endtime, heading to (d_x, d_z).
/// usethis stays true until playback has finished it.
/// </summary>
public class replay_active_element
{
    public float endtime;
    public REPLAYMODE replaymode;
    public float d_x;
    public float d_z;
    public bool usethis = true;
}
