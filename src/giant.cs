/*
 * Defines a slow melee ground unit that picks a move target, walks a path and strikes in a loop
 * driven by counters on the unit. StartUnit puts the unit in DETECT and arms the first,
 * defense-focused search. action_detect picks a destination through the mystar path finder. In
 * royalmode it asks the server to move via pk_move_earth and waits in WAIT_MOVE_RES; otherwise it
 * switches straight to MOVE. action_move2 follows the found path node by node, and the attack
 * methods step a four-frame texture strip and land a hit once per attackspeed seconds.
 */
using UnityEngine;

public class giant : earth
{
	DETECT_MODE detectmode;
	/// <summary>
	/// True from StartUnit until the first failed Detectw_width_demand search; after that,
	/// action_detect uses the general Detectw_width search or the aggro branch.
	/// </summary>
	bool IsDMODE;
	public giant()
	{

		detectmode = DETECT_MODE.DEFENSE;
		attackAround = 1.2f;
		base_speed = 1.5f;
		mystar = new astar();
		mystar.SetEnvironment(this, attackAround);
		movingObject = true;

		move_animation_speed = 0.3f;

		unitinit("giant");

		master_Index = (int)GEN_INX.GIANT;
	}
	
	public override int GetHouseNUmber()
	{		
		return 5;
	}
	/// <summary>
	/// Empty override: no aggro is set here and base.setaggro is not called.
	/// </summary>
	public override void setaggro()
	{

	}
	/// <summary>
	/// attackspeed is copied from base_attackspeed, which this class sets in SetLev, so SetLev has
	/// to run before StartUnit for the 2.0 s swing to apply.
	/// </summary>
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
	/// In royalmode only OFFENSE units search, and the result goes to the server instead of
	/// starting movement locally. Outside royalmode the search runs only while action_ani is 1, and
	/// non-offense units fall back to base.action_detect.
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
						// Nothing else happens on this call; the next call, with the flag now
						// false, tries the aggro or general search.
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
					Debug.Log("gameover");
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
						// If no unit is found, aggro is cleared and this call ends. If a unit is
						// found but DetectPath fails, the unit stays in DETECT and the search
						// repeats on the next call.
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
						// Case 2 does nothing, so the unit stays idle in DETECT until action_ani
						// is changed elsewhere.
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
	/// Level picks power and hp from the table, for example level 3 gives 38 power and 430 hp. Any
	/// value outside 1 to 7, including 0 or a negative, takes the default row of 114 and 1260.
	/// maxhp and base values are copied afterwards, so hp starts full.
	/// </summary>
	public override void SetLev(int _lev)
	{
		switch (_lev)
		{
		case 1:
			power = 22f;
			hp = 300f;
			break;
		case 2:
			power = 28f;
			hp = 360f;
			break;
		case 3:
			power = 38f;
			hp = 430f;
			break;
		case 4:
			power = 48f;
			hp = 520f;
			break;
		case 5:
			power = 62f;
			hp = 670f;
			break;
		case 6:
			power = 86f;
			hp = 940f;
			break;
		case 7:
			power = 100f;
			hp = 1100f;
			break;
		default:
			power = 114f;
			hp = 1260f;
			break;
		}
		maxhp = hp;
		base_maxhp = maxhp;
		lev = _lev;
		base_power = power;
		movementspeed = base_speed;
		base_attackspeed = 2.0f;

		uanimation.reset();

	}

	/// <summary>
	/// animation_time is an accumulator here. Case 1 starts it at 1.0, frames change past 1.5, 1.75
	/// and 1.9, and the hit lands past attackspeed. With attackspeed 2.0, the first hit comes about
	/// 1.0 s after the start and each later hit 2.0 s after the one before, because the hit resets
	/// the time to 0.
	/// </summary>
	public override void p2attack()
	{
		base.p2attack();
		switch (animation_inx)
		{
		case 1:
			animation_time = 1.0f;
			animation_inx = 2;
			tempv2.x = 0.0f;
			tempv2.y = 0.5f;
			mrenderer.material.mainTextureOffset = tempv2;
			break;
		case 2:
			animation_time += Time.deltaTime;
			if (animation_time > 1.5)
			{
				tempv2.x = 0.25f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 3;
			}
			break;
		case 3:
			animation_time += Time.deltaTime;
			if (animation_time > 1.75f)
			{
				tempv2.x = 0.5f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 4;
			}
			break;
		case 4:
			animation_time += Time.deltaTime;
			if (animation_time > 1.9f)
			{
				tempv2.x = 0.75f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 5;
			}
			break;
		case 5:
			animation_time += Time.deltaTime;
			// If attackspeed is below 1.9, the hit still waits for the 1.9 frame step, because
			// case 5 is reached only after case 4.
			if (animation_time > attackspeed)
			{
				tempv2.x = 0.0f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_time = 0.0f;
				animation_inx = 2;
			
				attack(wallAttack);
			}
			break;

		}
	}
	/// <summary>
	/// Same frame timing as p2attack. In ATTACK display mode, a dead target sends the unit back to
	/// DETECT first. The hit and action_attack run only in ATTACK display mode or royalmode.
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
			animation_time = 1.0f;
			animation_inx = 2;
			tempv2.x = 0.0f;
			tempv2.y = 0.5f;
			mrenderer.material.mainTextureOffset = tempv2;
			break;
		case 2:
			animation_time += Time.deltaTime;
			if (animation_time > 1.5)
			{
				tempv2.x = 0.25f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 3;
			}
			break;
		case 3:
			animation_time += Time.deltaTime;
			if (animation_time > 1.75f)
			{
				tempv2.x = 0.5f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 4;
			}
			break;
		case 4:
			animation_time += Time.deltaTime;
			if (animation_time > 1.9f)
			{
				tempv2.x = 0.75f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 5;
			}
			break;
		case 5:
			animation_time += Time.deltaTime;
			if (animation_time > attackspeed)
			{
				tempv2.x = 0.0f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_time = 0.0f;
				animation_inx = 2;
				if (GM.displayMode == DISPLAYMODE.ATTACK || royalmode)
				{					
					attack(wallAttack);
					action_attack();
				}
			}
			break;

		}

	}
	public override void attack(bool wall)
	{
		audioMNG.Set_sound(SOUNDINX.knock2);
		base.attack(wall);
		
	}
	/// <summary>
	/// animation_time holds an absolute Time.time deadline here. The x offset advances a quarter
	/// every move_animation_speed seconds (0.3 s) and wraps from 1.0 to 0, giving frames 0, 0.25,
	/// 0.5 and 0.75.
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
	/// Outside royalmode the base movement runs, and its result is not passed on: true is returned.
	/// In royalmode, false means the unit left the move, either because the target is dead,
	/// checktarget returned true, or the path is used up.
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
				// After the pop, a count of 0 means this was the last node, so the final stop gets
				// no randomf jitter and lands on the node itself.
				if (mystar.pathNode.Count != 0)
				{
					destination_node.x += randomf;
					destination_node.z += randomf;
				}
				
				destination_node.y = y_coordinate;
				body_anchor.LookAt(destination_node);
				sp = tr.position;
				// Segment duration equals distance over speed, for example 3 units at 1.5 gives 2
				// s. Case 2 then lerps by cktime/move_get_time and takes the next node once within
				// 0.15 units.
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
