/*
 * Drives the barbarian king hero. Level tables set its stats, and a patrol state machine walks a
 * defending king around a center point. The Ironfist ability heals the king, rages nearby allies
 * and spawns barbarians for ten seconds. SetLev must run before the ability is used, because it
 * fills S_power and S_summon_number, and SetUnitMode chooses the list of allies that nupdate
 * rages. Ironfist and the replay handler ON_event_partially both turn SUPER on, nupdate acts on it
 * each frame, and relese_ironfist turns it off.
 */
using UnityEngine;
using System.Collections.Generic;
public class babarianking : earth {
	/// <summary>
	/// Per-level damage, indexed by lev-1, so it covers levels 1 to 45. SetLev scales it by 1.2, so
	/// level 1 gives 144.
	/// </summary>
	int[] dps = {120,122,124,127,129,132,135,137,140,143,146,149,152,155,158,161,164,168,171,174,
		178,181,185,189,193,196,200,204,208,213,217,221,226,230,235,239,244,249,254,259,275,281,
		287,293,299};
	/// <summary>
	/// Per-level hit points, indexed by lev-1 like dps.
	/// </summary>
	int[] hps = {1700,1742,1786,1830,1876,1923,1971,2020,2071,2123,2176,2230,2286,2343,2402,2462,
		2523,2586,2651,2717,2785,2855,2926,2999,3074,3151,3230,3311,3394,3478,3565,3655,3746,3840,
		3936,4034,4135,4238,4344,4453,4564,4678,4795,4915,5038};
	/// <summary>
	/// Ironfist heal, with one entry per five levels via lev/5-1: levels 5 to 9 read 500, and level
	/// 45 reads the ninth entry, 1963.
	/// </summary>
	int[] healreCovery = {500,620,752,899,1063,1247,1455,1692,1963};
	/// <summary>
	/// Ironfist bonus damage, indexed like healreCovery and scaled by 1.2 in SetLev; level 5 gives
	/// 67.2.
	/// </summary>
	int[] S_powers = {56,101,147,195,245,298,354,414,478};
	int[,] summon_limit;
	
	float searchRadius	;
	
	bool SUPER;
	
	float S_power;
	/// <summary>
	/// Time at which the Ironfist ends, ten seconds after activation.
	/// </summary>
	float S_lasstime;

	/// <summary>
	/// Barbarians still to spawn; nupdate spawns one per frame while this is above zero.
	/// </summary>
	int summonedNumber;
	int S_summon_number;
	
	public int dbar_index;
	
	float minx, maxx,miny,maxy;
	Vector3 tempv3;
	UnitManager umanager;
	List<unit> offenseUnits;
	public Renderer ragerenderer;
	float cktime;
	public bool super_done;
	/// <summary>
	/// Eight patrol corners around turn_center_pos, visited in order by the wait step of
	/// action_detect.
	/// </summary>
	Vector3[] turncoord;
	Vector3 turn_center_pos;
	int turn_direction;
	wall ckwall;
	/// <summary>
	/// Seconds spent on the current path segment; multiplied by movementspeed it gives the Lerp
	/// fraction.
	/// </summary>
	float ckstime;
	float wtime;
	public babarianking(UnitManager _umanager){
		summon_limit = new int[5,5];
		umanager = _umanager;
		searchRadius = 9;
		attackAround = 0.9f;
		base_speed = 2;
		base_attackspeed = 1.2f;
		mystar = new astar();
		mystar.SetEnvironment(this,attackAround);
		movingObject = true;
		move_animation_speed = 0.2f;
		unitinit("babarianking");
		master_Index = (int)GEN_INX.BABARIANKING;
		instance = (GameObject)GameObject.Instantiate(Resources.Load("circle", typeof(GameObject)));
		Transform clone_tr = instance.transform;
		clone_tr.localScale = new Vector3(10f,0,10f);
		clone_tr.parent = tr;
		clone_tr.localPosition = new Vector3(0,0.3f,0);
		ragerenderer = instance.GetComponent<Renderer>();
		ragerenderer.enabled = false;
		ragerenderer.material.mainTextureOffset = new Vector2(0.25f,0.5f);
		ragerenderer.material.color = Color.magenta;
		turncoord = new Vector3[8];
	}

