/*
 * An archer-tower defense on cannon with two forms: normal, and a second form chosen by a level
 * over 100 that swaps the model, shrinks the range and fires a pool of four bullets twice as
 * often. nupdate runs the live loop, stepping through four texture frames by elapsed time before
 * each shot. In royal mode it sends attack start and stop over the connection and waits in state
 * 10 until royal_at_attack_ok moves it to 1. p2update and p2attack drive the royal copy from
 * royalstate and a target given by royal_set_target. damage covers both modes, and replay_update
 * replays recorded attacks with the same frame timing.
 */
using UnityEngine;
using System.Collections.Generic;

public class archertower : cannon
{
    /// <summary>
    /// Frame step 0 to 3 of the shooting animation, back to 0 after each shot.
    /// </summary>
    int attackani;
    Renderer aniRenderer;

    /// <summary>
    /// Drives p2update: DETECT does nothing and ATTACK runs p2attack; set by Chagmemode and by
    /// p2attack after a dead target.
    /// </summary>
    UNIT_ACT_STATE royalstate;
    public archertower()
    {
    }
    /// <summary>
    /// Only toggles the flag and visuals; range, speed and bullets follow the form only when SetLev
    /// runs.
    /// </summary>
    public override void setTwoTwo(bool On)
    {
        twotwo = On;
        if (On)
        {
            danimation.buildingbody.gameObject.SetActive(false);
            danimation.anchor2.gameObject.SetActive(true);
            // The ring scale is twice the range: 14 for the second form's 7, and 20 below for the
            // normal 10.
            danimation.circleLine[0].transform.localScale = new Vector3(14, 0, 14);
        }
        else
        {
            danimation.buildingbody.gameObject.SetActive(true);
            danimation.anchor2.gameObject.SetActive(false);
            danimation.circleLine[0].transform.localScale = new Vector3(20, 0, 20);
        }
    }

