/*
 * Defines a ranged unit that fires a projectile and periodically summons skeletons into a fixed
 * set of slots. SetLev sizes summonedSkeleton to twice the level's summon limit, filled with nulls
 * that mark free slots. Every 5.6 s, nupdate or p2update switch to APPEAR if any slot is free;
 * Animation_appear then calls summon at timed frames until the cast limit is reached or no slot is
 * free, and finishes back in detection. In royal mode only the room master runs summon, which also
 * sends the skeleton's position and id so the other side adds it through RPC_summon. ChangeMode
 * toggles the summon effect and closes replay records of each cast.
 */
using UnityEngine;
using System.Collections.Generic;

public class witch : earth {
	bullet_wizard bullet;
	float bullet_mv_speed;
	float splash_round;
	
	public witch(){
		GameObject tGo;
		// The prefab comes from the witch resource but is driven through the bullet_wizard
		// component, the same projectile type the wizard uses.
		tGo = ((GameObject)Object.Instantiate(Resources.Load("bullet_witch", typeof(GameObject))));
		bullet = tGo.GetComponent<bullet_wizard>();
		bullet_mv_speed = 8.6f;
		splash_round = 0.3f;

		// Created here so that SetLev can clear and refill it with the per-level slots.
		summonedSkeleton = new List<unit> ();

		
		attackAround = 4.1f;
		base_speed = 1.5f;
		// Set only here, not per level in SetLev; StartUnit copies it into attackspeed.
		base_attackspeed = 0.7f;
		
		mystar = new astar();
		mystar.SetEnvironment(this, attackAround);
		
		movingObject = true;
		move_animation_speed = 0.12f;
		unitinit ("witch");
		
		master_Index = (int)GEN_INX.WITCH;
	}
	

	
	public override int GetHouseNUmber(){
		return 12;
	}
	
	/// <summary>
	/// Runs before base.ChangeMode, so this.us still holds the old state: entering APPEAR plays the
	/// summon sound and shows the effect, and leaving APPEAR hides it.
	/// </summary>
	public override void ChangeMode( UNIT_ACT_STATE _us){
		if (_us == UNIT_ACT_STATE.APPEAR) {
			audioMNG.Set_sound (SOUNDINX.U_witch_summon);
			uanimation.effect_pos.gameObject.SetActive(true);
		}

		else if(this.us == UNIT_ACT_STATE.APPEAR){
			uanimation.effect_pos.gameObject.SetActive(false);
		}


		// Any change requested while in APPEAR, outside royal mode and during a live attack,
		// closes a replay record of the cast with the current generation time and adds it to this
		// unit's active list.
		if (!royalmode && this.us == UNIT_ACT_STATE.APPEAR && GM. displayMode == DISPLAYMODE. ATTACK ){
			replay_active_element rde = GM.rep.get_act_element();
			rde.endtime = GM.getGentime_record();
			rde.replaymode = REPLAYMODE . ACTIVE_APPEAR;
			rgen.r_active.Add (rde);
		}
		base.ChangeMode (_us);
	}
	
	public override void SetUnitMode(UNIT_MODE um){
		base.SetUnitMode (um);
	}

	public override bool Donotattacksky(){
		return false;
	}

	public override void attack(bool wall){
		OBJs target_temp;
		if (wall) target_temp = target_wall;
		else
			target_temp = target;
		firepos = target_temp.tr.position;

		if (this.umode == UNIT_MODE.OFFENSE) {
			GD.aggro (target.tr.position);
		}
		
		bullet.Fireball (tr.position , target_temp);
	}

	public override void SetRagePower_bullet(){
		bullet.SetPower (power);
	}


	public override void StartUnit(Vector3 startPosition) {
		targeteffectOn = false;
		startPosition.y = y_coordinate;
		tr.position = startPosition; 
		attackspeed = base_attackspeed;
		replay_action_ani = 0;
		ChangeMode (UNIT_ACT_STATE.DETECT);
		// The first summon check comes one second after deployment.
		summonedTime = Time.time + 1.0f;
		uanimation.effect_pos.gameObject.SetActive (false);
	}
	
	public override void SetLev(int _lev){
		
		switch (_lev) {
		case 1: 
	
			power = 35.0f;
			hp = 270.0f;
			summon_limit_number = 3;
			break;
		case 2: 
			power = 42f;
			hp = 300.0f;
			summon_limit_number = 4;
			break;
		default : 
			power = 49f;
			hp = 330.0f;
			summon_limit_number = 5;
			break;
		}
		
		// Clearing drops earlier skeleton references; the list then holds limit × 2 empty slots,
		// for example 8 at level 2.
		summonedSkeleton.Clear ();
		for (int i = 0; i<summon_limit_number*2; i++) {
			summonedSkeleton.Add (null);
		}
		
		maxhp = hp;
		base_maxhp = maxhp;
		lev = _lev;
		base_power = power;
		movementspeed = base_speed;
	
		uanimation.reset ();

		
		if (royalmode) {
			bullet.init (power, bullet_mv_speed, splash_round, umode , royal_p1);
		} else {
			bullet.init (power, bullet_mv_speed, splash_round, umode);
		}
	}
	
