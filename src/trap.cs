using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// One-cell trap. It is placed just above ground at y = 0.1, and it has no HP
/// handling.
/// </summary>
public class trap : BUILDING_OBJ {


    protected float power=0f;
    protected float damageradius=0f;
    protected float triggerradius=0f;

    protected float attackspeed = 0f;


    protected List<unit> offenseunits;

    public replay_event_element set_events_trap(REPLAYMODE repmode)
    {
        replay_event_element temp_event = GM.rep.get_eve_element();
        temp_event.replaymode = repmode;
        temp_event.occur = GM.getGentime_record();
        rdef.r_event.Add(temp_event);
        return temp_event;
    }

    public override void DB_Out(int LeftDown_x,int LeftDown_y)
    {
        tv3.x = LeftDown_x + 0.5f;
        tv3.y = 0.1f;
        tv3.z = LeftDown_y + 0.5f;
        tr.position = tv3;
    }
    public override INTVector2 DB_In()
    {
        INTVector2 temp;
        temp.x=Mathf.RoundToInt(tr.position.x - 0.5f);
        temp.y=Mathf.RoundToInt(tr.position.z - 0.5f);
        return temp;
    }
    /// <summary>
    /// Snaps the trap to the centre of its cell at trap height, as DB_Out places it.
    /// </summary>
    public override void SetPosition(Vector3 pos)
    {
        tr.position = new Vector3(Mathf.RoundToInt(tr.position.x - 0.5f) + 0.5f, 0.1f, Mathf.RoundToInt(tr.position.z - 0.5f) + 0.5f);
    }
    public override void SetInfo(Info_update info)
    {
        master_Index = info.index;
            
        // Subclasses must implement SetLev. It runs last, after position and alive state are set.
        DB_Out(info.x,info.y);
        useInMap = info.onInMap;
            
        if (useInMap > 0)
        {
            alive = true;
        }
        else
        {
            alive = false;
        }
        SetLev(info.lev);
    }
}
