/*
 * Summon spell: OnSpell fixes a spawn origin through astar and loads the skeleton count for the
 * level. action then spawns level-1 skeletons in small random bursts near that origin, each
 * registered for replay as a summoned troop, until the count is used up and the spell releases
 * itself.
 */
using UnityEngine;
class spell_summon : spell {

	float lasttime;
	float radius;
	astar mystar;
	int skeletonnumber;
	int count;
	float summon_time;
	Vector3 tv3;
	astar_node genPoint;
	public spell_summon()
	{

		ginx=GEN_INX.SUMMON_S;
		mystar=new astar();
		radius=2.5f;
	}
	public override float replay_get_endtime()
	{
		return 8;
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
		tempv2.x=0f;
		renderer.material.mainTextureOffset=tempv2;
		tr.localScale=basic_scale;
		renderer.material.color=preColor;
		s_data.GD.amount_troop_deployed+=5;
	}	
	public override void init(int lev)
	{
		switch(lev)
		{
		case 1:skeletonnumber=15;break;
		case 2:skeletonnumber=18;break;
		case 3:skeletonnumber=22;break;
		case 4:skeletonnumber=26;break;

		}
	}
	public override void OnSpell(Vector3 pos)
	{
		Debug.Log("onspell");
		usethis=true;
		renderer.enabled=true;
		pos.y=0.5f;
		tr.position=pos;
		action_ani=1;
		summon_time=Time.time;
		tempv2.y=0.25f;
		tempv2.x=0f;
		renderer.material.mainTextureOffset=tempv2;
		tr.localScale=basic_scale;
		renderer.material.color=preColor;
		s_data.GD.amount_troop_deployed+=5;
		count=skeletonnumber;
		mystar.SetEnvironment(null,0f);
		genPoint=mystar.Get_GenPosition(pos);
		audiomanager.audioMNG.Set_sound(SOUNDINX.U_witch_summon);
	}
	public override void ChangeColorCircle()
	{
		tempv2.x=0.25f;
		tempv2.y=0.5f;
		tr.localScale=new Vector3(5,0,5);
		renderer.material.mainTextureOffset=tempv2;
		renderer.material.color=new Color(0.95f,0.1f,0.1f);
		tv3=tr.position;
		tv3.y=0.5f;

		tr.position=tv3;
		// Zeroing lasttime lets the first action call spawn at once.
		lasttime=0;

		summon_time=1.5f/skeletonnumber;
	}
	private void summon()
	{
		Debug.Log("summon");
		tv3=mystar.Get_Summon_Position(Mathf.RoundToInt(genPoint.pos_x),Mathf.RoundToInt(genPoint.pos_y));

		tv3.z=tv3.y;

		unit ut_skeleton=s_data.GD.GM.unitmamager.GetUnit(GEN_INX.SKELETON);

		s_data.GD.GM.set_replay_gen_element(ut_skeleton);
		s_data.GD.GenUnit(ut_skeleton,1,UNIT_MODE.OFFENSE,tv3);
	
		replay_gen_element tr_offense=ut_skeleton.rgen;
		tr_offense.ginx=GEN_INX.SKELETON;
		tr_offense.pos_x=tv3.x;
		tr_offense.pos_z=tv3.z;
		tr_offense.lev=1;
		tr_offense.gentime=s_data.GD.GM.getGentime_record();
		tr_offense.kindofunit=KINDTROOP.OSUMMON_TROOP;			

	}
	public override void action()
	{
		if(lasttime<Time.time)
		{
			// Bursts are 0.4 to 1 second apart.
			lasttime=Time.time+Random.Range(0.4f,1f);
			// The spell releases on the first tick after count reaches zero, one more delay after
			// the last burst.
			if(count>0)
			{
				int tc;
				if(count>3)
				{
					// The integer Random.Range excludes its maximum, so bursts are 1 to 3
					// skeletons; once 3 or fewer remain, they all come at once. At level 1, 15
					// skeletons might go as 3, 2, 3, 1, 3 and a final 3.
					tc=Random.Range(1,4);

				}else
				{
					tc=count;
				}
				for(int i=0;i<tc;i++)
				{
					count--;
					summon();
				}
				
			}else
				release();
				
		}


	}
}