	public override int GetHouseNUmber ()
	{
		return 25;
	}

	/// <summary>
	/// The summon count grows by two every five levels: level 5 gives 6 and level 45 gives 22.
	/// </summary>
	int Get_S_UnitNumber(){
		int inx = lev/5;
		return inx*2+4;
	}
	
	/// <summary>
	/// Integer division throughout, so level 5 gives (17+1)/8 = 2 and the result is always a whole
	/// number.
	/// </summary>
	float Get_S_speed(){
		return (17+lev/5)/8;
	}


	public override void damage (float power)
	{
		if(tome_state){
			return;
		}
		// A unit already at zero has died, and returning here keeps the death handling from
		// running twice.
		if(hp==0){
			return;
		}
	
		hp-=power;
		if(GM.displayMode==DISPLAYMODE.ATTACK){
			recording_damage(power);
		}
		if(hp<=0){
			hp=0;
			this.alive = false;
			disappear();
			if(GM.displayMode==DISPLAYMODE.ATTACK){
				recording_dead();
			}
			// When an attacking king dies before using his ability, his ability bar slot is zeroed
			// and darkened.
			if(umode==UNIT_MODE.OFFENSE){
				GD.offense_babarian = null;
				if(!super_done){
					GM.dbarmanager.SetNumber(dbar_index,0);
					GM.dbarmanager.Balck(dbar_index);
				}
			}
		}
		uanimation.SetHPLine(hp/maxhp*100);
	}

	/// <summary>
	/// Prepares the patrol: it clears any path, restarts at corner 0 and builds eight corners 1.5
	/// units from the center.
	/// </summary>
	public void setDefenseHero(Vector3 centerpos){
		centerpos.y = y_coordinate;
		turn_center_pos = centerpos;
		turn_direction = 0;
		mystar.releasePathnode();
		turncoord[0] = GD.getposcoord(turn_center_pos,false,-1.5f,true);
		turncoord[1] = GD.getposcoord(turn_center_pos,false,1.5f,true);
		turncoord[2] = GD.getposcoord(turn_center_pos,true,1.5f,true);
		turncoord[3] = GD.getposcoord(turn_center_pos,true,-1.5f,true);
		turncoord[4] = GD.getposcoord(turn_center_pos,false,1.5f,false);
		turncoord[5] = GD.getposcoord(turn_center_pos,false,-1.5f,false);
		turncoord[6] = GD.getposcoord(turn_center_pos,true,-1.5f,false);
		turncoord[7] = GD.getposcoord(turn_center_pos,true,1.5f,false);
	}
	/// <summary>
	/// Finds the living ground attacker nearest the patrol center, within 10, and switches to MOVE
	/// only when a path to it exists. Otherwise it returns false, so action_detect keeps
	/// patrolling.
	/// </summary>
	bool detect_sub(){
		float mindis = 10;
		
		target = null;
		for(int i=0;i<GD.offense_army.Count;i++){
			if(!GD.offense_army[i].alive){
				continue;
			}
			if(GD.offense_army[i].skyunit){
				continue;
			}
			float dis = GD.offense_army[i].GetDistance(turn_center_pos);
			
			if(dis<mindis){
				target = GD.offense_army[i];
				mindis = dis;
			}
		}
		
		
		if(target!=null){
			if(mystar.DetectPath(tr.position,target.tr.position,true)){
				ChangeMode(UNIT_ACT_STATE.MOVE);
				return true;
			}else{
				return false;
			}
		}else{
			return false;
		}
		
	}
	/// <summary>
	/// In defense a patrol state machine runs: step 1 clears the path, step 2 takes the next node
	/// or starts waiting, step 3 walks to that node, and step 10 waits and then paths to the next
	/// corner. Offense uses the base behavior.
	/// </summary>
	public override void action_detect ()
	{
		if(umode==UNIT_MODE.DEFENSE){	

			switch(action_ani){
			case 1:
				mystar.releasePathnode();
				action_ani = 2;
				break;
			case 2:
				if(detect_sub()){
					return;
				}
				if(mystar.pathNode.Count<1){
					action_ani = 10;
					wtime = Random.Range(0.5f,1.5f) + Time.time;
					return;
				}

				// A blocked node is walked over with the jump animation rather than attacked.
				ckwall = (wall)mystar.Isblocked();
				if(ckwall!=null){
					jumpAnimation(true);
				}
					
				destination_node  =mystar.decountPathnode();
				destination_node.y = y_coordinate;
				body_anchor.LookAt(destination_node);
				sp = tr.position;
				action_ani = 3;
				ckstime = 0;
				break;
			case 3:
				Animation_move();
				if(Vector3.Distance(destination_node, tr.position)<0.2f){
					action_ani=2;
					recording_move();
					if(jump_animation){
						jumpAnimation(false);
					}
					return ;
				}
				ckstime+=Time.deltaTime;
				
				// Lerp clamps its fraction at 1, so each segment takes 1/movementspeed seconds
				// whatever its length; at speed 2 that is 0.5 s.
				tr.position = Vector3.Lerp(sp, destination_node, ckstime*movementspeed);
				
				break;
			case 10:
				if(wtime<Time.time){
					recording_wait();
					// Corners cycle 0 to 7 and wrap, so the king circles the center with random
					// pauses of 0.5 to 1.5 seconds.
					mystar.DetectPath(tr.position,turncoord[turn_direction],true);
					action_ani = 2;
					turn_direction++;
					if(turn_direction>7){
						turn_direction= 0;
					}
				}
				break;
			}
		}else{
			base.action_detect();
		}		
		
	}

