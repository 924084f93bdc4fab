/*
 * Drives one unit through a per-frame state machine: nupdate runs the local battle and p2update
 * the royal mode, and both switch on the shared state us. us changes only through ChangeMode,
 * which also resets the step counter action_ani to 1, records replay events and sets response
 * deadlines. Movement pops waypoints from mystar one at a time, stores the segment start in sp and
 * interpolates toward destination_node. In royal mode, move and attack requests go through
 * royalnew.royalgm.conn, and the unit parks in a response state that nupdate leaves after a
 * one-second deadline. For replays, set_replay_* capture a start point and a duration that
 * ON_replay_* interpolate across, and wave slides the unit to a nearby free cell chosen from
 * building and wall checks.
 */
using UnityEngine;

public class earth : unit {
	/// <summary>
	/// Path finder that holds the waypoint list pathNode, the buildings list and enemylist; every
	/// movement state pops its waypoints from here.
	/// </summary>
	public astar mystar;
	public wall target_wall;
	/// <summary>
	/// Cell chosen by wave; Animation_wave eases toward it.
	/// </summary>
	protected Vector3 waveposition;
	wall ck_wall;
	/// <summary>
	/// Set once per SetUnitMode to a value in [-0.2, 0.2] and added to both x and z of every
	/// non-final waypoint, so units spread along a diagonal but still end exactly on the last node.
	/// </summary>
	protected float randomf;
	public float lasttime;
	/// <summary>
	/// Seconds spent on the current segment, reset to 0 whenever a new waypoint is popped.
	/// </summary>
	public float cktime;
	public bool alwaysjump;
	/// <summary>
	/// True while body_anchor is scaled up by 1.3; ChangeMode and the arrival branches use it to
	/// undo the scale exactly once.
	/// </summary>
	public bool jump_animation;
	/// <summary>
	/// Segment start point, shared by live movement (interpolation origin) and replay movement
	/// (interpolation end at t = 1).
	/// </summary>
	public Vector3 sp;
	Vector3 targetpos;
	/// <summary>
	/// Seconds the current segment should take, distance / movementspeed, so live moves run at
	/// constant speed.
	/// </summary>
	public float move_get_time;
	public Vector3 firepos;
	
	/// <summary>
	/// Replay hook: a null target aborts. Otherwise replay_action_ani = 1 makes replay_update play
	/// the attack animation each frame, and the body faces the target at y_coordinate height so it
	/// does not tilt.
	/// </summary>
	override public  void ON_event_attack_start(bool units, int inx_or_id,OBJs targetobj)
	{
		target=targetobj;//default
		if(target==null) return;
		animation_inx=1;
		replay_action_ani=1;
		tv3=target.tr.position;
		tv3.y=y_coordinate;
		body_anchor.LookAt(tv3);//animation attack start
	}
	
	/// <summary>
	/// Ends the replayed attack loop and resets the texture offset to the same value
	/// set_replay_wait uses.
	/// </summary>
	override public  void ON_event_attack_stop()
	{
		replay_action_ani=0;
		tempv2.x=0.0f;
		tempv2.y=0.75f;
		mrenderer.material.mainTextureOffset=tempv2;
	}
	
	
	override public  void replay_update(float checktime)
	{
		base.replay_update(checktime);
		switch(replay_action_ani)
		{
		case 1:Animation_attack();
			break;
		
		}
	}
	
	
	
	override public  void On_event_jumpAnimation(bool On)
	{
		jumpAnimation(On);
	}
	
	/// <summary>
	/// Royal attack step: while the target is out of range, it walks toward destination_node at
	/// constant speed. Lerp's t = dt*speed/d covers speed*dt units, e.g. d = 2, speed 1, dt 0.02
	/// gives t = 0.01, which is 0.02 units. Lerp clamps t at 1, so the unit never overshoots.
	/// </summary>
	override public  void p2attack()
	{
		if(target.GetDistance(tr.position)>attackAround)
		{
			
			float d=Vector3.Distance(tr.position,destination_node);
			if(d>0.1f)
			{
				body_anchor.LookAt(target.tr.position);
				tr.position=Vector3.Lerp(tr.position,destination_node,Time.deltaTime*movementspeed/d);
			}
		}
		
	}
	
	/// <summary>
	/// t runs from 1 at the set time (sp) to 0 at endtime (destination). For example, with a 2 s
	/// duration and 1 s left, t = 0.5 is the midpoint.
	/// </summary>
	override public  void ON_replay_move(float checktime)
	{
		
		tr.position=Vector3.Lerp(destination_node,sp,(current_replay_clip.endtime-checktime)/replay_interpolate_moving_starttime);
		Animation_move();
	}
	
	override public  void ON_replay_sweep(float checktime)
	{
		tr.position=Vector3.Lerp(destination_node,sp,(current_replay_clip.endtime-checktime)/replay_interpolate_moving_starttime);
	}
	
