/*
 * Runs the behaviour shared by flying units as a state machine keyed on us, with action_ani and
 * animation_inx as step counters that ChangeMode resets to 1 so each state's first case can set
 * up. nupdate is the local loop: DETECT scans buildings and enemies for the nearest target, MOVE
 * flies to it until within attackAround, ATTACK calls Animation_attack, and WAVE, POISON, WAIT and
 * FREEZE handle push-back, fleeing poison, idling and freezing. p2update runs the same states
 * without detection and moves through action_move_royal. In royal mode, target and attack choices
 * go out through royalgm.conn and the unit waits in a response state with a one-second deadline.
 * Otherwise ChangeMode records each finished state, and the replay methods play those records
 * back.
 */
using UnityEngine;
using System.Collections.Generic;

public class sky : unit {

    /// <summary>
    /// Next Time.time at which action_move may run the royal retarget scan again; each run pushes
    /// it 0.5 s ahead.
    /// </summary>
    public float detectTime;
    public Vector3 tempv3;
    /// <summary>
    /// Bound in the constructor to the same list object as GD.list_building, so later changes to
    /// that list show up here; dead entries are skipped rather than removed.
    /// </summary>
    public List<building> buildings;
    /// <summary>
    /// Assigned by SetUnitMode, which leaves it unchanged for a defending unit in royal mode.
    /// </summary>
    public List<unit> enemies;
    Vector3 movev3;
    float dtime;
    Vector3 wingBackDirection;
    /// <summary>
    /// Length in seconds of the current push-back: 0.35 s for each unit of power passed to
    /// sweeping.
    /// </summary>
    float ck_wingtime;
    public bool sweep;
    /// <summary>
    /// Escape point for the poison run; it is written only when is_poison_area returns false.
    /// </summary>
    Vector3 targetpos;
    protected int sky_animation_inx;
    /// <summary>
    /// Start point of the replay move being interpolated, taken in set_replay_move or
    /// set_replay_sweep.
    /// </summary>
    public Vector3 sp;
    public Vector3 firepos;
    protected float sky_move_anitime;
    Vector3 wavefrom;
    Vector3 waveto;
    float waveDtime;

    public sky()
    {
        // Marks the unit as flying, which detect_sky_defense(true) uses to skip it.
        skyunit = true;
        buildings = GD.list_building;
        
    }
    public override void Spell_Rage()
    {
        // A move in progress is recorded before the base spell runs.
        if (us == UNIT_ACT_STATE.MOVE)
        {
            recording_move();
        }
        base.Spell_Rage();
    }
    public override void Spell_Haste()
    {
        if (us == UNIT_ACT_STATE.MOVE)
        {
            recording_move();
        }
        base.Spell_Haste();
    }
    public override void Animation_detect()
    {
        Animation_move();
    }
    public override void SetUnitMode(UNIT_MODE um)
    {
        // In royal mode an attacker targets the other player's army list, chosen by royal_p1.
        // Outside royal mode an attacker targets GD.defense_army and any other mode targets
        // GD.offense_army.
        umode = um;
        if (royalmode)
        {
            if (um == UNIT_MODE.OFFENSE)
            {
                if (royal_p1)
                {
                    enemies = royalnew.royalgm.p2;
                }
                else
                {
                    enemies = royalnew.royalgm.p1;
                }
            }

        }

        else
        {
            if (um == UNIT_MODE.OFFENSE)
            {
                enemies = GD.defense_army;
            }

            else
            {
                enemies = GD.offense_army;
            }
        }

    }
  
