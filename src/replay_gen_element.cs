using System.Collections.Generic;

/// <summary>
/// One unit or spell that appeared during a recorded attack, with what it did (r_active) and what
/// happened to it (r_event). usethis stays true until playback has put it down.
/// </summary>
public class replay_gen_element
{
    public ushort ID;
    public KINDTROOP kindofunit;
    public GEN_INX ginx;
    public float pos_x;
    public float pos_z;
    public int lev;
    public float gentime;
    public List<replay_event_element> r_event = new List<replay_event_element>();
    public List<replay_active_element> r_active = new List<replay_active_element>();
    public bool usethis;
}
