/*
 * Runs a ranged hero unit on top of earth, firing one bullet_archer object that is loaded once in
 * the constructor. In offense mode movement and targeting go through the base class. In defense
 * mode action_detect runs its own state machine: it chases offense troops near a centre point and
 * otherwise walks between eight patrol points set by setDefenseHero. RoyalCloak heals her, makes
 * her translucent and sets alive false; nupdate then spawns one archer per call until summonnumber
 * runs out and ends the cloak at ck_time. SetLev fills the stats that this ability reads, so it
 * has to run first.
 */
using UnityEngine;

public class archerqueen : earth {
    /// <summary>
    /// The astar helper gets the attack range of 5, and turncoord is sized for the eight patrol
    /// points that setDefenseHero fills.
    /// </summary>
    public archerqueen(UnitManager _umanager) {
        umanager = _umanager;
        attackAround = 5.0f;
        base_speed = 3;
        base_attackspeed = 0.75f;
        mystar = new astar();
        mystar.SetEnvironment(this, attackAround);
        movingObject = true;
        move_animation_speed = 0.2f;
        unitinit("archerqueen");
        master_Index = (int)GEN_INX.ARCHERQUEEN;

        invisiableColor = preColor;

        // One bullet instance is created per queen and reused for every shot; SetLev initialises
        // it and attack fires it.
        var hg = (GameObject)GameObject.Instantiate(Resources.Load("bullet_xbow", typeof(GameObject)));
        bullet = hg.GetComponent<bullet_archer>();
        bullet_mv_speed = 11.0f;
        turncoord = new Vector3[8];
    }
    /// <summary>
    /// Damage per level, indexed by lev-1, so valid levels are 1 to 45. SetLev scales it by 0.75:
    /// level 1 gives 160*0.75 = 120 and level 45 gives 474*0.75 = 355.5.
    /// </summary>
    int[] dps = new int[] { 160,  164,  168,  172,  176,  181,  185,  190,  194,  199,  204,  209,  215,  220,  226,  231,  237,  243,  249,  255,  262,  268,  275,  282,  289,  296,  304,  311,  319,  327,  335,  344,  352,  361,  370,  379,  389,  398,  408,  419,  429,  440,  451,  462,  474 };
    /// <summary>
    /// Hit points per level, indexed by lev-1 (levels 1 to 45). For example, level 10 starts with
    /// 874 hp, which is also its maxhp.
    /// </summary>
    int[] hps = new int[] { 725,  740,  755,  771,  787,  804,  821,  838,  856,  874,  892,  911,  930,  949,  969,  990,  1010, 1032, 1053, 1076, 1098, 1121, 1145, 1169, 1193, 1218, 1244, 1270, 1297, 1324, 1352, 1380, 1409, 1439, 1469, 1500, 1532, 1564, 1597, 1630, 1664, 1699, 1735, 1771, 1809 };
    /// <summary>
    /// Indexed by lev/8 with integer division, so levels 8 to 15 share entry 1. At level 16:
    /// 416*0.75 = 312, and adding power 231*0.75 = 173.25 gives s_power = 485.25.
    /// </summary>
    int[] S_powers = new int[] { 300, 355, 416, 483, 557, 638, 725, 819, 920 };
    /// <summary>
    /// Cloak heal amount, indexed by (lev/5)-1. Levels 5 to 9 use 150, level 12 uses 175, and level
    /// 45 uses entry 8, which is 350.
    /// </summary>
    int[] healreCovery =new int[] { 150, 175, 200, 225, 250, 275, 300, 325, 350 };

    /// <summary>
    /// s_time is the cloak duration from GetabilityTime; SetLev sets both of these fields.
    /// </summary>
    float s_power;
    float s_time;

    /// <summary>
    /// The Time.time deadline at which nupdate ends the cloak.
    /// </summary>
    float ck_time;
    /// <summary>
    /// Archers still to spawn during the cloak. Only SetLev refills it, and nupdate decrements it
    /// once per call while SUPER is set.
    /// </summary>
    int summonnumber = 0;
    bool SUPER;

    float maxx;
    float minx;
    float maxy;
    float miny;

    float bullet_mv_speed;
    UnitManager umanager;

