/*
 * Altar that strikes the nearest living attacker within 7 units every 1.8 seconds with a beam
 * drawn by lrcontrol, and every 0.2 seconds calls Skill_Aura on each living defender within 8.5
 * units. Hit points and damage come from gd tables indexed by level. Live play picks targets in
 * nupdate and records attack and stop events; replay_update only fires at the target set by those
 * events.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class grandwardenalter : node3_2
{
    gmdata gd;
    float attackspeed;
    float tempf;
    float lasttime;
    float auratime;
    int attack_dis;
    int action_ani;
    List<unit> offenseunit;
    List<unit> defenseunit;
    unit target;

    lrcontrol lrc;
    /// <summary>
    /// Aura radius, wider than the 7-unit attack range.
    /// </summary>
    float search_range;
    public grandwardenalter()
    {
        this.buildinginit("grandwardenalter");
        this.detect_mode = DETECT_MODE.DEFENSE;
        this.attack_speed = 1.8f;
        this.attack_range = 7f;
        this.search_range = 8.5f;
        action_ani = 0;
        offenseunit = s_data.GD.offense_army;
        defenseunit = s_data.GD.defense_army;
        lrc = instance.GetComponent<lrcontrol>();
        lrc.visible( false );
        gd = s_data.GD;
    }
    /// <summary>
    /// Ends the replay state and check recording only; live action_ani is left as it is.
    /// </summary>
    public override void forcedeath()
    {
        replay_action_ani = 0;
        this.end_check_recording();
    }
    public override void dcount()
    {
        s_data.GD.destroyed_building_count++;
    }
    public override void disappear()
    {
        base.disappear();
        danimation.circleLine[1].enabled = false;
    }
    /// <summary>
    /// The tables are read at lev-1, so lev must be at least 1 and within the tables' length.
    /// </summary>
    public override void SetLev( int _lev )
    {
        lev = _lev;
        danimation.level.text = "Level " + lev;
        this.SetHp(gd.Grandwarden_HP[lev-1]);
        power = gd.Grandwarden_DPH[lev-1];
        // In attack mode state 10 shows the range circle on the next nupdate; otherwise it is
        // shown now and replay starts idle.
        if( GM.displayMode == DISPLAYMODE.ATTACK )
        {
            action_ani = 10;
        }else
        {
            danimation.circleLine[1].enabled = true;
            replay_action_ani = 0;
        }
    }
    /// <summary>
    /// Frozen state 10000 matches no case, so attacks stop, but the aura pass after the switch
    /// still runs; thawing restarts at state 0, a fresh search.
    /// </summary>
    public override void Freezing(bool On)
    {
        danimation.OnFreezing( On );
        if( GM.displayMode == DISPLAYMODE.ATTACK )
        {
            this.record_freeze( On );
        }
        if( On )
        {
            action_ani = 10000;
        }else{
            action_ani = 0;
        }
    }
    /// <summary>
    /// Nearest living attacker within range, the earlier one in the list winning ties; 1000 marks
    /// none found, as anything that far is already out of range.
    /// </summary>
    public void GetTarget()
    {
        float distk;
        float distck = 1000f;
        int findslot = 0;
        target = null;

        for( int i = 0; i < offenseunit.Count; i++)
        {
            if( offenseunit[i].alive == false ) continue;
            distk = offenseunit[i].GetDistance(tr.position);
            if( distk > attack_range ) continue;
            if( distk < distck )
            {
                distck = distk;
                findslot = i;
            }
        }
        if( distck != 1000f )
        {
            target = offenseunit[findslot];
        }
    }
    /// <summary>
    /// Damage is dealt only in attack display mode; otherwise only the beam is drawn, from the
    /// turret anchor towards the target.
    /// </summary>
    void attack()
    {
        audioMNG.Set_sound(SOUNDINX.A_telsa);
        if( GM.displayMode == DISPLAYMODE.ATTACK )
        {
            target.damage(power);
        }
        this.lrc.attack(target.tr.position - this.danimation.anchor.position);
    }
    public override void nupdate()
    {
        base.nupdate();
        switch( action_ani )
        {
            case 10:
                danimation.circleLine[1].enabled = true;
                action_ani = 0;
                break;
            case 0:
                if( offenseunit.Count > 0)
                {
                    GetTarget();
                    if( target != null )
                    {
                        action_ani = 1;
                        this.record_event_attack(target.ID, false);
                    }
                }
                break;
            case 1:
                // A newly found target is hit at once if the cooldown has run out, while it is
                // still alive and in range.
                if( lasttime <= Time.time && target.alive && target.GetDistance(tr.position) <= attack_range )
                {
                    attack();
                    lasttime = Time.time + attack_speed;
                }

                // A target that died or left range is dropped with a recorded stop, and state 0
                // searches again next frame.
                if( !target.alive )
                {
                    action_ani = 0;
                    this.record_event_attack_stop();
                }else{
                    tempf = target.GetDistance(tr.position);
                    if( tempf > attack_range )
                    {
                        action_ani = 0;
                        this.record_event_attack_stop();
                    }
                }
            break;
        }
        // At lev 3, each living defender within 8.5 units gets Skill_Aura(2) five times a second.
        if( auratime < Time.time )
        {
            auratime = Time.time + 0.2f;
            for( int i = 0; i < defenseunit.Count; i++)
            {
                if( defenseunit[i].alive == false ) continue;
                if( defenseunit[i].GetDistance(tr.position) > search_range ) continue;
                defenseunit[i].Skill_Aura(lev-1);
            }
        }
    }
    public override void On_Replay__attack_stop()
    {
        replay_action_ani = 0;
    }
    /// <summary>
    /// A recorded attack makes replay state 1 fire on cooldown; a null target leaves the state
    /// unchanged.
    /// </summary>
    public override void On_Replay__attack_trigger(unit utarget, bool keep)
    {
        this.target = utarget;
        if( this.target == null ) return;
        replay_action_ani = 1;
    }
    public override void replay_update(float checktime)
    {
        sub_earthquake_action();
        sub_defense_event(checktime);
        switch( replay_action_ani )
        {
            //战斗待机
            case 1:
                // No range or alive check here: shots go on until a recorded stop arrives.
                if( lasttime <= Time.time )
                {
                    attack();
                    lasttime = Time.time + attack_speed;
                }
                break;
        }
    }
}