    public override void ON_event_attack_start(bool units,int inx_or_id, OBJs targetobj)
    {
      
        // Also sets replay_action_ani so replay_update keeps calling Animation_attack until
        // ON_event_attack_stop clears it.
        target = targetobj;
        animation_inx = 1;
        replay_action_ani = (int)UNIT_POTISION.ATTACK;
        tv3 = target.tr.position;
        tv3.y = y_coordinate;
        body_anchor.LookAt(tv3);
        animation_time = 0;

    }
    public override void ON_event_attack_stop()
    {
        replay_action_ani = 0;
        tempv2.x = 0;
        tempv2.y = 0.75f;
        mrenderer.material.mainTextureOffset = tempv2;
    }
    public override void replay_update(float checktime)
    {
        base.replay_update(checktime);
        // Only the attack animation is replayed from here; moves are driven through
        // ON_replay_move.
        switch (replay_action_ani)
        {
            case (int)UNIT_POTISION.ATTACK:
                Animation_attack();
                break;
        }
    }
    public override void ON_replay_move(float checktime)
    {
        // The fraction runs from 1 (at sp) when the clip starts down to 0 (at destination) at
        // endtime, and Vector3.Lerp clamps it to that range. For example, with a 2 s span and 0.5
        // s left the fraction is 0.25, which puts the unit three quarters of the way along the
        // path.
        tr.position = Vector3.Lerp(destination_node, sp, (current_replay_clip.endtime - checktime) / replay_interpolate_moving_starttime);
        Animation_move();
    }
    public override void ON_replay_sweep(float checktime)
    {
        ON_replay_move(checktime);
    }
    public override void set_replay_sweep(float checktime, replay_active_element rae)
    {
        // Unlike set_replay_move, this does not turn the body, so a replayed push-back keeps the
        // unit's facing.
        sp = tr.position;
        destination_node.x = rae.d_x;
        destination_node.z = rae.d_z;
        destination_node.y = y_coordinate;
        // This span is the divisor in ON_replay_move; replay_update plays only a clip ending after
        // checktime.
        replay_interpolate_moving_starttime = rae.endtime - checktime;
    }
    public override void set_replay_move(float checktime, replay_active_element rae)
    {
        sp = tr.position;
        destination_node.x = rae.d_x;
        destination_node.z = rae.d_z;
        destination_node.y = y_coordinate;
        body_anchor.LookAt(destination_node);
        replay_interpolate_moving_starttime = rae.endtime - checktime;
    }

    public override void ON_replay_wait()
    {
        Animation_move();
    }
    public override void ReDetect()
    {
        ChangeMode(UNIT_ACT_STATE.DETECT);
    }

    public override void attack(bool wall)
    {
        // Applies power straight to the target as damage, with no range or alive check here.
        target.damage(power);
    }
    public override void p2update()
    {
        // Calls base.nupdate rather than this class's nupdate, so the switch below replaces
        // nupdate's. Here DETECT only animates, and MOVE uses action_move_royal, which ends in
        // NOTHING instead of ATTACK.
        base.nupdate();
        switch (us)
        {
            case UNIT_ACT_STATE.DETECT:
                Animation_detect();
                break;
            case UNIT_ACT_STATE.MOVE:
                Animation_move();
                action_move_royal();
                break;
            case UNIT_ACT_STATE.ATTACK:
                p2attack();
                break;
            case UNIT_ACT_STATE.APPEAR:
                Animation_appear();
                break;
            case UNIT_ACT_STATE.WAVE:
                action_wave();
                break;
            case UNIT_ACT_STATE.FREEZE:
                break;
            case UNIT_ACT_STATE.POISON:
                action_Poision_Runaway();
                break;
            case UNIT_ACT_STATE.WAIT:
                waitmode();
                Animation_detect();
                break;
        }
    }


