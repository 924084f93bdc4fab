/*
 * Defines the small unit a golem splits into: it searches, moves and attacks like the other earth
 * units and deals a small splash when it dies. action_detect runs its whole search only while
 * action_ani is 1, in both royalmode and local play. In royalmode a move is requested from the
 * server; otherwise the unit switches straight to MOVE. damage mirrors golem.damage without
 * spawning anything, and the attack animations land one hit per 3-second swing.
 */
using UnityEngine;

public class golemite : earth
{
	DETECT_MODE detectmode;
	bool IsDMODE;
	/// <summary>
	/// Radius of the death splash; dddamage, set per level in SetLev, is its amount.
	/// </summary>
	float ddradius;
	float dddamage;
	
	public golemite()
	{
		detectmode = DETECT_MODE.DEFENSE;
		attackAround = 0.6f;
		ddradius = 1.2f;
		base_speed = 1.5f;
		mystar = new astar();
		mystar.SetEnvironment(this, attackAround);
		movingObject = true;
		
		move_animation_speed = 0.12f;
		
		unitinit("golemite");	
		master_Index = (int)GEN_INX.GOLEMITE;
	}
	
	public override int GetHouseNUmber()
	{		
		return 15;
	}

	public override void setaggro()
	{
	}
	/// <summary>
	/// Unlike giant and golem, targeteffectOn starts true. attackspeed is copied from
	/// base_attackspeed, which is set in SetLev, so SetLev has to come first.
	/// </summary>
	public override void StartUnit(Vector3 startPosition)
	{
		targeteffectOn=true;
		startPosition.y = y_coordinate;
		tr.position = startPosition;
		attackspeed = base_attackspeed;
		replay_action_ani = 0;
		ChangeMode(UNIT_ACT_STATE.DETECT);
		
		IsDMODE = true;
	}
	
	/// <summary>
	/// Unlike giant, royalmode is checked inside each successful search, so a royalmode golemite
	/// also waits for action_ani to be 1. Non-offense units use base.action_detect.
	/// </summary>
	public override void action_detect()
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
						if(royalmode)
						{
							ChangeMode(UNIT_ACT_STATE.WAIT_MOVE_RES);
							royalnew.royalgm.conn.pk_move_earth(this);
						}
						else
						{
							ChangeMode(UNIT_ACT_STATE.MOVE);
						}
					}
					else
					{
						IsDMODE = false;
					}
				
				}
				else if(aggro)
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
					if(royalmode)
					{
						ChangeMode(UNIT_ACT_STATE.WAIT_MOVE_RES);
						royalnew.royalgm.conn.pk_move_earth(this);
					}
					else
					{
						ChangeMode(UNIT_ACT_STATE.MOVE);
					}
				}
				else
				{
					// Case 2 is a no-op, so the unit idles in DETECT.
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
	/// <summary>
	/// For example level 2 gives 24 power, 80 splash and 1000 hp. Values outside 1 to 5 take the 36
	/// / 120 / 1320 row.
	/// </summary>
	public override void SetLev(int _lev)	
	{
		switch (_lev)
		{
		case 1:
			power = 21f;
			dddamage = 70f;
			hp = 900f;
			break;
		case 2:
			power = 24f;
			dddamage = 80f;
			hp = 1000f;
			break;
		case 3:
			power = 27f;
			dddamage = 90f;
			hp = 1100f;
			break;
		case 4:
			power = 30f;
			dddamage = 100f;
			hp = 1200f;
			break;
		case 5:
			power = 33f;
			dddamage = 110f;
			hp = 1260f;
			break;		
		default:
			power = 36f;
			dddamage = 120f;
			hp = 1320f;
			break;
		}
		maxhp = hp;
		base_maxhp = maxhp;
		lev = _lev;
		base_power = power;
		movementspeed = base_speed;
		base_attackspeed = 3f;
		
		uanimation.reset();	
	}
	public override void rpc_destroy()
	{
		base.rpc_destroy();
	}
	/// <summary>
	/// The early returns for tome_state and for hp already at 0 work as in golem.damage. Here the
	/// royalmode death only destroys and reports the unit.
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
				if (royalnew.royalgm.conn.room_master == true)
				{
					rpc_destroy();
					royalnew.royalgm.conn.pk_die(royalid);
				}
			}
		}
		else
		{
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
					// Splash of dddamage within 1.2 units, for example 70 at level 1, before the
					// death is recorded. Outside ATTACK display mode there is neither.
					GD.splashdamage(dddamage, tr.position, ddradius, umode, false);
					recording_dead();
				}
				
				disappear();
				//기존코드 끝남
				
			}
		}
        uanimation.SetHPLine(hp / maxhp * 100f);
    }
	public override void attack(bool wall)
	{
		audioMNG.Set_sound(SOUNDINX.U_golem);
		base.attack(wall);
	}
	/// <summary>
	/// With attackspeed 3, case 1 starts the counter at 1.5, frames change past 2.5 and 2.75, the
	/// hit lands past 3.0, and after 3.1 the counter restarts at 0.1. The first hit is about 1.5 s
	/// after the start, and the next one 0.1 + 2.9 = 3.0 s later.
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
			if (animation_time > 2.5f)
			{
				tempv2.x = 0.25f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 3;
			}
			break;
		case 3:
			animation_time += Time.deltaTime;
			if (animation_time > 2.75f)
			{
				tempv2.x = 0.5f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 4;
			}
			break;
		case 4:
			animation_time += Time.deltaTime;
			if (animation_time > attackspeed)
			{
				tempv2.x = 0.75f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 5;
				
				attack(wallAttack);
			}
			break;
		case 5:
			animation_time += Time.deltaTime;
			if (animation_time > attackspeed+0.1f)
			{
				tempv2.x = 0.0f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_time = 0.1f;
				animation_inx = 2;
				
			}
			break;				
			
		}
	}
	/// <summary>
	/// Same as giant.action_move2: outside royalmode the base result is dropped and true returned,
	/// and in royalmode path nodes are followed by a lerp.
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
	
	/// <summary>
	/// Same timing as p2attack. A dead target in ATTACK display mode returns the unit to DETECT.
	/// The hit and action_attack happen only in ATTACK display mode, not in royalmode.
	/// </summary>
	public override void Animation_attack()
	{
		if (GM.displayMode == DISPLAYMODE.ATTACK)
		{
			if (target.alive == false)
			{
				ChangeMode(UNIT_ACT_STATE.DETECT);
				target_wall = null;
				target = null;
				return;
			}
		}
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
			if (animation_time > 2.5f)
			{
				tempv2.x = 0.25f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 3;
			}
			break;
		case 3:
			animation_time += Time.deltaTime;
			if (animation_time > 2.75f)
			{
				tempv2.x = 0.5f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 4;
			}
			break;
		case 4:
			animation_time += Time.deltaTime;
			if (animation_time > attackspeed)
			{
				tempv2.x = 0.75f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 5;
				if (GM.displayMode == DISPLAYMODE.ATTACK)
				{
					attack(wallAttack);
					action_attack();
				}
			}
			break;
		case 5:
			animation_time += Time.deltaTime;
			if (animation_time > attackspeed+0.1f)
			{
				tempv2.x = 0.0f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_time = 0.1f;
				animation_inx = 2;
				
			}
			break;				
			
		}
	}
	
	/// <summary>
	/// Frames advance every 0.12 s and wrap after 0.75 back to 0.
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
}