	public override void p2update(){

		
		// When the timer passes, it is pushed 5.6 s ahead whether or not a slot is free. A free
		// slot starts the summon cast and skips the inherited update for this frame.
		if (this.summonedTime < Time.time) {
			summonedTime = Time.time+5.6f;
			
			for(int i=0; i<summonedSkeleton.Count; i++){
				if(summonedSkeleton[i] == null){
					ChangeMode (UNIT_ACT_STATE.APPEAR);
					
					
					return;
				}
			}
		}
		

		base.p2update ();
	}
	
	/// <summary>
	/// Same summon timer as p2update, placed in front of the inherited nupdate.
	/// </summary>
	public override void nupdate(){
		
		if (this.summonedTime < Time.time) {
			summonedTime = Time.time+5.6f;
			
			for( int i=0; i<summonedSkeleton.Count; i++){
				if(summonedSkeleton[i] == null){
					ChangeMode (UNIT_ACT_STATE.APPEAR);
					
					
					return;
				}
			}
		}
		
		base.nupdate ();
	}
	
	
	float summonedTime;
	/// <summary>
	/// Skeletons allowed per cast, set by SetLev to 3, 4 or 5.
	/// </summary>
	int summon_limit_number =0;
	/// <summary>
	/// Null entries are free slots; summon and RPC_summon fill the first free one.
	/// </summary>
	public List<unit> summonedSkeleton;
	/// <summary>
	/// Skeletons summoned in the current cast; reset at the start of Animation_appear.
	/// </summary>
	int current_number;
	int summon_ani;
	float summon_anitime;
	/// <summary>
	/// Set once the cast should stop: the limit is reached, no slot is free, or the unit is a royal
	/// client that is not room master.
	/// </summary>
	bool summon_done;
	
	
	/// <summary>
	/// Replays drive the same frames; in REPLAY display mode Animation_appear summons nothing and
	/// ends in step 11.
	/// </summary>
	public override void ON_replay_appear(){
		Animation_appear ();
	}
	
	
	public override void Animation_appear(){
		switch (animation_inx) {
		case 0:
		case 1:
			summon_done = false;
			animation_time = 0;
			animation_inx = 2;
			current_number = 0;
			tempv2.y = 0.25f;
			tempv2.x = 0.00f;
			mrenderer.material.mainTextureOffset = tempv2;
			
			break;
		case 2:
			animation_time += Time.deltaTime;
			// Frames change at 0.25, 0.5, 0.75 and 1.0 s. At level 1 (limit 3): one skeleton is
			// summoned here, two at 0.5 s, and none at 0.75 s because summon_done is already true.
			if(animation_time>0.25f){
				animation_inx = 3;
				if(GM.displayMode !=DISPLAYMODE.REPLAY){

					// A royal client that is not room master summons nothing itself; its skeletons
					// arrive through RPC_summon.
					if(royalmode && !royalnew.royalgm.conn.room_master){
						summon_done = true;
					}
					
					else {
						summon_done = summon();
					}
				}
				tempv2.x = 0.25f;
				mrenderer.material.mainTextureOffset = tempv2;
			}
			break;
				
		case 3:
			animation_time += Time.deltaTime;
			if(animation_time>0.5f){
				animation_inx = 4;
				if(GM.displayMode !=DISPLAYMODE.REPLAY){
					// Two tries at frame 3 and two at frame 4 with the one at frame 2 allow at
					// most five skeletons per cast.
					if(!summon_done)
						summon_done = summon ();

					if(!summon_done)
						summon_done = summon ();
				}
					
				tempv2.x = 0.5f;
				mrenderer.material.mainTextureOffset = tempv2;
			}
			break;
		case 4:
			animation_time += Time.deltaTime;
			if(animation_time>0.75f){
				animation_inx = 10;
				if(GM.displayMode !=DISPLAYMODE.REPLAY){
					if(!summon_done)
						summon_done = summon ();

					if(!summon_done)
						summon_done = summon ();
				}
				
				tempv2.x = 0.75f;
				mrenderer.material.mainTextureOffset = tempv2;
			}
			break;
		case 10:
			animation_time += Time.deltaTime;
			// Replay parks in step 11, which has no case, so the frames stop there; a royal
			// non-master goes to NOTHING, and all others return to detection.
			if(animation_time>1.0f){
				if(GM.displayMode ==DISPLAYMODE.REPLAY){
					animation_inx = 11;
				}
				else if(royalmode && !royalnew.royalgm.conn.room_master){
					ChangeMode (UNIT_ACT_STATE.NOTHING);
				}
				else
					ChangeMode (UNIT_ACT_STATE.DETECT);
			}
			break;
		}
	}
	