	public override void disappear()	{
		relese_ironfist();
		base.disappear();
	}

	/// <summary>
	/// The king's own side's army becomes the list that Ironfist rages.
	/// </summary>
	public override void SetUnitMode (UNIT_MODE um)
	{
		base.SetUnitMode (um);
		if(umode==UNIT_MODE.OFFENSE){
			offenseUnits = GD.offense_army;
		}else{
			offenseUnits = GD.defense_army;
		}
	}

	public override void Spell_Rage ()
	{
		// Normal rage is ignored while Ironfist is active. Otherwise each call pushes the end one
		// second further, and only the first call sets power and speed.
		if(SUPER){
			return;
		}
		ragetime = Time.time + 1.0f;
		if(ragestate){
		return;
		}
		power = GD.rage_power*base_power;
		ragestate = true;
		Get_mv_speed();
		BulkAnimation(true);
		if(GM.displayMode==DISPLAYMODE.ATTACK){
			recording_events(REPLAYMODE.EVENT_SPELL_RAGE_START);
		}
	}
	public void relese_ironfist(){
		SUPER = false;
		ragerenderer.enabled = false;
		if(GM.displayMode==DISPLAYMODE.ATTACK){
			recording_events(REPLAYMODE.EVENT_ABILITY_KING_END);
		}
	}