    public override void forcedeath()
    {
        // Marks dead, hides the normal bullet and resets the state before the base class does its
        // own cleanup.
        alive = false;
        bullet.disappear();
        action_ani = 0;
        base.forcedeath();
    }
    public override void dcount()
    {
        s_data.GD.destroyed_building_count++;
    }
    public override void binit()
    {

        // Both forms' values are kept; SetLev copies one pair into attack_speed and attack_range.
        // At 0.5 against 0.25 s, the second form shoots twice as often.
        normal_attack_speed = 0.5f;
        normal_attack_range = 10;

        two_attack_speed = 0.25f;
        two_attack_range = 7;

        buildinginit("archertower");
        detect_mode = DETECT_MODE.DEFENSE;

        GameObject tt = (GameObject)GameObject.Instantiate(Resources.Load("bullet_archer", typeof(GameObject)));
        bullet = tt.GetComponent<bullet_archer>();


        bullet_mv_speed = 20.5f;
        offenseunit = s_data.GD.offense_army;

        // The material's x offset picks one of four frames: 0, 0.25, 0.5 or 0.75.
        aniRenderer = danimation.anchor.GetComponent<Renderer>();
    }
    public void set_royal_offenseunit()
    {
        // A royal_p1 tower aims at p2's units and the other side's tower at p1's, replacing the
        // attacker list.
        if (royal_p1)
        {
            offenseunit = royalnew.royalgm.p2;
        }
        else
        {
            offenseunit = royalnew.royalgm.p1;
        }
    }
    public override void SetLev(int _lev)
    {
        // A level over 100 encodes the second form: 103 gives level 3 in that form, while 100 or
        // less is the normal form.
        if (_lev > 100)
        {
            twotwo = true;
            lev = _lev - 100;
        }
        else
        {
            twotwo = false;
            lev = _lev;
        }

        danimation.level.text = "Level " + lev;
        switch (lev)
        {
            case 1:
                SetHp(380);
                power = 5.5f;
                break;
            case 2:
                SetHp(420);
                power = 7.5f;
                break;
            case 3:
                SetHp(460);
                power = 9.5f;
                break;
            case 4:
                SetHp(500);
                power = 12.5f;
                break;
            case 5:
                SetHp(540);
                power = 15.5f;
                break;
            case 6:
                SetHp(580);
                power = 17.5f;
                break;
            case 7:
                SetHp(630);
                power = 21f;
                break;
            case 8:
                SetHp(690);
                power = 24f;
                break;
            case 9:
                SetHp(750);
                power = 28f;
                break;
            case 10:
                SetHp(810);
                power = 32.5f;
                break;
            case 11:
                SetHp(890);
                power = 37.5f;
                break;
            case 12:
                SetHp(970);
                power = 43f;
                break;
            case 13:
                SetHp(1050);
                power = 49f;
                break;
            case 14:
                SetHp(1130);
                power = 55f;
                break;
            case 15:
            // Level 15 and every unlisted value, 0 or negative included, get the top stats.
            default:
                SetHp(1230);
                power = 60f;
                break;
        }

        if (twotwo)
        {
            attack_speed = two_attack_speed;
            attack_range = two_attack_range;
            // The four second-form bullets are built only once. A later SetLev in this form
            // re-inits them with the new power.
            if (twobullet == null)
            {
                twobullet = new List<bullet_archer>();
                for (int i = 0; i < 4; i++)
                {
                    GameObject tt = (GameObject)GameObject.Instantiate(Resources.Load("bullet_cannon", typeof(GameObject)));
                    bullet_archer obj_bullet = tt.GetComponent<bullet_archer>();
                    twobullet.Add(obj_bullet);
                    obj_bullet.init(power, bullet_mv_speed);
                }
            }
            else
            {
                for (int i = 0; i < 4; i++) twobullet[i].init(power, bullet_mv_speed);
            }
        }
        else
        {
            attack_speed = normal_attack_speed;
            attack_range = normal_attack_range;
            // Only the normal branch resets action_ani; a tower set to the second form keeps its
            // current state.
            action_ani = 0;
            bullet.init(power, bullet_mv_speed);
        }
    }
    public override void attack()
    {
        // The second form fires the first of its four bullets not in flight; if all four are busy,
        // this call fires nothing.
        if (twotwo)
        {
            for (int i = 0; i < 4; i++)
            {
                if (twobullet[i].usethis == false)
                {
                    twobullet[i].Fire(tr.position, target);
                    return;
                }
            }
        }
        else
        {
            bullet.Fire(tr.position, target);
        }
    }
    /// <summary>
    /// Picks the nearest unit whose distance is within attack_range. The start value 1000 acts as
    /// "none found yet". Ties keep the earlier unit in the list. Dead units (a cloaked queen stays
    /// listed) are skipped.
    /// </summary>
    public override void GetTarget()
    {
        disck = 1000;
        target = null;
        for (int i = 0; i < offenseunit.Count; i++)
        {
            if (offenseunit[i].alive == false)
                continue;
            tempf = offenseunit[i].GetDistance(tr.position);
            if (tempf <= attack_range && disck > tempf)
            {
                disck = tempf;
                target = offenseunit[i];
            }
        }
    }
    public void royal_at_attack_ok()
    {
        action_ani = 1;
    }
    public void royal_set_target(unit _t)
    {
        target = _t;
    }

