/*
 * Earthquake spell: nupdate runs a small state machine that shrinks the marker for one second,
 * switches it to the impact circle, applies one round of earthquake damage to live buildings and
 * walls around the centre, then waits two seconds and releases itself. Damage is applied once,
 * because action moves the state straight to the waiting step.
 */
using UnityEngine;
using System.Collections.Generic;

class spell_earthquake : spell {

	List<building> defensebuildings;
	List<wall> walls;
	int earthquake_power;
	Vector3 tempv3;
	float earthquake_radius;
	float lasttime;
	public spell_earthquake()
	{
		ginx=GEN_INX.EARTHQUAKE_S;
		defensebuildings=s_data.GD.list_building;
		walls=s_data.GD.walls;
		earthquake_radius=4;
	}
	public override float replay_get_endtime()
	{

		return 2f;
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
		tempv2.x=0.75f;
		renderer.material.mainTextureOffset=tempv2;
		tr.localScale=basic_scale;
		renderer.material.color=preColor;
		s_data.GD.amount_troop_deployed+=5;

	}	
	public override void init(int _lev)
	{
		switch(_lev)
		{
		// Levels outside 1–4 keep the previous power value.
		case 1:earthquake_power=14;break;
		case 2:earthquake_power=17;break;
		case 3:earthquake_power=21;break;
		case 4:earthquake_power=25;break;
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
		tempv2.x=0.75f;
		renderer.material.mainTextureOffset=tempv2;
		tr.localScale=basic_scale;
		renderer.material.color=preColor;
		// action measures all distances from this centre, lowered to y 0.1.
		tempv3=tr.position;
		tempv3.y=0.1f;
		s_data.GD.amount_troop_deployed+=5;

	}
	public override void ChangeColorCircle()
	{
		tempv2.x=0.25f;
		tempv2.y=0.5f;
		tr.localScale=new Vector3(8,0,8);
		renderer.material.mainTextureOffset=tempv2;
		renderer.material.color=new Color(0.1f,0,0);
		lasttime=Time.time+0.3f;
		Vector3 t=tr.position;
		t.y=0.5f;
		tr.position=t;

	}
	public override void action()
	{
		int i=0;
		for(;i<defensebuildings.Count;i++)
		{
			if(!defensebuildings[i].alive)continue;
			if(s_data.GD.ck_hiddentesla(defensebuildings[i].master_Index))continue;

			// Buildings are measured from the point GetNearDPosition returns for the centre and
			// must be strictly inside 4 units; walls use their own distance and include the exact
			// 4.0 boundary.
			if(Vector3.Distance(defensebuildings[i].GetNearDPosition(tempv3.x,tempv3.z),tempv3)<earthquake_radius)
			{
				defensebuildings[i].OnEarthquake(earthquake_power);
			}
				
		}
		for(i=0;i<walls.Count;i++)
		{
			if(!walls[i].alive)continue;

			if(walls[i].GetDistance(tempv3)<=earthquake_radius)
			{

				walls[i].OnEarthquake(earthquake_power);
				
			}
			
		}
		lasttime=Time.time+2;
		action_ani=11;
	}
	public override void nupdate()
	{
	
		if(!usethis)return;

		switch(action_ani)
		{
		case 1:
			dtime=0;
			action_ani=2;
			break;
		case 2:
			dtime+= Time.deltaTime;
			
			// dtime is the Lerp factor, so the marker shrinks from basic_scale to downscale over
			// one second; at dtime 0.5 it is halfway.
			tr.localScale=Vector3.Lerp(basic_scale,downscale,dtime);

			if(dtime>=1)
			{

				action_ani=10;
				ChangeColorCircle();
			}
			break;
		case 10:
			action();
			break;
		case 11:
			
			if(lasttime<Time.time)
			{
				
				
				release();
				
			}
			break;

		}
				

		

	}
}