	/// <summary>
	/// Creates the skeleton another side announced at (x, 0, z) with its owner flag and id, links
	/// it to this witch and stores it in the first free slot; if every slot is taken, it is created
	/// but not stored.
	/// </summary>
	public void RPC_summon(float x, float z, byte master, short uid){

		skeleton summoned = (skeleton)royalnew.royalgm.RPC_GenUnit (GEN_INX.SKELETON, new Vector3 (x, 0, z), master, uid);
		summoned.parent_summoned = this;
		
		for (int j=0 ;j < summonedSkeleton.Count ; j++) {
			if(summonedSkeleton[j] == null){
				summonedSkeleton[j] = summoned;
				break;
			}
		}
	}



	/// <summary>
	/// Summons at most one skeleton per call, into the first free slot. Returns true when the cast
	/// should stop: current_number has reached summon_limit_number, or no slot is free.
	/// </summary>
	bool summon(){
		Vector3 summonpos = tr.position;
		for(int i=0; i<summonedSkeleton.Count;i++){
			if(summonedSkeleton[i] == null){
				summonpos = mystar.Get_Summon_Position(Mathf.RoundToInt(tr.position.x) , Mathf.RoundToInt(tr.position.z));

				// The y component of the returned position carries the grid z, so it is copied
				// into z.
				summonpos.z = summonpos.y;

				skeleton TempSkeleton;
				if(royalmode){
					// Royal mode takes a fresh id from the master server, encodes royal_p1 as 1 or
					// 0, creates the skeleton locally and sends the same data so the other side
					// can build it via RPC_summon.
					short t_uid =  royalnew.royalgm.master_server.getuid();
					byte t_p1 = 0;
					if(royal_p1)t_p1 = 1;
					TempSkeleton = (skeleton)royalnew.royalgm.RPC_GenUnit(GEN_INX.SKELETON , summonpos, t_p1, t_uid);
					royalnew.royalgm.conn.pk_summon_witch(royalid , summonpos.x , summonpos.z, t_p1 , t_uid);
				}
				else{
					// Offline skeletons are level 1 and share this witch's unit mode. The replay
					// record stores the type, position, level and time, and whether the skeleton
					// is an offensive summon or a defender.
					TempSkeleton = (skeleton)GM.unitmamager.GetUnit (GEN_INX.SKELETON);
					GD.GenUnit(TempSkeleton , 1, umode, summonpos); //Skeleton
					if(clonemode)TempSkeleton.setclonemode();

					GM.set_replay_gen_element(TempSkeleton);
					replay_gen_element skeleton_rep = TempSkeleton.rgen;
					skeleton_rep.ginx = GEN_INX.SKELETON;
					skeleton_rep.pos_x = summonpos.x;
					skeleton_rep.pos_z = summonpos.z;
					skeleton_rep.lev = 1;
					skeleton_rep.gentime = GM.getGentime_record();
					if(this.umode == UNIT_MODE.OFFENSE){
						skeleton_rep.kindofunit = KINDTROOP.OSUMMON_TROOP;
					}
					else{
						skeleton_rep.kindofunit = KINDTROOP.DEFENSE_TROOP;
					}
				}
				
				TempSkeleton.parent_summoned = this;
				summonedSkeleton[i] = TempSkeleton;
				current_number ++;
				if(current_number >= this.summon_limit_number)
					return true;
				return false;
			}
		}
		return true;
	}
	
	
	
	/// <summary>
	/// Same timing as Animation_attack, run after the inherited p2attack, but it always calls
	/// attack and never action_attack.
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
				attack(wallAttack);
				tempv2.x = 0.75f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 5;
				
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
	/// to 0.10 at attackspeed + 0.1, so shots repeat about every 0.7 s. Replay only redraws the
	/// fireball toward the target at ground height.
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
			
			if (animation_time > this.attackspeed) {
				if(GM.displayMode == DISPLAYMODE .REPLAY){
					tv3 = target.tr.position;
					tv3 . y = y_coordinate;
					bullet.Fireball_replay(tr.position , tv3);
				}
				else{
					attack(wallAttack);
					action_attack();
				}
				tempv2.x = 0.75f;
				mrenderer.material.mainTextureOffset = tempv2;
				animation_inx = 5;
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
	/// Four-frame walk loop on row 0.75, advancing 0.25 every 0.12 s and wrapping to 0.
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
