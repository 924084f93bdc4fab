/*
 * Defines a ground unit that throws a splash projectile. The constructor creates one bullet object
 * from a resource prefab, along with the pathfinder, and SetLev sets power and hit points per
 * level and hands them to that bullet. StartUnit places the unit and enters detection. While
 * attacking, Animation_attack or p2attack step a four-frame sprite-sheet cycle through
 * mainTextureOffset, and at the attackspeed mark they call attack, which picks the unit or wall
 * target and has the bullet fire. In replay display mode the bullet only redraws the throw.
 */
using UnityEngine;

public class bowler : earth {

	/// <summary>
	/// One projectile object reused for every throw; SetLev and SetRagePower_bullet push the
	/// current power into it.
	/// </summary>
	bullet_bowler bullet;
	float bullet_mv_speed;
	float splash_round;


	public bowler(){
		GameObject tGo;
		tGo = ((GameObject)Object.Instantiate(Resources.Load("bullet_bowler", typeof(GameObject))));
		bullet = tGo.GetComponent<bullet_bowler>();
		bullet_mv_speed = 5.0f;
		splash_round = 1.2f;
		attackAround = 3.6f;
		base_speed = 1.75f;

		mystar = new astar ();
		mystar.SetEnvironment (this, attackAround);
		
		movingObject = true;
		move_animation_speed = 0.12f;
		unitinit ("bowler");
		
		master_Index = (int)GEN_INX.BOWLER;
	}
	
	

	
	public override void SetRagePower_bullet(){
		bullet.SetPower (power);
	}
	
	public override bool Donotattacksky(){
		return true;
	}
	
	public override int GetHouseNUmber(){
		return 6;
	}
	
	public override void attack(bool wall){
		OBJs target_temp;
		if (wall) target_temp = target_wall;
		else
			target_temp = target;
		
		if (this.umode == UNIT_MODE.OFFENSE) {
			GD.aggro(target.tr.position);
		}
		
		firepos = target_temp.tr.position;
		bullet.Firebowl (tr.position , target_temp, wall);
		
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
		
		// Levels 1 and 2 have their own values; 3 and any other value, including 0 or negatives,
		// fall to the default of 127.5 power and 350 hp.
		switch (_lev) {
		case 1: 
			power = 97.5f;
			hp = 290;
			break;
		case 2: 
			power = 112.5f;
			hp = 310;
			break;
		default : 
			power = 127.5f;
			hp = 350;
			break;
		}
		
		
		maxhp = hp;
		base_maxhp = maxhp;
		lev = _lev;
		base_power = power;
		movementspeed = base_speed;
		base_attackspeed = 1.5f;
		
		uanimation.reset ();
		

		
		// Re-initialises the bullet after power is set, so a level change reaches the projectile;
		// in royal mode royal_p1 is assigned afterwards rather than passed to init.
		bullet.init (power, bullet_mv_speed, splash_round, umode);
		if (royalmode) {
			bullet.royal_p1 = royal_p1;
		}
	}
	
	
	/// <summary>
	/// Same frame timing as Animation_attack, run after the inherited p2attack, but with no replay
	/// branch, no action_attack call and no dead-target check.
	/// </summary>
	public override void p2attack(){
		base.p2attack ();
		switch(animation_inx){
		case 1 :
			animation_time = 1.25f;
			animation_inx = 3;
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
	/// Step 1 starts the clock at 1.25 s and jumps to step 3, which passes on the next frame since
	/// 1.25 &gt; 0.4; with attackspeed at its base 1.5, the first throw comes after about 0.25 s.
	/// </summary>
	public override void Animation_attack(){ 
  		switch (animation_inx) {
		case 1:
			animation_time = 1.25f;
			animation_inx = 3;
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
			// In replay the throw is only redrawn toward the target at ground height; attack and
			// action_attack are not called.
			if(GM.displayMode == DISPLAYMODE . REPLAY){
				if (animation_time > this.attackspeed) {
					tempv2 . x = 0.75f;
					mrenderer . material . mainTextureOffset = tempv2;
					animation_inx = 5;
					tv3 = target . tr . position;
					tv3 . y = y_coordinate;
					bullet.Firebowl_replay(tr.position , tv3);
				}
			}
			else if (animation_time > this.attackspeed) {
				tempv2.x = 0.75f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 5;
				attack(wallAttack);
				action_attack ();
			} else if(target == null || !target.alive) {
				ChangeMode (UNIT_ACT_STATE.DETECT); // try enemy detection from attacking.
				target_wall = null;
				target = null;
				return;
			}
			break;
		// Resetting to 0.10 rather than 0 makes the repeat period equal attackspeed: 0.1 s after
		// the throw plus attackspeed - 0.1 s back to the throw, so 1.5 s at the base rate.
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
	/// Walk cycle on row 0.75: every move_animation_speed (0.12 s) x advances by 0.25 and wraps
	/// back to 0 once past 0.8, giving frames 0, 0.25, 0.5, 0.75. Step 1 does not reset x, so the
	/// cycle resumes where it stood.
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
