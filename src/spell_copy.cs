/*
 * Clone spell: within 3.5 units of its centre it picks an offense troop that fits the remaining
 * housing capacity, then spawns copies of that troop at its position every 0.15 seconds. Each
 * copy's housing number is deducted, and copying stops when capacity runs out, a copy no longer
 * fits, or the window set by ChangeColorCircle ends. clone_gi doubles as state: values below
 * LIGHTENING_S mean a target is chosen, and anything else makes action call getTarget.
 */
using UnityEngine;
using System.Collections.Generic;
class spell_copy : spell {

	float lasttime;
	float fulltime;
	public List<unit> offenseunits;
	int duration;
	float radius;
	float summon_dtime;
	int clone_capacity;
	int lastCount;
	astar mystar;
	Vector3 tv3;
	INTVector2 genPos;
	GEN_INX clone_gi;
	int clone_lev;
	public spell_copy()
	{
		
		radius=3.5f;
		ginx=GEN_INX.COPY_S;
		offenseunits=s_data.GD.offense_army;
		mystar=new astar();
		genPos=new INTVector2();


	}
	public override float replay_get_endtime()
	{
		return 5f;
	}
	public override void replayOnSpell(Vector3 pos)
	{
		usethis=true;
		renderer.enabled=true;
		pos.y=0.5f;
		tr.position=pos;
		action_ani=1;
		dtime=Time.time;
		tempv2.y=0.25f;
		tempv2.x=0.5f;
		renderer.material.mainTextureOffset=tempv2;
		tr.localScale=basic_scale;
		renderer.material.color=preColor;
		s_data.GD.amount_troop_deployed+=5;
		
	}	
	public override void init(int lev)
	{
		// Levels outside 1–5 leave clone_capacity unchanged, which is zero for a new instance.
		switch(lev)
		{
		case 1:clone_capacity=25;break;
		case 2:clone_capacity=28;break;
		case 3:clone_capacity=32;break;
		case 4:clone_capacity=36;break;
		case 5:clone_capacity=40;break;
		}
	}
	public override void OnSpell(Vector3 pos)
	{
		usethis=true;
		renderer.enabled=true;
		pos.y=0.5f;
		tr.position=pos;
		action_ani=1;
		dtime=Time.time;
		tempv2.y=0.25f;
		tempv2.x=0.5f;
		renderer.material.mainTextureOffset=tempv2;
		tr.localScale=basic_scale;
		renderer.material.color=preColor;
		s_data.GD.amount_troop_deployed+=5;
		fulltime=5;

		// lastCount is the housing still available; at level 1 a troop of housing 5 is copied five
		// times (25, 20, 15, 10, 5, 0) before action releases the spell.
		lastCount=clone_capacity;
		mystar.SetEnvironment(null,0f);
		// LIGHTENING_S works as a "no target" marker: it is the first spell, not a troop, so action
		// searches for a troop instead of spawning.
		clone_gi=GEN_INX.LIGHTENING_S;
	}
	public override void ChangeColorCircle()
	{
		tempv2.x=0.25f;
		tempv2.y=0.5f;
		tr.localScale=new Vector3(7,0,7);
		renderer.material.mainTextureOffset=tempv2;
		renderer.material.color=Color.cyan;
		tv3=tr.position;
		tv3.y=0.5f;
		tr.position=tv3;
		// The window is absolute: action works only while Time.time is below this value.
		fulltime=Time.time+5f;		
	}
	public override void action()
	{
		if(fulltime>Time.time)
		{
			
			summon_dtime+=Time.deltaTime;
			// Indices below the first spell are treated as troop types to clone; any other value
			// means no target is chosen yet.
			if(clone_gi<GEN_INX.LIGHTENING_S)
			{
				if(summon_dtime>0.15f)
				{
					summon_dtime=0;
					// A failed summon clears the target, so the next frame searches again and may
					// pick a smaller troop that still fits.
					if(summon())
					{
						
					}else
						clone_gi=GEN_INX.LIGHTENING_S;
					
				}
				
			}else
			{
				getTarget();
			}
			
			if(lastCount<=0)
			{

				release();
				return;
			}
		}else
		{
			release();
			return;
		}
	
	}		
	private void getTarget()
	{
		int i;
		for(i=0;i<offenseunits.Count;i++)
		{
			// Only units that are both dead and not hiding are skipped.
			if(!offenseunits[i].alive&&!offenseunits[i].hiding)continue;
			if(offenseunits[i].master_Index>=(int)GEN_INX.BABARIANKING)continue;
			
			if(offenseunits[i].GetDistance(tr.position)>radius)continue;

			// The first qualifying unit in list order wins; its position is rounded to grid cells
			// for Get_Summon_Position.
			if(offenseunits[i].GetHouseNUmber()<=lastCount)
			{
				clone_gi=(GEN_INX)offenseunits[i].master_Index;
				clone_lev=offenseunits[i].lev;
				tv3=offenseunits[i].tr.position;
				genPos.x=Mathf.RoundToInt(tv3.x);
				genPos.y=Mathf.RoundToInt(tv3.z);
				break;
			}
		}
		
	}
	bool summon()
	{
		unit ut=s_data.GD.GM.unitmamager.GetUnit(clone_gi);
		if(ut.GetHouseNUmber()>lastCount)
		{
			// The unit already fetched from the manager goes through disappear before failure is
			// reported.
			ut.disappear();
			return false;
			
		}
		
		tv3=mystar.Get_Summon_Position(genPos.x,genPos.y);
		// The grid point comes back in x and y, so y is copied into z for the ground plane.
		tv3.z=tv3.y;
		lastCount-=ut.GetHouseNUmber();
		s_data.GD.GM.set_replay_gen_element(ut);
		s_data.GD.GenUnit(ut,clone_lev,UNIT_MODE.OFFENSE,tv3);
		ut.setclonemode();
		if(clone_gi==GEN_INX.LAVAPUP)
		{
			((lavapup)ut).ChangeMode(UNIT_ACT_STATE.DETECT);
		}
		replay_gen_element tr_offense=ut.rgen;
		tr_offense.ginx=clone_gi;
		tr_offense.pos_x=tv3.x;
		tr_offense.pos_z=tv3.z;
		tr_offense.lev=clone_lev;
		tr_offense.gentime=s_data.GD.GM.getGentime_record();
		tr_offense.kindofunit=KINDTROOP.OSUMMON_TROOP;			
		
		return true;
		
	}
}