    public override void nupdate()
    {
        base.nupdate();
        switch (us)
        {
            case UNIT_ACT_STATE.DETECT:
                action_detect();
                Animation_detect();
                break;
            case UNIT_ACT_STATE.MOVE:
                Animation_move();
                action_move();
                break;
            case UNIT_ACT_STATE.ATTACK:
                Animation_attack();
                break;
            case UNIT_ACT_STATE.APPEAR:
                Animation_appear();
                break;
            case UNIT_ACT_STATE.WAVE:
                action_wave();
                break;
            case UNIT_ACT_STATE.FREEZE:
                break;
            case UNIT_ACT_STATE.POISON:
                action_Poision_Runaway();
                break;
            case UNIT_ACT_STATE.WAIT:
                waitmode();
                Animation_detect();
                break;
            case UNIT_ACT_STATE.WAIT_MOVE_RES:
            case UNIT_ACT_STATE.wait_attack_res:
                // moverestime is set one second ahead by ChangeMode in royal mode; a unit still
                // waiting after that falls back to DETECT and scans again.
                if (moverestime < Time.time)
                {
                    ChangeMode(UNIT_ACT_STATE.DETECT);
                }
                break;
        }
    }
    /// <summary>
    /// Runs every 0.5 s from action_move. It finds the nearest live building of the other side, or
    /// live enemy, and switches to it only if it differs from the current target. It then enters
    /// WAIT_MOVE_RES and sends pk_move_sky, and returns true only in that case so action_move stops
    /// for this frame.
    /// </summary>
    public virtual bool royal_version_detect_for_nearest_obj()
    {
        if (royalmode == false)
        {
            return false;
        }

        float mindistance;
        // Objects 100 or more units away are never chosen, and a tie keeps the first found, so a
        // building beats a unit at equal distance.
        float temp_dis = 100;
        OBJs temp_obj = null;
        for (int i = 0; i < buildings.Count; i++)
        {
            if (buildings[i].alive == false) continue;

            if (royal_p1 == buildings[i].royal_p1) { continue; }

            mindistance = buildings[i].GetDistance(tr.position.x, tr.position.z);
            if (mindistance < temp_dis)
            {
                temp_dis = mindistance;
                temp_obj = buildings[i];

            }
        }
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i].alive == false) continue;
            mindistance = enemies[i].GetDistance(tr.position);
            if (mindistance < temp_dis)
            {
                temp_dis = mindistance;
                temp_obj = enemies[i];
            }
        }
        if (temp_obj != null && temp_obj != target)
        {
            target = temp_obj;
            tempv3 = target.tr.position;
            tempv3.y = y_coordinate;
            body_anchor.LookAt(tempv3);
            ChangeMode(UNIT_ACT_STATE.WAIT_MOVE_RES);
            royalnew.royalgm.conn.pk_move_sky(this);
            return true;
        }
        return false;
    }



    public virtual void action_detect()
    {
        // With aggro set, getNearesdefense_armyunit_aggro replaces the scan. If it finds nothing,
        // aggro is dropped and the unit stays in DETECT, so the next frame runs the normal scan.
        if (aggro)
        {
            target = getNearesdefense_armyunit_aggro();
            if (target == null)
            {
                aggro = false;
                return;
            }
            ChangeMode(UNIT_ACT_STATE.MOVE);

            return;
        }
        float mindistance;
        float temp_dis = 100;
        target = null;

        if (umode == UNIT_MODE.OFFENSE)
        {

            for (int i = 0; i < buildings.Count; i++)
            {
                if (buildings[i].alive == false) continue;

                if (royalmode)
                {
                    if (royal_p1 == buildings[i].royal_p1) { continue; }
                }
                else
                {
                    // Outside royal mode, buildings for which GD.ck_hiddentesla reports true on
                    // their master_Index are skipped.
                    if (GD.ck_hiddentesla(buildings[i].master_Index)) continue;
                }

                mindistance = buildings[i].GetDistance(tr.position.x, tr.position.z);
                if (mindistance < temp_dis)
                {
                    temp_dis = mindistance;
                    target = buildings[i];

                }
            }
            for (int i = 0; i < enemies.Count; i++)
            {
                if (enemies[i].alive == false) continue;
                mindistance = enemies[i].GetDistance(tr.position);
                if (mindistance < temp_dis)
                {
                    temp_dis = mindistance;
                    target = enemies[i];
                }
            }
            if (target != null)
            {
                tempv3 = target.tr.position;
                tempv3.y = y_coordinate;
                body_anchor.LookAt(tempv3);
                // Locking onto a moving unit sets aggro, so after this target is lost the next
                // detection uses the aggro lookup instead of the nearest-object scan.
                if (target.movingObject)
                {
                    aggro = true;
                }
                if (royalmode)
                {
                    ChangeMode(UNIT_ACT_STATE.WAIT_MOVE_RES);
                    royalnew.royalgm.conn.pk_move_sky(this);
                }
                else
                    ChangeMode(UNIT_ACT_STATE.MOVE);
            }
            else
            {
                action_ani = 2;
            }
        }
        else
        {
            // A defender in royal mode never searches here.
            if (royalmode) { return; }
            // A defender with nothing to chase flees if it is poisoned and inside poison, and
            // waits otherwise; WAIT keeps rescanning through waitmode.
            if (detect_sky_defense(false) == false)
            {
                if (poison_state)
                {
                    if (check_in_area_poison(tr.position))
                    {
                        ChangeMode(UNIT_ACT_STATE.POISON);
                    }
                    else
                        ChangeMode(UNIT_ACT_STATE.WAIT);
                }
                else
                    ChangeMode(UNIT_ACT_STATE.WAIT);
            }
        }
    }

    /// <summary>
    /// Nearest live enemy scan for defenders; with only_earth_attack true, flying enemies are
    /// skipped. An empty list returns false and leaves target alone, while a non-empty list clears
    /// target first, so a scan that finds nothing leaves it null.
    /// </summary>
    public bool detect_sky_defense(bool only_earth_attack)
    {
        if (enemies.Count > 0)
        {
            float mindistance;
            float temp_dis = 100;
            target = null;
            for (int i = 0; i < enemies.Count; i++)
            {
                if (enemies[i].alive == false) continue;
                if (only_earth_attack == true)
                    if (enemies[i].skyunit == true) continue;

                mindistance = enemies[i].GetDistance(tr.position.x, tr.position.z);
                if (mindistance < temp_dis)
                {
                    temp_dis = mindistance;
                    target = enemies[i];

                }
            }
            if (target != null)
            {
                ChangeMode(UNIT_ACT_STATE.MOVE);
                return true;
            }
        }
        return false;
    }

    public virtual void waitmode()
    {
        // Called every WAIT frame: a found enemy moves the unit; otherwise a poisoned unit inside
        // poison starts fleeing, and any other unit stays in WAIT.
        if (detect_sky_defense(false) == false)
        {
            if (poison_state)
            {
                if (check_in_area_poison(tr.position))
                {
                    ChangeMode(UNIT_ACT_STATE.POISON);
                }
            }
        }
    }
    public override void Freezing(bool On)
    {
        // FREEZE does nothing in either update loop, so the unit holds still until Freezing(false)
        // sends it back to DETECT for a new search.
        base.Freezing(On);
        if (On)
            ChangeMode(UNIT_ACT_STATE.FREEZE);
        else
            ChangeMode(UNIT_ACT_STATE.DETECT);
    }
    /// <summary>
    /// True when pos is closer than 4.2 units to any POISON_S spell object. On false it also stores
    /// pos in targetpos, which is how the probe loop in action_Poision_Runaway records its escape
    /// point.
    /// </summary>
    public bool is_poison_area(Vector3 pos)
    {
        for (int i = 0; i < GD.spellobjs.Count; i++)
        {
            if (GD.spellobjs[i].ginx == GEN_INX.POISON_S)
            {
                if (Vector3.Distance(pos, GD.spellobjs[i].tr.position) < 4.2f)
                {
                    return true;
                }
            }

        }
        targetpos = pos;
        return false;
    }
    public void action_Poision_Runaway()
    {
        Animation_move();
        switch (action_ani)
        {
            case 1:
                // Probes rings of eight points, starting 1.5 units out and widening by 1.5 each
                // ring. On x and z the order is (0,+d), (+d,+d), (-d,+d), (+d,0), (-d,0), (0,-d),
                // (+d,-d), (-d,-d), and the first clear probe becomes targetpos.
                float dis = 1.5f;

                Vector3 temp = tr.position;
                int checkinfinity = 0;
                for (; ; )
                {
                    temp.x = tr.position.x; temp.z = tr.position.z + dis;
                    if (is_poison_area(temp) == false)
                    {
                        break;
                    }

                    temp.x = tr.position.x + dis;
                    if (is_poison_area(temp) == false)
                    {
                        break;
                    }
                    temp.x = tr.position.x - dis;
                    if (is_poison_area(temp) == false)
                    {
                        break;
                    }

                    temp.x = tr.position.x + dis;
                    temp.z = tr.position.z;
                    if (is_poison_area(temp) == false)
                    {
                        break;
                    }
                    temp.x = tr.position.x - dis;
                    temp.z = tr.position.z;
                    if (is_poison_area(temp) == false)
                    {
                        break;
                    }
                    temp.x = tr.position.x; temp.z = tr.position.z - dis;
                    if (is_poison_area(temp) == false)
                    {
                        break;
                    }

                    temp.x = tr.position.x + dis;
                    if (is_poison_area(temp) == false)
                    {
                        break;
                    }
                    temp.x = tr.position.x - dis;
                    if (is_poison_area(temp) == false)
                    {
                        break;
                    }

                    dis += 1.5f;
                    checkinfinity++;
                    // After 101 failed rings, the last at 151.5 units, the search stops and
                    // targetpos keeps its earlier value.
                    if (checkinfinity > 100)
                    {
                        break;
                    }
                }

                action_ani = 2;
                break;
            case 2:

                // A defender with a live enemy in detect_sky_defense's reach stops fleeing and goes
                // back to hunting, even while still inside poison.
                if (detect_poison())
                {
                    ChangeMode(UNIT_ACT_STATE.DETECT);
                    return;
                }
                tempv3 = targetpos;
                tempv3.y = y_coordinate;
                body_anchor.LookAt(tempv3);
                // Flies toward targetpos and returns to DETECT as soon as the unit's own position
                // is clear of poison.
                tr.Translate(body_anchor.forward * movementspeed * Time.deltaTime, Space.World);
                if (is_poison_area(tr.position) == false)
                {
                    ChangeMode(UNIT_ACT_STATE.DETECT);
                }
                break;
        }
    }
    /// <summary>
    /// True when any live enemy is within 100 units, the same cap the detection scans use.
    /// </summary>
    public virtual bool detect_poison()
    {
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i].alive && enemies[i].GetDistance(tr.position.x, tr.position.z) < 100) return true;
        }
        return false;
    }
    public void action_move_royal()
    {
        // The range test copies the target's height onto the unit's position, so only horizontal
        // distance counts; reaching attackAround switches to NOTHING.
        tempv3 = target.tr.position;

        tempv3.y = y_coordinate;
        body_anchor.LookAt(tempv3);
        tr.Translate(body_anchor.forward * movementspeed * Time.deltaTime, Space.World);
        tempv3 = tr.position;
        tempv3.y = target.tr.position.y;
        if ((target.GetDistance(tempv3) <= attackAround))
        {
            ChangeMode(UNIT_ACT_STATE.NOTHING);
        }
    }

    public virtual bool action_move()
    {
        // Returns false whenever the unit left MOVE or was retargeted this frame, and true while
        // it is still flying.
        if (target == null) { ChangeMode(UNIT_ACT_STATE.DETECT); return false; }
        if (target.alive == false)
        {
            ChangeMode(UNIT_ACT_STATE.DETECT);
            return false;
        }
        if (detectTime < Time.time)
        {
            // Limits the retarget scan to twice a second; outside royal mode the scan returns
            // false at once.
            detectTime = Time.time + 0.5f;
            if (royal_version_detect_for_nearest_obj() == true)
            {
                return false;
            }
        }
        switch (action_ani)
        {
            case 1:
                tempv3 = target.tr.position;
                
                tempv3.y = y_coordinate;
                body_anchor.LookAt(tempv3);
                tr.Translate(body_anchor.forward * movementspeed * Time.deltaTime, Space.World);
                tempv3 = tr.position;
                tempv3.y = target.tr.position.y;
                // Height is taken from the target so only ground distance is compared; with the
                // minion's 2.75 the unit stops within 2.75 units. In royal mode it does not start
                // attacking at once but waits in wait_attack_res after sending pk_attack_start.
                if ((target.GetDistance(tempv3) <= attackAround))
                {
                    if (royalmode)
                    {
                        ChangeMode(UNIT_ACT_STATE.wait_attack_res);
                        royalnew.royalgm.conn.pk_attack_start(royalid, tr.position.x, tr.position.z, target.royalid);
                    }
                    else
                        ChangeMode(UNIT_ACT_STATE.ATTACK);
                    return false;
                }
                break;
        }
        return true;
    }
    public virtual void action_attack()
    {
        // A dead target ends the attack and clears target, so DETECT starts a new search.
        if (target.alive == false)
        {
            ChangeMode(UNIT_ACT_STATE.DETECT);
            target = null;
            return;
        }
        tempv3 = tr.position;
        tempv3.y = 0.1f;
        // Leaving range uses a 0.3 margin over attackAround, so a minion that starts firing at
        // 2.75 keeps firing until the target is more than 3.05 away.
        if ((target.GetDistance(tempv3) > (attackAround + 0.3f)) == true)
        {
            ChangeMode(UNIT_ACT_STATE.DETECT);

        }
    }
    public virtual void action_wave()
    {
        // Moves in a straight line from wavefrom to waveto, using waveDtime / ck_wingtime as the
        // fraction. When the time is up it snaps to waveto, clears sweep and resumes MOVE toward
        // the same target.
        if (waveDtime > ck_wingtime)
        {
            tr.position = Vector3.Lerp(wavefrom, waveto, 1f);
            ChangeMode(UNIT_ACT_STATE.MOVE);
            sweep = false;
        }
        else
        {
            waveDtime += Time.deltaTime;
            tr.position = Vector3.Lerp(wavefrom, waveto, (1f / ck_wingtime * waveDtime));
        }
    }
    public void sweeping(Vector3 backdirection, float power)
    {
        // Ignored while appearing. power sets both distance and duration: with a unit-length
        // backdirection and power 2, the unit is pushed 2 units over 0.7 s.
        if (us == UNIT_ACT_STATE.APPEAR) return;
        wingBackDirection = backdirection;
        sweep = true;
        ChangeMode(UNIT_ACT_STATE.WAVE);
        waveDtime = 0f;
        ck_wingtime = (0.35f * power);
        wavefrom = tr.position;
        waveto = tr.position + wingBackDirection * power;
    }
    public override void ChangeMode(UNIT_ACT_STATE _us)
    {
        // Outside royal mode, and only in ATTACK display mode, this first records the state being
        // left, with POISON recorded as a move. When entering ATTACK it records an event carrying
        // the target's master id, so target must be set before that switch.
        if (royalmode == false)
        {
            if (GM.displayMode == DISPLAYMODE.ATTACK)
            {
                switch (us)
                {
                    case UNIT_ACT_STATE.MOVE:
                        recording_move();
                        break;
                    case UNIT_ACT_STATE.ATTACK:
                        recording_attack();
                        recording_events(REPLAYMODE.EVENT_DEFENSE_ATTACK_STOP);
                        break;
                    case UNIT_ACT_STATE.WAVE:
                        recording_sweeper();
                        break;
                    case UNIT_ACT_STATE.WAIT:
                        recording_wait();
                        break;
                    case UNIT_ACT_STATE.POISON:
                        recording_move();
                        break;
                }
                switch (_us)
                {
                    case UNIT_ACT_STATE.ATTACK:
                        replay_event_element r = recording_events(REPLAYMODE.EVENT_DEFENSE_ATTACK);
                        r.addtion_inform = target.Get_Master_Id();
                        break;

                }
            }
        }
        else if (_us == UNIT_ACT_STATE.WAIT_MOVE_RES || _us == UNIT_ACT_STATE.wait_attack_res || _us == UNIT_ACT_STATE.resend_attack_res)
        {
            // Gives the three response-waiting states a one-second deadline; nupdate checks it for
            // WAIT_MOVE_RES and wait_attack_res.
            moverestime = Time.time + 1f;
        }
        us = _us;
        // Resetting the step counters makes the new state run its case 1 setup on the next update.
        action_ani = 1;
        animation_inx = 1;
        sky_animation_inx = 1;

        if (_us == UNIT_ACT_STATE.MOVE && target != null)
        {
            // The target marker is shown at most once until StartUnit clears targeteffectOn, and
            // only for attackers outside royal mode.
            if (targeteffectOn == false && umode == UNIT_MODE.OFFENSE)
            {
                targeteffectOn = true;
                if (royalmode == false)
                {
                    GD.targetmark.effect_start_target(target.tr.position);
                }
            }
            movev3 = target.tr.position;
            movev3.y = 0.12f;
        }
    }


    public override void setaggro()
    {
        // Does nothing when there is no aggro target. Otherwise it sets target and aggro and
        // returns to DETECT, where the aggro branch of action_detect looks the target up again and
        // starts moving.
        unit temp_target = getNearesdefense_armyunit_aggro();
        if (temp_target == null)
        {
            return;
        }
        target = temp_target;
        aggro = true;
        ChangeMode(UNIT_ACT_STATE.DETECT);
    }
}
