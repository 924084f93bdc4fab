/*
 * Large ground mine on a 2×2 tile footprint that triggers like the small bomb: live ground units,
 * never skeletons, within triggerradius. After an attackspeed fuse it damages every live ground
 * unit within damageradius through its own attack loop. DB_Out and DB_In convert between the
 * lower-left tile corner kept in data and the centre of the footprint. Both power and damageradius
 * come from SetLev, since the constructor here does not set damageradius.
 */
using UnityEngine;
public class giantbomb : trap
{
	int action_ani;
	float lasttime;
	public giantbomb()
    {
        buildinginit("giantbomb");
        triggerradius = 2f;
        offenseunits = s_data.GD.offense_army;
		attackspeed = 1.5f;
			
	}
    public override int getboxLength()
    {
        return 2;
    }
    public override void DB_Out(int LeftDown_x, int LeftDown_y)
    {
        // Centre of the 2×2 footprint: corner (4, 7) gives position (5, 0, 8).
        tv3.x = LeftDown_x + 1;
        tv3.y = 0f;
        tv3.z = LeftDown_y + 1;
        tr.position = tv3;
    }
    public override INTVector2 DB_In()
    {
        INTVector2 corner;
        // Inverse of DB_Out: position (5, 0, 8) rounds back to corner (4, 7).
        corner.x = Mathf.RoundToInt(tr.position.x - 1);
        corner.y = Mathf.RoundToInt(tr.position.z - 1);
        return corner;
    }
    public override void SetPosition(Vector3 pos)
    {
        // Snaps the current transform to whole x and z with y at 0.
        tr.position = new Vector3(Mathf.RoundToInt(tr.position.x), 0, Mathf.RoundToInt(tr.position.z));
    }
    void attack()
    {
        // Each live ground unit in range takes the full power; flying units are skipped.
        for(int i=0;i<offenseunits.Count;i++)
        {
            if (!offenseunits[i].alive) continue;
            if (offenseunits[i].skyunit) continue;
            if (offenseunits[i].GetDistance(tr.position) <= damageradius)
            {
                offenseunits[i].damage(power);
            }
        }
    }
	public override void SetLev(int _lev)
    {
        lev = _lev;
        danimation.level.text = "Level " + lev;
        switch (_lev)
        {
            case 1:
			// Levels 2 and 3 share a 3.5 damage radius and differ only in power. Unlisted levels
			// keep both old values.
			power = 175;damageradius = 3;
			break;
            case 2:
			power = 200;
			damageradius = 3.5f;
			break;
            case 3:
			power = 225;damageradius = 3.5f;
			break;
            case 4:
			power = 250;
			damageradius = 4;
			break;
		}
		action_ani = 1;
	}
    public override void replay_ontrigger()
    {
        action_ani = 3;
        lasttime = Time.time + attackspeed;
        danimation.buildingbody.GetComponent<Renderer>().enabled = true;
    }
    public override void nupdate()
    {
            
		switch (action_ani)
        {
			case 1:
				danimation.buildingbody.GetComponent<Renderer>().enabled = false;
                if (GM.displayMode == DISPLAYMODE.ATTACK)
                {
                    action_ani = 2;
                }
                else
                {
                    action_ani = 20;
                }
			break;
            case 2:
                for (int i = 0; i < offenseunits.Count; i++)
                {
                    if (!offenseunits[i].alive) continue;
                    if (offenseunits[i].skyunit) continue;
                    // Skeletons never set the mine off.
                    if (offenseunits[i].master_Index == (int)GEN_INX.SKELETON) continue;
                    if(offenseunits[i].GetDistance(tr.position)<=triggerradius)
                    {
                        action_ani = 3;
                        // With attackspeed 1.5 the explosion lands on the first frame more than
                        // 1.5 seconds after the trigger.
                        lasttime = Time.time + attackspeed;
                        danimation.buildingbody.GetComponent<Renderer>().enabled = true;
                        set_events_trap(REPLAYMODE.EVENT_TRAP_TRIGGER);
                        break;
                    }
                }
                break;
			case 3:
				if (lasttime < Time.time)
                {
					alive = false;
					
					disappear();
                    // attack runs only in attack mode, so a replayed explosion shows effect and
                    // sound only. This mine plays U_EF_bomb2 rather than EF_bomb.
                    if(GM.displayMode==DISPLAYMODE.ATTACK) attack();
                    s_data.GD.bomb.effect_start(tr.position);
                    audioMNG.Set_sound(SOUNDINX.U_EF_bomb2);
                }
			break;
		}
	}
}
