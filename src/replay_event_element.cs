/// <summary>
/// A recorded event at time occur; addtion_inform carries a damage, a heal or a target id.
/// usethis stays true until playback has applied it.
/// </summary>
public class replay_event_element
{
    public float occur;
    public REPLAYMODE replaymode;
    public float addtion_inform;
    public bool usethis = true;
}
