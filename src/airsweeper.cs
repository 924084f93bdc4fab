/*
 * An air-sweeper defense that fires a wing blast at the nearest sky unit inside a cone ahead of
 * its facing and between a minimum and a maximum distance. The constructor sets the ranges, the
 * attacker list and a bullet_wing object given this building's transform. SetInfo loads position,
 * alive state, level and facing from saved data. nupdate runs a search, attack and retarget loop
 * with a 5-second gap between blasts, and Freezing parks it in a state no case handles. In replay,
 * each recorded trigger fires exactly one blast.
 */
using UnityEngine;
using System.Collections.Generic;

public class airsweeper : node2_1
{
    /// <summary>
    /// Live state: 0 searching, 1 attacking, 2 retargeting, 10000 frozen.
    /// </summary>
    int action_ani;
    List<unit> offenseunit;
    /// <summary>
    /// Minimum distance: units nearer than 1 cannot be hit even inside the cone.
    /// </summary>
    float attack_range1;
    float ckangle;
    protected float lasttime;
    protected float disck;
    protected float tempf;
    unit target;
    bullet_wing bwing;
    Vector3 tempv;
    Vector3 t2;
    public WALLDIRECT sweeper_direction;  //sweeper 방향
    public airsweeper()
    {
        buildinginit("airsweeper");
        detect_mode = DETECT_MODE.DEFENSE;
        attack_range1 = 1f;
        attack_range = 15;
        attack_speed = 5.0f;

        offenseunit = s_data.GD.offense_army;
        action_ani = 0;
        instance = (GameObject)GameObject.Instantiate(Resources.Load("bullet_wing", typeof(GameObject)));
        bwing = instance.GetComponent<bullet_wing>();
        bwing.init(tr);
    }

    public override void dcount()
    {

        s_data.GD.destroyed_building_count++;
    }

    public override void SetInfo(Info_update info)
    {

        master_Index = info.index;
        DB_Out(info.x, info.y);

        useInMap = info.onInMap;

        // Any positive onInMap counts as placed and alive; zero or a negative value marks it dead.
        if (useInMap > 0)
        {
            alive = true;
        }
        else
        {
            alive = false;
        }
        SetLev(info.lev);
        SetMM();
        // Passes the field's own value, so this only reapplies the stored facing to the animation
        // after level and other setup.
        SetAngle(sweeper_direction);
    }
    public void SetAngle(WALLDIRECT wd)
    {
        sweeper_direction = wd;
        danimation.SetFireDirection(wd);
    }
    public override void Freezing(bool On)
    {
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            record_freeze(On);
        }
        danimation.OnFreezing(On);
        if (On)
        {
            // 10000 matches no case in nupdate, so the sweeper idles until unfrozen, which
            // restarts searching at 0.
            action_ani = 10000;
        }
        else
        {
            action_ani = 0;
        }
    }
    public override void SetLev(int _lev)
    {
        lev = _lev;
        danimation.level.text = "Level " + lev;
        switch (_lev)
        {
            case 1:
                SetHp(750); power = 1.6f;
                break;
            case 2:
                SetHp(800); power = 2.0f;
                break;
            case 3:
                SetHp(850); power = 2.4f;
                break;
            case 4:
                SetHp(900); power = 2.8f;
                break;
            case 5:
                SetHp(950); power = 3.2f;
                break;
            case 6:
                SetHp(1000); power = 3.6f;
                break;
        }
        
        // Unlisted levels keep the earlier HP and power, but the state is still reset to
        // searching.
        action_ani = 0;
        
    }

    void attack()
    {

        // Both ends are flattened to y 0.2 so the blast direction is level even when the unit
        // flies higher.
        tempv = tr.position;
        tempv.y = 0.2f;
        t2 = target.tr.position;
        t2.y = 0.2f;

        bwing.Fire((t2 - tempv).normalized, power);
    }
    void GetTarget()
    {
        disck = 1000;
        target = null;



        for (int i = 0; i < offenseunit.Count; i++)
        {
            tempf = offenseunit[i].GetDistance(tr.position);
            if (offenseunit[i].skyunit == false)
                continue;

            // Vector3.Angle returns 0 to 180 degrees, so this cone spans 60 each side of the
            // anchor's forward axis, 120 in all.
            ckangle = Vector3.Angle(danimation.anchor.forward, offenseunit[i].tr.position-tr.position);
            if (ckangle > 60)
                continue;
            if (tempf <= attack_range && tempf >= attack_range1 && disck > tempf)
            {
                disck = tempf;
                target = offenseunit[i];
            }
        }
    }
    public override void nupdate()
    {
        base.nupdate();
        switch (action_ani)
        {
            case 0:
                if (offenseunit.Count > 0)
                {
                    // lasttime holds the next allowed time, so even the search pauses until the
                    // cooldown ends.
                    if (lasttime > Time.time)
                        break;
                    GetTarget();
                    if (target != null)
                    {
                        action_ani = 1;
                        // First blast comes 0.5 s after lock-on; later ones wait attack_speed, 5
                        // s.
                        lasttime = Time.time + 0.5f;
                        danimation.SetFireDirection(target.tr.position);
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
                    if (tempf > attack_range || tempf < attack_range1)
                    {
                        action_ani = 2;
                    }
                    else
                    {
                        danimation.SetFireDirection(target.tr.position);
                        if (lasttime <= Time.time)
                        {

                            // Each blast is recorded as its own event with keep false; airdefense
                            // records only lock-ons.
                            record_event_attack(target.ID, false);
                            attack();
                            audioMNG.Set_sound(SOUNDINX.A_swpeer);
                            lasttime = Time.time + attack_speed;
                        }
                    }
                }
                break;
            case 2:
                GetTarget();
                if (target == null)
                {
                    // No stop event is recorded here; replay parks after each blast anyway.
                    action_ani = 0;
                }
                else
                {
                    action_ani = 1;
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
        // keep is ignored, since replay_update fires once per trigger without a timer.
        target = utarget;
        if (target == null)
        {
            return;
        }
        replay_action_ani = 1;
    }

    public override void replay_update(float checktime)
    {
        sub_earthquake_action();
        sub_defense_event(checktime);
        switch (replay_action_ani)
        {
            case 1:

                if (target == null)
                {
                    return;
                }

                danimation.SetFireDirection(target.tr.position);

                attack();
                audioMNG.Set_sound(SOUNDINX.A_swpeer);

                // 2 matches no replay case, so the next blast waits for the next recorded trigger.
                replay_action_ani = 2;
                break;
        }
    }
}