	/// <summary>
	/// Captures the replay segment: the current position becomes sp, and the clip's d_x, d_z become
	/// the destination at y_coordinate.
	/// </summary>
	override public  void set_replay_move(float checktime,replay_active_element rae)
	{
		sp=tr.position;		  
		   
		destination_node.x=rae.d_x;
		destination_node.z=rae.d_z;
		destination_node.y=y_coordinate;
		
		body_anchor.LookAt(destination_node);
		// Stores the clip's remaining duration as the denominator for
		// ON_replay_move/ON_replay_sweep; replay_update plays only a clip ending after checktime.
		replay_interpolate_moving_starttime=rae.endtime-checktime;
	}
	
	/// <summary>
	/// Same capture as set_replay_move but without turning the body, so a sweep keeps its facing.
	/// </summary>
	override public  void set_replay_sweep(float checktime,replay_active_element rae)
	{
		sp=tr.position;		  
		destination_node.x=rae.d_x;
		destination_node.z=rae.d_z;
		destination_node.y=y_coordinate;
		replay_interpolate_moving_starttime=rae.endtime-checktime;
	}
	
	override public  void ON_replay_attack()
	{
		Animation_attack();
	}
	
	/// <summary>
	/// Resets the material texture offset, matching ON_event_attack_stop.
	/// </summary>
	override public  void set_replay_wait()
	{
		tempv2.x=0.0f;
		tempv2.y=0.75f;
		mrenderer.material.mainTextureOffset=tempv2;
	}
	
	
	/// <summary>
	/// Thawing always returns to DETECT, so movement and targeting restart from scratch.
	/// </summary>
	override public void Freezing(bool On)
	{
		base.Freezing(On);
		if(On)
			ChangeMode(UNIT_ACT_STATE.FREEZE);
		else
			ChangeMode(UNIT_ACT_STATE.DETECT);
		
	}
	/// <summary>
	/// Royal-mode tick. It calls base.nupdate for the shared per-frame work, then the royal
	/// variants: action_move_royal for MOVE and p2attack for ATTACK. DETECT and the response states
	/// have no case here.
	/// </summary>
	override public void p2update()
	{
		
		base.nupdate();
		switch(us)
		{
		case UNIT_ACT_STATE.MOVE:
			Animation_move();
			action_move_royal();
			break;
		case UNIT_ACT_STATE.ATTACK:
			p2attack();
			break;
		case UNIT_ACT_STATE.APPEAR:
			Animation_appear();
			break;
		case UNIT_ACT_STATE.WAVE:
			Animation_wave();
			break;
		case UNIT_ACT_STATE.FREEZE:
			break;
		case UNIT_ACT_STATE.POISON:
			action_Poision_Runaway();
			break;
		case UNIT_ACT_STATE.WAIT:
			waitmode();
			break;
		case UNIT_ACT_STATE.NOTHING:
			break;
		}
	}
	/// <summary>
	/// Local-mode tick; each state's handler reads and advances action_ani, which ChangeMode resets
	/// to 1 on entry.
	/// </summary>
	override public void nupdate()
	{
		base.nupdate();
		switch(us)
		{
		case UNIT_ACT_STATE.DETECT:
			action_detect();
			break;
		case UNIT_ACT_STATE.MOVE:
			Animation_move();
			action_move2();
			break;
		case UNIT_ACT_STATE.ATTACK:
			Animation_attack();
			break;
		case UNIT_ACT_STATE.APPEAR:
			Animation_appear();
			break;
		case UNIT_ACT_STATE.WAVE:
			Animation_wave();
			break;
		case UNIT_ACT_STATE.FREEZE:
			break;
		case UNIT_ACT_STATE.POISON:
			action_Poision_Runaway();
			break;
		case UNIT_ACT_STATE.WAIT:
			waitmode();
			break;
		// Both response-wait states give up after the one-second deadline set in ChangeMode and
		// re-detect.
		case UNIT_ACT_STATE.WAIT_MOVE_RES:
		case UNIT_ACT_STATE.wait_attack_res:
			if(moverestime<Time.time)
				ChangeMode(UNIT_ACT_STATE.DETECT);
			break;
		case UNIT_ACT_STATE.resend_attack_res:
			if(moverestime<Time.time)
				royal_attack_delay();
			break;
		}
		
	}
	/// <summary>
	/// ChangeMode runs before the send so the new one-second deadline already exists when the
	/// request goes out.
	/// </summary>
	public virtual void royal_attack_delay()
	{
		ChangeMode(UNIT_ACT_STATE.wait_attack_res);
		royalnew.royalgm.conn.pk_attack_start(royalid,tr.position.x,tr.position.z,target.royalid);
	}
	
