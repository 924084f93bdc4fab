/*
 * Drives a ground melee unit whose hit is splash damage of radius 1.5 around itself. Against a
 * non-moving target it looks for a second target next to the first and walks to a cell between
 * them, so that one swing reaches both. action_move2 then starts the attack once both are in
 * reach. In royal mode, moves and attacks go through royalnew.royalgm.conn, and the unit waits in
 * a response state.
 */
using UnityEngine;

public class valkyrie : earth {
	/// <summary>
	/// Second target picked next to target in action_detect; it is null when none was found.
	/// </summary>
	OBJs target2;
	float target_dis;
	wall ck_wall;
	/// <summary>
	/// Radius of the splash, also the distance at which both targets count as reachable.
	/// </summary>
	float splash_round = 1.5f;
	public valkyrie(){
		attackAround = 0.5f;
		base_speed = 3.0f;
		mystar = new astar();
		mystar.SetEnvironment(this,attackAround);
		movingObject = true;
		move_animation_speed = 0.12f;
		unitinit("valkyrie");
		master_Index = (int)GEN_INX.VALKYRIE;
	}
	public override int GetHouseNUmber ()
	{
		return 8;
	}

	public override void StartUnit (Vector3 startPosition)
	{
		targeteffectOn = false;
		startPosition.y = y_coordinate;
		tr.position = startPosition;
		attackspeed = base_attackspeed;
		ChangeMode(UNIT_ACT_STATE.DETECT);
		replay_action_ani = 0;
	}
	/// <summary>
	/// The splash is centered on the valkyrie, not on the target, so anything within 1.5 of her is
	/// hit. In defense each swing also calls GD.aggro at the target's position.
	/// </summary>
	public override void attack (bool wall)
	{
		if(royalmode){
			royalnew.royalgm.royal_splashdamage(power,tr.position,splash_round,royal_p1,true);	
		}else{
			if(umode==UNIT_MODE.DEFENSE){
				GD.aggro(target.tr.position);
			}
			GD.splashdamage(power,tr.position,splash_round,umode,false);
		}
		audioMNG.Set_sound (SOUNDINX.U_valkyire);
	}
	public override void royal_attack_delay ()
	{
		goattack ();
	}
	/// <summary>
	/// Royal mode sends the attack and waits for the reply; otherwise the attack state starts
	/// directly.
	/// </summary>
	void goattack(){
		if(royalmode){
			ChangeMode(UNIT_ACT_STATE.wait_attack_res);
			royalnew.royalgm.conn.pk_attack_sp_valkyrie(royalid,tr.position.x,tr.position.z,target.royalid);
		}else{
			ChangeMode(UNIT_ACT_STATE.ATTACK);
		}
	}



	/// <summary>
	/// In defense the base method handles the move and the return is false. Otherwise range checks
	/// run before each step, and false is returned whenever the mode changes.
	/// </summary>
	public override bool action_move2()	{
		if(umode==UNIT_MODE.DEFENSE){
			base.action_move2();
			return false;
		}

		if(!target.alive){
			ChangeMode(UNIT_ACT_STATE.DETECT);
			return false;
		}
		if(wallAttack){
			if(!target_wall.alive){
				ChangeMode(UNIT_ACT_STATE.DETECT);
				return false;
			}
			if(!GD.ckJumpwall(target_wall)){
				if(target_wall.GetDistance(tr.position)<=attackAround){
					goattack();
					return false;
				}
			}
		}else{
			target_dis =target.GetDistance(tr.position);
			if(target.movingObject){
				if(target_dis<=attackAround){
					goattack();
					return false;
				}
			}else{
				if(target2!=null){
					// When both targets are within 1.5, the swing starts before the unit reaches
					// the main target's attackAround.
					if(target_dis<1.5f && target2.GetDistance(tr.position)<1.5f){
						goattack();
						return false;
					}					
				}
				if(target_dis<=attackAround){
					goattack();
					return false;
				}
			}
		}

		switch(action_ani){
		case 1:
			if(mystar.pathNode.Count<1){
				ChangeMode(UNIT_ACT_STATE.DETECT);
				return false;
			}
			ck_wall = (wall)mystar.Isblocked();
			if(ck_wall!=null){
				// A wall in the path is jumped when that is allowed; otherwise it becomes the
				// target and is attacked.
				if(alwaysjump || GD.ckJumpwall(ck_wall)){
					jumpAnimation(true);
				}else{
					wallAttack = true;
					target_wall = ck_wall;
					goattack();
					return false;
				}
			}
			destination_node  =mystar.decountPathnode();
			destination_node.x+=randomf;
			destination_node.z+=randomf;
			destination_node.y = y_coordinate;
			sp = tr.position;
			// Segment time is distance over speed, so Lerp moves at a constant speed: 3 units at
			// speed 3 take 1 s.
			move_get_time = Vector3.Distance(sp , destination_node)/movementspeed;
			body_anchor.LookAt(destination_node);
			action_ani = 2;
			cktime = 0;
			break;
		case 2:
			if(Vector3.Distance(destination_node, tr.position)<0.1f){
				action_ani=1;
				recording_move();
				if(jump_animation){
					jumpAnimation(false);
				}
			}
			cktime+=Time.deltaTime;
			
			tr.position = Vector3.Lerp(sp, destination_node, cktime/move_get_time);
			
			break;
		// Waits until lasttime, then looks for a new target.
		case 1000:
			if(lasttime<Time.time){
				ChangeMode(UNIT_ACT_STATE.DETECT);				
			}
			break;
		}
		return true;
	}
	
