using System.Collections.Generic;

/// <summary>
/// One recorded attack: every unit and spell that appeared, until endtime, with its result.
/// </summary>
public class replayclip
{
    public List<replay_gen_element> list_unit_skill = new List<replay_gen_element>();
    public bool recordingDone;
    public float endtime;
    public int percent;

    public void EndRecord(float t, int _percent)
    {
        endtime = t;
        percent = _percent;
        recordingDone = true;
    }

    public byte[] getPack()
    {
        throw new System.NotImplementedException();
    }
}
