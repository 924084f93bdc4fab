/*
 * Runs a ground-only mortar with a dead zone: it targets the nearest living ground unit between 4
 * and 11 units away and lobs a d_arrow shell at that unit's position at firing time. nupdate
 * cycles action_ani through search, attack and retarget. The first shell comes 2 s after
 * acquisition and then one every 5 s. Each start, switch and stop is recorded so replay_update can
 * fire the same shells, and Freezing parks action_ani at 10000, which no case handles.
 */
using UnityEngine;
using System.Collections.Generic;

public class mortar : node3_2 {
	float attack_range2;
	float splash_radius;
	float lasttime ;
	float disck;
	float tempf;
	int action_ani;
	List<unit> offenseunit;
	unit target;
	d_arrow mortarball;
	public bool twotwo;

	public mortar(){
		detect_mode = DETECT_MODE.DEFENSE;
		attack_speed = 5f;

		attack_range = 4;
		attack_range2 = 11f;
		splash_radius = 1.5f;
		buildinginit ( "mortar" );
		offenseunit = s_data.GD.offense_army;
		// One shell object serves every shot and is given the tower's audio manager.
		instance = ( GameObject )( Object.Instantiate ( Resources.Load("mortar_ball" , typeof ( GameObject )) ) );
		mortarball = instance.GetComponent<d_arrow>();
		mortarball.audioMNG = audioMNG;
	}
	public override void dcount(){
		s_data.GD.destroyed_building_count++;
	}
	public override void Freezing(bool On){
		if ( GM.displayMode == DISPLAYMODE.ATTACK )
			record_freeze(On);
		danimation.OnFreezing ( On );
		if ( On )action_ani = 10000;else action_ani = 0;
	}
	public override void forcedeath(){
		replay_action_ani = 0;
		end_check_recording();
	}
	public void setTwoTwo( bool On ){
		twotwo = On ;
		if ( On ){
			danimation.anchor.gameObject.SetActive ( false );
			danimation.anchor2.gameObject.SetActive ( true );
		}else{
			danimation.anchor.gameObject.SetActive ( true );
			danimation.anchor2.gameObject.SetActive ( false );
		}
	}
	public override void SetLev( int _lev ){
		// Values above 100 set twotwo and subtract 100 from the level. Nothing else in this class
		// reads twotwo; setTwoTwo is what swaps the model.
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
			SetHp( 400 );
			power = 20;
			break;
		case 2:
			SetHp(  450 );
			power = 25;
			break;
		case 3:
			SetHp( 500 );
			power = 30;
			break;
		case 4:
			SetHp(  550);
			power = 35;
			break;
		case 5:
			SetHp( 600 );
			power = 40;
			break;
		case 6:
			SetHp(  650);
			power = 45;
			break;
		case 7:
			SetHp(  700);
			power = 55;
			break;
		case 8:
			SetHp( 750 );
			power = 70;
			break;
		case 9:
			SetHp( 800 );
			power = 85;
			break;
		case 10:
			SetHp(850 );
			power = 100;
			break;
		}
		action_ani = 0;
	}
	void GetTarget(){
		disck = 1000;
		target = null;
		for( int i = 0 ; i < offenseunit.Count ; i++ ){
			if ( offenseunit[i].skyunit )continue;
			if ( !offenseunit[i].alive )continue;
			tempf = offenseunit[i].GetDistance ( tr.position );
			// Both bounds are inclusive: a unit at 3.9 is too close, and one at exactly 11.0 still
			// qualifies.
			if ( tempf >= attack_range && tempf <= attack_range2 && disck > tempf ){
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
					// The first shell waits 2 s; later shells follow at attack_speed, 5 s apart.
					lasttime = Time.time + 2;
					danimation.SetFireDirection ( target.tr.position );
					record_event_attack ( target.ID , false ) ;
				}
			}
			break;
		case 1:
			if ( !target.alive ){
				action_ani = 2;
			}else{
				tempf = target.GetDistance ( tr.position );
				// Leaving the ring either way, by closing inside 4 or moving past 11, forces a
				// retarget.
				if ( tempf < attack_range ||  tempf > attack_range2 ){
					action_ani = 2;
				}else{
					danimation.SetFireDirection ( target.tr.position );
					if ( lasttime < Time.time ){
						audioMNG.Set_sound( SOUNDINX.A_mortar );
						// The shell is given a position and the tower's power, not the unit
						// itself.
						mortarball.Fire_Mortar ( tr.position, target.tr.position, power );
						lasttime= Time.time + attack_speed;
					}
					break;
				}
			}
			break;
		case 2:
			GetTarget();
			if ( target == null ){
				action_ani = 0;
				record_event_attack_stop();
			}else{
				action_ani = 1;
				record_event_attack ( target.ID , true ) ;
			}
			break;
		}
	}

	public override void On_Replay__attack_stop(){
		replay_action_ani = 0;
	}
	
	public override void On_Replay__attack_trigger( unit utarget , bool keep ){
		target = utarget;
		if ( target == null )return;
		replay_action_ani = 1;
		// A fresh engagement waits 2 s as in nupdate; keep true continues the current 5 s
		// schedule.
		if ( !keep ){
			action_ani = 1;
			lasttime = Time.time + 2;
		}
	}

	public override void replay_update ( float checktime ) {
		
		sub_earthquake_action ();
		sub_defense_event ( checktime );
		switch ( replay_action_ani ){
		case 1://attack mode
			// There is no ring or alive check in replay, so firing continues until a recorded
			// stop.
			if ( target == null )return;
			danimation.SetFireDirection ( target.tr.position );
			if ( lasttime < Time.time ){
				audioMNG.Set_sound( SOUNDINX.A_mortar );
				mortarball.Fire_Mortar ( tr.position, target.tr.position, power );
				lasttime= Time.time + attack_speed;
			}
			break;
		}
	}
}