	public override void action_detect()
	{
		if(royalmode){
			if(umode==UNIT_MODE.OFFENSE){
				if(mystar.Detectw_width(Mathf.RoundToInt(tr.position.x),Mathf.RoundToInt(tr.position.z))){
					ChangeMode(UNIT_ACT_STATE.WAIT_MOVE_RES);
					royalnew.royalgm.conn.pk_move_earth(this);
				}
			}
			return;
		}
		// With aggro on, the nearest defender is chased; if no defender is left, aggro is turned
		// off.
		if(aggro){
			unit ut = getNearesdefense_armyunit_aggro();
			if(ut==null){
				aggro = false;
				return;
			}
			target = ut;
			if(mystar.DetectPath(tr.position,target.tr.position,false)){
				ChangeMode(UNIT_ACT_STATE.MOVE);
			}
			return;
		}

		switch(action_ani){
		case 1:
			if(umode==UNIT_MODE.OFFENSE){
				if(mystar.Detectw_width(Mathf.RoundToInt(tr.position.x),Mathf.RoundToInt(tr.position.z))){
					if(target.movingObject){
						aggro = true;
					}

					if(wallAttack){
						ChangeMode(UNIT_ACT_STATE.MOVE);
						return;
					}
					float d = 1000;
					int search_sp = 0;
					bool search_type = true;
					target2 = null;
					
					// Picks the living building nearest the target, skipping the target itself and
					// any that GD.ck_hiddentesla flags. Ties go to the building nearer the
					// valkyrie.
					for(int i=0;i<mystar.buildings.Count;i++){
						if(!mystar.buildings[i].alive){
							continue;
						}
						if(mystar.buildings[i].Equals(target)){
							continue;
						}
						if(GD.ck_hiddentesla(mystar.buildings[i].master_Index)){
							continue;
						}
						float dis = mystar.buildings[i].GetDistance(target.tr.position);
						if(dis<d){
							d = dis;
							search_sp = i;
						}else if(dis==d && mystar.buildings[i].GetDistance(tr.position)<mystar.buildings[search_sp].GetDistance(tr.position)){
							d = dis;
							search_sp = i;
						}
					}
					
					// A ground enemy unit replaces the building only when it is strictly nearer,
					// and search_type records which list search_sp indexes.
					for(int i=0;i<mystar.enemylist.Count;i++){
						if(!mystar.enemylist[i].alive){
							continue;
						}
						if(mystar.enemylist[i].skyunit){
							continue;
						}
						if(mystar.enemylist[i].Equals(target)){
							continue;
						}
						float dis = mystar.enemylist[i].GetDistance(target.tr.position);
						if(dis<d){
							search_type = false;
							d = dis;
							search_sp = i;
						}
						
					}
					// If d is still 1000, nothing was found.
					if(d!=1000){
						if(search_type){
							target2 = mystar.buildings[search_sp];
						}else{
							target2 = mystar.enemylist[search_sp];
						}
						// The midpoint of the two targets is rounded to a grid cell. The path is
						// redirected there only when both targets are within 1.5 of it; otherwise
						// the path already found is kept.
						Vector3 vt = target.tr.position + target2.tr.position;
						vt*=0.5f;
						
						vt.x = Mathf.RoundToInt(vt.x);
						vt.z = Mathf.RoundToInt(vt.z);
						
						if(target.GetDistance(vt)<1.5f && target2.GetDistance(vt)<1.5f){
							mystar.DetectPath(tr.position,vt,true);
						}
					}
					
					ChangeMode (UNIT_ACT_STATE.MOVE);
				}else{
					action_ani = 2;
				}
			}else{
				base.action_detect();
			}
			break;
		case 2:
			break;
		}
	}
	
