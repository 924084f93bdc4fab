/*
 * Hidden ground mine set off by live units that are on the ground and are not skeletons, within
 * triggerradius. After an attackspeed fuse it explodes through splash_mortar with power over
 * damageradius. It uses the same action_ani states as the other traps: 1 set by SetLev, 2 scanning
 * in attack mode, 20 idle in replay, 3 fuse countdown. In replay, replay_ontrigger starts the
 * fuse, and the explosion then shows effects without damage.
 */
using UnityEngine;
public class bomb : trap{
	int action_ani;
	float lasttime;
	public bomb(){
		buildinginit("bomb");
		damageradius = 3;
		triggerradius = 1.5f;
		attackspeed = 1.5f;
		offenseunits=s_data.GD.offense_army;
	}
	public override void SetLev(int _lev){
		lev=_lev;
		danimation.level.text="Level "+lev;
		// Power rises about 20% per level up to level 5 (20, 24, 29, 35, 42), then goes to 54.
		// Unlisted levels keep the old power.
		switch(_lev){
			case 1:
			power=20;
			break;
			case 2:
			power=24;
			break;
			case 3:
			power=29;
			break;
			case 4:
			power=35;
			break;
			case 5:
			power=42;
			break;
			case 6:
			power=54;
			break;
		
		}action_ani=1;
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
                    if (offenseunits[i].master_Index == (int)GEN_INX.SKELETON) continue;
                    if(offenseunits[i].GetDistance(tr.position)<=triggerradius)
                    {
                        action_ani = 3;
                        lasttime = Time.time + attackspeed;
                        danimation.buildingbody.GetComponent<Renderer>().enabled = true;
                        set_events_trap(REPLAYMODE.EVENT_TRAP_TRIGGER);
                        break;
                    }
                }
                break;
			case 3:
				// Fuse: a trigger at Time.time 10 gives lasttime 11.5, so the bomb goes off on the
				// first frame after 11.5.
				if (lasttime < Time.time)
                {
					alive = false;
					
					disappear();
                    // Damage happens only in attack mode; a replayed explosion is effect and sound
                    // only.
                    if (GM.displayMode == DISPLAYMODE.ATTACK)
                    {
                        s_data.GD.splash_mortar(power, tr.position, damageradius);
                    }
                    s_data.GD.bomb.effect_start(tr.position);
                    audioMNG.Set_sound(SOUNDINX.EF_bomb);
					
				
				}
			break;
		}
	}
}