	/// <summary>
	/// The else belongs to the outer if, so the poison check runs only when no living offense unit
	/// was found.
	/// </summary>
	public virtual void waitmode()
	{
		if(SetTarget_for_defencemode())
		{
		if(mystar.DetectPath(tr.position,target.tr.position,false))
			ChangeMode(UNIT_ACT_STATE.MOVE);
		}
			else
			if(poison_state)// 독성상태 무시
			if(check_in_area_poison(tr.position))
			ChangeMode(UNIT_ACT_STATE.POISON);
			}
				/// <summary>
				/// Flees poison. Step 1 asks mystar for an escape path, step 2 pops the next
				/// waypoint (or switches to MOVE once a reachable target exists), and step 3 walks
				/// it.
				/// </summary>
				public virtual void action_Poision_Runaway()
				{
					Animation_move();
					switch(action_ani)
					{
					case 1:
						mystar.DetectPath_poison(tr.position);
						action_ani=2;
						break;
					case 2:
						if(mystar.pathNode.Count<1) //길을찾지못함
						{
							ChangeMode(UNIT_ACT_STATE.DETECT);
							return;
						}
						if(SetTarget_for_defencemode())
						if(mystar.DetectPath(tr.position,target.tr.position,false))
						{
							ChangeMode(UNIT_ACT_STATE.MOVE);
							return;
						}
						
						// Here a blocking wall only triggers the jump scale; the unit walks
						// through its path without starting a wall attack.
						ck_wall=(wall)mystar.Isblocked();
						if(ck_wall!=null)//벽일때
						{
							if(alwaysjump || GD.ckJumpwall(ck_wall))
							{
								jumpAnimation(true);
							}
							
						}
						
						
						destination_node=mystar.decountPathnode();
						if(mystar.pathNode.Count!=0)
						{
							destination_node.x+=randomf;
							destination_node.z+=randomf;
							
						}
						
						destination_node.y=y_coordinate;
						body_anchor.LookAt(destination_node);
						sp=tr.position;
						
						action_ani=3;
						cktime=0;
						break;
					case 3:
						if(Vector3.Distance(destination_node,tr.position)<0.15f)//도착 하였을경우
						{
							recording_move();
							
							action_ani=2;
							
							if(jump_animation)//점프 에니메이션 켜져있으면
							{
								jumpAnimation(false);
							}
						}
						else
						{
							cktime+=Time.deltaTime;
							// t = cktime*movementspeed does not depend on segment length, so each
							// segment takes 1/movementspeed seconds, e.g. 0.5 s at speed 2,
							// whatever its distance.
							tr.position=Vector3.Lerp(sp,destination_node,cktime*movementspeed);
							
						}
						break;
					}//switch(action_ani)
					}
					/// <summary>
					/// Chooses enemylist and wall jumping by side. In royal mode a defense unit
					/// leaves enemylist and alwaysjump unchanged.
					/// </summary>
					public override void SetUnitMode(UNIT_MODE um)
					{
						umode=um;
						
						randomf=Random.Range(-0.2f,0.2f);
						if(royalmode)
						{
							if(umode==UNIT_MODE.OFFENSE)
							{
								alwaysjump=false;
								// Royal offense targets the other player's army: p2 for player
								// one, p1 otherwise.
								if(royal_p1)
								{
									mystar.enemylist=royalnew.royalgm.p2;
								}
								else
								{
									mystar.enemylist=royalnew.royalgm.p1;
								}
							}
							
							
						}
						else
						{
							
							if(umode==UNIT_MODE.OFFENSE)
							{
								mystar.enemylist=GD.defense_army;
								alwaysjump=false;
							}
							else
							{
								mystar.enemylist=GD.offense_army;
								if(!royalmode)
								alwaysjump=true;
							}
						}
						
					}
					/// <summary>
					/// Clearing wallAttack before re-detecting makes checktarget go back to
					/// measuring the unit target.
					/// </summary>
					public override void ReDetect()
					{
						wallAttack=false;
						ChangeMode(UNIT_ACT_STATE.DETECT);
					}
					/// <summary>
					/// In royal mode the wall flag is ignored and only target takes damage.
					/// Locally, hitting a unit while on offense also calls GD.aggro at the target's
					/// position.
					/// </summary>
					public override void attack(bool wall)//attack 에니메이션
					{
						if(royalmode)
						{
							target.damage(power);
						}
						else
						{
							if(wall)
							{
								target_wall.damage(power);//유닛 공격이면 적재 처리
							}
							else
							{
								target.damage(power);//유닛 공격이면 적재 처리
								if(umode==UNIT_MODE.OFFENSE)
								GD.aggro(target.tr.position);
							}
						}
					}
					/// <summary>
					/// Rounds both the unit and the point to grid cells at height 0.12, then builds
					/// dstp one unit from stp toward pos so that Getdirection only compares signs.
					/// </summary>
					public override void wave(Vector3 pos )
					{
						ChangeMode(UNIT_ACT_STATE.WAVE);
						pos.y=0.12f;
						pos.x=Mathf.RoundToInt(pos.x);
						pos.z=Mathf.RoundToInt(pos.z);
						
						Vector3 stp=new Vector3();
						stp.y=0.12f;
						Vector3 dstp=new Vector3();
						dstp.y=0.12f;
						stp.x=Mathf.RoundToInt(tr.position.x);
						stp.z=Mathf.RoundToInt(tr.position.z);
						// Example: unit at (3.4, 5.6) gives stp (3, 6); pos (5.2, 6.1) gives (5,
						// 6); the normalized difference is (1, 0), so dstp = (4, 6) and the
						// direction is RIGHT. If pos rounds to stp, normalized yields zero and the
						// direction is ROOT.
						dstp=pos-stp;
						dstp=dstp.normalized+stp;
						
						
						
						
						
						WALLDIRECT wd=Getdirection(stp,dstp);
						
						waveposition=GetPosition(wd,stp);
						
					}
					/// <summary>
					/// The parameter sp shadows the field sp. Equal x and equal z give ROOT, z
					/// decreasing means DOWN and x increasing means RIGHT.
					/// </summary>
					public WALLDIRECT Getdirection(Vector3 sp,Vector3 tp)
					{
						
						if(sp.x==tp.x)
						{
							if(sp.z>tp.z)
							{
								return WALLDIRECT.DOWN;
							}
							else if(sp.z<tp.z)
							{
								return WALLDIRECT.UP;
							}
							else return WALLDIRECT.ROOT;
						}
						else if(sp.x<tp.x)
						{
							if(sp.z>tp.z)
							{
								return WALLDIRECT.DOWNRIGHT;
							}
							else if(sp.z<tp.z)
							{
								return WALLDIRECT.UPRIGHT;
							}
							else return WALLDIRECT.RIGHT;
						}
						else
						{
							if(sp.z>tp.z)
							{
								return WALLDIRECT.DOWNLEFT;
							}
							else if(sp.z<tp.z)
							{
								return WALLDIRECT.UPLEFT;
							}
							else return WALLDIRECT.LEFT;
						}
					}
					/// <summary>
					/// Finds a slide target from grid cell sp: up to 1.5 cells in direction wd. It
					/// stops at 1 cell when the second cell is blocked and stays at sp when the
					/// first is.
					/// </summary>
					Vector3 GetPosition(WALLDIRECT wd,Vector3 sp)
					{
						Vector3 p=sp;
						int checkx=(int)sp.x;
						int checky=(int)sp.z;
						if(wd==WALLDIRECT.ROOT)
						{
							// ROOT has no direction, so Random.Range(1, 9) casts a random int from
							// 1 to 8 into WALLDIRECT.
							wd=(WALLDIRECT)Random.Range(1,9);
							
						}
						// A start cell overlapping a live building advances to the next enum
						// value, wrapping past UPLEFT back to UP.
						if(crashbuliding(checkx,checky))
						{
							
							wd++;
							if(wd>WALLDIRECT.UPLEFT)
							wd=WALLDIRECT.UP;
						}
						switch(wd)
						{
						case WALLDIRECT.RIGHT:
							// Example: from (3, 6) with no building at x = 4 or 5 and no wall
							// crossings, p.x becomes 4.5; a building at (5, 6) gives 4.
							if(!crashbuliding(checkx+1,checky) &&  mystar.IsWallCrash(WALLDIRECT.RIGHT,checkx,checky,false)<=0)
							{//연속적으로 메쉬가 없을때
								if(crashbuliding(checkx+2,checky) || mystar.IsWallCrash(WALLDIRECT.RIGHT,checkx+1,checky,false)>0)
								p.x=checkx+1f;
								else p.x=checkx+1.5f;
								
							}
							
							break;
						case WALLDIRECT.LEFT:
							if(!crashbuliding(checkx-1,checky) &&  mystar.IsWallCrash(WALLDIRECT.LEFT,checkx,checky,false)<=0)
							{//연속적으로 메쉬가 없을때
								if(crashbuliding(checkx-2,checky) ||   mystar.IsWallCrash(WALLDIRECT.LEFT,checkx-1,checky,false)>0)
								p.x=checkx-1;
								else p.x=checkx-1.5f;
							}
							
							break;
						case WALLDIRECT.UP:
							if(!crashbuliding(checkx,checky+1) && mystar.IsWallCrash(WALLDIRECT.UP,checkx,checky,false)<=0)
							{//연속적으로 메쉬가 없을때
								if(crashbuliding(checkx,checky+2) ||  mystar.IsWallCrash(WALLDIRECT.UP,checkx,checky+1,false)>0)
								p.z=checky+1;
								else p.z=checky+1.5f;
							}
							
							break;
						case WALLDIRECT.DOWN:
							if(!crashbuliding(checkx,checky-1) &&  mystar.IsWallCrash(WALLDIRECT.DOWN,checkx,checky,false)<=0)
							{//연속적으로 메쉬가 없을때
								if(crashbuliding(checkx,checky-2) || mystar.IsWallCrash(WALLDIRECT.DOWN,checkx,checky-1,false)>0)
								p.z=checky-1f;
								else p.z=checky-1.5f;
							}
							
							break;
						case WALLDIRECT.UPRIGHT:
							if(!crashbuliding(checkx+1,checky+1) &&  mystar.IsWallCrash(WALLDIRECT.UPRIGHT,checkx,checky,false)<=0)
							{//연속적으로 메쉬가 없을때
								if(crashbuliding(checkx+2,checky+2) || mystar.IsWallCrash(WALLDIRECT.UPRIGHT,checkx+1,checky+1,false)>0)
								{
									p.x=checkx+1f;
									p.z=checky+1f;
								}
								else
								{
									p.x=checkx+1.5f;
									p.z=checky+1.5f;
								}
							}
							break;
						case WALLDIRECT.DOWNRIGHT:
							if(!crashbuliding(checkx+1,checky-1) && mystar.IsWallCrash(WALLDIRECT.DOWNRIGHT,checkx,checky,false)<=0)
							{//연속적으로 메쉬가 없을때
								if(crashbuliding(checkx+2,checky-2) || mystar.IsWallCrash(WALLDIRECT.DOWNRIGHT,checkx+1,checky-1,false)>0)
								{
									p.x=checkx+1;
									p.z=checky-1;
								}
								else
								{
									p.x=checkx+1.5f;
									p.z=checky-1.5f;
								}
							}
							break;
						case WALLDIRECT.DOWNLEFT:
							if(!crashbuliding(checkx-1,checky-1) &&  mystar.IsWallCrash(WALLDIRECT.DOWNLEFT,checkx,checky,false)<=0)
							{//연속적으로 메쉬가 없을때
								if(crashbuliding(checkx-2,checky-2) || mystar.IsWallCrash(WALLDIRECT.DOWNLEFT,checkx-1,checky-1,false)>0)
								{
									p.x=checkx-1;
									p.z=checky-1;
								}
								else
								{
									p.x=checkx-1.5f;
									p.z=checky-1.5f;
								}
							}
							
							break;
						case WALLDIRECT.UPLEFT:
							if(!crashbuliding(checkx-1,checky+1) && mystar.IsWallCrash(WALLDIRECT.UPLEFT,checkx,checky,false)<=0)
							{//연속적으로 메쉬가 없을때
								if(crashbuliding(checkx-2,checky+2) || mystar.IsWallCrash(WALLDIRECT.UPLEFT,checkx-1,checky+1,false)>0)
								{
									p.x=checkx-1;
									p.z=checky+1;
								}
								else
								{
									p.x=checkx-1.5f;
									p.z=checky+1.5f;
								}
							}
							break;
						}
						
						return p;
					}
					/// <summary>
					/// Linear scan of live buildings in mystar; dead buildings never block.
					/// </summary>
					bool crashbuliding(int x,int y)
					{
						for(int i=0;i<mystar.buildings.Count;i++)
						{
							if(mystar.buildings[i].alive==false)
							continue;
							if(mystar.buildings[i].IsCrash(x,y))
							return true;
						}
						return false;
					}
					
