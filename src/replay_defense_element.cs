using System.Collections.Generic;

/// <summary>
/// The recorded events of one building, wall or trap.
/// </summary>
public class replay_defense_element
{
    public List<replay_event_element> r_event = new List<replay_event_element>();
    public bool usethis;
}