    /// <summary>
    /// Level given to summoned archers. SetLev resets it to 5, so SetArcherLevel only takes effect
    /// if it is called after SetLev.
    /// </summary>
    int archerlev;
    Color invisiableColor;
    bullet_archer bullet;

    /// <summary>
    /// Becomes true once the cloak has been used. damage reads it to decide whether the queen's
    /// slot in dbarmanager still needs zeroing on death.
    /// </summary>
    public bool super_done = false;
    public int dbar_index;

    /// <summary>
    /// Picks which army the astar helper treats as enemies. Defenders always jump walls and
    /// attackers do not.
    /// </summary>
    public override void SetUnitMode(UNIT_MODE um) {
        umode = um;
        if (umode == UNIT_MODE.OFFENSE) {
            mystar.enemylist = GD.defense_army;
            alwaysjump = false;
        } else {
            mystar.enemylist = GD.offense_army;
            alwaysjump = true;
        }
        randomf = 0.0f;
    }

    public override bool Donotattacksky() {
        return false;
    }

    /// <summary>
    /// Replays the recorded cloak start without a timer, sound or hiding flag, at alpha 0.5 instead
    /// of 0.2. It also blacks out the queen's dbar slot directly.
    /// </summary>
    public override void ON_event_partially(REPLAYMODE rpm) {
        base.ON_event_partially(rpm);
        switch (rpm) {
            case REPLAYMODE.EVENT_ABILITY_QUEEN_START:
                SUPER = true;
                super_done = true;
                // Adds the same level-based heal as RoyalCloak, clamped so hp never goes above
                // maxhp.
                hp += healreCovery[(lev / 5) - 1];
                if (hp > maxhp) hp = maxhp;
                uanimation.SetHPLine(hp / maxhp * 100);

                preColor.a = 0.5f;
                mrenderer.material.color = preColor;

                GD.ACRoyalCloak = true;

                alive = false;
                GM.dbarmanager.Balck(dbar_index);
            break;
            case REPLAYMODE.EVENT_ABILITY_QUEEN_END:
                releaseRoyalCloak();
            break;
        }
    }

    /// <summary>
    /// Fixed weight of 25 that grandwarden's GetHnumber adds when it scores troop clusters.
    /// </summary>
    public override int GetHouseNUmber() {
        return 25;
    }

    /// <summary>
    /// Hits are ignored while tome_state is set or once hp is already 0, so a dead queen is only
    /// processed once. The HP bar is refreshed after every hit that is not ignored.
    /// </summary>
    public override void damage(float power) {
        if (tome_state) return;
        if (hp == 0) return;
        hp -= power;
        if (GM.displayMode == DISPLAYMODE.ATTACK) recording_damage(power);
        
        if (hp <= 0) {
            hp = 0;
            alive = false;
            disappear();
            if (GM.displayMode == DISPLAYMODE.ATTACK) recording_dead();

            if (umode == UNIT_MODE.OFFENSE) {
                GD.ACRoyalCloak = false;
                GD.offense_archerqueen = null;
                // If the ability was never used, her slot is set to 0 and blacked out; if it was
                // used, this step is skipped.
                if (super_done == false) {
                    GM.dbarmanager.SetNumber(dbar_index, 0);
                    GM.dbarmanager.Balck(dbar_index);
                }
            }
        }
        uanimation.SetHPLine(hp / maxhp * 100);
    }
    /// <summary>
    /// Sends the current power to the bullet again, since SetLev only passes power to it at init.
    /// </summary>
    public override void SetRagePower_bullet() {
        bullet.SetPower(power);
    }

