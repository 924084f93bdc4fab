// The pack of a clip (getPack writes it, replaymanager.Setpack reads it), little-endian:
//   float endtime, int32 percent
//   int32 n, then n units and spells (list_unit_skill):
//     uint16 ID, byte kindofunit, byte ginx, float pos_x, float pos_z, int32 lev, float gentime,
//     byte usethis, int32 e, e events (r_event), int32 a, a actions (r_active)
//   int32 m, then the events of the m MasterArray objects by index (list_defense):
//     byte usethis, int32 e, e events (r_event)
// an event: float occur, byte replaymode, float addtion_inform, byte usethis
// an action: float endtime, byte replaymode, float d_x, float d_z, byte usethis
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One recorded attack: every unit and spell that appeared, until endtime, with its result, and
/// what happened to each building, wall and trap.
/// </summary>
public class replayclip
{
    public List<replay_gen_element> list_unit_skill = new List<replay_gen_element>();
    /// <summary>
    /// The events of each MasterArray object, by index: the buildings' rdef once the recording
    /// ends.
    /// </summary>
    public replay_defense_element[] list_defense = new replay_defense_element[0];
    public bool recordingDone;
    public float endtime;
    public int percent;

    public void EndRecord(float t, int _percent)
    {
        endtime = t;
        percent = _percent;
        recordingDone = true;
        OBJs[] objs = s_data.GD.MasterArray;
        list_defense = new replay_defense_element[objs.Length];
        for (int a = 0; a < objs.Length; a++)
        {
            list_defense[a] = ((BUILDING_OBJ)objs[a]).rdef;
        }
    }

    public byte[] getPack()
    {
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        w.Write(endtime);
        w.Write(percent);
        w.Write(list_unit_skill.Count);
        for (int i = 0; i < list_unit_skill.Count; i++)
        {
            replay_gen_element g = list_unit_skill[i];
            w.Write(g.ID);
            w.Write((byte)g.kindofunit);
            w.Write((byte)g.ginx);
            w.Write(g.pos_x);
            w.Write(g.pos_z);
            w.Write(g.lev);
            w.Write(g.gentime);
            w.Write(g.usethis);
            write_events(w, g.r_event);
            w.Write(g.r_active.Count);
            for (int j = 0; j < g.r_active.Count; j++)
            {
                replay_active_element a = g.r_active[j];
                w.Write(a.endtime);
                w.Write((byte)a.replaymode);
                w.Write(a.d_x);
                w.Write(a.d_z);
                w.Write(a.usethis);
            }
        }
        w.Write(list_defense.Length);
        for (int i = 0; i < list_defense.Length; i++)
        {
            w.Write(list_defense[i].usethis);
            write_events(w, list_defense[i].r_event);
        }
        w.Flush();
        return ms.ToArray();
    }

    static void write_events(BinaryWriter w, List<replay_event_element> events)
    {
        w.Write(events.Count);
        for (int i = 0; i < events.Count; i++)
        {
            w.Write(events[i].occur);
            w.Write((byte)events[i].replaymode);
            w.Write(events[i].addtion_inform);
            w.Write(events[i].usethis);
        }
    }

    /// <summary>
    /// Fills this new clip from a pack; the recording it holds is done.
    /// </summary>
    public void setPack(byte[] p)
    {
        BinaryReader r = new BinaryReader(new MemoryStream(p));
        endtime = r.ReadSingle();
        percent = r.ReadInt32();
        int n = r.ReadInt32();
        for (int i = 0; i < n; i++)
        {
            replay_gen_element g = new replay_gen_element();
            g.ID = r.ReadUInt16();
            g.kindofunit = (KINDTROOP)r.ReadByte();
            g.ginx = (GEN_INX)r.ReadByte();
            g.pos_x = r.ReadSingle();
            g.pos_z = r.ReadSingle();
            g.lev = r.ReadInt32();
            g.gentime = r.ReadSingle();
            g.usethis = r.ReadBoolean();
            read_events(r, g.r_event);
            int a = r.ReadInt32();
            for (int j = 0; j < a; j++)
            {
                replay_active_element ac = new replay_active_element();
                ac.endtime = r.ReadSingle();
                ac.replaymode = (REPLAYMODE)r.ReadByte();
                ac.d_x = r.ReadSingle();
                ac.d_z = r.ReadSingle();
                ac.usethis = r.ReadBoolean();
                g.r_active.Add(ac);
            }
            list_unit_skill.Add(g);
        }
        list_defense = new replay_defense_element[r.ReadInt32()];
        for (int i = 0; i < list_defense.Length; i++)
        {
            list_defense[i] = new replay_defense_element();
            list_defense[i].usethis = r.ReadBoolean();
            read_events(r, list_defense[i].r_event);
        }
        recordingDone = true;
    }

    static void read_events(BinaryReader r, List<replay_event_element> events)
    {
        int n = r.ReadInt32();
        for (int i = 0; i < n; i++)
        {
            replay_event_element e = new replay_event_element();
            e.occur = r.ReadSingle();
            e.replaymode = (REPLAYMODE)r.ReadByte();
            e.addtion_inform = r.ReadSingle();
            e.usethis = r.ReadBoolean();
            events.Add(e);
        }
    }
}
