/*
 * Runs a splash tower that, unlike the other towers here, also targets air units. It picks the
 * nearest living unit within 7, plays a four-frame texture-offset animation, and throws its single
 * bullet_wizard every 1.3 s. action_ani steps through search, attack and retarget, and Freezing
 * parks it at 10000. Attack events are recorded so replay_update can reproduce the throws. SetLev
 * sets HP and power for levels 1 to 10 and gives the bullet its power, speed and 1-unit splash.
 */
using UnityEngine;
using System.Collections.Generic;

public class wizardtower : node3_2 {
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


	public wizardtower(){
		attack_speed = 1.3f;
		attack_range = 7;
		splash_range = 1f;

		buildinginit ( "wizardtower" );
		detect_mode = DETECT_MODE.DEFENSE;
		// One bullet is reused for every throw; it receives its stats only in SetLev.
		GameObject obj = ( GameObject )( Object.Instantiate ( Resources.Load("bullet_wizard" , typeof ( GameObject )) ) );
		bullet = obj.GetComponent<bullet_wizard>();
		bullet_mv_speed = 10f;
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
		if ( On )action_ani = 10000;else action_ani = 0;
	}
	public override void SetLev( int _lev ){
		lev = _lev;
		danimation.level.text = "Level " + lev ;
		// A level outside 1 to 10 leaves HP and power unchanged, but the bullet is still
		// re-initialised with whatever power remains.
		switch ( _lev ){
		case 1://620
			SetHp( 620 );
			power = 14.3f;
			break;
		case 2:
			SetHp(  650 );
			power = 16.9f;
			break;
		case 3:
			SetHp( 680 );
			power = 20.8f;
			break;
		case 4:
			SetHp(  730);
			power = 26f;
			break;
		case 5:
			SetHp( 840 );
			power = 31.2f;
			break;
		case 6:
			SetHp(  960 );
			power = 41.6f;
			break;
		case 7:
			SetHp( 1200 );
			power = 52f;
			break;
		case 8:
			SetHp( 1440 );
			power = 62.4f;
			break;
		case 9:
			SetHp( 1680 );
			power = 72.8f;
			break;
		case 10:
			SetHp( 2000 );
			power = 80.6f;
			break;
		}
		action_ani = 0;
		bullet.init( power , bullet_mv_speed , splash_range , UNIT_MODE.DEFENSE );
	}
	public void GetTarget(){
		disck = 1000;
		target = null;
		// There is no skyunit filter, so air and ground units compete on distance alone. The 1000
		// sentinel and strict comparison keep the first of equally near units.
		for( int i = 0 ; i < offenseunit.Count ; i++ ){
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
					// lasttime counts up from 0 by deltaTime, so the first throw comes just after
					// 1.3 s.
					lasttime = 0f;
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
				if ( tempf > attack_range ){
					action_ani = 2;
				}else{
					lasttime += Time.deltaTime;
					danimation.SetFireDirection ( target.tr.position );
					// Frames step at 0.325, 0.7 and 1.0 s along row 0.5 of the sheet. Just past
					// 1.3 s, column 0.75 is shown and the bullet fires, and then the counter
					// restarts.
					switch ( attackani ){
					case 0:
						if ( lasttime > 0.325f ){
							aniRenderer.material.mainTextureOffset = new Vector2 ( 0f, 0.5f );
							attackani = 1;
						}
						break;
					case 1:
						if ( lasttime > 0.7f ){
							aniRenderer.material.mainTextureOffset = new Vector2 ( 0.25f, 0.5f );
							attackani = 2;
						}
						break;
					case 2:
						if ( lasttime > 1f ){
							aniRenderer.material.mainTextureOffset = new Vector2 ( 0.5f, 0.5f );
							attackani = 3;
						}
						break;
					}
					if ( lasttime > attack_speed ) {
						aniRenderer.material.mainTextureOffset = new Vector2 ( 0.75f, 0.5f );
						attackani = 0;
						audioMNG.Set_sound( SOUNDINX.A_wizard );
						bullet.Fireball ( tr.position , target );
						lasttime = 0f ;
					}
					break;
				}
			}
			break;
		case 2:
			GetTarget();
			// Retargeting shows the first column. A new target restarts the frames but keeps
			// lasttime, so the next throw can come early.
			aniRenderer.material.mainTextureOffset = new Vector2 ( 0f, 0.5f );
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

	public override void On_Replay__attack_stop(){
		replay_action_ani = 0;
	}

	public override void On_Replay__attack_trigger( unit utarget , bool keep ){
		target = utarget;
		if ( target == null )return;
		replay_action_ani = 1;
		// Both branches restart the frame sequence; only a fresh engagement also restarts the 1.3
		// s timer.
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
		switch ( replay_action_ani ){
		case 1://attack mode
			// Time accumulates even while target is null, and there is no alive or range check, so
			// throws continue until a recorded stop.
			lasttime += Time.deltaTime;
			if ( target == null )return;
			danimation.SetFireDirection ( target.tr.position );
			switch ( attackani ){
			case 0:
				if ( lasttime > 0.325f ){
					aniRenderer.material.mainTextureOffset = new Vector2 ( 0f, 0.5f );
					attackani = 1;
				}
				break;
			case 1:
				if ( lasttime > 0.7f ){
					aniRenderer.material.mainTextureOffset = new Vector2 ( 0.25f, 0.5f );
					attackani = 2;
				}
				break;
			case 2:
				if ( lasttime > 1f ){
					aniRenderer.material.mainTextureOffset = new Vector2 ( 0.5f, 0.5f );
					attackani = 3;
				}
				break;
			}
			if ( lasttime > attack_speed ) {
				aniRenderer.material.mainTextureOffset = new Vector2 ( 0.75f, 0.5f );
				attackani = 0;
				audioMNG.Set_sound( SOUNDINX.A_wizard );
				bullet.Fireball ( tr.position , target );
				lasttime = 0 ;
			}
			break;
		}
	}
}
