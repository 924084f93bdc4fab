/*
 * Defines a ranged unit that fires a splash projectile from a bullet object created in the
 * constructor. SetLev sets power and hit points from eight level rows and initialises the bullet
 * with them, passing royal_p1 in royal mode. Animation_attack or p2attack step the sprite frames
 * through mainTextureOffset, and at the attackspeed mark they call attack. Attack turns the body
 * toward the target, plays the sound, raises aggro in offense and fires.
 */
using UnityEngine;

public class wizard : earth {

	bullet_wizard bullet;
	float bullet_mv_speed;
	float splash_round;

	public wizard(){
		GameObject tGo;
		tGo = ((GameObject)Object.Instantiate(Resources.Load("bullet_wizard", typeof(GameObject))));
		bullet = tGo.GetComponent<bullet_wizard>();
		// Projectile speed and splash radius, passed to bullet.init on every SetLev.
		bullet_mv_speed = 10;
		splash_round = 0.3f;
		attackAround = 3.1f;
		base_speed = 2.0f;

		mystar = new astar();
		mystar.SetEnvironment(this, attackAround);

		movingObject = true;
		move_animation_speed = 0.12f;
		unitinit ("wizard");

		master_Index = (int)GEN_INX.WIZARD;
	}
	

	
	/// <summary>
	/// Pushes the current power to the bullet, for when power changes after SetLev has run.
	/// </summary>
	public override void SetRagePower_bullet(){
		bullet.SetPower (power);
	}
	
	public override bool Donotattacksky(){
		return false;
	}
	
	public override int GetHouseNUmber(){
		return 4;
	}
	
	public override void SetUnitMode(UNIT_MODE um){
		base.SetUnitMode (um);
	}
	
	public override void attack(bool wall){
		OBJs target_temp;
		if (wall) target_temp = target_wall;
		else
			target_temp = target;

		// The target point is flattened to the ground height y_coordinate before LookAt, so the
		// turn stays level when the body sits at that height.
		tv3 = target.tr.position;
		tv3.y = y_coordinate;
		body_anchor.LookAt (tv3);
		audioMNG.Set_sound (SOUNDINX.A_wizard);

		if (this.umode == UNIT_MODE.OFFENSE) {
			GD.aggro(target.tr.position);
		}
		bullet.Fireball (tr.position , target_temp);
		
	}
	
	public override void StartUnit(Vector3 startPosition) {
		targeteffectOn = false;
		startPosition.y = y_coordinate;
		tr.position = startPosition; 
		attackspeed = base_attackspeed;
		replay_action_ani = 0;
		ChangeMode (UNIT_ACT_STATE.DETECT);
	}
	
	public override void SetLev(int _lev){
		
		// Levels 1 to 7 have their own rows; 8 and any other value fall to the default, 322.5
		// power and 210 hp.
		switch (_lev) {
		case 1: 
			power = 75f;
			hp = 75f;
			break;
		case 2: 
			power = 105f;
			hp = 90f;
			break;
		case 3: 
			power = 135f;
			hp = 108f;
			break;
		case 4: 
			power = 187.5f;
			hp = 130f;
			break;
		case 5: 
			power = 225f;
			hp = 156f;
			break;
		case 6: 
			power = 277.5f;
			hp = 175f;
			break;
		case 7: 
			power = 300f;
			hp = 190f;
			break;
		default : 
			power = 322.5f;
			hp = 210f;
			break;
		}
		
		maxhp = hp;
		base_maxhp = maxhp;
		lev = _lev;
		base_power = power;
		movementspeed = base_speed;
		// Attack period for every level; StartUnit copies it into attackspeed.
		base_attackspeed = 1.5f;
		
		uanimation.reset ();
		
		// Royal mode also gives the bullet the royal_p1 side flag.
		if (royalmode) {
			bullet.init (power, bullet_mv_speed, splash_round, umode , royal_p1);
		} else {
			bullet.init (power, bullet_mv_speed, splash_round, umode);
		}
	}
	
	
	/// <summary>
	/// Same frame timing as Animation_attack, run after the inherited p2attack, but attack runs in
	/// every display mode, with no action_attack and no dead-target check.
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
			if(animation_time > 0.2f){
				tempv2.x = 0.25f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 3;
			}
			break;
		case 3: 
			animation_time += Time.deltaTime;
			if(animation_time > 0.4f){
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
				animation_time = 0.10f;
				animation_inx = 2;
			}
			break;
		}
	}

	/// <summary>
	/// Frames change at 0.2 and 0.4 s, the shot fires past attackspeed, and step 5 resets the clock
	/// to 0.10 at attackspeed + 0.1, so at the base 1.5 shots repeat about every 1.5 s.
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
			if (animation_time > 0.2f) {
				tempv2.x = 0.25f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 3;
			}
			break;
		case 3:
			animation_time += Time.deltaTime;
			if (animation_time > 0.4f) {
				tempv2.x = 0.50f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 4;
			}
			break;
		case 4:
			animation_time += Time.deltaTime;
			// Replay only redraws the fireball toward the target at ground height; attack is not
			// called.
			if(GM.displayMode == DISPLAYMODE . REPLAY){
				if (animation_time > this.attackspeed) {
					tempv2 . x = 0.75f;
					mrenderer . material . mainTextureOffset = tempv2;
					animation_inx = 5;
					tv3 = target . tr . position;
					tv3 . y = y_coordinate;
					bullet.Fireball_replay(tr.position , tv3);
				}
			}
			else{
				if (animation_time > this.attackspeed) {
					tempv2.x = 0.75f;
					mrenderer.material.mainTextureOffset = tempv2;
					animation_inx = 5;
					attack(wallAttack);
					action_attack ();
				} else if(!target.alive) {
					ChangeMode (UNIT_ACT_STATE.DETECT); // try enemy detection from attacking.
					target_wall = null;
					target = null;
					return;
				}
			}
			break;
		case 5:
			animation_time += Time.deltaTime;
			if (animation_time > this.attackspeed + 0.10f) {
				animation_time = 0.10f;
				animation_inx = 2;
			}
			break;
		}
	}
	
	/// <summary>
	/// Walk loop on row 0.75: x steps through 0, 0.25, 0.5 and 0.75 every 0.12 s, and 0.75 + 0.25 =
	/// 1.0 exceeds 0.8, so it wraps to 0.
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
