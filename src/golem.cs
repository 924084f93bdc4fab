/*
 * Defines a heavy ground unit that searches, moves and attacks like the other earth units and
 * splits into two golemite units when it dies. action_detect, action_move2 and the attack
 * animations follow the same counter-driven loop, with a slower swing whose hit lands after a
 * three-phase wind-up. damage is where the split happens. In royalmode only the room master
 * destroys the unit and spawns the two golemites, giving them server ids and broadcasting them.
 * Otherwise, in ATTACK display mode, it deals splash damage, spawns the pair through the
 * UnitManager given to the constructor and fills their replay records.
 */
using UnityEngine;

public class golem : earth
{
	DETECT_MODE detectmode;
	bool IsDMODE;
	/// <summary>
	/// Radius of the death splash; dddamage, set per level in SetLev, is its amount.
	/// </summary>
	float ddradius;
	float dddamage;
	/// <summary>
	/// Source of the golemite instances spawned on a local death.
	/// </summary>
	UnitManager umanager;
	
	public golem(UnitManager _umanager)
	{
		umanager = _umanager;
		detectmode = DETECT_MODE.DEFENSE;
		attackAround = 1.2f;
		ddradius = 1.2f;
		base_speed = 1.5f;
		mystar = new astar();
		mystar.SetEnvironment(this, attackAround);
		movingObject = true;
		
		move_animation_speed = 0.25f;
		// Unlike giant and golemite, the swing time is fixed here, so StartUnit's copy into
		// attackspeed does not depend on SetLev having run.
		base_attackspeed = 2.4f;
		unitinit("golem");
		
		master_Index = (int)GEN_INX.GOLEM;
	}
	
	public override int GetHouseNUmber()
	{		
		return 30;
	}


	public override void setaggro()
	{
	}
	public override void StartUnit(Vector3 startPosition)
	{
		targeteffectOn=false;
		startPosition.y = y_coordinate;
		tr.position = startPosition;
		attackspeed = base_attackspeed;
		replay_action_ani = 0;
		ChangeMode(UNIT_ACT_STATE.DETECT);
		
		IsDMODE = true;
	}

	/// <summary>
	/// Same search order as giant.action_detect, without the debug log when every royalmode search
	/// fails.
	/// </summary>
	public override void action_detect()
	{
		if (royalmode)
		{
			if (umode == UNIT_MODE.OFFENSE)
			{
				if (IsDMODE)
				{
					int nowNodex = Mathf.RoundToInt(tr.position.x);
					int nowNodey = Mathf.RoundToInt(tr.position.z);
					if (mystar.Detectw_width_demand(nowNodex, nowNodey, detectmode))
					{
						ChangeMode(UNIT_ACT_STATE.WAIT_MOVE_RES);
						royalnew.royalgm.conn.pk_move_earth(this);
					}
					else
					{
						IsDMODE = false;
					}
				
				}
				else if (mystar.Detectw_width(Mathf.RoundToInt(tr.position.x), Mathf.RoundToInt(tr.position.z)))
				{
					ChangeMode(UNIT_ACT_STATE.WAIT_MOVE_RES);
					royalnew.royalgm.conn.pk_move_earth(this);
				}
				else
				{
					ChangeMode(UNIT_ACT_STATE.NOTHING);
				}
			}
		}
		else
		{
			switch (action_ani)
			{
			case 1:
				if (umode == UNIT_MODE.OFFENSE)
				{
					if (IsDMODE)
					{
						int nowNodex = Mathf.RoundToInt(tr.position.x);
						int nowNodey = Mathf.RoundToInt(tr.position.z);
						if (mystar.Detectw_width_demand(nowNodex, nowNodey, detectmode))
						{
							ChangeMode(UNIT_ACT_STATE.MOVE);
						}
						else
						{
							IsDMODE = false;
						}
						
					}
					else if (aggro)
					{
						unit nearest = getNearesdefense_armyunit_aggro();
						if (nearest == null)
						{
							aggro = false;
							return;
						}
						target = nearest;
						if (mystar.DetectPath(tr.position, target.tr.position, false) == true)
						{
							ChangeMode(UNIT_ACT_STATE.MOVE);
						}
					}
					else if (mystar.Detectw_width(Mathf.RoundToInt(tr.position.x), Mathf.RoundToInt(tr.position.z)))
					{
						ChangeMode(UNIT_ACT_STATE.MOVE);
					}
					else
					{
						action_ani = 2;
					}
				}
				else
				{
					base.action_detect();
				}
				break;
			case 2:
				break;
			}
		}
	}
	/// <summary>
	/// Levels 1 to 5 have their own rows, and every other value, including 0 or negatives, gets
	/// 139.2 power, 600 splash and 6600 hp. For example level 4 gives 120 power, 500 death splash
	/// and 6000 hp.
	/// </summary>
	public override void SetLev(int _lev)
	{
		switch (_lev)
		{
		case 1:
			power = 91.2f;
			dddamage = 350f;
			hp = 4500f;
			break;
		case 2:
			power = 100.8f;
			dddamage = 400f;
			hp = 5000f;
			break;
		case 3:
			power = 110.4f;
			dddamage = 450f;
			hp = 5500f;
			break;
		case 4:
			power = 120f;
			dddamage = 500f;
			hp = 6000f;
			break;
		case 5:
			power = 129.6f;
			dddamage = 550f;
			hp = 6300f;
			break;		
		default:
			power = 139.2f;
			dddamage = 600f;
			hp = 6600f;
			break;
		}
		maxhp = hp;
		base_maxhp = maxhp;
		lev = _lev;
		base_power = power;
		movementspeed = base_speed;
		
		uanimation.reset();	
	}
	
