/*
 * Defines three flying units built on sky. The first shoots and, when it dies, can deal splash
 * damage and scatter a ring of smaller flying units. Those smaller units glide out to a fly-out
 * point and then hunt targets. The third seeks the densest group of its own ground troops and
 * fires bullets set up through init_set_heal. Each unit is driven through state hooks such as
 * action_detect, Animation_move and Animation_attack, which step frame by frame with action_ani
 * and animation_inx counters and page a four-frame sprite sheet by moving the material's texture
 * offset in 0.25 steps. Many branches check GM.displayMode (ATTACK records replay elements, REPLAY
 * plays them back) and royalmode, where the room master alone resolves deaths and spawns and
 * reports them through royalnew.royalgm.conn. SetLev must run after construction to fill stats and
 * initialise each unit's single reusable bullet.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Flying unit whose death, handled in damage, spawns summonNumber lavapup units in a ring. On
/// offense it works down the dmode ladder in action_detect, starting with air defenses.
/// </summary>
public class lavahound : sky {
    /// <summary>
    /// Splash damage dealt by attack(true) on death within splashround units of this position;
    /// SetLev sets it to 100, 150, 200 or 250.
    /// </summary>
    public float deathpower;
    public float splashround;
    /// <summary>
    /// Pup count and ring divisor: SetLev sets 8, 10, 12 or 14, so level 1 gives 360 / 8 = 45
    /// degrees between pups.
    /// </summary>
    private int summonNumber;
    private DETECT_MODE detect_mode;
    /// <summary>
    /// Offense target ladder used by action_detect: 1 is air defenses, 2 is buildings with a
    /// matching detect_mode, 3 is the nearest building or ground enemy; StartUnit resets it to 1.
    /// </summary>
    private int dmode;
    private UnitManager umanager;
	/// <summary>
	/// One bullet instance, created in the constructor and reused for every shot; SetLev and
	/// SetRagePower_bullet push power into it.
	/// </summary>
	private bullet_archer bullet;
	private float bullet_mv_speed;
	/// <summary>
	/// Seconds accumulated toward the next shot in p2attack and Animation_attack.
	/// </summary>
	private float attackcktime;
	public lavahound(UnitManager _umanager)
	{
		this.master_Index = (int)GEN_INX.LAVAHOUND;
		this.umanager = _umanager;
		this.splashround = 1.5f;
		this.attackAround = 1.0f;
		this.base_speed = 2.5f;
		this.base_attackspeed = 2.0f;
		this.detect_mode = DETECT_MODE.DEFENSE;
        this.movingObject = true;
        this.move_animation_speed = 0.12f;
        unitinit("lavahound");
		// Each lavahound instantiates its own copy of the bullet prefab here and keeps that copy's
		// bullet_archer component.
		GameObject ob = (GameObject )GameObject.Instantiate (Resources.Load ("bullet_archer_lava", typeof(GameObject)));
		bullet = ob.GetComponent<bullet_archer> ();
		bullet_mv_speed = 3.0f;
	}

	/// <summary>
	/// Re-sends the current power to the bullet, so power changes made after SetLev reach shots
	/// that bullet.init already configured.
	/// </summary>
	public override void SetRagePower_bullet()
	{
		bullet.SetPower (this.power);
	}

	/// <summary>
	/// Resets the sprite to the first frame of the 0.25 row, the same row Animation_move cycles
	/// through.
	/// </summary>
	public override void ON_event_attack_stop ()
	{
		this.replay_action_ani = 0;
		this.tempv2.x = 0;
		this.tempv2.y = 0.25f;
		this.mrenderer.material.mainTextureOffset = this.tempv2;
	}
	
	/// <summary>
	/// Returns true as soon as one living ground enemy is found; sky enemies and dead ones are
	/// skipped, and an empty list gives false.
	/// </summary>
	public override bool detect_poison()
	{
		if (this.enemies.Count > 0) {
			for (int i = 0; i < this.enemies.Count; i++) {
				if (!this.enemies [i].alive)
					continue;
				if (this.enemies [i].skyunit)
					continue;
                return true;
            }
		}
		return false;
	}
	/// <summary>
	/// Empty override: aggro requests have no effect on this unit.
	/// </summary>
	public override void setaggro(){
		return;
	}
	/// <summary>
	/// Places the unit at flight height 0.7, discarding the height of the given start point, and
	/// restarts detection at dmode 1 with a 2-second attack interval.
	/// </summary>
	public override void StartUnit(Vector3 startPosition){
        this.targeteffectOn = false;
        this.y_coordinate = 0.7f;
        startPosition.y = this.y_coordinate;
        this.tr.position = startPosition;
        this.attackspeed = 2.0f;
        this.ChangeMode(UNIT_ACT_STATE.DETECT);
        this.dmode = 1;
        this.replay_action_ani = 0;
        this.sweep = false;
    }

    public override void rpc_destroy()
    {
        this.alive = false;
        this.disappear();
    }

    /// <summary>
    /// The hp == 0 check turns any hit after death into a no-op, so death effects run once. In
    /// royal mode the room master alone spawns and announces the pups, and the method returns
    /// before the offline recording and the final HP bar update. Otherwise, in ATTACK display mode,
    /// damage and death are recorded and pups are made locally.
    /// </summary>
    public override void damage(float power)
    {
        if (this.tome_state)
            return;
        if (this.hp == 0)
        {
            return;
        }
        this.hp -= power;
        // Royal branch: hp is clamped to 0 even on clients that are not room master, so their
        // later calls stop at the hp == 0 check.
        if (this.royalmode && this.hp <= 0)
        {
            this.hp = 0;
            this.uanimation.SetHPLine(this.hp / this.maxhp * 100);
            // Only the room master resolves the death. It destroys the unit, reports it, creates
            // the pups with ids tempuid, tempuid + 1 and so on, and sends all fly-out points in
            // one pk_summon_lavapup packet.
            if (royalnew.royalgm.conn.room_master)
            {
                this.rpc_destroy();
                royalnew.royalgm.conn.pk_die(this.royalid);
                int i;
                lavapup temp;
                Vector3[] lp_array = new Vector3[this.summonNumber];
                // Even spacing: at level 3, 12 pups give 30 degrees, so pup i turns by 30 * i.
                float angle = 360f / this.summonNumber;
                // A single helper object serves as a probe: it is parented to each pup's anchor at
                // a random 3 to 5 units ahead, and its world position becomes that pup's fly-out
                // point. It is destroyed once every pup is placed.
                GameObject body = new GameObject();
                Transform BodyTR = body.transform;

                // Pup ids run consecutively from this value, one per pup.
                short tempuid = royalnew.royalgm.master_server.getuid((byte)this.summonNumber);

                // Side flag as a byte: 1 when this unit belongs to royal_p1, else 0. It goes to
                // each pup and to the summon packet.
                byte tempp1val = 0;
                if (this.royal_p1)
                    tempp1val = 1;

                for (i = 0; i < this.summonNumber; i++)
                {
                    temp = (lavapup)royalnew.royalgm.RPC_GenUnit(GEN_INX.LAVAPUP, this.tr.position, tempp1val, (short)(tempuid + i));
                    // The probe is detached before it joins the next pup's anchor.
                    BodyTR.parent = null;
                    BodyTR.parent = temp.uanimation.body_anchor;
                    // The probe sits on the anchor's local z axis. Turning the anchor about world
                    // Y then carries the probe round with it, so its world position lies 3 to 5
                    // units from the pup, angle * i degrees from the anchor's starting heading.
                    BodyTR.localPosition = new Vector3(0, 0, Random.Range(3.0f, 5.0f));
                    temp.uanimation.body_anchor.Rotate(new Vector3(0, angle * i, 0), Space.World);
                    temp.SetappearPosition2(BodyTR.position);

                    // Stored so the packet carries the same random points that the local pups use.
                    lp_array[i] = BodyTR.position;
                }
                // After the loop each pup keeps only its stored appearPosition2, so the probe can
                // go.
                Object.Destroy(body);
                royalnew.royalgm.conn.pk_summon_lavapup(this.tr.position, (byte)this.summonNumber, lp_array, tempp1val, tempuid);
            }
            return;
        }

        // Offline path: damage is recorded only during a live attack, not during replay.
        if (GM.displayMode == DISPLAYMODE.ATTACK)
            recording_damage(power);
        if (this.hp <= 0)
        {
            this.hp = 0;
            this.alive = false;

            // Pups and the death splash happen only in ATTACK display mode; in other modes the
            // unit just disappears.
            if (GM.displayMode == DISPLAYMODE.ATTACK)
            {
                recording_dead();
                // attack(true) is the death blast, for example 100 damage within 1.5 units at
                // level 1.
                attack(true);
                int i;
                lavapup temp;
                float angle = 360f / summonNumber;
                GameObject body = new GameObject();
                Transform BodyTR = body.transform;


                for (i = 0; i < this.summonNumber; i++)
                {
                    BodyTR.parent = null;
                    // Pups come from the unit manager and get this unit's level, mode and position
                    // through GD.GenUnit. Each then gets a fly-out point from the probe, as in the
                    // royal branch.
                    temp = (lavapup)this.umanager.GetUnit(GEN_INX.LAVAPUP);
                    BodyTR.parent = temp.uanimation.body_anchor;
                    BodyTR.localPosition = new Vector3(0, 0, Random.Range(3.0f, 5.0f));
                    temp.uanimation.body_anchor.Rotate(new Vector3(0, angle * i, 0), Space.World);
                    GD.GenUnit(temp, this.lev, this.umode, this.tr.position);


                    // Clone status carries over to the pups.
                    if (clonemode)
                        temp.setclonemode();

                    temp.SetappearPosition2(BodyTR.position);

                    // Each pup gets a replay record. Offense pups are logged as summoned troops
                    // and others as defense troops, with the lavahound's position, its level and
                    // the current record time. The fly-out point is logged later by
                    // lavapup.Animation_appear.
                    GM.set_replay_gen_element(temp);
                    replay_gen_element r_gen = temp.rgen;
                    if (this.umode == UNIT_MODE.OFFENSE)
                        r_gen.kindofunit = KINDTROOP.OSUMMON_TROOP;
                    else
                        r_gen.kindofunit = KINDTROOP.DEFENSE_TROOP;
                    r_gen.ginx = GEN_INX.LAVAPUP;
                    r_gen.pos_x = this.tr.position.x;
                    r_gen.pos_z = this.tr.position.z;
                    r_gen.lev = this.lev;
                    r_gen.gentime = GM.getGentime_record();
                }
                Object.Destroy(body);
            }
            this.disappear();
        }
        // The HP bar takes a percentage: 1425 of 5700 gives 25.
        this.uanimation.SetHPLine(this.hp / this.maxhp * 100);
    }
	/// <summary>
	/// Plays a sound and deals deathpower as splash damage; the death flag is not read.
	/// </summary>
	public override void attack(bool death){
		this.audioMNG.Set_sound (SOUNDINX.U_healer);
        GD.splashdamage(deathpower, this.tr.position, splashround, this.umode, false);
    }

	/// <summary>
	/// Same timing as Animation_attack, without the replay branch and the aggro call. action_ani 1
	/// preloads half an interval, so with attackspeed 2.0 the first shot comes about 1.0 s later
	/// and each later one 2.0 s apart; the comparison is strict.
	/// </summary>
	public override void p2attack(){
		this.Animation_move ();
		switch (this.action_ani) {
		case 1:
			this.action_ani = 2;
			this.attackcktime = this.attackspeed*0.5f;
			break;
		case 2:
			this.attackcktime += Time.deltaTime;
			if(this.attackcktime > this.attackspeed){
				this.attackcktime = 0;
				this.tempv3 = this.target.tr.position;
				this.tempv3.y = this.y_coordinate;
				// The body turns toward the target with y flattened to the flight height, so it
				// does not tilt.
				this.body_anchor.LookAt (this.tempv3);	
				this.firepos = this.target.tr.position;
				this.bullet.Fire (this.tr.position,this.target);
				this.action_attack();
			}
			break;
		}
	}

	/// <summary>
	/// Levels 1 to 3 pick their own rows; 4 and any other value, including 0 or anything above 4,
	/// use the level 4 row. maxhp and the base values are copied after the switch. The bullet is
	/// then reinitialised with the new power, so this needs the bullet made in the constructor.
	/// </summary>
	public override void SetLev(int _lev){
		switch (_lev) {
		case 1:
			this.deathpower = 100;
			this.power = 20;
			this.hp = 5700;
			this.summonNumber = 8;
			break;
		case 2:
			this.deathpower = 150;
			this.power = 24;
			this.hp = 6200;
			this.summonNumber = 10;
			break;
		case 3:
			this.deathpower = 200;
			this.power = 28;
			this.hp = 6700;
			this.summonNumber = 12;
			break;
        case 4:
        default:
            this.deathpower = 250;
            this.power = 32;
            this.hp = 7200;
            this.summonNumber = 14;
            break;
		}
		this.maxhp = this.hp;
        this.base_maxhp = this.maxhp;
        this.lev = _lev;
		this.base_power = this.power;
		this.movementspeed = this.base_speed;
		this.uanimation.reset ();
		this.bullet.init (this.power,this.bullet_mv_speed);
	}

	/// <summary>
	/// In REPLAY display mode the shot goes to the stored point tv3 through Firereplay and
	/// action_attack is skipped. Otherwise offense units call GD.aggro on the target position
	/// before firing at the live target.
	/// </summary>
	public override void Animation_attack(){
		this.Animation_move ();
		switch (this.action_ani) {
		case 1:
			this.action_ani = 2;
			this.attackcktime = this.attackspeed*0.5f;
			break;
		case 2:
			this.attackcktime += Time.deltaTime;
			if(this.attackcktime > this.attackspeed){
				this.attackcktime = 0;
				this.tempv3 = this.target.tr.position;
				this.tempv3.y = this.y_coordinate;
				this.body_anchor.LookAt (this.tempv3);	
				if(GM.displayMode == DISPLAYMODE.REPLAY)
					this.bullet.Firereplay (this.tr.position,this.tv3);
				else{
					if(this.umode == UNIT_MODE.OFFENSE)
			    		GD.aggro (this.target.tr.position);
					this.firepos = this.target.tr.position;
				    this.bullet.Fire (this.tr.position,this.target);
					this.action_attack();
				}
			}
			break;
		}
	}
	/// <summary>
	/// Walks a four-frame strip: x goes 0, 0.25, 0.5, 0.75, then 1.0 is above 0.8 and wraps to 0,
	/// one step per move_animation_speed (0.12 s). animation_inx 1 only starts the clock and picks
	/// row 0.25.
	/// </summary>
	public override void Animation_move(){
		switch (this.animation_inx) {
		case 1:
			this.animation_time = Time.time;
			this.animation_inx = 2;
			this.tempv2.y = 0.25f;
            break;
		case 2:
			if(this.animation_time < Time.time){
				this.animation_time = Time.time + this.move_animation_speed;
				this.tempv2.x += 0.25f;
				if(this.tempv2.x > 0.8)
					this.tempv2.x = 0;
				this.mrenderer.material.mainTextureOffset = this.tempv2;
			}
			break;
		}
	}

    /// <summary>
    /// Clears target first. Offense units then drop one dmode level on any call whose level finds
    /// nothing. min_distance staying at 1000 is the "nothing found" signal, so only targets closer
    /// than 1000 count.
    /// </summary>
    public override void action_detect()
    {
        float d;
        float min_distance = 1000;
		this.target = null;
		int i;
		if (this.umode == UNIT_MODE.OFFENSE) {
		switch(this.dmode){
		case 1:
            for (i = 0; i < buildings.Count; i++) {
				if (!this.buildings [i].alive)
					continue;
                if (royalmode)
                {
                    // Royal mode takes any living building that belongs to the other player.
                    if (this.royal_p1 == this.buildings[i].royal_p1)
                        continue;
                }
                else
                {
                    // Outside royal mode only the four building indices GD.airdefense_Ginx to
                    // GD.airdefense_Ginx + 3 qualify, and hidden teslas are skipped.
                    if (this.buildings[i].master_Index < GD.airdefense_Ginx || this.buildings[i].master_Index > GD.airdefense_Ginx + 3)
                        continue;
                    if (GD.ck_hiddentesla(this.buildings[i].master_Index))
                        continue;
                }
				d = this.buildings [i].GetDistance (this.tr.position.x, this.tr.position.z);
				if (d < min_distance) {
					min_distance = d;
					this.target = this.buildings [i];
				}
			}
			// No air defense is left, so the unit drops to dmode 2 and the next call scans again.
			if (min_distance == 1000.0f) {	
				this.dmode = 2;
			} else {
				this.tempv3 = this.target.tr.position;
				this.tempv3.y = this.y_coordinate;
				this.body_anchor.LookAt (this.tempv3);
				this.attackcktime = 0;
                // In royal mode the move waits for the server: the state becomes WAIT_MOVE_RES and
                // a pk_move_sky request goes out.
                if (this.royalmode)
                {
                    this.ChangeMode(UNIT_ACT_STATE.WAIT_MOVE_RES);
                    royalnew.royalgm.conn.pk_move_sky(this);
                }
                else
                    this.ChangeMode(UNIT_ACT_STATE.MOVE);
			}
			break;
		case 2:
			for (i = 0; i < buildings.Count; i++) {
				if (!this.buildings [i].alive)
					continue;
				// Step 2 takes only buildings whose detect_mode equals this unit's, which the
				// constructor sets to DEFENSE.
				if(this.buildings [i].detect_mode != this.detect_mode)
					continue;
				if(GD.ck_hiddentesla(this.buildings [i].master_Index))
					continue;
				d = this.buildings [i].GetDistance (this.tr.position.x, this.tr.position.z);
				if (d < min_distance) {
					min_distance = d;
					this.target = this.buildings [i];
				}
			}
			if (min_distance == 1000.0f) {	
				this.dmode = 3;
			} else {
				this.ChangeMode(UNIT_ACT_STATE.MOVE);
			}
			break;
		case 3:
                for (i = 0; i < buildings.Count; i++)
                {
                    if (!this.buildings[i].alive)
                        continue;
                    if (GD.ck_hiddentesla(this.buildings[i].master_Index))
                        continue;
                    d = this.buildings[i].GetDistance(this.tr.position.x, this.tr.position.z);
                    if (d < min_distance)
                    {
                        min_distance = d;
                        this.target = this.buildings[i];
                    }
                }

                // Ground enemies compete with buildings on the same min_distance, so the nearest
                // of either wins.
                for (i = 0; i < enemies.Count; i++)
                {
                    if (!this.enemies[i].alive)
                        continue;
                    if (this.enemies[i].skyunit)
                        continue;
                    d = this.enemies[i].GetDistance(this.tr.position.x, this.tr.position.z);
                    if (d < min_distance)
                    {
                        min_distance = d;
                        this.target = this.enemies[i];
                    }
                }
                if (this.target != null)
                {
                    this.tempv3 = this.target.tr.position;
                    this.tempv3.y = this.y_coordinate;
                    this.body_anchor.LookAt(this.tempv3);
                    this.ChangeMode(UNIT_ACT_STATE.MOVE);
                }
                else
                {
					// dmode 4 matches no case, so later calls only clear target.
					this.dmode = 4;
				}
			break;
		}
		} else if (!this.detect_sky_defense (true)) {
            if (poison_state)
            {
                ChangeMode(UNIT_ACT_STATE.POISON);
            }
            else
            {
				ChangeMode(UNIT_ACT_STATE.WAIT);
			}
		}
	}

	public override int GetHouseNUmber(){
		return 30;
	}
}

/// <summary>
/// Small flying unit spawned by lavahound. It starts at appearPosition1, the spawn point, glides to
/// appearPosition2 during APPEAR, and then detects targets and shoots.
/// </summary>
public class lavapup : sky{
    private Vector3 appearPosition1;
    private Vector3 appearPosition2;
    private bullet_archer bullet;
	private float bullet_mv_speed;
	private float attacktime;
	public lavapup()
	{
		this.master_Index = (int)GEN_INX.LAVAPUP;
		this.attackAround = 2.0f;
        this.movementspeed = 4.0f;
        this.base_speed = 4.0f;
        this.base_attackspeed = 1.0f;
        this.movingObject = true;
        this.move_animation_speed = 0.12f;
        unitinit("lavapup");
		GameObject ob = (GameObject )GameObject.Instantiate (Resources.Load ("bullet_pup", typeof(GameObject)));
		bullet = ob.GetComponent<bullet_archer> ();
		bullet_mv_speed = 4.0f;
	}

	public override int GetHouseNUmber() {
		return 2;}
	/// <summary>
	/// Damage is ignored during APPEAR, so a pup cannot be hit mid fly-out. In royal mode only the
	/// room master destroys and reports the pup; other clients leave it alive with hp 0.
	/// </summary>
	public override void damage(float power)
	{
        if (this.tome_state)
            return;
        if (this.hp == 0)
            return;
		if (this.us == UNIT_ACT_STATE.APPEAR)
			return;
		this.hp -= power;
		if (GM.displayMode == DISPLAYMODE.ATTACK)
			recording_damage(power);
		if (this.hp <= 0)
		{
			this.hp = 0;
            if (this.royalmode)
            {
                if (royalnew.royalgm.conn.room_master)
                {
                    this.rpc_destroy();
                    royalnew.royalgm.conn.pk_die(this.royalid);
                }
            }
            else
            {
                if (GM.displayMode == DISPLAYMODE.ATTACK)
                    recording_dead();
                this.alive = false;
                this.disappear();
            }
		}
		this.uanimation.SetHPLine (this.hp / this.maxhp * 100);
	}

	/// <summary>
	/// When a pup leaves APPEAR while a replay plays, an ACTIVE_APPEAR element with appearPosition2
	/// and the current record time is added to its rgen before the base class changes state.
	/// </summary>
	public override void ChangeMode (UNIT_ACT_STATE _us)
	{
		if (this.us == UNIT_ACT_STATE.APPEAR && GM.displayMode == DISPLAYMODE.REPLAY) {
				replay_active_element ac = GM.rep.get_act_element ();
				ac.endtime = GM.getGentime_record ();
				ac.d_x = this.appearPosition2.x;
				ac.d_z = this.appearPosition2.z;
				ac.replaymode = REPLAYMODE.ACTIVE_APPEAR;
				this.rgen.r_active.Add (ac);
		}
		base.ChangeMode (_us);
	}

	public override void SetRagePower_bullet()
	{
		bullet.SetPower (this.power);
	}

	public override bool Donotattacksky(){
		return false;
	}
	public override void ON_event_attack_stop ()
	{
		this.replay_action_ani = 0;
		this.tempv2.x = 0;
		this.tempv2.y = 0;
		this.mrenderer.material.mainTextureOffset = this.tempv2;
	}
	public override void ON_replay_appear ()
	{
		this.Animation_appear();
	}
    /// <summary>
    /// Flight height is 0.7, and the start point is kept as appearPosition1. In ATTACK display mode
    /// the pup begins the APPEAR fly-out; in any other mode it enters NOTHING.
    /// </summary>
    public override void StartUnit(Vector3 startPosition)
    {
        this.targeteffectOn = true;
        this.y_coordinate = 0.7f;
        startPosition.y = this.y_coordinate;
        this.tr.position = startPosition;
        this.appearPosition1 = startPosition;
		this.attacktime = 0;
		this.attackspeed = this.base_attackspeed;
		this.replay_action_ani = 0;
        this.sweep = false;
        if (GM.displayMode == DISPLAYMODE.ATTACK)
            this.ChangeMode(UNIT_ACT_STATE.APPEAR);
        else
            this.ChangeMode(UNIT_ACT_STATE.NOTHING);
    }

	/// <summary>
	/// Flattens the fly-out point to the current y_coordinate, which StartUnit sets to 0.7.
	/// </summary>
	public void SetappearPosition2(Vector3 ap2)
	{
        ap2.y = this.y_coordinate;
        this.appearPosition2 = ap2;
    }
	
	/// <summary>
	/// Stats ignore the level: 35 power and 50 hp at every level, and only lev is stored.
	/// </summary>
	public override void SetLev(int _lev){
		this.power = 35;
		this.hp = 50;
		this.maxhp = this.hp;
        this.base_maxhp = this.maxhp;
        this.uanimation.reset ();
		this.lev = _lev;
		this.base_power = this.power;
		this.movementspeed = this.base_speed;
		this.bullet.init (this.power,this.bullet_mv_speed);
	}

    /// <summary>
    /// Timed fly-out of about one second. animation_time runs from 0, frames switch at 0.25, 0.5
    /// and 0.75 s, and case 5 ends the fly-out after 1.0 s. On every frame from the reset onward,
    /// tr.position is lerped toward appearPosition2 by animation_time. At 0.5 s that covers half
    /// the remaining gap, and from 1.0 s the clamp in Lerp holds the pup exactly on the point.
    /// </summary>
    public override void Animation_appear()
    {
        switch (this.animation_inx)
        {
            case 0:
            case 1:
                this.animation_time = 0;
                this.animation_inx = 2;
                this.tempv2.x = 0;
                this.tempv2.y = 0;
                this.mrenderer.material.mainTextureOffset = this.tempv2;
                // In replay the destination comes from the current replay clip instead of the
                // value set at spawn.
                if (GM.displayMode == DISPLAYMODE.REPLAY)
                {
                    this.tv3.x = this.current_replay_clip.d_x;
                    this.tv3.z = this.current_replay_clip.d_z;
                    this.tv3.y = this.y_coordinate;
                    this.appearPosition2 = this.tv3;
                }
                break;
            case 2:
                this.animation_time += Time.deltaTime;
                if (this.animation_time > 0.25f)
                {
                    this.tempv2.x = 0.25f;
                    this.mrenderer.material.mainTextureOffset = this.tempv2;
                    this.animation_inx = 3;
                }
                break;
            case 3:
                this.animation_time += Time.deltaTime;
                if (this.animation_time > 0.5f)
                {
                    this.tempv2.x = 0.5f;
                    this.mrenderer.material.mainTextureOffset = this.tempv2;
                    this.animation_inx = 4;
                }
                break;
            case 4:
                this.animation_time += Time.deltaTime;
                if (this.animation_time > 0.75f)
                {
                    this.tempv2.x = 0.75f;
                    this.mrenderer.material.mainTextureOffset = this.tempv2;
                    this.animation_inx = 5;
                }
                break;
            case 5:
                this.animation_time += Time.deltaTime;
                if (this.animation_time > 1.0f)
                {
                    // Offline in ATTACK mode, the reached point is logged as ACTIVE_APPEAR and
                    // detection starts. In other display modes this method changes no state, and
                    // the pup stays on appearPosition2. In royal mode only the room master moves
                    // on to DETECT; other clients go to NOTHING.
                    if (!this.royalmode)
                    {
                        if (GM.displayMode == DISPLAYMODE.ATTACK)
                        {
                            replay_active_element ac = new replay_active_element();
                            ac.d_x = this.tr.position.x;
                            ac.d_z = this.tr.position.z;
                            ac.endtime = GM.getGentime_record();
                            ac.replaymode = REPLAYMODE.ACTIVE_APPEAR;
                            this.rgen.r_active.Add(ac);
                            this.ChangeMode(UNIT_ACT_STATE.DETECT);
                        }
                    }
                    else
                    {
                        if (royalnew.royalgm.conn.room_master)
                            this.ChangeMode(UNIT_ACT_STATE.DETECT);
                        else
                            this.ChangeMode(UNIT_ACT_STATE.NOTHING);
                    }
                }
                break;
        }
        // Also true on the reset frame, where animation_time is 0 and the lerp leaves the position
        // unchanged.
        if (this.animation_inx > 1)
        {
            this.tr.position = Vector3.Lerp(this.tr.position, this.appearPosition2, this.animation_time);
        }
    }
    /// <summary>
    /// Same four-frame cycle as lavahound's, on row 0 and timed by sky_move_anitime.
    /// </summary>
    public override void Animation_move()
    {
        switch (this.animation_inx)
        {
            case 1:
                this.sky_move_anitime = Time.time;
                this.animation_inx = 2;
                this.tempv2.y = 0;
                break;
            case 2:
                if (this.sky_move_anitime < Time.time)
                {
                    this.sky_move_anitime = Time.time + this.move_animation_speed;
                    this.tempv2.x += 0.25f;
                    if (this.tempv2.x > 0.8)
                        this.tempv2.x = 0;
                    this.mrenderer.material.mainTextureOffset = this.tempv2;
                }
                break;
        }
    }
    /// <summary>
    /// Fires once attacktime passes attackspeed (base 1.0 s), so the first shot waits a full
    /// interval; there is no half-interval preload here.
    /// </summary>
    public override void p2attack()
    {
		this.Animation_move ();
		this.attacktime += Time.deltaTime;
		if (this.attacktime > this.attackspeed) {
				this.tempv3 = this.target.tr.position;
			this.tempv3.y = this.y_coordinate;
				this.body_anchor.LookAt (this.tempv3);	
				this.firepos = this.target.tr.position;
				this.audioMNG.Set_sound (SOUNDINX.U_minion);
				this.bullet.Fire (this.tr.position,this.target);
		    this.action_attack ();
		    this.attacktime = 0;
		}
	}
	public override void Animation_attack(){
		this.Animation_move ();
		this.attacktime += Time.deltaTime;
		if (this.attacktime > this.attackspeed) {
			this.tempv3 = this.target.tr.position;
			this.tempv3.y = this.y_coordinate;
			this.body_anchor.LookAt (this.tempv3);	
			// Replay shots go to tv3 and skip action_attack. Live shots call GD.aggro for offense
			// units, play the sound and fire at the target.
			if (GM.displayMode == DISPLAYMODE.REPLAY)
				this.bullet.Firereplay (this.tr.position, this.tv3);
			else {
				if (this.umode == UNIT_MODE.OFFENSE)
					GD.aggro (this.target.tr.position);
				this.firepos = this.target.tr.position;
				this.audioMNG.Set_sound (SOUNDINX.U_minion);
				this.bullet.Fire (this.tr.position, this.target);
				this.action_attack ();
			}
			this.attacktime = 0;
		}
   }
}

/// <summary>
/// Flying support unit. It scores clusters of its own ground troops with GetHnumber, flies within
/// attackAround (5.0) of the best one and launches its bullet, set up through init_set_heal, at it.
/// </summary>
public class healer:sky {
    /// <summary>
    /// The unit's own side, assigned in StartUnit; detection, waiting and scoring read it, so they
    /// need StartUnit to have run.
    /// </summary>
    List<unit> myArmy;
    List<unit> closearmy;
    /// <summary>
    /// Time at which waitmode rescans, one second after a failed scan.
    /// </summary>
    private float lasttime;
    private float splashround;
    private bullet_wizard bullet;
	private float bullet_mv_speed;
	public healer(){
        this.master_Index = (int)GEN_INX.HEALER;
        this.splashround = 2.0f;
        this.attackAround = 5.0f;
        this.base_speed = 2.0f;
        this.base_attackspeed = 1.0f;
        this.movingObject = true;
        this.move_animation_speed = 0.15f;
        unitinit("healer");
		GameObject ob = (GameObject )GameObject.Instantiate (Resources.Load ("bullet_wizard", typeof(GameObject)));
		bullet = ob.GetComponent<bullet_wizard> ();
		bullet_mv_speed = 12.5f;
	}
	public override void setaggro(){
		return;
	}
	public override void SetRagePower_bullet(){
		bullet.SetPower (this.power);
	}
	public override int GetHouseNUmber(){
		return 14;
	}
	/// <summary>
	/// Returns false on any call that switched state and true while still flying. A dead target is
	/// dropped unless it is the archer queen while GD.ACRoyalCloak is set; in that case the healer
	/// keeps following it.
	/// </summary>
	public override bool action_move(){
		if(this.target == null) { ChangeMode (UNIT_ACT_STATE.DETECT); return false;}
		if (!this.target.alive) {
			if(this.target.master_Index != (int)GEN_INX.ARCHERQUEEN || !GD.ACRoyalCloak){
				this.ChangeMode (UNIT_ACT_STATE.DETECT);
				this.target = null;
				return false;
			}
		}
		switch (this.action_ani) {
		case 1:
			this.tempv3 = this.target.tr.position;
			this.tempv3.y = this.y_coordinate;
			this.body_anchor.LookAt (this.tempv3);
			// Moves straight toward the target at movementspeed per second. It then measures
			// distance with its own y set to the target's, so flight height does not count toward
			// the 5.0 range.
			this.tr.Translate (body_anchor.forward * this.movementspeed * Time.deltaTime, Space.World);
			this.tempv3 = this.tr.position;
			this.tempv3.y = this.target.tr.position.y;
			if (this.target.GetDistance (this.tempv3) <= this.attackAround) {
				this.ChangeMode (UNIT_ACT_STATE.ATTACK);
				return false;
			}
			break;
		// Other action_ani values leave the unit in place.
		case 2:
		case 3:
		case 4:
						break;
			
		}

		return true;
	}
	public override void StartUnit(Vector3 startPosition){
		this.replay_action_ani = 0;
        this.targeteffectOn = false;
        this.y_coordinate = 0.6f;
        startPosition.y = this.y_coordinate;
        // myArmy is the healer's own side: GD.offense_army for offense units, GD.defense_army
        // for defense units.
        if (this.umode == UNIT_MODE.OFFENSE)
            myArmy = GD.offense_army;
        else
			myArmy = GD.defense_army;
        this.tr.position = startPosition;
        // Attack cycle of 0.7 s, read by Animation_attack case 6.
        this.attackspeed = 0.7f;
        this.ChangeMode(UNIT_ACT_STATE.DETECT);
        this.sweep = false;
    }

	/// <summary>
	/// Levels 1 to 4 pick their own rows; 5 and any other value use the level 5 row. power goes to
	/// the bullet through init_set_heal, together with speed 12.5, radius 2.0 and the unit's side.
	/// </summary>
	public override void SetLev(int _lev){
		switch (_lev) {
		case 1:
			this.power = 24.5f;
			this.hp = 500;
			break;
		case 2:
			this.power = 29.4f;
			this.hp = 600;
			break;
		case 3:
			this.power = 38.5f;
			this.hp = 840;
			break;
		case 4:
			this.power = 49.7f;
			this.hp = 1176;
			break;
		case 5:
		default:
			this.power = 63.0f;
			this.hp = 1500;
			break;
		}
		this.maxhp = this.hp;
        this.base_maxhp = this.maxhp;
        this.uanimation.reset ();
		this.lev = _lev;
		this.base_power = this.power;
		this.movementspeed = this.base_speed;
		this.bullet.init_set_heal (this.power,this.bullet_mv_speed,this.splashround,this.umode);
	}

	/// <summary>
	/// True when at least one living ground ally exists; this scans the unit's own army, not
	/// enemies.
	/// </summary>
	public override bool detect_poison(){
		if (this.myArmy.Count > 0) {
			for (int i = 0; i < this.myArmy.Count; i++) {
				if (!this.myArmy [i].alive)
					continue;
				if (this.myArmy [i].skyunit)
					continue;
                return true;
            }
		}
		return false;
	}
	/// <summary>
	/// Two passes. action_ani 1 weighs only allies within 20 units; if none scores above -1, it
	/// switches to action_ani 2 for the next call. That pass weighs allies at any distance and
	/// otherwise settles in WAIT or POISON. Ties keep the earliest ally because the comparison is
	/// strict.
	/// </summary>
	public override void action_detect()
    {
		switch (this.action_ani) {
        case 1:
            int min_Index = -1;
            int temp_Index;
            for (int i = 0; i < this.myArmy.Count; i++) {
				if (this.myArmy [i].skyunit || dropped(this.myArmy [i]))
					continue;
                if (this.myArmy[i].GetDistance(this.tr.position) > 20.0f)
                    continue;
                temp_Index = this.GetHnumber(this.myArmy[i]);
				if (min_Index < temp_Index) {
					this.target = this.myArmy [i];
						min_Index = temp_Index;
					}
				}
			if (min_Index > -1) {
					this.tempv3 = this.target.tr.position;
					this.tempv3.y = this.y_coordinate;
					this.body_anchor.LookAt (this.tempv3);
					this.ChangeMode (UNIT_ACT_STATE.MOVE);
				} else {
					this.action_ani = 2;
				}
		    break;
		case 2:
			min_Index = -1;
            for (int i = 0; i < this.myArmy.Count; i++)
            {
                if (this.myArmy[i].skyunit || dropped(this.myArmy[i]))
                    continue;
				temp_Index = this.GetHnumber(this.myArmy[i]);
				if (min_Index < temp_Index)
                {
					this.target = this.myArmy[i];
					min_Index = temp_Index;
				}
			}
			if (min_Index > -1) {
					this.tempv3 = this.target.tr.position;
					this.tempv3.y = this.y_coordinate;
					this.body_anchor.LookAt (this.tempv3);
					this.ChangeMode (UNIT_ACT_STATE.MOVE);
				} else {
                    if (poison_state)
                    {
                        ChangeMode(UNIT_ACT_STATE.POISON);
                    }
                    else
                    {
                        ChangeMode(UNIT_ACT_STATE.WAIT);
                    }
				}
			break;
		}
	}
	/// <summary>
	/// While waiting, the healer rescans all ground allies. A failed scan starts a one-second pause
	/// in action_ani 2 before the next scan, during which the unit may switch to POISON if it sits
	/// in a poison area.
	/// </summary>
	public override void waitmode()
	{
		switch (this.action_ani) {
		case 1:
			int min_Index = -1;
			int temp_Index;
            for (int i = 0; i < this.myArmy.Count; i++)
            {
                if (this.myArmy[i].skyunit || dropped(this.myArmy[i]))
                    continue;
                temp_Index = this.GetHnumber(this.myArmy[i]);
				if (min_Index < temp_Index) {
					this.target = this.myArmy [i];
					min_Index = temp_Index;
				}
			}
			if (min_Index > -1) {
					this.tempv3 = this.target.tr.position;
					this.tempv3.y = this.y_coordinate;
					this.body_anchor.LookAt (this.tempv3);
					this.ChangeMode (UNIT_ACT_STATE.MOVE);
				} else {
					this.action_ani = 2;
					this.lasttime = Time.time + 1;
				}
			break;
		case 2:
                if(this.poison_state && this.check_in_area_poison(this.tr.position))
                {
                    ChangeMode(UNIT_ACT_STATE.POISON);
                }
		    if (Time.time > this.lasttime)
			    this.action_ani = 1;
			break;
		}
	}
	/// <summary>
	/// Scores a candidate by summing GetHouseNUmber over every ground ally within 2.0 units of it,
	/// the candidate itself included, and adds 30 when any of them is below maxhp. A sum of 0 or 1
	/// gives -1, so a lone ally of housing 1 is never chosen. Example: allies of housing 5 and 1 in
	/// range, one of them hurt, give 6 + 30 = 36.
	/// </summary>
	private int GetHnumber(unit target){
		int houseNumber = 0;
		// Dead entries are skipped, as action_move drops them (a cloaked queen aside).
		bool wounded = false;
		for (int i = 0; i < this.myArmy.Count; i++) {
			if (this.myArmy [i].skyunit || dropped(this.myArmy [i]))
				continue;
            if (this.myArmy [i].GetDistance(target.tr.position) <= 2.0f) {
				if(!wounded && this.myArmy[i].hp < this.myArmy[i].maxhp)
					wounded = true;
				houseNumber += this.myArmy [i].GetHouseNUmber ();
			}
		}
		if (houseNumber <= 1)
			return -1;
		if (wounded)
			houseNumber += 30;
		return houseNumber;
	}
	public override void action_attack()
    {
    }
	/// <summary>
	/// A dead ally that action_move and myattack_check drop: any but a cloaked queen.
	/// </summary>
	private bool dropped(unit u){
		return !u.alive && (u.master_Index != (int)GEN_INX.ARCHERQUEEN || !GD.ACRoyalCloak);
	}
	/// <summary>
	/// Drops a dead target (a cloaked queen aside) back to DETECT, and returns to MOVE when the
	/// target has moved beyond attackAround.
	/// </summary>
	private void myattack_check(){
        if (!this.target.alive)
        {
            if (this.target.master_Index != (int)GEN_INX.ARCHERQUEEN || !GD.ACRoyalCloak)
            {
                this.ChangeMode(UNIT_ACT_STATE.DETECT);
                this.target = null;
                return;
            }
        }
		if (this.target.GetDistance (this.tr.position) > this.attackAround) {
			this.ChangeMode (UNIT_ACT_STATE.MOVE);
		}
	}
	/// <summary>
	/// animation_inx 1 aims, primes animation_time to 0.35 and jumps straight to case 5, so with
	/// attackspeed 0.7 the first shot leaves about 0.35 s later. After each shot the timer restarts
	/// at 0 and passes through case 2 (frame 0.25 after 0.3 s), case 5 (frame 0.5 after 0.525 s)
	/// and case 6, so later shots come about every 0.7 s.
	/// </summary>
	public override void Animation_attack ()
	{
        switch (this.animation_inx)
        {
            case 1:
                this.tempv3 = this.target.tr.position;
                this.tempv3.y = this.y_coordinate;
                this.body_anchor.LookAt(this.tempv3);
                this.animation_time = 0.35f;
                this.animation_inx = 5;
                this.tempv2.x = 0;
                this.tempv2.y = 0.5f;
                this.mrenderer.material.mainTextureOffset = this.tempv2;
                break;
            case 2:
                // Range and liveness are rechecked only between shots and only in ATTACK mode.
                if (GM.displayMode == DISPLAYMODE.ATTACK)
                {
                    this.myattack_check();
                }
                this.animation_time += Time.deltaTime;
                if (this.animation_time > 0.3f)
                {
                    this.tempv2.x = 0.25f;
                    this.mrenderer.material.mainTextureOffset = this.tempv2;
                    this.animation_inx = 5;
                }
                break;
            case 5:
                this.animation_time += Time.deltaTime;
                if (this.animation_time > 0.525f)
                {
                    this.tempv2.x = 0.5f;
                    this.mrenderer.material.mainTextureOffset = this.tempv2;
                    this.animation_inx = 6;
                }
                break;
            case 6:
                this.animation_time += Time.deltaTime;
                if (this.animation_time > this.attackspeed)
                {
                    this.tempv3 = this.target.tr.position;
                    this.tempv3.y = this.y_coordinate;
                    this.body_anchor.LookAt(this.tempv3);
                    this.audioMNG.Set_sound(SOUNDINX.U_healer);

                    if (GM.displayMode == DISPLAYMODE.REPLAY)
                    {
                        // Replay shots fly to the stored point tv3; live shots follow the target.
                        this.bullet.Fireball_replay(this.tr.position, this.tv3);
                    }
                    else {
                        this.firepos = this.target.tr.position;
                        this.bullet.Fireball(this.tr.position, this.target);
                    }
                    this.tempv2.x = 0.75f;
                    this.mrenderer.material.mainTextureOffset = this.tempv2;
                    this.animation_time = 0;
                    this.animation_inx = 2;
                }
                break;
        }
    }
	/// <summary>
	/// Same four-frame cycle as the other units, on row 0.75 of the sheet.
	/// </summary>
	public override void Animation_move ()
	{
        switch (this.animation_inx)
        {
            case 1:
                this.sky_move_anitime = Time.time;
                this.animation_inx = 2;
                this.tempv2.y = 0.75f;
                break;
            case 2:
                if (this.sky_move_anitime < Time.time)
                {
                    this.sky_move_anitime = Time.time + this.move_animation_speed;
                    this.tempv2.x += 0.25f;
                    if (this.tempv2.x > 0.8)
                        this.tempv2.x = 0;
                    this.mrenderer.material.mainTextureOffset = this.tempv2;
                }
                break;
        }
    }
}
