/*
 * Runs a ground trap as a small state machine, one step per nupdate call. SetLev arms it hidden;
 * in attack mode it watches for live ground units within triggerradius. A trigger reveals it and
 * waits attackspeed seconds. It then kills in-range ground units until their summed housing would
 * pass the capacity, and finally removes itself. replay_ontrigger enters the same reveal-and-wait
 * step from a replay.
 */
using UnityEngine;

public class springtrap: trap
{
	int bouncedNumber;
	int action_ani;
	float lasttime;
	int trap_capacity;
	public springtrap()
	{
		attackspeed = 0.3f;
		
		buildinginit("springtrap");
		
		triggerradius = 0.8f;
		offenseunits = s_data.GD.offense_army;
	}
	
	public override void replay_ontrigger(){
		
		danimation.buildingbody.GetComponent<Renderer>().enabled = true;
		action_ani = 3;
		lasttime = Time.time + attackspeed;
	}
	
	
	public override void SetLev(int _lev)
	{
		lev = _lev;
		action_ani = 1;
		
		// Capacity grows by one per level, so level 3 gives 17.
		trap_capacity = 14+lev;
		
		danimation.level.text = "Level "+lev;
	}
	public override void nupdate(){
		switch (action_ani)
		{
			
		// State 1 is set by SetLev; outside attack mode the trap parks in state 20, which does
		// nothing.
		case 1:
			danimation.buildingbody.GetComponent<Renderer>().enabled = false;
			
			if (GM.displayMode == DISPLAYMODE.ATTACK) {
				action_ani = 2;
			}
			else {
				action_ani = 20;
			}
			break;
			
		case 20:
			break;
			
		case 2:
			for (int i = 0; i < offenseunits.Count; i++) {
				if (offenseunits[i].alive == false)continue;
				if (offenseunits[i].skyunit)continue;
				// This hero never sets the trap off, though state 3 can still spring it if it
				// stands in range.
				if (offenseunits[i].master_Index == (int)GEN_INX.HERO_MOUNTAINKING)continue;
				
				if (offenseunits[i].GetDistance(tr.position)<=triggerradius) {
					danimation.buildingbody.GetComponent<Renderer>().enabled = true;
					action_ani = 3;
					lasttime = Time.time+attackspeed;
					
					set_events_trap(REPLAYMODE.EVENT_TRAP_TRIGGER);
					break;
				}
			}
			break;
		case 3:
			if (lasttime < Time.time)
			{
				action_ani = 4;
				
				if (GM.displayMode == DISPLAYMODE.ATTACK)
				{
					int size = 0;
					
					for (int i = 0; i < offenseunits.Count; i++) {
						
						if(s_data.GD.ACRoyalCloak)
						{
							// With ACRoyalCloak set, the offense_archerqueen unit is checked even
							// when not alive.
							if(offenseunits[i]!=s_data.GD.offense_archerqueen)
							{
								if (offenseunits[i].alive == false)continue;
							}
							
						}
						else
						{
							if (offenseunits[i].alive == false)continue;
						}
						
						if (offenseunits[i].skyunit)continue;
						
						if (offenseunits[i].GetDistance(tr.position)<=triggerradius)
						{
							size += offenseunits[i].GetHouseNUmber();
							
							// The unit that pushes the total past capacity is spared, along with
							// any later ones. With capacity 15 and sizes 10 then 6, only the first
							// unit dies.
							if (size > trap_capacity)
							{
								action_ani = 4;
								return;
							}
							
							offenseunits[i].recording_events(REPLAYMODE.EVENT_TRAP_SPRING);
							offenseunits[i].damage(offenseunits[i].maxhp);
							Debug.Log(offenseunits[i].maxhp);
							s_data.GD.springeffect.effect_start(tr.position, (GEN_INX)offenseunits[i].master_Index);
						}
						
					}
				}
				
			}
			break;
			
			
			
			
		// Reached after springing, whether or not any unit was hit.
		case 4:
			alive = false;
			disappear();
			break;
			
			
			
			
		}
	}
}
