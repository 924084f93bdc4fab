/*
 * Runs a ground-only cannon with two firing modes chosen by twotwo. Normal mode fires one
 * bullet_archer every 0.8 s with a short barrel recoil. Burst mode fires four pooled bullets 0.15
 * s apart and then waits 1.6 s. nupdate moves action_ani through search (0), attack (1), retarget
 * (2) and recoil return (3), timing shots against Time.time and recording attack events that
 * On_Replay__attack_trigger and replay_update play back on the same schedule. SetLev picks the
 * mode from the level number and sets HP, power, speed, range and bullet data to match, while
 * setTwoTwo swaps the visible barrel and range circle.
 */
using UnityEngine;
using System.Collections.Generic;
public class cannon : node3_2 {
	public bool twotwo;
	public float normal_attack_speed;
	public float two_attack_speed;
	int two_count;
	public float normal_attack_range;
	public float two_attack_range;
	protected int action_ani;
	protected float lasttime;
	protected float disck;
	protected float tempf;
	protected unit target;
	protected List<unit> offenseunit;
	protected bullet_archer bullet;
	protected List<bullet_archer> twobullet;
	protected float bullet_mv_speed;
	public Vector3 attack_ani_position;
	public float attack_ani_time;
	public float attackDtime;
	
	public cannon(){
		binit();
	}
	public virtual void setTwoTwo( bool On ){
		twotwo = On;
		danimation.anchor2.gameObject.SetActive ( On );
		danimation.anchor.gameObject.SetActive ( !On );
		if ( twotwo ){
			// The circle scale equals twice the mode's attack range: 2 × 7 = 14 in burst mode and
			// 2 × 9 = 18 in normal mode.
			danimation.circleLine[0].transform.localScale = new Vector3 ( 14, 0 , 14 );
		}else{
			danimation.circleLine[0].transform.localScale = new Vector3 ( 18, 0 , 18 );
		}
	}
	public override void forcedeath(){
		replay_action_ani = 0;
		end_check_recording();
	}
	public override void dcount(){
		s_data.GD.destroyed_building_count++;
	}
	public override void Freezing(bool On){
		if ( GM.displayMode == DISPLAYMODE.ATTACK )
			record_freeze(On);

		danimation.OnFreezing ( On );
		
		// 10000 matches no nupdate case, so a frozen cannon neither searches nor fires; unfreezing
		// re-enters the search.
		if ( On ) action_ani = 10000;else action_ani = 0;
	}
	/// <summary>
	/// Called from the constructor and virtual, so a subclass override replaces all of this setup.
	/// It loads the single normal-mode bullet and stores the barrel rest position that every recoil
	/// returns to.
	/// </summary>
	public virtual void binit(){
		normal_attack_speed = 0.8f;
		two_attack_speed = 1.6f;
		normal_attack_range = 9;
		two_attack_range = 7;
		buildinginit ( "cannon" );
		detect_mode = DETECT_MODE.DEFENSE;
		GameObject obj = ( GameObject )( Object.Instantiate ( Resources.Load("bullet_cannon" , typeof ( GameObject )) ) );
		bullet = obj.GetComponent<bullet_archer>();
		bullet_mv_speed = 11.3f;
		offenseunit = s_data.GD.offense_army;
		attack_ani_position = danimation.anchor.localPosition;
		attackDtime = 0.2f;
	}
	public override void SetLev( int _lev ){
		// Levels above 100 encode burst mode: 105 gives twotwo true and level 5 (620 HP, power
		// 20). Only the flag changes here; setTwoTwo is what swaps the visible barrel.
		if ( _lev > 100 ){
			twotwo = true;
			lev = _lev - 100;
		}else{
			twotwo = false;
			lev = _lev;
		}
		danimation.level.text = "Level " + lev ;
		switch ( lev ){
		case 1:
			SetHp( 420 );
			power = 7.2f;
			break;
		case 2:
			SetHp( 470 );
			power = 8.8f;
			break;
		case 3:
			SetHp( 520 );
			power = 12f;
			break;
		case 4:
			SetHp( 570);
			power = 15.2f;
			break;
		case 5:
			SetHp( 620);
			power = 20f;
			break;
		case 6:
			SetHp( 670 );
			power = 24.8f;
			break;
		case 7:
			SetHp( 730);
			power = 32f;
			break;
		case 8:
			SetHp( 800);
			power = 38.4f;
			break;
		case 9:
			SetHp( 880);
			power = 44.8f;
			break;
		case 10:
			SetHp( 960 );
			power = 52f;
			break;
		case 11:
			SetHp( 1060 );
			power = 64f;
			break;
		case 12:
			SetHp( 1160);
			power = 76f;
			break;
		case 13:
			SetHp( 1260);
			power = 88f;
			break;
		case 14:
			SetHp( 1380);
			power = 96f;
			break;
		case 15:
			SetHp( 1500);
			power = 104f;
			break;
		}
		// The mode decides speed and range: burst uses 1.6 s and 7, normal uses 0.8 s and 9. Only
		// the bullets of the active mode receive the new power.
		if ( twotwo ){
			attack_speed = two_attack_speed;
			attack_range = two_attack_range;
			// The four burst bullets are created once; a later level change in twotwo mode
			// re-initialises them with the new power.
			if ( twobullet == null ){
				GameObject obj;
				bullet_archer bow;
				twobullet = new List <bullet_archer>();
				for ( int i = 0 ; i < 4 ; i++ ){
					obj = ( GameObject )( Object.Instantiate ( Resources.Load("bullet_cannon" , typeof ( GameObject )) ) );
					bow = obj.GetComponent<bullet_archer>();
					twobullet.Add ( bow );
					bow.init ( power ,bullet_mv_speed );
				}
			}else{
				for ( int i = 0 ; i < 4 ; i++ ) twobullet[i].init ( power ,bullet_mv_speed );
			}
		}else{
			attack_speed = normal_attack_speed;
			attack_range = normal_attack_range;
			bullet.init ( power ,bullet_mv_speed );
		}
		// Returning to state 0 makes the next nupdate search again under the new range.
		action_ani = 0;
	}
	/// <summary>
	/// Finds the nearest living ground unit within attack_range. disck at 1000 is a sentinel, and
	/// ties keep the earlier unit in the list.
	/// </summary>
	public virtual void GetTarget(){
		disck = 1000;
		target = null;
		for( int i = 0 ; i < offenseunit.Count ; i++ ){
			if ( offenseunit[i].skyunit )continue;
			// Dead units are skipped here, as in the other towers' target search.
			if ( !offenseunit[i].alive )continue;
			tempf = offenseunit[i].GetDistance ( tr.position );
			if ( tempf <= attack_range && disck > tempf ){
				disck = tempf;
				target = offenseunit[i];
			}
		}
	}
	/// <summary>
	/// In burst mode the first bullet not in flight (usethis false) is fired. If all four are busy,
	/// this call fires nothing, though the sound still plays.
	/// </summary>
	public virtual void attack(){
		audioMNG.Set_sound( SOUNDINX.A_cannon );
		if ( twotwo ){
			for ( int i= 0 ; i < 4 ; i++ ){
				if ( !twobullet[i].usethis ){
					twobullet[i].Fire ( tr.position ,  target );
					break;
				}
			}
		}else{
			bullet.Fire ( tr.position ,  target );
		}
	}
	public override void nupdate() {
		base.nupdate ();
		switch ( action_ani ){
		case 0:
			if ( offenseunit.Count > 0 ){
				GetTarget ();
				if ( target != null ){
					action_ani = 1;
					// Shots are scheduled as absolute Time.time deadlines, so the first one comes
					// a full attack_speed after acquisition.
					lasttime = Time.time + attack_speed;
					record_event_attack ( target.ID , false ) ;
					if ( twotwo ){
						two_count = 0;
						// A burst cut short (frozen) left the barrel recoiled.
						danimation.anchor2.localPosition = attack_ani_position;
						danimation.dedicated_cannon_twomode ( target.tr.position );
					}else{
						danimation.SetFireDirection ( target.tr.position );
					}
				}
			}
			break;
		case 1:
			if ( !target.alive ){
				action_ani = 2;
			}else{
				tempf = target.GetDistance ( tr.position );
				if ( tempf > attack_range ){
					action_ani = 2;
				}else{
					// Burst timeline from a shot at time t: shots fire at t, t+0.15, t+0.30 and
					// t+0.45. The barrel is pulled back 0.25 on the first and restored after the
					// fourth, and the next burst starts at t+0.45+1.6.
					if ( lasttime <= Time.time ){
						if ( twotwo ){
							danimation.dedicated_cannon_twomode ( target.tr.position );
						}else{
							danimation.SetFireDirection ( target.tr.position );
						}
						attack ();
						if ( twotwo ){
							if ( two_count == 0 ){
								danimation.anchor2.Translate ( -danimation.anchor2.forward * 0.25f , Space.World );
							}
							two_count++;
							if ( two_count > 3 ){
								two_count = 0;
								danimation.anchor2.localPosition = attack_ani_position;
								lasttime = Time.time + attack_speed;
							}else{
								lasttime = Time.time + 0.15f;
							}
						}else{
							// Normal mode: the next shot is 0.8 s later. The barrel recoils 0.25,
							// and state 3 holds it back for attackDtime (0.2 s) before aiming
							// resumes in state 1.
							lasttime = Time.time + attack_speed;
							attack_ani_time = Time.time + attackDtime;
							danimation.anchor.Translate ( -danimation.anchor.forward * 0.25f , Space.World );
							action_ani = 3;
						}
					}
					break;
				}
			}
			break;
		case 3:
			// lasttime is not changed here, so the 0.2 s recoil counts toward the 0.8 s between
			// shots.
			if ( attack_ani_time < Time.time ){
				action_ani = 1;
				danimation.anchor.localPosition = attack_ani_position;
			}
			break;
		case 2:
			// A burst cut short by the target's death or leaving range left the barrel recoiled.
			if ( twotwo ) danimation.anchor2.localPosition = attack_ani_position;
			GetTarget();
			if ( target == null ){
				action_ani = 0;
				record_event_attack_stop();
			}else{
				action_ani = 1;
				// A new target starts a fresh four-shot burst count, but lasttime is kept, so
				// firing continues on the existing schedule.
				if ( twotwo ){
					two_count = 0;
				}
				record_event_attack ( target.ID , true ) ;
			}
			break;
		}
	}