    public override void nupdate()
    {
        sub_earthquake_action();
        switch (action_ani)
        {
            case 0:
                if (offenseunit.Count > 0)
                {
                    GetTarget();
                    if (target != null)
                    {
                        // Here lasttime counts elapsed time since lock-on, growing by
                        // Time.deltaTime in state 1, rather than holding a deadline.
                        lasttime = 0;
                        danimation.SetFireDirection(target.tr.position);
                        if (royalmode == false)
                        {
                            action_ani = 1;
                            record_event_attack(target.ID, false);
                        }
                        else
                        {
                            // Royal mode does not fire yet: it reports the start and parks in 10,
                            // which nupdate never handles, until royal_at_attack_ok sets 1.
                            royalnew.royalgm.conn.pk_archertower_attack_start(royalid, target.royalid);
                            action_ani = 10;
                        }
                    }
                }
                break;
            case 1:
                if (target.alive == false)
                {
                    action_ani = 2;
                }
                else
                {
                    tempf = target.GetDistance(tr.position);
                    if (tempf > attack_range)
                    {
                        if (royalmode)
                        {
                            royalnew.royalgm.conn.pk_archertower_attack_stop(royalid);
                        }
                        action_ani = 2;
                    }
                    else
                    {
                        // With attack_speed 0.5, frames change at 0.12, 0.24 and 0.36 s, and past
                        // 0.5 s the last frame shows as the arrow fires. At 0.25 the shot comes
                        // right after the 0.24 step, so the 0.5 frame is skipped.
                        lasttime += Time.deltaTime;
                        danimation.SetFireDirection(target.tr.position);
                        switch (attackani)
                        {
                            case 0:
                                if (lasttime > 0.12f)
                                {
                                    aniRenderer.material.mainTextureOffset = new Vector2(0, 0);
                                    attackani = 1;
                                }
                                break;
                            case 1:
                                if (lasttime > 0.24f)
                                {
                                    aniRenderer.material.mainTextureOffset = new Vector2(0.25f, 0);
                                    attackani = 2;
                                }
                                break;
                            case 2:
                                if (lasttime > 0.36f)
                                {
                                    aniRenderer.material.mainTextureOffset = new Vector2(0.5f, 0);
                                    attackani = 3;
                                }
                                break;
                        }
                        if (lasttime > attack_speed)
                        {

                            aniRenderer.material.mainTextureOffset = new Vector2(0.75f, 0);
                            attackani = 0;
                            attack();
                            audioMNG.Set_sound(SOUNDINX.A_archer);
                            lasttime = 0;
                        }
                    }
                }
                break;
            case 2:
                GetTarget();
                // The first frame is shown again whenever the tower retargets, whether or not it
                // finds a unit.
                aniRenderer.material.mainTextureOffset = new Vector2(0, 0);
                if (target == null)
                {
                    action_ani = 0;
                    if (royalmode == false)
                    {
                        record_event_attack_stop();
                    }
                }
                else
                {
                    // A new target restarts the frame steps but not lasttime, so the elapsed time
                    // toward the next shot carries over.
                    attackani = 0;
                    if (royalmode == false)
                    {
                        action_ani = 1;
                        // A retarget is recorded with keep false here, and the replay trigger
                        // resets the timer in any case.
                        record_event_attack(target.ID, false);
                    }
                    else
                    {
                        royalnew.royalgm.conn.pk_archertower_attack_start(royalid, target.royalid);
                        action_ani = 10;
                    }
                }
                break;
        }
    }