	public override void rpc_destroy()
	{
		base.rpc_destroy();
	}

	/// <summary>
	/// Ignored while tome_state is set. Since hp is clamped to exactly 0 on death, the hp check
	/// drops any hit after death, so the death handling runs once.
	/// </summary>
	public override void  damage(float power)
	{
        if (tome_state)
        {
            return;
        }
        if (hp == 0)
		{
			return;
		}
        hp -= power;
		if (royalmode)
		{
			if (hp <= 0)
			{
				hp = 0;
				// Only the room master destroys the unit, reports it and spawns the golemites.
				// Other clients only clamp hp here.
				if (royalnew.royalgm.conn.room_master == true)
				{
					rpc_destroy();
					royalnew.royalgm.conn.pk_die(royalid);
					int i = 0;
					Vector3[] temppos = new Vector3[2];
					// Ids lastid and lastid+1 go to the two golemites, and the same lastid is sent
					// with the summon packet.
					short lastid = royalnew.royalgm.master_server.getuid(2);
					byte who = 0;
					if (royal_p1)
					{
						who = 1;
					}
					for (; i < 2; i++)
					{
						
						// The first networked golemite goes 0.2 to the right, the second 0.2 to
						// the left, as on the local path below.
						temppos[i] = (tr.right.normalized) * 0.2f * (i == 0 ? 1f : -1f);
						// Removing the vertical part keeps both spawns level with the golem. For
						// example, with tr.right along +x and the golem at (5, 0, 3), the two
						// golemites spawn at (5.2, 0, 3) and (4.8, 0, 3).
						temppos[i].y = 0f;
						temppos[i] = tr.position + temppos[i];
						royalnew.royalgm.RPC_GenUnit(GEN_INX.GOLEMITE, temppos[i], who, (short)(lastid + i));
					}
					
					// Sends both positions, the owner flag and the first id in one packet after
					// the local spawns.
					royalnew.royalgm.conn.pk_summon_golemite(temppos, who, lastid);
				}
			}
		}
		else
		{
			// Outside ATTACK display mode the unit is still marked dead and removed, but with no
			// splash, no golemites and no recording.
			if (GM.displayMode == DISPLAYMODE.ATTACK)
			{
				recording_damage(power);
			}
			if (hp <= 0)
			{
				hp = 0;
				alive = false;
				if (GM.displayMode == DISPLAYMODE.ATTACK)
				{
					recording_dead();
					// Splash of dddamage within ddradius 1.2 around the golem, for example 450 at
					// level 3.
					GD.splashdamage(dddamage, tr.position, ddradius, umode, false);					
					//기존코드 골레미떼 두마리 소환
					unit cu = umanager.GetUnit(GEN_INX.GOLEMITE);
					Vector3 npos = (tr.right.normalized) * 0.2f;
					npos.y = 0f;
					npos = tr.position + npos;
					// The golemite gets the golem's level and side, so a level 3 offense golem
					// yields level 3 offense golemites.
					GD.GenUnit(cu, lev, umode, npos);
					if (clonemode)
					{
						cu.setclonemode();
					}
					
					// The spawn is logged for replay. The fields set on cu.rgen next mark it as a
					// summoned offense troop or a defense troop.
					GM.set_replay_gen_element(cu);
					replay_gen_element rinfo = cu.rgen;
					if (umode == UNIT_MODE.OFFENSE)
					{
						rinfo.kindofunit = KINDTROOP.OSUMMON_TROOP;
					}
					else
					{
						rinfo.kindofunit = KINDTROOP.DEFENSE_TROOP;
					}		
					
					rinfo.ginx = GEN_INX.GOLEMITE; //특별히 어설션카드 체크하지 않고 그냥 유닛 번호 넣겠음 
					rinfo.pos_x = npos.x;
					rinfo.pos_z = npos.z;
					rinfo.lev = lev;
					rinfo.gentime = GM.getGentime_record();	
					
					cu = umanager.GetUnit(GEN_INX.GOLEMITE);
					npos = (tr.right.normalized) * 0.2f * (-1f);
					npos.y = 0f;
					npos = tr.position + npos;
					GD.GenUnit(cu, lev, umode, npos);
					if (clonemode)
					{
						cu.setclonemode();
					}
					GM.set_replay_gen_element(cu);
					rinfo = cu.rgen;
					if (umode == UNIT_MODE.OFFENSE)
					{
						rinfo.kindofunit = KINDTROOP.OSUMMON_TROOP;
					}
					else
					{
						rinfo.kindofunit = KINDTROOP.DEFENSE_TROOP;
					}		
					
					rinfo.ginx = GEN_INX.GOLEMITE; //특별히 어설션카드 체크하지 않고 그냥 유닛 번호 넣겠음 
					rinfo.pos_x = npos.x;
					rinfo.pos_z = npos.z;
					rinfo.lev = lev;
					rinfo.gentime = GM.getGentime_record();	
				}
				
				disappear();
				//끝남
				
			}
		}
        // Health bar in percent; for example 2250 of 4500 hp gives 50.
        uanimation.SetHPLine(hp / maxhp * 100f);
    }
	public override void attack(bool wall)
	{
		audioMNG.Set_sound(SOUNDINX.U_golem);
		base.attack(wall);
	}
	/// <summary>
	/// With attackspeed 2.4, case 1 starts the counter at 1.2, the first frame change waits for
	/// 1.9, and the hit lands past 2.4. Cases 5 and 6 play out to 2.9, then the counter restarts at
	/// 0.5. Hit to hit is then 0.5 + 1.9 = 2.4 s, equal to attackspeed.
	/// </summary>
	public override void p2attack()
	{
		base.p2attack();
		switch (animation_inx)
		{
		case 1:
			animation_time = attackspeed*0.5f;
			animation_inx = 2;
			tempv2.x = 0.0f;
			tempv2.y = 0.5f;
			mrenderer.material.mainTextureOffset = tempv2;
			break;
		case 2:
			animation_time += Time.deltaTime;
			if (animation_time > attackspeed-0.5f)
			{
				tempv2.x = 0.25f;
				mrenderer.material.mainTextureOffset = tempv2;
				// Jumps from 2 to 4; there is no case 3 in this switch.
				animation_inx = 4;
			}
			break;

		case 4:
			animation_time += Time.deltaTime;
			if (animation_time > attackspeed)
			{
				tempv2.x = 0.5f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 5;

				attack(wallAttack);
			}
			break;
		case 5:
			animation_time += Time.deltaTime;
			if (animation_time > attackspeed+0.3f)
			{
				tempv2.x = 0.75f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 6;
			}
			break;
		case 6:
			animation_time += Time.deltaTime;
			if (animation_time > attackspeed+0.5f)
			{
				tempv2.x = 0.0f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_time = 0.5f;
				animation_inx = 2;
				
			}
			break;				
			
		}
	}
	/// <summary>
	/// Same timing as p2attack. In ATTACK display mode the hit and sound come in case 4, and
	/// action_attack runs on every frame spent in case 2.
	/// </summary>
	public override void Animation_attack()
	{
		switch (animation_inx)
		{
		case 1:
			animation_time = attackspeed*0.5f;
			animation_inx = 2;
			tempv2.x = 0.0f;
			tempv2.y = 0.5f;
			mrenderer.material.mainTextureOffset = tempv2;
			break;
		case 2:
			animation_time += Time.deltaTime;
			if (animation_time > attackspeed-0.5f)
			{
				tempv2.x = 0.25f;
				mrenderer.material.mainTextureOffset = tempv2;

				animation_inx = 4;
			}
			if (GM.displayMode == DISPLAYMODE.ATTACK)
			{
				action_attack();
			}
			
			break;
		case 4:
			animation_time += Time.deltaTime;
			if (animation_time > attackspeed)
			{
				tempv2.x = 0.5f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 5;
				if (GM.displayMode == DISPLAYMODE.ATTACK )
				{			
					attack(wallAttack);
				}
			}
			break;
		case 5:
			animation_time += Time.deltaTime;
			if (animation_time > attackspeed + 0.3f)
			{
				tempv2.x = 0.75f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 6;
			}
			break;
		case 6:
			animation_time += Time.deltaTime;
			if (animation_time > attackspeed + 0.5f)
			{
				tempv2.x = 0.0f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_time = 0.5f;
				animation_inx = 2;
				
			}
			break;				
			
		}
	}
	
