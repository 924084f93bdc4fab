/*
 * A flying bomber that drops splash bombs on ground targets and explodes again with a smaller
 * blast when it dies. In offense, action_detect first looks only for matching buildings while
 * dmode is set, then for any building or ground enemy. In defense it relies on detect_sky_defense.
 * When damage brings hp to zero, the unit enters the APPEAR state, and Animation_appear shrinks
 * it, deals death damage through attack(true) and removes it. In royal mode only the room master
 * starts that sequence. Replays play the bomb effects without calling attack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class balloon : sky
{

    /// <summary>
    /// Damage of the death explosion, always a quarter of power at the same level, for example 25
    /// against 100 at level 1.
    /// </summary>
    public float deathpower;
    /// <summary>
    /// Radius of both the normal and the death splash, 2.065 units.
    /// </summary>
    public float splashround;

    /// <summary>
    /// Building detect mode accepted by the first targeting pass; fixed at DEFENSE.
    /// </summary>
    DETECT_MODE detect_mode;

    /// <summary>
    /// Set by StartUnit; while true only matching buildings are targeted, and it is cleared once
    /// the search finds none.
    /// </summary>
    bool dmode;

    public balloon()
    {
        master_Index = (int)GEN_INX.BALLON;
        splashround = 2.065f;
        attackAround = 0.5f;
        base_speed = 1.25f;
        base_attackspeed = 4f;
        detect_mode = DETECT_MODE.DEFENSE;
        movingObject = true;
        move_animation_speed = 0.12f;

        unitinit("balloon");
    }
    /// <summary>
    /// Empty override, so the base aggro behaviour does not apply to this unit.
    /// </summary>
    public override void setaggro()
    {
    }
    /// <summary>
    /// True when any living ground enemy exists; sky units are skipped, matching the targeting in
    /// action_detect.
    /// </summary>
    public override bool detect_poison()
    {
        if (enemies.Count > 0)
        {
            for (int i = 0; i < enemies.Count; i++)
            {
                if (!enemies[i].alive)
                    continue;

                if (enemies[i].skyunit)
                    continue;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Coroutine started on GM after a replayed death, so the bomb effect follows the pop effect by
    /// the given delay.
    /// </summary>
    IEnumerator bombeffect_after_die(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        GD.bomb.effect_start(tr.position);
    }

    /// <summary>
    /// During replay, a recorded death marks the unit dead and removes it, plays the pop effect,
    /// then the bomb effect 0.35 seconds later; other events are ignored.
    /// </summary>
    public override void ON_event_partially( REPLAYMODE rpm)
    {
         if (rpm == REPLAYMODE.EVENT_DIE)
         {
             alive = false;
             disappear();

             GD.balloondie.effect_start(tr.position);
             GM.StartCoroutine(bombeffect_after_die(0.35f));
         }
    }

    /// <summary>
    /// In royal mode, returns false without searching while dmode is set, leaving targeting to the
    /// building pass in action_detect.
    /// </summary>
    public override bool royal_version_detect_for_nearest_obj()
    {
        if (dmode)
        {
            return false;
        }
        else
        {

            return base.royal_version_detect_for_nearest_obj();
        }
    }
    /// <summary>
    /// Restores the scale that the death animation shrank, sets height 0.6 and a 4-second interval,
    /// and re-enables the building-first pass.
    /// </summary>
    public override void StartUnit(Vector3 startPosition)
    {
        targeteffectOn = false;
        y_coordinate = 0.6f;
        attackspeed = 4f;
        startPosition.y = y_coordinate;
        tr.position = startPosition;

        uanimation.body_anchor.localScale = uanimation.preScale;
        ChangeMode(UNIT_ACT_STATE.DETECT);
        dmode = true;

        replay_action_ani = 0;
        sweep = false;
    }

    /// <summary>
    /// Starts the death sequence by entering APPEAR at step 1, which Animation_appear turns into
    /// the shrink and the death explosion.
    /// </summary>
    public override void rpc_destroy()
    {

        action_ani = 1;
        animation_inx = 1;

        us = UNIT_ACT_STATE.APPEAR;
    }

    /// <summary>
    /// Damage is ignored while tome_state is set or once hp is exactly 0, so the death sequence
    /// starts only once. In royal mode hp is clamped to 0, and only the room master starts the
    /// death and sends pk_die. Otherwise damage and death are recorded in attack display mode and
    /// the unit enters APPEAR. The HP bar takes a percentage; for example, 100 damage against 150
    /// max hp shows 33.3.
    /// </summary>
    public override void damage(float power)
    {
        if (tome_state)
            return;

        if (hp == 0)
            return;

        hp -= power;
        if (royalmode)
        {
            if (hp <= 0)
            {
                hp = 0;
                if (royalnew.royalgm.conn.room_master)
                {
                    rpc_destroy();
                    royalnew.royalgm.conn.pk_die(royalid);
                }
            }
        }
        else
        {
            if (GM.displayMode == DISPLAYMODE.ATTACK)
            {
                recording_damage(power);
            }

            if (hp <= 0)
            {
                hp = 0;

                if (GM.displayMode == DISPLAYMODE.ATTACK)
                {
                    recording_event_die();
                    recording_dead();
                }

                action_ani = 1;
                animation_inx = 1;

                us = UNIT_ACT_STATE.APPEAR;
            }
        }


        uanimation.SetHPLine((hp / maxhp) * 100f);
    }

    /// <summary>
    /// Leaves a dying unit in APPEAR so detection cannot interrupt its death sequence.
    /// </summary>
    public override void ReDetect()
    {
        if (us == UNIT_ACT_STATE.APPEAR)
        {
            return;
        }
        ChangeMode(UNIT_ACT_STATE.DETECT);
    }

    /// <summary>
    /// The bomb effect always plays on the ground under the balloon. In royal mode the splash is
    /// centred on the target's nearest point at the target's height; otherwise it is centred at the
    /// balloon's own ground point. death picks deathpower instead of power.
    /// </summary>
    public override void attack(bool death)
    {

        Vector3 targetposition = Vector3.zero;
        targetposition = tr.position;
        targetposition.y = 0.1f;

        s_data.GD.bomb.effect_start(targetposition);
        audioMNG.Set_sound(SOUNDINX.EF_bomb);
       
        if (royalmode)
        {
            targetposition = target.GetNearDPosition(tr.position.x, tr.position.z);
            targetposition.y = target.tr.position.y;
            if (!death)
            {
                royalnew.royalgm.royal_splashdamage(power, targetposition, splashround, royal_p1,true);
            }
            else
            {
                royalnew.royalgm.royal_splashdamage(deathpower, targetposition, splashround, royal_p1, true);
            }
        }
        else
        {
            if (!death)
            {
                GD.splashdamage(power, targetposition, splashround, umode, false);
            }
            else
            {
                GD.splashdamage(deathpower, targetposition, splashround, umode, false);
            }


            if (umode == UNIT_MODE.OFFENSE)
            {
                GD.aggro(target.tr.position);
            }
        }
        

    }
    /// <summary>
    /// Levels 1 to 6 have their own values; any other value, including 0, gets the largest numbers,
    /// 792 power and 690 hp.
    /// </summary>
    public override void SetLev(int _lev)
    {
        switch (_lev)
        {
            case 1:
                deathpower = 25f;
                power = 100f;
                hp = 150f;

                break;
            case 2:

                deathpower = 32f;
                power = 128f;
                hp = 180f;
                break;
            case 3:
                deathpower = 48f;
                power = 192f;
                hp = 216f;

                break;
            case 4:
                deathpower = 72f;
                power = 288f;
                hp = 280f;
                break;
            case 5:
                deathpower = 108f;
                power = 432f;
                hp = 390f;
                break;

            case 6:
                deathpower = 162f;
                power = 648f;
                hp = 545f;
                break;
            default:
                deathpower = 198f;
                power = 792f;
                hp = 690f;
                break;
        }

        maxhp = hp;
        base_maxhp = maxhp;

        lev = _lev;
        base_power = power;
        uanimation.reset();
        movementspeed = base_speed;
    }

    /// <summary>
    /// Replay loop with effects and sound only: the timer starts at 2, so with an interval of 4 the
    /// first bomb shows 2 seconds after the attack starts, then every 4 seconds.
    /// </summary>
    public void replay_Animation_attack()
    {
        switch (animation_inx)
        {

            case 1:
                animation_time = 2f;
                animation_inx = 5;

                break;
            case 5:
                animation_time += Time.deltaTime;

                if (animation_time > attackspeed)
                {
                    Vector3 targetposition = Vector3.zero;
                    targetposition = tr.position;
                    targetposition.y = 0.1f;

                    s_data.GD.bomb.effect_start(targetposition);
                    audioMNG.Set_sound(SOUNDINX.EF_bomb);

                    animation_time = 0;
                }

                break;
        }
    }
    /// <summary>
    /// The live timer starts at 3.3, so with attackspeed 4 the first bomb falls about 0.7 seconds
    /// after the attack begins, then every 4 seconds. action_attack runs every frame, not only when
    /// a bomb falls.
    /// </summary>
    public override void Animation_attack()
    {
        if (GM.displayMode == DISPLAYMODE.REPLAY)
        {
            replay_Animation_attack();
            return;
        }

        switch (animation_inx)
        {

            case 1:

                animation_time = 3.3f;
                animation_inx = 5;

                break;
            case 5:
                animation_time += Time.deltaTime;

                if (animation_time > attackspeed)
                {
                    attack(false);
                    animation_time = 0;
                }

                break;

        }

        action_attack();
    }
    /// <summary>
    /// Step 1 sets a deadline 0.3 seconds ahead. Step 2 shrinks x and z by 0.2 each frame until
    /// then, so the amount depends on frame rate; at the deadline the unit explodes with deathpower
    /// and is removed.
    /// </summary>
    public override void Animation_appear()
    {
        switch (animation_inx)
        {

            case 1:
                animation_time = Time.time + 0.3f;
                animation_inx = 2;

                break;

            case 2:

                if (animation_time < Time.time)
                {
                    attack(true);

                    alive = false;
                    disappear();
                }
                else
                {
                    uanimation.body_anchor.localScale -= new Vector3(0.2f, 0, 0.2f);
                }
                break;

        }
    }

    /// <summary>
    /// Offense targeting runs only while action_ani is 1.
    /// </summary>
    public override void action_detect()
    {
        float d;
        float target_d = 1000f;
        target = null;

        if (umode == UNIT_MODE.OFFENSE)
        {
            switch (action_ani)
            {
                case 1:

                    if (dmode)
                    {
                        for (int i = 0; i < buildings.Count; i++)
                        {
                            if (!buildings[i].alive)
                                continue;

                            // In royal mode only the other side's buildings count; otherwise a
                            // building must match detect_mode and must not pass GD.ck_hiddentesla.
                            if (royalmode)
                            {
                                if (royal_p1 == buildings[i].royal_p1)
                                {

                                    continue;
                                }
                            }
                            else
                            {
                                if (buildings[i].detect_mode != detect_mode)
                                    continue;

                                if (GD.ck_hiddentesla(buildings[i].master_Index))
                                    continue;
                            }
                            d = buildings[i].GetDistance(tr.position.x, tr.position.z);

                            if (d < target_d)
                            {
                                target_d = d;
                                target = buildings[i];
                            }
                        }

                        // target_d still at its 1000 start value means no building qualified, so
                        // dmode is dropped and the next pass widens the search; royal mode stops
                        // instead.
                        if (target_d == 1000f)
                        {
                            dmode = false;

                            if (royalmode)
                            {
                                ChangeMode(UNIT_ACT_STATE.NOTHING);
                                return;
                            }
                        }
                        else
                        {

                            // In royal mode movement goes through pk_move_sky, and the unit waits
                            // in WAIT_MOVE_RES instead of moving at once.
                            if (royalmode)
                            {
                                ChangeMode(UNIT_ACT_STATE.WAIT_MOVE_RES);

                                royalnew.royalgm.conn.pk_move_sky(this);
                            }
                            else
                            {
                                ChangeMode(UNIT_ACT_STATE.MOVE);
                            }
                        }
                    }
                    else
                    {

                        // Without dmode, the nearest of any living building and any living ground
                        // enemy wins, measured on x and z.
                        for (int i = 0; i < buildings.Count; i++)
                        {
                            if (!buildings[i].alive)
                                continue;
                          

                            if (GD.ck_hiddentesla(buildings[i].master_Index))
                                continue;
                            

                            d = buildings[i].GetDistance(tr.position.x, tr.position.z);

                            if (d < target_d)
                            {
                                target_d = d;
                                target = buildings[i];
                            }
                        }

                        for (int i = 0; i < enemies.Count; i++)
                        {
                            if (!enemies[i].alive)
                                continue;

                            if (enemies[i].skyunit)
                                continue;


                            d = enemies[i].GetDistance(tr.position.x, tr.position.z);

                            if (d < target_d)
                            {
                                target_d = d;
                                target = enemies[i];

                            }
                        }

                        if (target != null)
                        {
                            tempv3 = target.tr.position;
                            tempv3.y = y_coordinate;
                            body_anchor.LookAt(tempv3);

                            ChangeMode(UNIT_ACT_STATE.MOVE);
                        }
                        else
                        {
                            // action_ani 3 has no case in this switch, so later calls do nothing
                            // until it is reset.
                            action_ani = 3;
                        }
                    }
                    break;
            }
        }
        else
        {

            // In defense, detect_sky_defense handles a found target; otherwise the unit goes to
            // POISON if poison_state is set, or else WAITs.
            if (detect_sky_defense(true))
            {

            }
            else
            {
                if (poison_state)
                {
                    ChangeMode(UNIT_ACT_STATE.POISON);
                    return;
                }
                else
                {
                    ChangeMode(UNIT_ACT_STATE.WAIT);
                }
            }

        }
    }

    public override int GetHouseNUmber()
    {
        return 5;
    }



}