    public override void p2update()
    {
        
        sub_earthquake_action();
        switch (royalstate)
        {
            case UNIT_ACT_STATE.DETECT:
                break;
            case UNIT_ACT_STATE.ATTACK:
                p2attack();
                break;
        }
    }
    public override void damage(float power)
    {
        // HP of exactly 0 marks a tower already destroyed, so further hits are ignored.
        if (currentHP == 0)
        {
            return;
        }
        currentHP -= power;
        if (royalmode)
        {
            if (currentHP <= 0)
            {
                currentHP = 0;
                // In royal mode only the room master plays the destruction, reports the death and
                // adds to the score counter of the tower's own side; other clients only clamp HP
                // at 0.
                if (royalnew.royalgm.conn.room_master)
                {
                    audioMNG.Set_sound(SOUNDINX.Damage);
                    rpc_destroy();  //건물파괴
                    royalnew.royalgm.conn.pk_die(royalid);
                    if (royal_p1)
                    {
                        royalnew.royalgm.p1building_score++;
                    }
                    else
                    {
                        royalnew.royalgm.p2building_score++;
                    }
                }
            }
        }
        else
        {
            // Each hit is recorded with its amount before the death check, so the fatal hit is
            // recorded too.
            if (GM.displayMode == DISPLAYMODE.ATTACK)
            {
                replay_event_element t = set_event_bulding(REPLAYMODE.EVENT_DAMAGE);
                t.addtion_inform = power;
            }
            if (currentHP <= 0)
            {
                audioMNG.Set_sound(SOUNDINX.Damage);
                currentHP = 0;
                alive = false;
                disappear();
                return;
            }
        }
        // HP bar in percent: 190 of 380 gives 50. A destroyed non-royal tower returns before this
        // line, while a royal one draws 0.
        danimation.SetHPLine((currentHP / maxHP) * 100);
    }
    public void Chagmemode(UNIT_ACT_STATE us)
    {
        // Switches the royal state and restarts p2attack from state 0 with the first frame shown.
        royalstate = us;
        action_ani = 0;
        aniRenderer.material.mainTextureOffset = new Vector2(0, 0);
    }
    public override void p2attack()
    {
        switch (action_ani)
        {
            case 0:
                // State 0 only resets timer and frame step; counting starts on the next call.
                lasttime = 0;
                action_ani = 1;
                attackani = 0;
                break;
            case 1:
                // The timer runs even while target is null, so once royal_set_target supplies one,
                // the first shot can come at once if lasttime already passed attack_speed.
                lasttime += Time.deltaTime;
                if (target == null)
                {

                }
                else
                {
                    danimation.SetFireDirection(target.tr.position);
                    switch (attackani)
                    {
                        case 0:
                            if (lasttime > 0.12f)
                            {
                                aniRenderer.material.mainTextureOffset = new Vector2(0, 0);
                                attackani = 1;
                            }
                            break;
                        case 1:
                            if (lasttime > 0.24f)
                            {
                                aniRenderer.material.mainTextureOffset = new Vector2(0.25f, 0);
                                attackani = 2;
                            }
                            break;
                        case 2:
                            if (lasttime > 0.36f)
                            {
                                aniRenderer.material.mainTextureOffset = new Vector2(0.5f, 0);
                                attackani = 3;
                            }
                            break;
                    }
                    if (lasttime > attack_speed)
                    {
                        attackani = 0;
                        lasttime = 0;
                        aniRenderer.material.mainTextureOffset = new Vector2(0.75f, 0);
                        attack();
                        audioMNG.Set_sound(SOUNDINX.A_archer);

                        // If the target is already dead when a shot fires, royalstate falls back
                        // to DETECT, which p2update leaves idle.
                        if (target.alive == false)
                        {
                            royalstate = UNIT_ACT_STATE.DETECT;
                        }
                    }
                }
                break;
        }

    }
    public override void On_Replay__attack_stop()
    {
        replay_action_ani = 0;
    }
    public override void On_Replay__attack_trigger(unit utarget, bool keep)
    {
        // keep is ignored; each trigger restarts the frame cycle and the timer from zero.
        target = utarget;
        if (target == null)
        {
            return;
        }
        replay_action_ani = 1;
        lasttime = 0;
        attackani = 0;
    }
    public override void replay_update(float checktime)
    {
        sub_earthquake_action();
        sub_defense_event(checktime);
        // Replay fires on elapsed time alone, without range or alive checks.
        switch (replay_action_ani)
        {
            case 1:
                lasttime += Time.deltaTime;
                if (target == null)
                {

                }
                else
                {
                    danimation.SetFireDirection(target.tr.position);
                    switch (attackani)
                    {
                        case 0:
                            if (lasttime > 0.12f)
                            {
                                aniRenderer.material.mainTextureOffset = new Vector2(0, 0);
                                attackani = 1;
                            }
                            break;
                        case 1:
                            if (lasttime > 0.24f)
                            {
                                aniRenderer.material.mainTextureOffset = new Vector2(0.25f, 0);
                                attackani = 2;
                            }
                            break;
                        case 2:
                            if (lasttime > 0.36f)
                            {
                                aniRenderer.material.mainTextureOffset = new Vector2(0.5f, 0);
                                attackani = 3;
                            }
                            break;
                    }
                    if (lasttime > attack_speed)
                    {
                        aniRenderer.material.mainTextureOffset = new Vector2(0.75f, 0);
                        attackani = 0;
                        lasttime = 0;
                        attack();
                        audioMNG.Set_sound(SOUNDINX.A_archer);
                    }
                }
                break;
        }
    }
}
