/*
 * A tesla defense that starts hidden. SetLev puts it in state 10, which turns off its body
 * renderer, and state 11 then checks every 0.2 s for a live attacker within 6. It stays hidden
 * until it finds one or GM.percent passes 50. On reveal it records an appear event and calls
 * GM.sub_Set_LM, then runs the usual loop: lock on to the nearest live unit within 7, zap it every
 * 0.6 s through the lrcontrol beam, and retarget when it dies or leaves range. Replay mirrors the
 * hiding and the firing from recorded triggers.
 */
using UnityEngine;
using System.Collections.Generic;

public class hiddentesla :node2_1
{
    unit target;
    /// <summary>
    /// States: 0 search, 1 attack, 2 retarget, 10 hide, 11 hidden polling, 12 reveal with a found
    /// target, 10000 frozen.
    /// </summary>
    public int action_ani;

    lrcontrol lrc;
    List<unit> offenseunit;
    /// <summary>
    /// The reveal radius of 6 is inside the attack range of 7, so a unit that reveals the tesla is
    /// already in range.
    /// </summary>
    int serch_range;
    protected float lasttime;
    protected float disck;
    protected float tempf;
    public hiddentesla()
    {
        buildinginit("hiddentesla");
        detect_mode = DETECT_MODE.DEFENSE;
        serch_range = 6;

        attack_range = 7;
        attack_speed = 0.6f;
        lrc = instance.GetComponent<lrcontrol>();
        offenseunit = s_data.GD.offense_army;
        // Starts hidden; SetLev sets 10 again, so a level change hides it once more.
        action_ani= 10;
        // The beam starts invisible.
        lrc.visible(false);
    }
    public override void dcount()
    {

        s_data.GD.destroyed_building_count++;
    }
    /// <summary>
    /// A P.E.K.K.A target takes double damage. Damage applies only while attacking. The
    /// beam is drawn in every mode, including replay.
    /// </summary>
    void telsa_attack()
    {
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            if (target.master_Index == (int)GEN_INX.PEKKA)
            {
                target.damage(power * 2);
            }
            else
            {
                target.damage(power);
            }
        }
        lrc.attack(target.tr.position - tr.position);
    }
    public override void Freezing(bool On)
    {
        // While still hidden (state 10 or 11), freezing has no effect and is not recorded.
        if (action_ani == 10 || action_ani == 11)
            return;
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            record_freeze(On);
        }
        danimation.OnFreezing(On);
        if (On)
        {
            // 10000 matches no case in nupdate, so the tesla is idle until it is unfrozen.
            // Unfreezing restarts at 0; a hidden tesla is never frozen.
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
                SetHp(600);
                power = 20.4f;
                break;
            case 2:
                SetHp(630);
                power = 24;
                break;
            case 3:
                SetHp(660);
                power = 28.8f;
                break;
            case 4:
                SetHp(690);
                power = 33f;
                break;
            case 5:
                SetHp(730);
                power = 38.4f;
                break;
            case 6:
                SetHp(770);
                power = 45f;
                break;
            case 7:
                SetHp(810);
                power = 52.2f;
                break;
            case 8:
                SetHp(850);
                power = 59.4f;
                break;
            case 9:
                SetHp(900);
                power = 66f;
                break;
        }
        
        action_ani = 10;
        // The replay state starts hidden as well.
        replay_action_ani = 10;
    }
    public void GetTarget(bool serch)
    {
        disck = 1000;
        target = null;

        for (int i = 0; i < offenseunit.Count; i++)
        {
            if (offenseunit[i].alive == false)
                continue;
            tempf = offenseunit[i].GetDistance(tr.position);
            // true uses the reveal radius of 6 and false the attack radius of 7; both keep the
            // nearest live unit, with ties going to the earlier one.
            if (serch)
            {
                if (tempf <= serch_range && disck > tempf)
                {
                    disck = tempf;
                    target = offenseunit[i];
                }
            }
            else
            {
                if (tempf <= attack_range && disck > tempf)
                {
                    disck = tempf;
                    target = offenseunit[i];
                }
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
                    GetTarget(false);
                    if (target != null)
                    {
                        action_ani = 1;
                        record_event_attack(target.ID,false);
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
                        action_ani = 2;
                    }
                    else
                    {
                        // Strict comparison: with lasttime 2.0 a zap happens only once Time.time
                        // passes 2.0, and the next is allowed 0.6 s later.
                        if (lasttime < Time.time)
                        {
                            lasttime = Time.time + attack_speed;
                            telsa_attack();
                            audioMNG.Set_sound(SOUNDINX.A_telsa);
                        }

                    }
                }
                break;
            case 2:
                GetTarget(false);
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
            case 10:
                danimation.buildingbody.GetComponent<Renderer>().enabled = false;
                action_ani = 11;
                break;
            case 11:
                // Polls at most every 0.2 s rather than every frame.
                if (lasttime > Time.time)
                {
                    break;
                }
                lasttime = Time.time + 0.2f;
                GetTarget(true);
                if (target == null)
                {
                    // With no attacker near, it reveals once GM.percent passes 50 and goes to
                    // state 2, which searches the attack range or drops to 0.
                    if (GM.percent > 50)
                    {
                        danimation.buildingbody.GetComponent<Renderer>().enabled = true;
                        set_event_bulding(REPLAYMODE.EVENT_HIDDENTELSA_APPEAR);
                        GM.sub_Set_LM(this);
                        action_ani = 2;
                    }
                }
                else
                {
                    danimation.buildingbody.GetComponent<Renderer>().enabled = true;
                    set_event_bulding(REPLAYMODE.EVENT_HIDDENTELSA_APPEAR);
                    GM.sub_Set_LM(this);
                    // A found target passes through 12 for one frame, where
                    // announce_reDetection_telsa is called with this position before the attack
                    // starts.
                    action_ani = 12;
                    
                }
                break;
            case 12:
                s_data.GD.announce_reDetection_telsa(tr.position);
                action_ani = 1;
                // The target came from the 6-range search, so it is within 7 and state 1 keeps it.
                record_event_attack(target.ID, false);
                break;
        }
    }

    public override void forcedeath()
    {
        // Ends recording and puts replay back to hidden; live action_ani is left as it is.
        end_check_recording();
        replay_action_ani = 10;
    }

    public override void On_Replay__attack_stop()
    {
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
    }

    public override void replay_update(float checktime)
    {
        sub_earthquake_action();
        sub_defense_event(checktime);
        switch (replay_action_ani)
        {
            case 1:
                if (lasttime < Time.time)
                {
                    // Returns before updating lasttime, so a null target leaves the timer
                    // unchanged.
                    if (target == null)
                        return;

                    lasttime = Time.time + attack_speed;
                    telsa_attack();
                    audioMNG.Set_sound(SOUNDINX.A_telsa);
                    
                }
                break;
            case 10:

                danimation.buildingbody.GetComponent<Renderer>().enabled = false;
                // 11 has no replay case, so nothing runs until a trigger sets 1.
                replay_action_ani = 11;

                break;
        }
    }
}