	/// <summary>
	/// Ironfist version of rage: it replaces normal rage, and power becomes base plus S_power
	/// rather than a multiple. The 0.35 s end time outlasts the 0.3 s pulse in nupdate, so the
	/// effect lasts only while the unit keeps being pulsed.
	/// </summary>
	public override void ironfist_rage ()
	{
		ragetime = Time.time+0.35f;
		
		if(ironfist_ragestate){
			return;
		}
		if(ragestate){
			ragestate = false;
		}
		ironfist_ragestate = true;
		power = S_power+base_power;
		Get_mv_speed();
		BulkAnimation(true);

	}
	/// <summary>
	/// Starts the ability: ten seconds of SUPER, a level-based heal capped at maxhp, the queued
	/// summons, and the first rage pulse 0.3 s later.
	/// </summary>
	public void Ironfist(){
		SUPER = true;
		super_done = true;
		S_lasstime = Time.time + 10;
		ragerenderer.enabled = true;
		audioMNG.Set_sound(SOUNDINX.U_ab1);
		hp+=healreCovery[lev/5-1];
		if(hp>maxhp){
			hp = maxhp;
		}
		uanimation.SetHPLine(hp/maxhp*100);
		summonedNumber = S_summon_number;
		cktime = Time.time+0.3f;
		if(GM.displayMode==DISPLAYMODE.ATTACK){
			recording_events(REPLAYMODE.EVENT_ABILITY_KING_START);
		}
	}
	public override void nupdate(){
		if(SUPER){
			// Every 0.3 s, each living unit in offenseUnits within 5 of the king gets
			// ironfist_rage.
			if(cktime<Time.time){
				cktime = Time.time+0.3f;
				for(int i=0;i<offenseUnits.Count;i++){
					if(!offenseUnits[i].alive){
						continue;
					}
					if(offenseUnits[i].GetDistance(tr.position)>5){
						continue;
					}
					offenseUnits[i].ironfist_rage();
				}	
			}
			if(summonedNumber>0){
				summonedNumber--;
				Vector2 vt = mystar.Get_Summon_Position(Mathf.RoundToInt(tr.position.x),Mathf.RoundToInt(tr.position.z));
				float _x = vt.x;
				float _y = vt.y;
				unit ut = umanager.GetUnit(GEN_INX.BABARIAN);
				// Each summon is a barbarian of level GD.babarianlev placed at the position
				// mystar.Get_Summon_Position returns for the king's cell. Its rgen fields record
				// it for replay as a summoned troop.
				GD.GenUnit(ut,GD.babarianlev,umode,new Vector3(_x,0.12f,_y));
				GM.set_replay_gen_element(ut);
				ut.rgen.kindofunit = KINDTROOP.OSUMMON_TROOP;
				ut.rgen.ginx = GEN_INX.BABARIAN;
				ut.rgen.pos_x = _x;
				ut.rgen.pos_z = _y;
				ut.rgen.lev = GD.babarianlev;
				ut.rgen.gentime = GM.getGentime_record();
			}
			// The ability ends here after ten seconds, or earlier on death through disappear.
			if(S_lasstime<Time.time){
				relese_ironfist();
			}
		}
		
		
		base.nupdate();
	}
	public override void StartUnit (Vector3 startPosition)
	{
		targeteffectOn = false;
		startPosition.y = y_coordinate;
		attackspeed = base_attackspeed;
		ChangeMode(UNIT_ACT_STATE.DETECT);
		super_done = false;
		SUPER = false;
		preColor.a = 1;
		replay_action_ani = 0;
		mrenderer.material.color = preColor;
		// A defending hero is recorded for replay at its given position and then placed 1.5 units
		// further along z.
		if(umode==UNIT_MODE.DEFENSE){
			if(GM.displayMode==DISPLAYMODE.ATTACK){
				GM.set_replay_gen_element(this);
				rgen.kindofunit = KINDTROOP.DEFENSE_TROOP;
				rgen.ginx = GEN_INX.BABARIANKING;
				rgen.pos_x = startPosition.x;
				rgen.pos_z = startPosition.z;
				rgen.lev = lev;
				rgen.gentime = 0;
			}
			startPosition.z +=1.5f;
		}

		tr.position = startPosition;
	}
	/// <summary>
	/// Power and hp come from the level tables. Ability values are set only for attacking kings of
	/// level 5 and up, because lev/5-1 must be at least 0.
	/// </summary>
	public override void SetLev (int _lev)		{
		lev = _lev;
		uanimation.SetText(""+lev);
		
		power = dps[lev-1]*1.2f;
		hp = hps[lev-1];
		maxhp = hp;
		base_maxhp = maxhp;
		uanimation.reset();
		base_power = power;
		movementspeed = base_speed;
		if(umode==UNIT_MODE.OFFENSE){
			if(lev>4){
				S_power = S_powers[lev/5-1]*1.2f;
				GD.srage_mv_speed = Get_S_speed();
				S_summon_number = Get_S_UnitNumber();
			}
		}
	}
	public override void Healing (float energe)
	{		
		if(infe){
			return;
		}
		hp+=energe*0.5f;
		if(hp>maxhp){
			hp=maxhp;
		}
		uanimation.SetHPLine(hp/maxhp*100);
		if(GM.displayMode==DISPLAYMODE.ATTACK){
			recording_heal(energe);
		}
	}


