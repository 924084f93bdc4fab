/*
 * Defines a unit that blows itself up. On offense it first looks for buildings within 20 units and
 * heads for the nearest one it can path to, then for the nearest living wall, then for a width
 * search. Outside royal mode, a wall that the path finder reports as blocking becomes its target
 * while walking. Near its target it attacks, in royal mode through an attack request and reply.
 * Outside royal mode, attack deals splash damage within 2 units (walls take 40 times power) and
 * logs a replay element in ATTACK display mode. Every attack ends with the unit dealing its own
 * maxhp as damage to itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class wallbreaker : earth {

    private DETECT_MODE detectmode;
    private float bombradius;
    /// <summary>
    /// These are the GD lists that attack and detection scan on every call.
    /// </summary>
    private List<wall> walls;
    private List<building> buildings;
    /// <summary>
    /// Holds candidate buildings from collectNearBuiling, each with its distance; action_detect
    /// removes the ones it rejects.
    /// </summary>
    private List<wb> listwb;
    private float detectRound;
    private float diss;
    /// <summary>
    /// Is 1 while buildings are still being tried and 2 once none are left. After that, offense
    /// detection goes straight to the wall search.
    /// </summary>
    private int detectState;
    private wall ck_wall;
    /// <summary>
    /// Holds the index of the chosen candidate in listwb, or of the chosen wall. deal_failure
    /// removes the entry at this index, so it must follow the selection scan.
    /// </summary>
    private int inx;

    /// <summary>
    /// bombradius (2) sizes the blast, and attackAround (1) is the reach handed to astar.
    /// </summary>
    public  wallbreaker()
        : base()
    {
        detectmode = DETECT_MODE.NORMAL;
        attackAround = 1f;
        bombradius = 2f;
        
        base_speed = 3f;
        detectRound = 20f;
        listwb = new List<wb>();
        mystar = new astar(); 
        mystar.SetEnvironment(this, attackAround); 
        movingObject = true;
        move_animation_speed = 0.25f;
        walls = GD.walls;
        buildings = GD.list_building;
        unitinit("wallbreaker");
        master_Index = (int)GEN_INX.WALLBREAKER;
    }

    public override int GetHouseNUmber() { return 2; }

    #region "actions"
    
    public override void setaggro() { } //straight away go to enemy, abandon other targeting
   
    /// <summary>
    /// Starts in DETECT with detectState 1, so offense detection begins with buildings.
    /// </summary>
    public override void StartUnit(Vector3 startPosition) {
        targeteffectOn = false;
        startPosition.y = y_coordinate;
        tr.position = startPosition;
        attackspeed = 1.0f;
        ChangeMode(UNIT_ACT_STATE.DETECT);
        detectState = 1;
        replay_action_ani = 0;
       
    }

    /// <summary>
    /// In royal mode the splash is left to royalgm.royal_splashdamage, and the unit then damages
    /// itself by maxhp.
    /// </summary>
    public override void attack(bool wall) {
        audioMNG.Set_sound(SOUNDINX.EF_bomb);
        if (royalmode) {
            
            royalnew.royalgm.royal_splashdamage(power, tr.position, bombradius, royal_p1, true);
            damage(maxhp);
            return;
        }
        Vector3 pos;
        // This local inx hides the field of the same name, so the detection index is not changed
        // here.
        int inx;
        if (umode == UNIT_MODE.OFFENSE) {
            // The blast centres on the wall being attacked, or otherwise on the main target.
            if (wall) {
                pos = target_wall.tr.position;
            }
            else {
                pos = target.tr.position;    
            }

            for (inx = 0; inx < walls.Count; inx++) {
                if (!walls[inx].alive) continue;
                if ( walls[inx].GetDistance(pos) < bombradius){
                    // At level 1 (power 12), each living wall within 2 units takes 480.
                    walls[inx].damage(power * 40);
                }
            }
            for (inx = 0; inx < buildings.Count; inx++) {
                if (!buildings[inx].alive) continue;
                if (GD.ck_hiddentesla(buildings[inx].master_Index)) continue;
                // Buildings are measured from their nearest point to the blast, so a building only
                // partly inside the radius is hit. Buildings for which GD.ck_hiddentesla is true
                // are skipped.
                if (Vector3.Distance(buildings[inx].GetNearDPosition(pos.x, pos.z), pos ) < bombradius ) {
                    buildings[inx].damage(power);
                }
            }
            for (inx = 0; inx < mystar.enemylist.Count; inx++) {
                if (!mystar.enemylist[inx].alive) continue;
                // The main target is left out of this unit loop.
                if (target.Equals (mystar.enemylist[inx])) continue;
                if (mystar.enemylist[inx].GetDistance(pos) < bombradius) {
                    mystar.enemylist[inx].damage(power);
                }
            }
         }
        else {
            // On defense the bound is inclusive (<=), and each unit hit also calls GD.aggro at the
            // target's position.
            pos = target.tr.position;
            for (inx = 0; inx < mystar.enemylist.Count; inx++) {
                if (!mystar.enemylist[inx].alive) continue;
                if (mystar.enemylist[inx].GetDistance(pos) <= bombradius) {
                    GD.aggro(target.tr.position);
                    mystar.enemylist[inx].damage(power);
                }
            }
        }

        // In ATTACK display mode the blast is logged as an ACTIVE_ATTACK replay element, with its
        // end time taken from the current record time, before the self-damage.
        if (GM.displayMode == DISPLAYMODE.ATTACK) {
            replay_active_element ae = GM.rep.get_act_element();
            ae.endtime = GM.getGentime_record();
            ae.replaymode = REPLAYMODE.ACTIVE_ATTACK;
            rgen.r_active.Add(ae);
        }
        damage(maxhp);
        
    }

    #endregion

    #region "detectings" 

    /// <summary>
    /// Refills listwb with each living building within detectRound (20 units), except those
    /// GD.ck_hiddentesla flags. Each entry comes from GD.GetWb and carries its distance for the
    /// nearest-first choice.
    /// </summary>
    private void collectNearBuiling() {
        listwb.Clear();
        for (int i = 0; i < buildings.Count; i++) {
            if (!buildings[i].alive) continue;
            if (GD.ck_hiddentesla(buildings[i].master_Index)) 
                continue;
            diss = buildings[i].GetDistance(tr.position);
            if (diss < detectRound) {
                wb a = GD.GetWb();
                a.dis = diss;
                a.bobj = buildings[i];
                listwb.Add(a);
            }
        }
    }

    /// <summary>
    /// Royal mode sends the position and both royal ids, then waits in wait_attack_res; otherwise
    /// ATTACK starts at once.
    /// </summary>
    private void goattack()
    {
        if (royalmode) {
            ChangeMode(UNIT_ACT_STATE.wait_attack_res);
            royalnew.royalgm.conn.pk_attack_start(royalid, tr.position.x, tr.position.z, target.royalid);
        } else {
            ChangeMode(UNIT_ACT_STATE.ATTACK);
        }
    }

    #endregion 

    /// <summary>
    /// Uses the same frame timing as the other units (0.25, 0.5 and 0.75 s, then attackspeed). The
    /// last frame starts the bomb effect at the unit, calls attack and moves to index 6. No case
    /// handles 6, so the animation stops after one blast.
    /// </summary>
    public override void p2attack() {
        base.p2attack();
        switch (animation_inx) {
            case 1: animation_time = 0f;  animation_inx = 2; 
                    tempv2.x = 0f;
                    tempv2.y = 0.5f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    break;
            case 2: animation_time += Time.deltaTime; 
                if (animation_time > 0.25f) {
                    tempv2.x = 0.25f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 3; 
                }
                break;
            case 3: animation_time += Time.deltaTime; 
                if (animation_time > 0.5f) { 
                    tempv2.x = 0.5f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 4; 
                }
                break;
            case 4: animation_time += Time.deltaTime; 
                if (animation_time > 0.75f) { 
                    tempv2.x = 0.75f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 5; 
                }
                break;
            case 5: animation_time += Time.deltaTime;
                if (animation_time > attackspeed) {
                    tempv2.x = 0f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    GD.bomb.effect_start(tr.position);
                    attack(wallAttack);
                    animation_inx = 6;
                }
                break;
        }
    }

    #region "actions"
    /// <summary>
    /// Defense units outside royal mode use the base movement. Otherwise these checks run before
    /// stepping. A dead target_wall sends the unit to DETECT, and one within attackAround starts
    /// ATTACK directly. A dead target also means DETECT, and a target within attackAround + 0.15
    /// (1.15 units) goes through goattack. Each check returns false, while a path step returns
    /// true.
    /// </summary>
    public override bool action_move2() {
        if (!royalmode) {
            if (umode == UNIT_MODE.DEFENSE) {
                    base.action_move2();
                    return false;
            }

            if (wallAttack) {
                if (target_wall.alive == false) {
                    ChangeMode(UNIT_ACT_STATE.DETECT);
                    return false;
                }
                if (target_wall.GetDistance(tr.position) <= attackAround) {
                    ChangeMode(UNIT_ACT_STATE.ATTACK);
                    return false;
                }
            }
        }
        if (target.alive == false) {
                    ChangeMode(UNIT_ACT_STATE.DETECT);
                    return false;
        }

        if (target.GetDistance(tr.position) <= attackAround + 0.15f) {
            goattack();
            return false;
        }


        switch (action_ani) {
            case 1:                
                if (mystar.pathNode.Count < 1) { //no more node
                    ChangeMode(UNIT_ACT_STATE.DETECT);
                    return false;
                } 
                if (!royalmode) {
                    // Outside royal mode, a wall returned by mystar.Isblocked becomes target_wall
                    // and is attacked before walking on.
                    ck_wall = (wall)(mystar.Isblocked());
                    if (ck_wall != null) {
                        wallAttack = true; //바로 공격, wall 공격 체크 
                        target_wall = ck_wall;
                        ChangeMode(UNIT_ACT_STATE.ATTACK);
                        return false;
                    }
                }
                destination_node = mystar.decountPathnode();
                // Every node, including the last, gets the randomf offset.
                destination_node.x += randomf;
                destination_node.z += randomf;     
                destination_node.y = y_coordinate;  
                body_anchor.LookAt(destination_node, Vector3.up);
                sp = tr.position;
                // At base speed 3, a node 1.5 units away takes 0.5 s.
                move_get_time = Vector3.Distance(sp, destination_node) / movementspeed;
                action_ani = 2;
                cktime = 0f;

                break;
            // On arrival, non-royal units record the move and end any jump. The position is still
            // interpolated on this frame because there is no else.
            case 2: if (Vector3.Distance(destination_node, tr.position) < 0.1f) {// arrived at the position then make it 1 , check path;
                      action_ani = 1;
                      if (!royalmode) {
                          recording_move();
                          if (jump_animation) {
                              jumpAnimation(false);
                          }
                      }
                }
                cktime += Time.deltaTime;
                tr.position = Vector3.Lerp(sp, destination_node, cktime / move_get_time);
                break;
        }
        return true;
    }

    /// <summary>
    /// Royal mode skips the staged search. A successful width search requests a move and waits in
    /// WAIT_MOVE_RES; otherwise action_ani becomes 102, which no case handles.
    /// </summary>
    public override void action_detect() {

        if (royalmode) {
            if (mystar.Detectw_width(Mathf.RoundToInt(tr.position.x)
                , Mathf.RoundToInt(tr.position.z))) {
                ChangeMode(UNIT_ACT_STATE.WAIT_MOVE_RES);
                royalnew.royalgm.conn.pk_move_earth(this);
            }
            else {
                action_ani = 102;
            }
            return;
        }



        switch (action_ani) {
            case 1: if (umode == UNIT_MODE.OFFENSE) {
                    if (detectState == 2) { action_ani = 100; break; }

                    collectNearBuiling(); 
                    
                    // Each pass picks the nearest remaining candidate by a linear scan. A path is
                    // accepted only if wallAttack is true after DetectPath; the usethis flags are
                    // then cleared, the unit moves, and break leaves the loop. A path without
                    // wallAttack drops that candidate through deal_failure.
                    while (listwb.Count > 0) {
                        float t_dis = listwb[0].dis;
                        target = listwb[0].bobj;
                        inx = 0;
                        for (int i = 1; i < listwb.Count; i++) {
                            if (t_dis > listwb[i].dis) {
                                inx = i;
                                t_dis = listwb[i].dis;
                            }
                        }
                        target = listwb[inx].bobj;
                        if (mystar.DetectPath(tr.position, target.tr.position, false)) { //move closest building
                              if (wallAttack) {
                                    for (int i = 0; i < listwb.Count; i++) { //empty list allwbs
                                            listwb[i].usethis = false;
                                    }
                                    ChangeMode(UNIT_ACT_STATE.MOVE);
                                break;
                              }
                            else deal_failure();   
                         } 
                    }
                    // With every candidate dropped, the search moves to walls, and detectState 2
                    // keeps it there on later detections.
                    if (listwb.Count <= 0) {
                        action_ani = 100;
                        detectState = 2;
                        break;
                    }
                     
                } else{
                    base.action_detect();
                }
                break;
            case 100:              
                // 1000 marks none found: if no living wall sets a smaller distance, case 101 runs
                // next. If DetectPath to the nearest wall fails, case 100 repeats on the next
                // frame.
                float mindis = 1000f;
                inx = 0;
                    for (int i = 0; i < walls.Count; i++) {
                        if (!walls[i].alive) continue;
                        diss = walls[i].GetDistance(tr.position );
                        if (diss < mindis) {
                            inx = i; mindis = diss;
                        }
                    }
                    if (mindis == 1000f) {
                        action_ani = 101;
                        break;    
                    }
                 target = walls[inx];
                 if (mystar.DetectPath(tr.position, target.tr.position, false)) {
                        ChangeMode(UNIT_ACT_STATE.MOVE);
                    }
                break;
            // A successful width search from the rounded position starts MOVE; otherwise
            // action_ani 102 leaves the unit idle.
            case 101: if (mystar.Detectw_width(Mathf.RoundToInt(tr.position.x)
                , Mathf.RoundToInt(tr.position.z))) {
                    ChangeMode(UNIT_ACT_STATE.MOVE);
                }
                else {
                    action_ani = 102;
                }
                break;
        }
    }

    /// <summary>
    /// Uses the field inx from the nearest-candidate scan, clears that entry's usethis flag and
    /// removes it from listwb.
    /// </summary>
    private void deal_failure() {
        listwb[inx].usethis = false;
        listwb.RemoveAt(inx);
    }
    #endregion


    #region "actions"
    /// <summary>
    /// Levels 1 to 6 have their own rows, and anything else takes the top row (78 power, 62 hp).
    /// Power feeds both the splash and, times 40, the wall damage.
    /// </summary>
    public override void SetLev(int _lev) {
        switch (_lev) {
            case 1: power = 12f; hp = 20f; break;
            case 2: power = 16f; hp = 24f; break;
            case 3: power = 24f; hp = 29f; break;
            case 4: power = 32f; hp = 35f; break;
            case 5: power = 46f; hp = 42f; break;
            case 6: power = 60f; hp = 54f; break;
            default: power = 78f; hp = 62f; break;
        }
        maxhp = hp;
        base_maxhp = maxhp;
        
        lev = _lev;

        base_power = power;
        movementspeed = base_speed;
        base_attackspeed = 1f;
        uanimation.reset();
    }
    #endregion

    #region "animations"
    /// <summary>
    /// The bomb effect always plays, but attack, and with it the self-damage, runs only in ATTACK
    /// display mode. The animation ends at index 6.
    /// </summary>
    public override void Animation_attack() {
        switch (animation_inx) {
            case 1: animation_time = 0f;  animation_inx = 2; 
                    tempv2.x = 0f;
                    tempv2.y = 0.5f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    break;
            case 2: animation_time += Time.deltaTime; 
                if (animation_time > 0.25f) {
                    tempv2.x = 0.25f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 3; 
                }
                break;
            case 3: animation_time += Time.deltaTime; 
                if (animation_time > 0.5f) { 
                    tempv2.x = 0.5f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 4; 
                }
                break;
            case 4: animation_time += Time.deltaTime; 
                if (animation_time > 0.75f) { 
                    tempv2.x = 0.75f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 5; 
                }
                break;
            case 5: animation_time += Time.deltaTime;
                if (animation_time > attackspeed) {
                    tempv2.x = 0f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    GD.bomb.effect_start(tr.position);
                    if (GM.displayMode == DISPLAYMODE.ATTACK) {
                        attack(wallAttack);
                    }
                    animation_inx = 6;
                }
                break;
        }
    }

    /// <summary>
    /// The walking row is y 0.75, stepping 0.25 every 0.25 s and wrapping to 0 after 0.75.
    /// </summary>
    public override void Animation_move() {
        switch (animation_inx) {
            case 1: animation_time = Time.time; animation_inx = 2;
                    tempv2.y = 0.75f;
                    break;
            case 2: if (animation_time < Time.time) {
                    animation_time = Time.time + move_animation_speed;
                    tempv2.x += 0.25f;
                    if (tempv2.x > 0.8) {
                        tempv2.x = 0.0f;
                    }
                    mrenderer.material.mainTextureOffset = tempv2;
                }
                break;
        }
    }
    #endregion
}
