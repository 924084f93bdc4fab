/*
 * Defines a fast melee unit that, in offense, first looks for targets through the pathfinder's
 * demand search with the RESOURCE detect mode, and falls back to general detection only after that
 * search fails. IsDMODE marks this first phase: StartUnit sets it, action_detect clears it on a
 * failed search, and attack doubles damage while it holds. In royal mode a found target sends a
 * move request over the connection and waits for the reply; otherwise the unit moves at once. The
 * attack animation deals damage only in ATTACK display mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class goblin : earth {
	/// <summary>
	/// Fixed to RESOURCE and passed to every demand search.
	/// </summary>
	DETECT_MODE detectmode;	
	
	bool IsDMODE;
	
	public goblin(){
		
		detectmode = DETECT_MODE.RESOURCE;
		
		attackAround = 0.6f;
		base_speed = 4.0f;

		mystar = new astar();
		mystar.SetEnvironment(this, attackAround);

		movingObject = true;
		move_animation_speed = 0.12f;
		unitinit ("goblin");
		
		master_Index = (int)GEN_INX.GOBLIN;
	}
	
	public override int GetHouseNUmber(){
		return 1;
	}
	/// <summary>
	/// Empty override: the inherited setaggro is replaced with nothing, so calling it has no effect
	/// on this unit.
	/// </summary>
	public override void setaggro(){
	}
	
	public override void StartUnit(Vector3 startPosition) {
		targeteffectOn = false;
		startPosition.y = y_coordinate;
		
		tr.position = startPosition; 
		// Set to 1 directly rather than copied from base_attackspeed, which SetLev also sets to
		// 1.0.
		attackspeed = 1;
		replay_action_ani = 0;
		ChangeMode (UNIT_ACT_STATE.DETECT);
		
		
		// Each deployment starts again in the demand-search phase.
		IsDMODE = true;
	}
	
	public override void action_detect(){
		if (royalmode) {
			if(this.umode == UNIT_MODE.OFFENSE){
				if (IsDMODE){
					// Grid cell from the rounded world x and z; for example (3.6, y, 7.4) gives
					// cell (4, 7).
					int xx = Mathf.RoundToInt(tr.position.x);
					int yy = Mathf.RoundToInt(tr.position.z);
					
					if(mystar.Detectw_width_demand(xx, yy, detectmode)){
						// In royal mode the move is requested from the connection, and the unit
						// waits in WAIT_MOVE_RES instead of moving straight away.
						this.ChangeMode (UNIT_ACT_STATE.WAIT_MOVE_RES);
						royalnew.royalgm.conn.pk_move_earth (this);
					}
					else{
						// One failed demand search ends that phase for the rest of this
						// deployment; later calls use the general search.
						IsDMODE = false;
					}
				}
				else if(this.mystar.Detectw_width(Mathf.RoundToInt(tr.position.x), Mathf.RoundToInt(tr.position.z))){
					this.ChangeMode (UNIT_ACT_STATE.WAIT_MOVE_RES);
					royalnew.royalgm.conn.pk_move_earth (this);
				}
				else {
					action_ani= 2;
				}
			}
		}
		else{
			switch (action_ani) {
			case 1:
				if(this.umode == UNIT_MODE.OFFENSE){
					if (IsDMODE){
						int xx = Mathf.RoundToInt(tr.position.x);
						int yy = Mathf.RoundToInt(tr.position.z);
						
						if(mystar.Detectw_width_demand(xx, yy, detectmode))
							ChangeMode (UNIT_ACT_STATE.MOVE);
						else
							IsDMODE = false;
					}
					else if(aggro){

						
						// While aggro is set, the nearest defending army unit becomes the target.
						// If none is left, aggro is dropped and this call ends; if no path is
						// found, the unit stays in detection for the next call.
						unit tu = getNearesdefense_armyunit_aggro();
						if(tu == null){
							aggro = false;
							return;
						}
						
						target = tu;
						if(mystar.DetectPath(tr.position , target.tr.position, false))
							ChangeMode (UNIT_ACT_STATE.MOVE);
					}
					else if(this.mystar.Detectw_width(Mathf.RoundToInt(tr.position.x), Mathf.RoundToInt(tr.position.z))){
						ChangeMode (UNIT_ACT_STATE.MOVE);
					}
					else {
						// With nothing found, action_ani 2 routes later calls into the empty case
						// 2, so they do nothing while it stays 2.
						action_ani= 2;
					}
				}
				else{
					// Defending goblins use the inherited detection.
					base.action_detect();
				}
				break;
			case 2: 
				break;
			}
		}
	}
	
	
	public override void SetLev(int _lev){
		// Levels 1 to 6 have their own rows; 7 and any other value share the last one, 52 power
		// and 74 hp.
		switch (_lev) {
		case 1: 
			power = 11.0f;
			hp = 25;
			
			break;
		case 2: 
			power = 14f;
			hp = 30;
			
			break;
		case 3: 
			power = 19.0f;
			hp = 36;
			
			break;
		case 4: 
			
			power = 24f;
			hp = 43;
			
			break;
		case 5: 
			
			power = 32.0f;
			hp = 52;
			
			break;
		case 6: 
			power = 42f;
			hp = 68;
			
			break;
		case 7: 
		default : 
			
			power = 52.0f;
			hp = 74;
			
			break;
		}
		
		maxhp = hp;
		base_maxhp = maxhp;
		lev = _lev;
		base_power = power;
		movementspeed = base_speed;
		base_attackspeed = 1.0f;
		
		uanimation.reset ();
	}
	
	
	public override void attack(bool wall){
		audioMNG.Set_sound (SOUNDINX.knock2);

		if(wall)
			target_wall.damage (power);
		else{
			if(this.umode == UNIT_MODE.OFFENSE){
				GD.aggro(target.tr.position);
			}
			
			// Damage is doubled during the demand phase, so level 1 hits for 22 instead of 11;
			// wall hits are never doubled.
			if(IsDMODE)
				target.damage (power*2.0f);
			else
				target.damage (power);
		}
	}


	/// <summary>
	/// Same timing as Animation_attack, run after the inherited p2attack, but attack is called in
	/// every display mode and action_attack is not called.
	/// </summary>
	public override void p2attack(){
		base.p2attack ();
		switch(animation_inx){
		case 1 :
			animation_time = 0.00f;
			animation_inx = 2;
			tempv2.x = 0.00f;
			tempv2.y = 0.50f;
			mrenderer.material.mainTextureOffset = tempv2;
			break;
		case 2: 
			animation_time += Time.deltaTime;
			if(animation_time > 0.7f){
				tempv2.x = 0.25f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 3;
			}
			break;
		case 3: 
			animation_time += Time.deltaTime;
			if(animation_time > 0.8f){
				tempv2.x = 0.50f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 4;
			}
			break;
		case 4: 
			animation_time += Time.deltaTime;
			if(animation_time > this.attackspeed){
				tempv2.x = 0.75f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 5;
				attack(wallAttack);
			}
			break;
		case 5: 
			animation_time += Time.deltaTime;
			if(animation_time > this.attackspeed + 0.10f){
				tempv2.x = 0.00f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_time = 0.10f;
				animation_inx = 2;
			}
			break;
		}
	}

	
	/// <summary>
	/// Frames change at 0.7 s and 0.8 s and the hit lands past attackspeed; step 5 resets the clock
	/// to 0.10 at attackspeed + 0.1, so hits repeat every attackspeed, 1 s here. Outside ATTACK
	/// display mode the frames still advance but nothing is hit.
	/// </summary>
	public override void Animation_attack(){ 
		switch (animation_inx) {
		case 1:
			animation_time = 0.00f;
			animation_inx = 2;
			tempv2.x = 0.00f;
			tempv2.y = 0.50f;
			mrenderer.material.mainTextureOffset = tempv2;
			break;
		case 2:
			animation_time += Time.deltaTime;
			if (animation_time > 0.7f) {
				tempv2.x = 0.25f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 3;
			}
			break;
		case 3:
			animation_time += Time.deltaTime;
			if (animation_time > 0.8f) {
				tempv2.x = 0.50f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 4;
			}
			break;
		case 4:
			animation_time += Time.deltaTime;
			if (animation_time > this.attackspeed) {
				tempv2.x = 0.75f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 5;

				if(GM.displayMode == DISPLAYMODE .ATTACK){
					attack(wallAttack);
					action_attack();
				}
			}
			break;
		case 5:
			animation_time += Time.deltaTime;
			if (animation_time > this.attackspeed + 0.10f) {
				tempv2.x = 0.00f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_time = 0.10f;
				animation_inx = 2;
			}
			break;
		}
	}


	
	/// <summary>
	/// Four-frame walk loop on row 0.75, advancing x by 0.25 every 0.12 s and wrapping to 0 past
	/// 0.8.
	/// </summary>
	public override void Animation_move(){

		switch (animation_inx) {
		case 1:
			animation_time = Time.time;
			animation_inx = 2;
			tempv2.y = 0.75f;
			break;
		case 2:
			if(this.animation_time < Time.time){
				this.animation_time = Time.time + this.move_animation_speed;
				tempv2.x += 0.25f;
				if(tempv2.x > 0.8){
					tempv2.x = 0.0f;
				}
				mrenderer.material.mainTextureOffset=tempv2;
			}
			break;
		}
	}
}
