using System.Collections.Generic;

/// <summary>
/// Records an attack into clip and plays a clip back.
/// </summary>
public class replaymanager
{
    public replayclip clip = new replayclip();

    public replay_gen_element get_gen_element()
    {
        return new replay_gen_element();
    }

    public replay_event_element get_eve_element()
    {
        return new replay_event_element();
    }

    public replay_active_element get_act_element()
    {
        return new replay_active_element();
    }

    public void Setpack(byte[] p)
    {
        throw new System.NotImplementedException();
    }

    public void replaying()
    {
        throw new System.NotImplementedException();
    }
}
