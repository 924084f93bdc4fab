/*
 * Runs a ground-only splash tower that targets the nearest living ground unit within range. It
 * plays a four-frame throw animation by shifting the sprite's texture offset, then fires its one
 * bullet_wizard at the target. action_ani works as a small state machine: 0 searches, 1 attacks
 * and 2 retargets. Freezing parks it at 10000, a value no case handles, so the tower idles until
 * it is unfrozen. Attack starts, switches and stops are recorded so that replay_update can replay
 * the same throws through On_Replay__attack_trigger and On_Replay__attack_stop.
 */
using UnityEngine;
using System.Collections.Generic;

public class bombtower : node3_2 {
	bullet_wizard bullet;
	List<unit> offenseunit;
	float bullet_mv_speed;
	float splash_range;
	int action_ani;
	float lasttime;
	float disck;
	float tempf;
	unit target;
	int attackani;
	Renderer aniRenderer;
	float death_damage_round;
	float death_power;
	
	
	public bombtower(){
		death_damage_round = 2.5f;
		attack_speed = 1.1f;
		attack_range = 6;
		splash_range = 1.5f;
		
		buildinginit ( "bombtower" );
		detect_mode = DETECT_MODE.DEFENSE;
		// One bullet object is created per tower and reused for every throw; SetLev is where it
		// receives power, speed and splash range.
		GameObject obj = ( GameObject )( Object.Instantiate ( Resources.Load("bullet_bomb" , typeof ( GameObject )) ) );
		bullet = obj.GetComponent<bullet_wizard>();
		bullet_mv_speed = 10f;
		// This holds a reference to the shared attacker list, not a copy, so units added to it
		// later are seen by GetTarget.
		offenseunit = s_data.GD.offense_army;
		aniRenderer = danimation.anchor.GetComponent<Renderer>() ;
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
		
		// Unfreezing returns to state 0, so the tower searches again instead of resuming its old
		// target or wind-up.
		if ( On )action_ani = 10000;else action_ani = 0;
	}
	public override void SetLev( int _lev ){
		lev = _lev;
		danimation.level.text = "Level " + lev ;
		// A level outside 1 to 5 matches no case and leaves HP, power and death_power as they
		// were.
		switch ( _lev ){
		case 1:
			SetHp( 650 );
			power = 26.4f;
			death_power = 150;
			break;
		case 2:
			SetHp(  700 );
			power = 30.8f;
			death_power = 180;
			break;
		case 3:
			SetHp( 750 );
			power = 35.2f;
			death_power = 220;
			break;
		case 4:
			SetHp(  850);
			power = 44f;
			death_power = 260;
			break;
		case 5:
			SetHp( 1000 );
			power = 48.4f;
			death_power = 300;
			break;
		}
		action_ani = 0;
		bullet.initbombtower( power , bullet_mv_speed , splash_range , UNIT_MODE.DEFENSE );
	}
	public void GetTarget(){
		// disck starts at 1000 as a sentinel larger than any range, and the strict > keeps the
		// first of two equally near units. target stays null when no living ground unit is within
		// attack_range (6).
		disck = 1000;
		target = null;
		for( int i = 0 ; i < offenseunit.Count ; i++ ){
			if ( offenseunit[i].skyunit )continue;
			// Dead units (a cloaked queen stays listed) are skipped.
			if ( !offenseunit[i].alive )continue;
			tempf = offenseunit[i].GetDistance ( tr.position );
			if ( tempf <= attack_range && disck > tempf ){
				disck = tempf;
				target = offenseunit[i];
			}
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
					// lasttime is an accumulator of Time.deltaTime, not a timestamp, so the first
					// throw comes once it passes attack_speed, about 1.1 s after acquisition.
					lasttime = 0;
					danimation.SetFireDirection ( target.tr.position );
					record_event_attack ( target.ID , false ) ;
				}
			}
			break;
		case 1:
			// target cannot be null here, because state 1 is entered only after GetTarget has
			// found a unit.
			if ( !target.alive ){
				action_ani = 2;
			}else{
				tempf = target.GetDistance ( tr.position );
				if ( tempf > attack_range ){
					action_ani = 2;
				}else{
					lasttime += Time.deltaTime;
					danimation.SetFireDirection ( target.tr.position );
					// Wind-up frames change at 0.2, 0.4 and 0.6 s. Once attackani reaches 3 no
					// case matches, and the sprite holds until the throw just past 1.1 s resets it
					// to the first frame.
					switch ( attackani ){
					case 0:
						if ( lasttime > 0.2f ){
							aniRenderer.material.mainTextureOffset = new Vector2 ( 0f, 0.25f );
							attackani = 1;
						}
						break;
					case 1:
						if ( lasttime > 0.4f ){
							aniRenderer.material.mainTextureOffset = new Vector2 ( 0.5f, 0.25f );
							attackani = 2;
						}
						break;
					case 2:
						if ( lasttime > 0.6f ){
							aniRenderer.material.mainTextureOffset = new Vector2 ( 0.75f, 0.25f );
							attackani = 3;
						}
						break;
					}
					if ( lasttime > attack_speed ) {
						aniRenderer.material.mainTextureOffset = new Vector2 ( 0f, 0.25f );
						attackani = 0;
						audioMNG.Set_sound( SOUNDINX.bt_throw );
						bullet.Fireball ( tr.position , target );
						lasttime = 0 ;
					}
					break;
				}
			}
			break;
		case 2:
			GetTarget();
			// The sprite returns to its rest frame whether or not a new target is found. A new
			// target restarts the wind-up at frame 0 but keeps lasttime, so the next throw may
			// come sooner than a full cycle.
			aniRenderer.material.mainTextureOffset = new Vector2 ( 0.25f, 0.25f );
			if ( target == null ){
				action_ani = 0;
				record_event_attack_stop();
			}else{
				action_ani = 1;
				attackani = 0;
				record_event_attack ( target.ID , true ) ;
			}
			break;
		}
	}

	public override void damage(float power) {
		// Zero HP marks a destroyed building, so later hits are ignored and the death branch runs
		// at most once.
		if ( currentHP == 0 )return;
		currentHP -= power;
		if ( royalmode ){
			if ( currentHP <= 0){
				currentHP = 0;
				// In royal mode only the room master plays the sound and broadcasts the
				// destruction; other clients just clamp HP to 0.
				if ( royalnew.royalgm.conn.room_master ){
					audioMNG.Set_sound( SOUNDINX.Damage );
					rpc_destroy();
					royalnew.royalgm.conn.pk_die ( royalid );
				}
			}
		}else{
			if ( GM.displayMode == DISPLAYMODE.ATTACK ){
				replay_event_element ev = set_event_bulding ( REPLAYMODE.EVENT_DAMAGE );
				ev.addtion_inform = power;
			}
			if ( currentHP <= 0){
				audioMNG.Set_sound( SOUNDINX.Damage );
				currentHP = 0;
				alive = false;
				disappear ();
				GameObject obj = ( GameObject )( Object.Instantiate ( Resources.Load("effect/bombtower_deffect" , typeof ( GameObject )) ) );
				bt_deffect death_deffect = obj.GetComponent<bt_deffect>();
				// The death effect gets the tower's position and the level's death_power (150 at
				// level 1, 300 at level 5).
				death_deffect.init( tr.position , death_power );
				// Returning here skips the HP bar update for a destroyed building.
				return;
			}
		}
		danimation.SetHPLine ( currentHP/maxHP * 100 );
	}

	public override void On_Replay__attack_stop(){
		replay_action_ani = 0;
	}
	
	public override void On_Replay__attack_trigger( unit utarget , bool keep ){
		target = utarget;
		if ( target == null )return;
		replay_action_ani = 1;
		// Both branches restart the wind-up frames; only a fresh engagement also restarts the
		// throw timer.
		if ( !keep ){
			lasttime = 0;
			attackani = 0;
		}else{
			attackani = 0;
		}
	}

	public override void replay_update ( float checktime ) {
		
		sub_earthquake_action ();
		sub_defense_event ( checktime );
		// There is no range or alive check here: the tower keeps throwing at the recorded target
		// until a recorded stop arrives.
		switch ( replay_action_ani ){
		case 1://attack mode
			// lasttime grows before the null check, so time keeps passing even without a target.
			lasttime += Time.deltaTime;
			if ( target == null )return;
			danimation.SetFireDirection ( target.tr.position );
			switch ( attackani ){
			case 0:
				if ( lasttime > 0.2f ){
					aniRenderer.material.mainTextureOffset = new Vector2 ( 0f, 0.25f );
					attackani = 1;
				}
				break;
			case 1:
				if ( lasttime > 0.4f ){
					aniRenderer.material.mainTextureOffset = new Vector2 ( 0.5f, 0.25f );
					attackani = 2;
				}
				break;
			case 2:
				if ( lasttime > 0.6f ){
					aniRenderer.material.mainTextureOffset = new Vector2 ( 0.75f, 0.25f );
					attackani = 3;
				}
				break;
			}
			if ( lasttime > attack_speed ) {
				aniRenderer.material.mainTextureOffset = new Vector2 ( 0f, 0.25f );
				attackani = 0;
				audioMNG.Set_sound( SOUNDINX.bt_throw );
				bullet.Fireball ( tr.position , target );
				lasttime = 0 ;
			}
			break;
		}
	}
}