					/// <summary>
					/// Step 1 sets a one-second deadline. Step 2 eases toward waveposition until it
					/// passes, then re-detects.
					/// </summary>
					public virtual void Animation_wave()
					{
						
						switch(action_ani)
						{
						case 1:
							lasttime=Time.time+1;
							action_ani=2;
							break;
						case 2:
							if(lasttime<Time.time)
							{
								action_ani=3;
								ChangeMode(UNIT_ACT_STATE.DETECT);
							}else
							{
								// Each frame covers 2*dt of the remaining gap, e.g. about 3.3 % at
								// 60 frames per second, so roughly 13 % of the gap remains after
								// the second.
								tr.position=Vector3.Lerp(tr.position,waveposition,Time.deltaTime*2);
							}
							break;
						}
						
						
						
						
					}
					
					/// <summary>
					/// Nearest living offense unit, skipping sky units when Donotattacksky is true.
					/// It clears target first, so a false result always leaves target null. Strict
					/// &lt; keeps the earlier unit on ties.
					/// </summary>
					public bool SetTarget_for_defencemode()
					{
						
						float dis=1000;
						target=null;
						for(int i=0;i<GD.offense_army.Count;i++)
						{
							if(GD.offense_army[i].alive==false)continue;
							if(Donotattacksky() && GD.offense_army[i].skyunit)//스카이 유닛일때
							continue;
							float checkd=GD.offense_army[i].GetDistance(tr.position);
							if(checkd<dis)
							{
								target=GD.offense_army[i];
								dis=checkd;
							}
						}
						if(target==null)
						return false;
						return true;
						
					}
					