    /// <summary>
    /// A wall target is used when the wall flag is set, and the unit target otherwise. In offense,
    /// GD.aggro is given target's position.
    /// </summary>
    public override void attack(bool wall) {
        OBJs _target;
        if (wall) _target = target_wall; else _target = target;
        firepos = _target.tr.position;
        audioMNG.Set_sound(SOUNDINX.A_archer);
        if (umode == UNIT_MODE.OFFENSE) GD.aggro(target.tr.position);
        bullet.Fire(tr.position, _target);
    }
    /// <summary>
    /// Picks the nearest living offense troop within 10 units of the patrol centre (not of her own
    /// position). The comparison is strict, so on a tie the first troop in the list wins. target is
    /// cleared first.
    /// </summary>
    bool detect_sub() {
        float maxxf = 10;
        target = null;

        for (int i = 0; i < GD.offense_army.Count; i++) {
            if (GD.offense_army[i].alive == false) continue;
            float xx = GD.offense_army[i].GetDistance(turn_center_pos);
            if (maxxf > xx) {
                target = GD.offense_army[i];
                maxxf = xx;
            }
        }
        // A found target only counts if a path to it exists. Without a path the method returns
        // false, but target stays set.
        if (target != null && mystar.DetectPath(tr.position, target.tr.position, true)) {
            ChangeMode(UNIT_ACT_STATE.MOVE);
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Defense states: 1 clears the path; 2 looks for an enemy or takes the next path node; 3 walks
    /// that node; 10 waits before pathing to the next patrol point. Offense falls through to the
    /// base class.
    /// </summary>
    public override void action_detect() {
        if (umode == UNIT_MODE.DEFENSE) {
            switch (action_ani) {
                case 1:
                    mystar.releasePathnode();
                    action_ani = 2;
                break;
                case 2:  // 추적 2
                    if(detect_sub()) return;
                    // An empty path means the current leg is done, so she waits 0.5 to 1.5 seconds
                    // in state 10 before the next patrol point.
                    if (mystar.pathNode.Count < 1) {
                        action_ani = 10;
                        wtime = Time.time + Random.Range(0.5f, 1.5f);
                    } else {
                        // If the next step is blocked by a wall, the jump animation starts; it is
                        // turned off again on arrival in state 3.
                        ckwall = (wall)mystar.Isblocked();
                        if (ckwall != null) jumpAnimation(true);
                        
                        destination_node = mystar.decountPathnode();
                        destination_node.y = y_coordinate;
                        body_anchor.LookAt(destination_node);
                        sp = tr.position;
                        action_ani = 3;
                        ckstime = 0;
                    }
                break;
                case 3:
                    Animation_move();
                    if( Vector3.Distance(destination_node, tr.position) < 0.2f ) {
                        action_ani = 2;
                        recording_move();
                        if(jump_animation) jumpAnimation(false);
                    } else {
                        ckstime += Time.deltaTime;
                        // The lerp fraction grows by movementspeed per second, so every node takes
                        // the same time whatever its distance. At base_speed 3 that is about 0.33
                        // s per node. Lerp clamps at 1, which keeps her on the node until the
                        // 0.2-unit check passes.
                        tr.position = Vector3.Lerp(sp, destination_node, ckstime * movementspeed);
                    }
                break;
                case 10:
                    if (wtime < Time.time) {
                        recording_wait();
                        mystar.DetectPath(tr.position, turncoord[turn_direction], true);
                        action_ani = 2;
                        // Patrol points are visited in order 0 to 7 and then wrap back to 0.
                        turn_direction++;
                        if (turn_direction > 7) turn_direction = 0;
                    }
                break;
            }
        } else {
            base.action_detect();
        }
    }

    /// <summary>
    /// Sets the patrol centre at unit height and fills the eight patrol points at 1.5 units from it
    /// through GD.getposcoord. It must run before defense detection, because detect_sub measures
    /// from turn_center_pos and state 10 reads turncoord.
    /// </summary>
    public void setDefenseHero(Vector3 centerpos) {
        centerpos.y = y_coordinate;
        turn_center_pos = centerpos;
        turn_direction = 0;
        mystar.releasePathnode();
        turncoord[0] = GD.getposcoord(turn_center_pos, false, -1.5f, true);
        turncoord[1] = GD.getposcoord(turn_center_pos, false, 1.5f, true);
        turncoord[2] = GD.getposcoord(turn_center_pos, true, 1.5f, true);
        turncoord[3] = GD.getposcoord(turn_center_pos, true, -1.5f, true);
        turncoord[4] = GD.getposcoord(turn_center_pos, false, 1.5f, false);
        turncoord[5] = GD.getposcoord(turn_center_pos, false, -1.5f, false);
        turncoord[6] = GD.getposcoord(turn_center_pos, true, -1.5f, false);
        turncoord[7] = GD.getposcoord(turn_center_pos, true, 1.5f, false);
    }
    /// <summary>
    /// Uses integer division: level 12 gives 2*0.2+3.4 = 3.8 s and level 40 gives 5.0 s. Higher
    /// levels are capped at 5.0; level 45 would otherwise give 5.2.
    /// </summary>
    float GetabilityTime() {
        if (lev > 40) return 5.0f;
        return (lev / 5) * 0.2f + 3.4f;
    }
    /// <summary>
    /// Level 12 summons 12/5+4 = 6 archers, and level 45 summons 13.
    /// </summary>
    public int GetSummonUnit() {
        return (lev / 5) + 4; 
    }

    public override void StartUnit(Vector3 startPosition) {
        targeteffectOn = false;
        startPosition.y = y_coordinate;
        replay_action_ani = 0;
        attackspeed = base_attackspeed;
        ChangeMode(UNIT_ACT_STATE.DETECT);
        if (umode == UNIT_MODE.DEFENSE) {
            // The replay position is recorded before the 1.5 z shift below, so it holds the
            // position as passed in.
            if (GM.displayMode == DISPLAYMODE.ATTACK) {
                GM.set_replay_gen_element(this);
                rgen.kindofunit = KINDTROOP.DEFENSE_TROOP;
                rgen.ginx = GEN_INX.ARCHERQUEEN;
                rgen.pos_x = startPosition.x;
                rgen.pos_z = startPosition.z;
                rgen.lev = lev;
                rgen.gentime = 0;
            }
        
            SUPER = false;
            preColor.a = 1.0f;
            mrenderer.material.color = preColor;
            // Defenders are placed 1.5 units further along z than the given point.
            startPosition.z += 1.5f;
        } else {
            super_done = false;
            reuse();
        }
        tr.position = startPosition;
    }
    /// <summary>
    /// Restores half the given energy, clamped to maxhp, but records the full amount. For example,
    /// energe 100 adds 50 hp and records 100.
    /// </summary>
    public override void Healing(float energe) {
        if (infe) return;
        hp += energe * 0.5f;
        if (hp > maxhp) hp = maxhp;
        uanimation.SetHPLine(hp / maxhp * 100);
        if (GM.displayMode == DISPLAYMODE.ATTACK) recording_heal(energe);
    }
    /// <summary>
    /// _lev must be 1 to 45 for the dps and hps tables. The ability values derive from the scaled
    /// power, so power is set before s_power.
    /// </summary>
    public override void SetLev(int _lev) {
        lev = _lev;
        power = dps[_lev - 1] * 0.75f;
        hp = hps[_lev - 1];
        maxhp = hp;
        uanimation.reset();
        base_maxhp = maxhp;
        movementspeed = base_speed;
        s_power = S_powers[_lev / 8] * 0.75f + power;
        s_time = GetabilityTime();
        summonnumber = GetSummonUnit();
        base_power = power;
        // Resets the summoned archer level; a later SetArcherLevel call can override it.
        archerlev = 5;
        uanimation.SetText("" + lev);
        bullet.init(power, bullet_mv_speed);
    }
    public void SetArcherLevel(int lev) {
        archerlev = lev;
    }

    /// <summary>
    /// Plays the row at offset 0.5: frame 0, frame 0.25 after 0.2 s, frame 0.5 after 0.4 s, then
    /// the shot and frame 0.75 after attackspeed. In replay only a visual Firereplay to the
    /// target's flattened position is shown; live play fires and calls action_attack.
    /// </summary>
    public override void Animation_attack() {
        switch (animation_inx) {
            case 1:
                animation_time = 0;
                animation_inx = 2;
                tempv2.x = 0;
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
                    tempv2.x = 0.5f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 4;
                }
            break;
            case 4:
                animation_time += Time.deltaTime;
                if (animation_time > attackspeed) {
                    if (GM.displayMode == DISPLAYMODE.REPLAY) {
                        tv3 = target.tr.position;
                        tv3.y = y_coordinate;
                        bullet.Firereplay(tr.position, tv3);
                    } else {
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
                if (animation_time > attackspeed + 0.1f) {
                    tempv2.x = 0f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 2;
                    // Restarting the clock at 0.1 rather than 0 makes shots exactly attackspeed
                    // apart. With 0.75: shot at 0.75, reset at 0.85 to 0.1, next shot after
                    // another 0.65 s, at 1.5.
                    animation_time = 0.1f;
                }
            break;
        }
    }

    /// <summary>
    /// Move frames are on row 0.75. The column steps 0.25 every move_animation_speed (0.2 s) and
    /// wraps to 0 after 0.75, giving four frames.
    /// </summary>
    public override void Animation_move() {
        switch (animation_inx) {
            case 1:
                animation_time = Time.time;
                animation_inx = 2;
                tempv2.y = 0.75f;
            break;
            case 2:
                if (animation_time < Time.time) {
                    animation_time = Time.time + move_animation_speed;
                    tempv2.x += 0.25f;
                    if (tempv2.x > 0.8) tempv2.x = 0;
                    mrenderer.material.mainTextureOffset = tempv2;
                }
                break;
        }
    }

    /// <summary>
    /// Ends the cloak visuals and flags; StartUnit in offense and releaseRoyalCloak both call it.
    /// </summary>
    public void reuse() {
        SUPER = false;
        preColor.a = 1.0f;
        mrenderer.material.color = preColor;
        GD.ACRoyalCloak = false;
    }
    public void releaseRoyalCloak() {
        reuse();
        hiding = false;
        // alive is restored only while hp is above 0, so a queen killed during the cloak stays
        // dead.
        if (hp > 0) alive = true;
        if (GM.displayMode == DISPLAYMODE.ATTACK) recording_events(REPLAYMODE.EVENT_ABILITY_QUEEN_END);
    }

    /// <summary>
    /// Starts the cloak with a deadline of now plus s_time and a level-based heal clamped to maxhp.
    /// Example at level 12: heal 175, 3.8 s of cloak, 6 archers. SetLev must have run first.
    /// </summary>
    public void RoyalCloak() {
        SUPER = true;
        super_done = true;
        ck_time = Time.time + s_time;
        hp += healreCovery[(lev / 5) - 1];
        if (hp > maxhp) hp = maxhp;
        audioMNG.Set_sound(SOUNDINX.U_ab1);
        uanimation.SetHPLine(hp / maxhp * 100);

        preColor.a = 0.2f;
        mrenderer.material.color = preColor;

        GD.ACRoyalCloak = true;

        // With alive false, the shown target loops that skip non-alive units pass over her while
        // cloaked.
        alive = false;
        hiding = true;
        if (GM.displayMode == DISPLAYMODE.ATTACK) recording_events(REPLAYMODE.EVENT_ABILITY_QUEEN_START);
    }

    Vector3 turn_center_pos;
    int turn_direction;
    Vector3[] turncoord;
    wall ckwall;
    float ckstime;

    float wtime;
    /// <summary>
    /// While the cloak is on, each call spawns at most one archer on the same side as the queen and
    /// records it for replay as a summoned troop. The deadline is checked after spawning, so
    /// archers not yet spawned when it passes stay in summonnumber.
    /// </summary>
    public override void nupdate() {
        if (SUPER) {
            if (summonnumber > 0) {
                summonnumber--;
                // Summon spots are looked up from her position rounded to whole grid cells.
                Vector2 v2 = mystar.Get_Summon_Position(Mathf.RoundToInt(tr.position.x), Mathf.RoundToInt(tr.position.z));
                float spx = v2.x;
                float spz = v2.y;
                unit tempunit = umanager.GetUnit(GEN_INX.ARCHER);
                GD.GenUnit(tempunit, archerlev, umode, new Vector3(spx, 0.12f, spz));
                GM.set_replay_gen_element(tempunit);
                tempunit.rgen.kindofunit = KINDTROOP.OSUMMON_TROOP;
                tempunit.rgen.ginx = GEN_INX.ARCHER;
                tempunit.rgen.pos_x = spx;
                tempunit.rgen.pos_z = spz;
                tempunit.rgen.lev = archerlev;
                tempunit.rgen.gentime = GM.getGentime_record();
            }
            if (ck_time < Time.time) {
                releaseRoyalCloak();
            }
        }
        base.nupdate();
    }
}