	/// <summary>
	/// Hp is half the table value, so level 3 gives 850, and every level above 4 shares one row.
	/// base_attackspeed is set here and copied into attackspeed by StartUnit, so this must run
	/// first.
	/// </summary>
	public override void SetLev (int _lev)	{
		switch(_lev){
		case 1:
			power = 169.2f;
			hp = 1500*0.5f;
			break;
		case 2:
			power = 190.8f;
			hp = 1650*0.5f;
			break;
		case 3:
			power = 214.2f;
			hp = 1700*0.5f;
			break;
		case 4:
			power = 239.4f;
			hp = 1800*0.5f;
			break;
		default:
			power = 266.4f;
			hp = 2200*0.5f;
			break;
		}
		maxhp = hp;
		base_maxhp = maxhp;
		lev = _lev;
		base_power = power;
		movementspeed = base_speed;
		base_attackspeed = 1.8f;
		uanimation.reset();
	}




		
		
	/// <summary>
	/// Same timing as Animation_attack, but the hit is always applied and no checks run between
	/// swings.
	/// </summary>
	public override void p2attack()	{
		base.p2attack();
		switch(animation_inx){
		case 1:
			animation_time = attackspeed;
			animation_inx = 2;
						tempv2.x = 0;
						tempv2.y = 0.5f;
						mrenderer.material.mainTextureOffset = tempv2;
			break;
		case 2:
			animation_time+=Time.deltaTime;
			if(animation_time>attackspeed){
				attack(wallAttack);
										tempv2.x = 0.25f;
										mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 3;
			}
			break;
		case 3:
			animation_time+=Time.deltaTime;
			if(animation_time>attackspeed+0.2f){
										tempv2.x = 0.5f;
										mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 4;
			}
			break;
		case 4:
			animation_time+=Time.deltaTime;
			if(animation_time>attackspeed+0.4f){
										tempv2.x = 0.75f;
										mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 5;
			}
			break;	
		case 5:
			animation_time+=Time.deltaTime;
			if(animation_time>attackspeed+0.5f){
										tempv2.x = 0;
										mrenderer.material.mainTextureOffset = tempv2;
				animation_time = 0.5f;
				animation_inx = 2;
			}
			break;	
		}
	}

	public override void Animation_attack ()
	{
		switch(animation_inx){
		case 1:
			// Starting the timer at attackspeed makes the first hit fire on the next frame.
			animation_time = attackspeed;
			animation_inx = 2;
			tempv2.x = 0;
			tempv2.y = 0.5f;
			mrenderer.material.mainTextureOffset = tempv2;
			break;
		case 2:
			animation_time+=Time.deltaTime;
			if(animation_time>attackspeed){
				if(GM.displayMode==DISPLAYMODE.ATTACK){
					attack(wallAttack);
				}
				tempv2.x = 0.25f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 3;
			}else{
				if(GM.displayMode==DISPLAYMODE.ATTACK){
					attack_ck();
				}
			}
			break;
		case 3:
			animation_time+=Time.deltaTime;
			if(animation_time>attackspeed+0.2f){
				tempv2.x = 0.5f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 4;
			}
			break;
		case 4:
			animation_time+=Time.deltaTime;
			if(animation_time>attackspeed+0.4f){
				tempv2.x = 0.75f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 5;
			}
			break;	
		case 5:
			animation_time+=Time.deltaTime;
			// Frames follow at +0.2, +0.4 and +0.5. Resetting to 0.5 means the next hit comes a
			// full attackspeed later, which is 1.8 s at base speed.
			if(animation_time>attackspeed+0.5f){
				tempv2.x = 0;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_time = 0.5f;
				animation_inx = 2;
				if(GM.displayMode==DISPLAYMODE.ATTACK){
					action_attack();
				}
			}
			break;	
		}
	}

	public override void Animation_move ()
	{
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
	/// Has no body; damage is applied by attack when the swing lands.
	/// </summary>
	public override void action_attack(){

	}
	/// <summary>
	/// Runs between swings: a dead target, a moving target more than attackAround+0.2 away, or a
	/// dead target wall sends the unit back to DETECT.
	/// </summary>
	public void attack_ck(){
		if(!target.alive){
			ChangeMode(UNIT_ACT_STATE.DETECT);
			target_wall = null;
			target = null;
			return;
		}


		if(target.movingObject){
			if(target.GetDistance(tr.position)>attackAround+0.2f){
				ChangeMode(UNIT_ACT_STATE.DETECT);
				return;
			}
		}
		

		if(wallAttack){
			if(!target_wall.alive){
				ChangeMode(UNIT_ACT_STATE.DETECT);
				target_wall = null;
				target = null;
				wallAttack = false;
				return;
			}
		}
	}
}
