/*
 * An anti-air defense built on cannon. binit sets a 10-unit range, a 1-second fire interval and
 * one bullet object. SetLev picks HP and power by level and loads that power into the bullet. Each
 * frame nupdate runs a three-state loop: state 0 finds the nearest live sky unit in range, state 1
 * fires on a timer while that unit stays alive and in range, and state 2 retargets or falls back
 * to 0. Each lock-on, switch and stop is recorded, and the replay methods rebuild firing from
 * those records instead of searching.
 */
using UnityEngine;

public class airdefense : cannon
{
    public airdefense()
    {
    }
    /// <summary>
    /// Adds one to the shared destroyed-building count; the other defenses in this document do the
    /// same.
    /// </summary>
    public override void dcount()
    {
        s_data.GD.destroyed_building_count++;
    }
    public override void binit()
    {

        attack_speed = 1.0f;
        attack_range = 10;
        buildinginit("airdefense");
        detect_mode = DETECT_MODE.DEFENSE;

        // Only one bullet object is made, so attack reuses it for every shot; its power is loaded
        // later by SetLev, not here.
        GameObject tt = (GameObject)GameObject.Instantiate(Resources.Load("bullet_cannon", typeof(GameObject)));
        bullet = tt.GetComponent<bullet_archer>();


        bullet_mv_speed = 10.2f;
        offenseunit = s_data.GD.offense_army;
    }
    
    public override void attack()
    {
        if (target == null)
            return;
        bullet.Fire(tr.position, target);
    }
    public override void SetLev(int _lev)
    {
        lev = _lev;

        danimation.level.text = "Level " + lev;
        // Levels outside 1 to 9 match no case, so HP and power keep their earlier values, yet the
        // bullet is still re-inited below with them.
        switch (_lev)
        {
            case 1:
                SetHp(800);
                power = 80;
                break;
            case 2:
                SetHp(850);
                power = 110;
                break;
            case 3:
                SetHp(900);
                power = 140;
                break;
            case 4:
                SetHp(950);
                power = 160;
                break;
            case 5:
                SetHp(1000);
                power = 190;
                break;
            case 6:
                SetHp(1050);
                power = 230;
                break;
            case 7:
                SetHp(1110);
                power = 280;
                break;
            case 8:
                SetHp(1170);
                power = 320;
                break;
            case 9:
                SetHp(1230);
                power = 360;
                break;
        }
        
        action_ani = 0;
        bullet.init(power, bullet_mv_speed);
    }
    public override void GetTarget()
    {
        // 1000 serves as "nothing found yet"; any unit within attack_range (10) is nearer than
        // that.
        disck = 1000;
        target = null;

        for (int i = 0; i < offenseunit.Count; i++)
        {
            // Only sky units that are alive are candidates, so ground units are never targeted;
            // the strict comparison lets ties keep the earlier unit.
            if (offenseunit[i].skyunit == false)
                continue;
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
                        action_ani = 1;
                        // The first shot waits one attack_speed (1 s) after lock-on rather than
                        // firing at once.
                        lasttime = Time.time + attack_speed;
                        // false marks a fresh lock-on; state 2 records true on a direct switch,
                        // and the replay trigger then keeps the running timer.
                        record_event_attack(target.ID, false);
                    }
                }
                break;
            case 1:
                // target is non-null here because state 1 is only entered after GetTarget found a
                // unit.
                if (target.alive == false)
                {
                    action_ani = 2;
                }
                else
                {


                    tempf = target.GetDistance(tr.position);
                    if (tempf > attack_range)
                    {
                        action_ani = 2;
                    }
                    else
                    {
                        // At most one shot per attack_speed: a shot at t=3.0 moves the next
                        // allowed time to 4.0.
                        if (lasttime <= Time.time)
                        {

                            attack();
                            audioMNG.Set_sound(SOUNDINX.A_airdefense);


                            lasttime = Time.time + attack_speed;
                        }
                    }
                }
                break;
            case 2:
                // Retargeting happens within one frame and leaves lasttime as it was, so a direct
                // switch skips the lock-on delay of state 0.
                GetTarget();
                if (target == null)
                {
                    action_ani = 0;
                    record_event_attack_stop();
                }
                else
                {
                    action_ani = 1;
                    record_event_attack(target.ID, true);
                }
                break;
        }
    }

    public override void On_Replay__attack_stop()
    {
        // replay_update has no case 0, so nothing fires until a new trigger arrives.
        replay_action_ani = 0;
    }
    public override void On_Replay__attack_trigger(unit utarget, bool keep)
    {
        target = utarget;
        if (target == null)
        {
            return;
        }
        replay_action_ani = 1;
        // keep true comes from a direct retarget, so the timer continues as it does in live play.
        if (keep == false)
        {
            lasttime = Time.time + attack_speed;
        }
    }

    public override void replay_update(float checktime)
    {
        sub_earthquake_action();
        sub_defense_event(checktime);
        switch (replay_action_ani)
        {
            case 1:

                // Replay fires on the timer alone, without range or alive checks; the recorded
                // triggers and stops decide when firing runs.
                if (lasttime <= Time.time)
                {
                    attack();
                    audioMNG.Set_sound(SOUNDINX.A_airdefense);

                    lasttime = Time.time + attack_speed;
                }
                break;
        }
    }
}