					/// <summary>
					/// Chooses the next target and path; a failed path leaves the unit in DETECT to
					/// retry next frame.
					/// </summary>
					public virtual void action_detect()
					{
						if(royalmode)
						{
							if(umode==UNIT_MODE.OFFENSE)
							if(action_ani==1)
							{
								OBJs unit=mystar.Get_Nearest_Target_royal(tr.position.x,tr.position.z);
								if(unit==null)
								{
									return;
								}
								target=unit;
								// Royal offense moves only after the server answers. ChangeMode
								// arms the one-second deadline before pk_move_earth is sent.
								if(mystar.DetectPath(tr.position,target.tr.position,false))
								{
									ChangeMode(UNIT_ACT_STATE.WAIT_MOVE_RES);
									royalnew.royalgm.conn.pk_move_earth(this);
								}
							}
							return;
						}
						
						
						if(umode==UNIT_MODE.OFFENSE)
						{
							if(aggro)
							{
								unit unit=getNearesdefense_armyunit_aggro();
								if(unit==null)
								{
									aggro=false;
									return;
								}
								target=unit;
								if(mystar.DetectPath(tr.position,target.tr.position,false))
								{
									ChangeMode(UNIT_ACT_STATE.MOVE);
									
								}
							}
							else
							switch(action_ani)
							{
							case 1:
								// Success here leads to reading target, so target must be set when
								// this returns true. On failure action_ani becomes 2, which has no
								// case, so the unit idles until ChangeMode or setaggro resets it.
								if(mystar.Detectw_width(Mathf.RoundToInt(tr.position.x),Mathf.RoundToInt(tr.position.z)))
								{
									if(target.movingObject)
									aggro=true;
									ChangeMode(UNIT_ACT_STATE.MOVE);
								}
								else
								action_ani=2;
								break;
								
								
							}
							
						}
						else// defense
						{
							// Defense: chase the nearest attacker. With none, the unit either
							// flees poison or waits; with an unreachable one, it retries next
							// frame.
							if(SetTarget_for_defencemode())
							{
								if(mystar.DetectPath(tr.position,target.tr.position,false))
								{
									ChangeMode(UNIT_ACT_STATE.MOVE);
								}
							}
							else //대기
							{
								if(poison_state && check_in_area_poison(tr.position))//독성상태 무시
								ChangeMode(UNIT_ACT_STATE.POISON);
								else
								ChangeMode(UNIT_ACT_STATE.WAIT);
							}
						}
					}
					
					
					/// <summary>
					/// The scale is multiplied on true and divided on false, so calls must pair to
					/// restore the size (1 → 1.3 → 1). Jump events are recorded only in the ATTACK
					/// display mode.
					/// </summary>
					public void jumpAnimation(bool On)//에니메이션 온오프
					{
						jump_animation=On;
						if(On)
						uanimation.body_anchor.localScale*=1.3f;
						else
						uanimation.body_anchor.localScale/=1.3f;
						
						if(GM.displayMode==DISPLAYMODE.ATTACK)//리플레이때만 동작한다
						{
							if(On)
							recording_events(REPLAYMODE.EVENT_JUMPING_START);
							else
							recording_events(REPLAYMODE.EVENT_JUMPING_END);
						}
						
					}
					/// <summary>
					/// Returns true when it changed state. Ranges get a 0.1 tolerance on the center
					/// distance.
					/// </summary>
					public bool checktarget()
					{
						if(royalmode) //거리가  공격범위안에 들때 공격
						{
							if(target.GetDistance(tr.position)<=attackAround+0.1f)// 센터 사이 거리
							{
								
								ChangeMode(UNIT_ACT_STATE.wait_attack_res);
								royalnew.royalgm.conn.pk_attack_start(royalid,tr.position.x,tr.position.z,target.royalid);
								return true;
							}
							return false;
						}
						
						
						// A wall that can be jumped never starts an attack here, so the unit keeps
						// walking toward it.
						if(wallAttack)//벽일때
						{
							if(target_wall.alive==false) //삭제됐을경우
							{
								ChangeMode(UNIT_ACT_STATE.DETECT);
								return true;
							}
							else
							{
								if(!GD.ckJumpwall(target_wall))//넘을수있는 벽이 아니고
								{
									if(target_wall.GetDistance(tr.position)<=attackAround+0.1f)
									{
										ChangeMode(UNIT_ACT_STATE.ATTACK);
										return true;
									}
								}
							}
						}
						else
						{
							if(target.GetDistance(tr.position)<=attackAround+0.1f)// 센터 사이 거리
							{
								
								ChangeMode(UNIT_ACT_STATE.ATTACK);
								return true;
							}
						}
						return false;
						
					}
					/// <summary>
					/// Walks the royal path at constant speed. With no waypoints left it snaps to
					/// the last destination and idles in NOTHING.
					/// </summary>
					public virtual void action_move_royal()
					{
						switch(action_ani)
						{
						case 1:
							if(mystar.pathNode.Count<1) //목표에 도달하였다 하지만 체크하지못한것일수도잇다.
							{// 도착하였다.
								
								tr.position=destination_node;
								ChangeMode(UNIT_ACT_STATE.NOTHING);
							}
							else
							{
								destination_node=mystar.decountPathnode();
								if(mystar.pathNode.Count!=0)
								{
									destination_node.x+=randomf;
									destination_node.z+=randomf;
								}
								
								destination_node.y=y_coordinate;
								body_anchor.LookAt(destination_node);
								sp=tr.position;
								move_get_time=Vector3.Distance(sp,destination_node)/movementspeed;
								
								action_ani=2;
								cktime=0;
							}
							break;
						case 2:
							// The arrival check runs before the division, so a zero-length segment
							// (move_get_time 0) is caught first.
							if(Vector3.Distance(destination_node,tr.position)<0.15f)//도착 하였을경우
							{
								action_ani=1;
							}
							else
							{
								cktime+=Time.deltaTime;
								tr.position=Vector3.Lerp(sp,destination_node,cktime/move_get_time);
							}
							break;
						}
						
						
					}
					/// <summary>
					/// Local and royal chase. It returns false when it changed state or reached the
					/// target range, and true while still walking.
					/// </summary>
					public virtual bool action_move2()
					{
						if(target.alive==false)///타겟이 사라졌을경우
						{
							ChangeMode(UNIT_ACT_STATE.DETECT);
							return false;
						}
						if(checktarget())
						return false;
						switch(action_ani)
						{
						case 1:
							if(mystar.pathNode.Count<1) //목표에 도달하였다 하지만 체크하지못한것일수도잇다.
							{// 도착하였다.
								
								// The arrival threshold is 0.15, so snapping removes the leftover
								// gap before re-detecting.
								tr.position=destination_node;
								ChangeMode(UNIT_ACT_STATE.DETECT);
								return false;
							}
							
							if(!royalmode)
							{
								// Checked before popping the waypoint: a jumpable wall is crossed
								// with the jump scale, any other wall becomes the attack target.
								ck_wall=(wall)mystar.Isblocked();
								if(ck_wall!=null)//벽일때
								{
									if(alwaysjump || GD.ckJumpwall(ck_wall))
									{
										jumpAnimation(true);
									}
									else//넘지못할때는 공격한다.
									{
										wallAttack=true;
										target_wall=ck_wall;
										ChangeMode(UNIT_ACT_STATE.ATTACK);
										return false;
									}
								}
							}
							destination_node=mystar.decountPathnode();
							if(mystar.pathNode.Count!=0)
							{
								destination_node.x+=randomf;
								destination_node.z+=randomf;
								
							}
							
							destination_node.y=y_coordinate;
							body_anchor.LookAt(destination_node);//목표지점으로 진행방향을 바꿈
							sp=tr.position;
							move_get_time=Vector3.Distance(sp,destination_node)/movementspeed;
							
							action_ani=2;
							cktime=0;
							break;
						case 2:
							if(Vector3.Distance(destination_node,tr.position)<0.15f)//도착 하였을경우
							{
								action_ani=1;
								if(royalmode)
								{
									// On royal arrival it re-plans if the target is over 3 +
									// attackAround from the next waypoint, or if a different unit
									// is now nearest.
									if(mystar.pathNode.Count>1 && target.GetDistance(mystar.pathNode[0].pos_x,mystar.pathNode[0].pos_y)>3+attackAround)
									{
										ChangeMode(UNIT_ACT_STATE.DETECT);
										
									}
									else
									{
										OBJs unit=mystar.Get_Nearest_Target_royal(tr.position.x,tr.position.z);
										if(target!=unit)
										ChangeMode(UNIT_ACT_STATE.DETECT);
									}
									
								}
								else
								{
									
									if(jump_animation)//점프 에니메이션 켜져있으면
									{
										jumpAnimation(false);
									}
									
									// Records each reached waypoint so replays can rebuild the
									// path.
									recording_move();
								}
								
							}
							else
							{
								cktime+=Time.deltaTime;
								tr.position=Vector3.Lerp(sp,destination_node,cktime/move_get_time);
							}
							break;
						}
						return true;
						
					}
					