	/// <summary>
	/// The timer starts at half the attack speed so the first swing lands sooner. Frames change at
	/// 0.6, 0.8 and 1.0, the hit lands once the timer passes attackspeed, and the reset to 0 makes
	/// later swings take the full attackspeed. At 1.2 the first hit comes 0.6 s in, then one every
	/// 1.2 s.
	/// </summary>
	public override void Animation_attack(){
		switch(animation_inx){
		case 1:
			animation_time = attackspeed*0.5f;
			animation_inx = 2;
				tempv2.x = 0;
				tempv2.y = 0.5f;
				mrenderer.material.mainTextureOffset = tempv2;
			break;
		case 2:
			animation_time+=Time.deltaTime;
			if(animation_time>0.6f){
					tempv2.x = 0.25f;
					mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 3;
				audioMNG.Set_sound(SOUNDINX.knock1);
			}
			break;
		case 3:
			animation_time+=Time.deltaTime;
			if(animation_time>0.8f){
					tempv2.x = 0.5f;
					mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 4;
			}
			break;
		case 4:
			animation_time+=Time.deltaTime;
			if(animation_time>1f){
					tempv2.x = 0.75f;
					mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 5;
			}
			break;	
		case 5:
			animation_time+=Time.deltaTime;
			if(animation_time>attackspeed){
				if(GM.displayMode==DISPLAYMODE.ATTACK){
					if(umode==UNIT_MODE.DEFENSE){
						GD.aggro(target.tr.position);
					}

					attack(wallAttack);
					action_attack();
				}
					tempv2.x = 0;
					mrenderer.material.mainTextureOffset = tempv2;
				animation_time = 0;
				animation_inx = 2;
			}
			break;	
		}
	}		
		
	/// <summary>
	/// Steps through the four columns of the 0.75 row every move_animation_speed seconds and wraps
	/// after 0.75.
	/// </summary>
	public override void Animation_move()		{
		switch(animation_inx){
		case 1:
			animation_time = Time.time;
			animation_inx = 2;
			tempv2.y = 0.75f;
			break;
		case 2:
			if(animation_time<Time.time){
				animation_time = Time.time+move_animation_speed;
				tempv2.x+=0.25f;
				if(tempv2.x>0.8){
					tempv2.x = 0;
				}
				mrenderer.material.mainTextureOffset = tempv2;
			}
			break;
		}
	}

	/// <summary>
	/// Replays the ability's effects without setting its timer or spawning units. The end event
	/// switches the ability off, and summons come back as their own recorded units.
	/// </summary>
	public override void ON_event_partially (REPLAYMODE rpm)
	{
		base.ON_event_partially(rpm);
		switch(rpm){
		case REPLAYMODE.EVENT_ABILITY_KING_START:
			SUPER = true;
			super_done = true;
			ragerenderer.enabled = true;
			hp+=healreCovery[lev/5-1];
			if(hp>maxhp){
				hp = maxhp;
			}
			uanimation.SetHPLine(hp/maxhp*100);
			ironfist_ragestate = true;
			BulkAnimation(true);
			GM.dbarmanager.Balck(dbar_index);
			break;
		case REPLAYMODE.EVENT_ABILITY_KING_END:
			relese_ironfist();
			releaseIronfistRage();
			break;
		}
	}
}