	public override void On_Replay__attack_stop(){
		replay_action_ani = 0;
		// A stop can arrive mid-recoil, so the active barrel is always put back at rest.
		if ( !twotwo ){
			danimation.anchor.localPosition = attack_ani_position;
		}else{
			danimation.anchor2.localPosition = attack_ani_position;
		}
	}
	
	public override void On_Replay__attack_trigger( unit utarget , bool keep ){
		target = utarget;
		if ( target == null )return;
		replay_action_ani = 1;
		if ( twotwo ){
			two_count = 0;
			// A burst cut short (frozen) left the barrel recoiled.
			danimation.anchor2.localPosition = attack_ani_position;
		}
		// keep false is a fresh engagement: wait a full attack_speed and aim. keep true leaves the
		// running schedule alone and only resets the barrel.
		if ( !keep ){
			lasttime = Time.time + attack_speed;
			if ( twotwo ){
				danimation.dedicated_cannon_twomode ( target.tr.position );
			}else{
				danimation.SetFireDirection ( target.tr.position );
			}
		}else{
			if ( !twotwo ){
				danimation.anchor.localPosition = attack_ani_position;
			}else{
				danimation.anchor2.localPosition = attack_ani_position;
			}
		}
	}

	public override void replay_update ( float checktime ) {
		
		// The base replay_update runs first each frame. The shot logic below mirrors nupdate but
		// has no range or alive check, so only a recorded stop ends it.
		base.replay_update ( checktime );
		switch ( replay_action_ani ){
		case 1://attack mode
			if ( lasttime <= Time.time ){
				if ( target == null )return;
				attack ();
				if ( twotwo ){
					danimation.dedicated_cannon_twomode ( target.tr.position );
					if ( two_count == 0 ){
						danimation.anchor2.Translate ( -danimation.anchor2.forward * 0.25f , Space.World );
					}
					two_count++;
					if ( two_count > 3 ){
						two_count = 0;
						danimation.anchor2.localPosition = attack_ani_position;
						lasttime = Time.time + attack_speed;
					}else{
						lasttime = Time.time + 0.15f;
					}
				}else{
					danimation.SetFireDirection ( target.tr.position );
					lasttime = Time.time + attack_speed;
					attack_ani_time = Time.time + attackDtime;
					danimation.anchor.Translate ( -danimation.anchor.forward * 0.25f , Space.World );
					replay_action_ani = 3;
				}
			}
			break;
		case 3:
			if ( attack_ani_time < Time.time ){
				replay_action_ani = 1;
				danimation.anchor.localPosition = attack_ani_position;
			}
			break;
		}
	}
}