					/// <summary>
					/// Drops the target when the unit dies, when a moving target leaves range +
					/// 0.1, or when the attacked wall dies.
					/// </summary>
					public virtual void action_attack()
					{
						
						if(target.alive==false)///타겟이 사라졌을경우
						{
							ChangeMode(UNIT_ACT_STATE.DETECT);
							target_wall=null;
							target=null;
							return ;
						}
						if(target.movingObject ) // 적이 움직이는 유닛일때만
						{
							
							if( target.GetDistance(tr.position)>attackAround+0.1f)//타겟이 사정거리를 벗어났을경우
							{//비어있는 위치로 이동하였더 경우에
								ChangeMode(UNIT_ACT_STATE.DETECT);
								return ;
							}
						}
						
						if(wallAttack) //벽 일때
						{
							if(target_wall.alive==false)///벽 삭제시
							{
								ChangeMode(UNIT_ACT_STATE.DETECT);
								target_wall=null;
								target=null;
								wallAttack=false;
								return ;
							}
						}
					}
					/// <summary>
					/// Records the end of the old state before us is overwritten, because the first
					/// switch reads the previous us.
					/// </summary>
					public override void ChangeMode(UNIT_ACT_STATE _us)//상태가 바껴질때
					{
						if(!royalmode)
						{
							if(GM.displayMode==DISPLAYMODE.ATTACK)//리플레이때만 동작한다
							{
								switch(us)
								{
								case UNIT_ACT_STATE.MOVE:
									recording_move();
									break;
								case UNIT_ACT_STATE.ATTACK:
									
									recording_attack();
									recording_events(REPLAYMODE.EVENT_DEFENSE_ATTACK_STOP);
									break;
								case UNIT_ACT_STATE.WAVE:
									recording_sweeper();
									break;
								case UNIT_ACT_STATE.WAIT:
									recording_wait();
									break;
								}
								
								
								
								switch(_us)
								{
								case UNIT_ACT_STATE.ATTACK://이펙트가 있기에  attack 동작시
									// The attack event stores the master id of the wall or the
									// unit, whichever is being attacked.
									replay_event_element rde=recording_events(REPLAYMODE.EVENT_DEFENSE_ATTACK);
									if(wallAttack==false)
									rde.addtion_inform=target.Get_Master_Id();
									else
									rde.addtion_inform=target_wall.Get_Master_Id();
									break;
								}
							}
							
						}
						else
						{
							// Royal response states get a deadline one second ahead, which nupdate
							// checks.
							if(_us==UNIT_ACT_STATE.WAIT_MOVE_RES || _us==UNIT_ACT_STATE.wait_attack_res || _us==UNIT_ACT_STATE.resend_attack_res)
							{
								moverestime=Time.time+1;
							}
						}
						
						
						us=_us; //읽기전용이기에
						
						
						uanimation.umode=us;
						// Resetting action_ani and animation_inx makes every state handler start
						// at its first step.
						action_ani=1;
						animation_inx=1;
						
						// Leaving any state undoes an active jump scale, so it never carries into
						// the next state.
						if(jump_animation)//점프 에니메이션 켜져있으면
						{
							jumpAnimation(false);
						}
						
						if(us==UNIT_ACT_STATE.DETECT)
						{
							readypose();
						}
						// Requires a non-null target; it faces target, not target_wall, at
						// y_coordinate height.
						if(us==UNIT_ACT_STATE.ATTACK) //바로 타겟으로 바라본다.
						{
							tv3=target.tr.position;
							tv3.y=y_coordinate;
							body_anchor.LookAt(tv3);//animation attack start
						}
						
						if(us==UNIT_ACT_STATE.MOVE)//이동시
						if(umode==UNIT_MODE.OFFENSE &&!royalmode)//공격 모드
						if(!targeteffectOn)//Bullet
						{
							targeteffectOn=true;
							// Outside royal mode a wall target takes priority for the target
							// marker unless this unit is a miner. targeteffectOn ensures the marker
							// starts only once.
							if(target_wall!=null &&  master_Index!=(int)GEN_INX.MINER) //자폭이 아닐때 타겟일때만
							GD.targetmark.effect_start_target(target_wall.tr.position);
							else
							GD.targetmark.effect_start_target(target.tr.position);
							
						}
						
					}
					/// <summary>
					/// Texture offset for the idle pose, applied on every entry to DETECT.
					/// </summary>
					public virtual void readypose()
					{
						tempv2.x=0.25f;
						tempv2.y=0.75f;
						mrenderer.material.mainTextureOffset=tempv2;
					}
					/// <summary>
					/// Switches to the nearest aggro unit. With none, it changes nothing; with no
					/// path, aggro is cleared and the unit re-detects.
					/// </summary>
					override public void setaggro()
					{
						
						unit unit=getNearesdefense_armyunit_aggro();
						if(unit==null)
						return;
						target=unit;
						if(mystar.DetectPath(tr.position,target.tr.position,false))
						{
							aggro=true;
							ChangeMode(UNIT_ACT_STATE.MOVE);
						}
						else
						{
							ChangeMode(UNIT_ACT_STATE.DETECT);
							aggro=false;
						}
					}
					}
