/*
 * Trap that, once set off, summons power skeletons one at a time at its position as defense units
 * through the UnitManager given to the constructor. earthMode chooses both who triggers it and
 * what it summons. Ground mode reacts to ground units and spawns SKELETON; air mode reacts to
 * flying units and spawns SKELETON_SKY. Each summon is logged as a replay_gen_element in the
 * replay clip. In replay, replay_ontrigger runs only the same countdown in state 30 and releases
 * the trap without spawning.
 */
using UnityEngine;
public class skeletontrap:trap
{
	int action_ani;
	/// <summary>
	/// Skeletons left to summon; starts at power.
	/// </summary>
	int summonCount;
	float lasttime;
	UnitManager umanager;
    /// <summary>
    /// Defaults to air mode.
    /// </summary>
    public bool earthMode;
	public skeletontrap(UnitManager um){
		umanager=um;
        buildinginit("skeletontrap");
		triggerradius=5;
		offenseunits = s_data.GD.offense_army;
        earthMode = false;
	}
	/// <summary>
	/// Spends the trap: marks it dead and removes it.
	/// </summary>
	void release(){
		alive=false;
		disappear();
        
	}
	public override void SetLev(int _lev)
    {
		lev = _lev;
		danimation.level.text = "Level " + lev;
		switch (_lev)
        {
			case 1:
			// power is the skeleton count: 2, 3 or 4.
			power=2;
			break;
			case 2:
			power=3;
			break;
			case 3:
			power=4;
			break;
		}
		action_ani = 1;
	}
    public void SetAttack_Mode_Earth(bool On)
    {
        earthMode = On;
        // The label shows the chosen mode.
        if (On) danimation.addtion.text = "Ground";
        else danimation.addtion.text = "Air";
    }
    public override void replay_ontrigger()
    {
        action_ani = 30;
        danimation.buildingbody.GetComponent<Renderer>().enabled = true;
        // Replay starts the same countdown as a live trigger, in state 30 instead of 3.
        summonCount = (int)power;
        lasttime = Time.time;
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
                    // Skeletons never trigger this trap.
                    if (offenseunits[i].master_Index == (int)GEN_INX.SKELETON) continue;
                    // Ground mode reacts only to ground units, air mode only to flying ones.
                    if(earthMode)
                    {
                        if (offenseunits[i].skyunit) continue;
                    }
                    else
                    {
                        if (!offenseunits[i].skyunit) continue;
                    }
                    

                    if (offenseunits[i].GetDistance(tr.position) <= triggerradius)
                    {
                        action_ani = 3;

                        danimation.buildingbody.GetComponent<Renderer>().enabled = true;
                        summonCount = (int)power;
                        // lasttime is now, so the first skeleton appears on the next frame after
                        // the trigger.
                        lasttime = Time.time;
                        set_events_trap(REPLAYMODE.EVENT_TRAP_TRIGGER);
                        break;
                    }
                }
                break;
            case 3:
                // One skeleton every 0.3 s: power 3 triggered at t = 10 spawns at about 10.0, 10.3
                // and 10.6, and the trap releases after the third.
                if (lasttime < Time.time)
                {
                    lasttime = Time.time + 0.3f;
                    unit u;
                    // The element is added to the clip first and filled in once the unit exists,
                    // because it needs the unit's ID.
                    replay_gen_element rel = GM.rep.get_gen_element();
                    GM.rep.clip.list_unit_skill.Add(rel);
                    if (earthMode)
                    {
                        u = umanager.GetUnit(GEN_INX.SKELETON);
                        s_data.GD.GenUnit(u, 1, UNIT_MODE.DEFENSE, tr.position);
                        u.rgen = rel;
                        rel.ginx = GEN_INX.SKELETON;
                    }
                    else
                    {
                        u = umanager.GetUnit(GEN_INX.SKELETON_SKY);
                        s_data.GD.GenUnit(u, 1, UNIT_MODE.DEFENSE, tr.position);
                        u.rgen = rel;
                        rel.ginx = GEN_INX.SKELETON_SKY;
                    }
                    rel.ID = u.ID;
                    // Summoned skeletons are recorded at level 1 as defense troops at the trap's x
                    // and z.
                    rel.lev = 1;
                    rel.pos_x = tr.position.x;
                    rel.pos_z = tr.position.z;
                    rel.kindofunit = KINDTROOP.DEFENSE_TROOP;
                    rel.gentime = GM.getGentime_record();
                    summonCount--;
                    if (summonCount <= 0) { release(); }
                }
                break;
            case 30:
                // The replay countdown matches live timing and count, so release happens at the
                // same moment, but nothing spawns.
                if (lasttime < Time.time)
                {
                    lasttime = Time.time + 0.3f;
                    summonCount--;
                    if (summonCount <= 0) { release(); }
                }
                break;
        }
	}
}