	/// <summary>
	/// Frames advance every 0.25 s and wrap after the fourth, as in giant.Animation_move.
	/// </summary>
	public override void Animation_move()
	{
		switch (animation_inx)
		{
		case 1:
			animation_time = Time.time;
			animation_inx = 2;
			tempv2.y = 0.75f;
			break;
		case 2:
			if (animation_time < Time.time)
			{
				animation_time = Time.time + move_animation_speed;
				tempv2.x += 0.25f;
				if (tempv2.x > 0.8f)
				{
					tempv2.x = 0;
				}
				mrenderer.material.mainTextureOffset = tempv2;
			}
			break;
		}
	}
	/// <summary>
	/// Same path following as giant.action_move2: in royalmode, each node is popped, jittered
	/// unless it is the last, and reached by a lerp over distance divided by movementspeed.
	/// </summary>
	public override bool action_move2()
	{
		if(!royalmode)
		{
			base.action_move2();
		}
		else
		{
			if (target.alive == false)
			{
				Debug.Log("here go detect");
				ChangeMode(UNIT_ACT_STATE.DETECT);
				return false;
			}
			
			if (checktarget())
			{
				return false;
			}			
			
			switch (action_ani)
			{
			case 1:
				if (mystar.pathNode.Count<1)
				{					
					tr.position = destination_node;
					ChangeMode(UNIT_ACT_STATE.DETECT);
					return false;
				}
				destination_node = mystar.decountPathnode();
				if (mystar.pathNode.Count != 0)
				{
					destination_node.x += randomf;
					destination_node.z += randomf;
				}
				
				destination_node.y = y_coordinate;
				body_anchor.LookAt(destination_node);
				sp = tr.position;
				move_get_time = Vector3.Distance(sp, destination_node) / movementspeed;
				action_ani = 2;
				cktime = 0f;
				break;				
			case 2:
				if (Vector3.Distance(destination_node, tr.position) < 0.15f)
				{					
						action_ani = 1;				
				}
				else
				{
					cktime+=Time.deltaTime;
					tr.position = Vector3.Lerp(sp, destination_node ,cktime/move_get_time);
				}				
				break;
				
			}			
			
		}
		return true;
	}
}
