/*
 * Long-range defense that stays closed until at least 180 troops have been deployed, slides open,
 * then loops: find the densest cluster of living attackers between 7 and 50 units away, mark its
 * strongest member, fire three shells 0.65 seconds apart, wait and cool down. nupdate drives this
 * live through action_ani and records each step as a replay event; the On_Replay handlers set
 * replay_action_ani from those events and replay_update repeats the same motion and volleys. The
 * three pooled bullets, the target mark, count, target and lasttime serve both paths.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class eagleartillery : node4_3
{
    bullet_eagle[] bullets = new bullet_eagle[3];
    unit target;
    /// <summary>
    /// Marker for the next volley; it is moved onto the target each frame in states 3 to 5 and
    /// hidden when the tower loses or is done with a target.
    /// </summary>
    Transform targetmark;
    /// <summary>
    /// Live state: 0 closed, 1 opening, 2 search, 3 aim, 4 fire, 5 after-volley wait, 6 cooldown,
    /// 200 idle with no target, 10000 frozen.
    /// </summary>
    int action_ani;
    protected float lasttime;
    protected float disck;
    protected float tempf;
    gmdata gd;
    /// <summary>
    /// Index of the next pooled bullet, 0 to 2; reset after every third shot so it never runs past
    /// the array.
    /// </summary>
    int count;
    List<unit> offenseunit;
    /// <summary>
    /// Second damage value handed with power to each bullet's init in SetLev; 15 at level 1, 20 at
    /// level 2.
    /// </summary>
    float splash_damage_outside;
    /// <summary>
    /// Inner dead zone: attackers at 7 units or closer are never chosen, and an aimed-at target
    /// that comes closer than 7 is dropped.
    /// </summary>
    float attack_range_blind;
    /// <summary>
    /// Scratch distance written by getGroup, sub_check_housing and detect_by_housing; each of them
    /// overwrites it, so its value holds only until the next such call.
    /// </summary>
    float dis;
    /// <summary>
    /// Radius around a candidate within which other attackers count as the same cluster.
    /// </summary>
    float heatmap_range;
    /// <summary>
    /// Last position of the target, refreshed every frame while firing, so a shot still goes there
    /// if the target died before it fired.
    /// </summary>
    Vector3 endpos;
    /// <summary>
    /// Candidate cluster built by getGroup and read by get_result_target; its first entry is always
    /// the unit it was built around.
    /// </summary>
    List<unit> group_cache;
    /// <summary>
    /// Seconds spent aiming in state 3 since the last search; past 1 second the tower searches
    /// again.
    /// </summary>
    float chekctime;
    public eagleartillery()
    {
        buildinginit("eagleartillery");
        detect_mode = DETECT_MODE.DEFENSE;
        group_cache = new List<unit>();
        attack_range_blind = 7.0f;
        attack_range = 50.0f;
        heatmap_range = 1.25f;
        offenseunit = s_data.GD.offense_army;
        action_ani = 0;
        gd = s_data.GD;

        // Three bullets are pooled so one volley of three shots never waits for a bullet to come
        // back; one target mark serves them all.
        for( int i = 0; i < 3; i++ )
        {
            instance = (GameObject)Object.Instantiate( Resources.Load("bullet_eg", typeof( GameObject )));
            bullets[i] = instance.GetComponent<bullet_eagle>();
            bullets[i].auiomng = audioMNG;
        }
        instance = (GameObject)Object.Instantiate( Resources.Load("targetmark_eagle", typeof( GameObject )));
        targetmark = instance.transform;
        targetmark.gameObject.SetActive(false);
    }
    public override void dcount()
    {
        s_data.GD.destroyed_building_count++;
    }
    /// <summary>
    /// Stops the tower at once: every bullet is hidden and both live and replay state return to
    /// closed.
    /// </summary>
    public override void forcedeath()
    {
        alive = false;
        for( int i = 0; i < bullets.Length; i++ )
        {
            bullets[i].disappear();
        }
        // Clears the same counter that state 0 and Freezing compare with 180.
        gd.amount_troop_deployed = 0;
        action_ani = 0;
        replay_action_ani = 0;
    }
    /// <summary>
    /// 10000 matches no state in nupdate, so the tower sits idle while frozen; thawing resumes at
    /// state 1, the opening slide, not at the state it was frozen in, or at state 0 while too few
    /// troops are deployed to open it.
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
            action_ani = gd.amount_troop_deployed >= 180 ? 1 : 0;
        }
    }
    public override void SetLev( int _lev )
    {
        lev = _lev;
        danimation.level.text = "Level " + lev;

        // Only levels 1 and 2 set hp, power and splash; any other level leaves them as they were,
        // yet the bullets below are still initialised with those values.
        switch( _lev )
        {
            case 1:
                SetHp(4000);
                power = 250f;
                splash_damage_outside = 15f;
                break;
            case 2:
                SetHp(4400);
                power = 300f;
                splash_damage_outside = 20f;
                break;
        }
        for( int i = 0; i < 3; i++ )
        {
            bullets[i].init(power, splash_damage_outside);
        }
        // Puts the turret back at its closed spot; the opening in state 1 moves it along z from
        // here to -0.47.
        danimation.anchor.localPosition = new Vector3(0, 0.05f, 0);
        targetmark.gameObject.SetActive(false);
    }
    /// <summary>
    /// Picks the highest-hp unit in group_cache, ties going to the one nearest the tower; hp 100 at
    /// 20, 150 at 30, 150 at 25 gives 150 at 30, then on the tie 150 at 25. Needs a non-empty
    /// group_cache, which getGroup ensures.
    /// </summary>
    unit get_result_target()
    {
        if( group_cache.Count == 1 )
        {
            return group_cache[0];
        }else{
            unit _target = null;
            _target = group_cache[0];
            float dis = _target.GetDistance(this.tr.position);
            float t;
            for( int i = 1; i < group_cache.Count; i++ )
            {
                // t below 0 means the candidate has more hp than the current pick; t of 0 is a tie
                // settled by distance.
                t = _target.hp- group_cache[i].hp;
                if( t == 0 )
                {
                    if( dis > group_cache[i].GetDistance(this.tr.position) )
                    {
                        _target = group_cache[i];
                        dis = _target.GetDistance(this.tr.position);
                    }
                }else if( t < 0 )
                {
                    _target = group_cache[i];
                    dis = _target.GetDistance(this.tr.position);
                }
            }
            return _target;
        }
    }
    /// <summary>
    /// Rebuilds group_cache around ck_unit: the unit first, then each other living attacker in the
    /// 7 to 50 ring standing within heatmap_range of it. ck_unit itself is not range-checked here;
    /// detect_by_housing only passes units that passed the ring test.
    /// </summary>
    void getGroup( unit ck_unit )
    {
        group_cache.Clear();
        group_cache.Add(ck_unit);
        for( int i = 0; i < offenseunit.Count; i++ )
        {
            if( offenseunit[i].alive == false ) continue;
            if( ck_unit == offenseunit[i] ) continue;
            this.dis = offenseunit[i].GetDistance(this.tr.position);
            if( this.dis <= attack_range_blind ) continue;
            if( this.dis > attack_range ) continue;
            if( ck_unit.GetDistance( offenseunit[i].tr.position ) <= this.heatmap_range )
            {
                group_cache.Add( offenseunit[i] );
            }
        }
    }
    /// <summary>
    /// Sums hp over exactly the units getGroup would collect for ck_unit, so clusters can be
    /// compared without rebuilding group_cache for each.
    /// </summary>
    float sub_check_housing(unit ck_unit)
    {
        float totalhp = 0;
        for( int i = 0; i < offenseunit.Count; i++ )
        {
            if( offenseunit[i].alive == false ) continue;
            if( ck_unit == offenseunit[i] ) continue;
            this.dis = offenseunit[i].GetDistance(this.tr.position);
            if( this.dis <= attack_range_blind ) continue;
            if( this.dis > attack_range ) continue;
            if( ck_unit.GetDistance( offenseunit[i].tr.position ) <= this.heatmap_range )
            {
                totalhp += offenseunit[i].hp;
            }
        }
        totalhp += ck_unit.hp;
        return totalhp;
    }
    /// <summary>
    /// Scores every living attacker in the ring by the total hp of its cluster and keeps the best;
    /// the target is then the strongest unit inside that cluster. Returns null when no attacker is
    /// in the ring.
    /// </summary>
    unit detect_by_housing()
    {
        unit _target = null;
        float totalhp;
        float totalhp_slot = 0;
        if( offenseunit.Count <= 0) return null;
        for( int i = 0; i < offenseunit.Count; i++ )
        {
            if( offenseunit[i].alive == false ) continue;
            this.dis = offenseunit[i].GetDistance(this.tr.position);
            if( this.dis <= attack_range_blind ) continue;
            if( this.dis > attack_range ) continue;
            totalhp = sub_check_housing( offenseunit[i] );
            // Strict > keeps the first cluster on ties, and a cluster of total hp 0 is never
            // chosen. With A (100 hp) and B (80 hp) 1 unit apart and C (150 hp) alone, A and B
            // score 180 and C 150, so A's cluster wins and A, with more hp, is the target.
            if( totalhp > totalhp_slot )
            {
                totalhp_slot = totalhp;
                this.getGroup( offenseunit[i] );
                _target = get_result_target();
            }
        }
        return _target;
    }
    /// <summary>
    /// Fires bullets[count] from the tower: at the unit while it lives, otherwise at endpos, its
    /// last recorded position.
    /// </summary>
    void attack()
    {
        audioMNG.Set_sound(SOUNDINX.A_eagle);
        // The sound is played before this check, so it is heard even with no target.
        if( target == null ) return;
        if( target.alive == true )
        {
            bullets[count].Fire(tr.position, target);
        }else{
            bullets[count].Fire(tr.position, endpos);
        }
    }
    public override void disappear()
    {
        targetmark.gameObject.SetActive(false);
        base.disappear();
    }
    public override void nupdate()
    {
        base.nupdate();
        switch( action_ani )
        {
            //not open
            case 0:
                // 180 deployed troops open the tower; the opening is recorded for replay.
                if( gd.amount_troop_deployed >= 180)
                {
                    action_ani = 1;
                    lasttime = Time.time + 1f;
                    this.set_event_bulding(REPLAYMODE.EVENT_EAGLE_OPEN);
                }
                break;
            //进场
            case 1:
                // Slides the turret 0.01 along -z each frame for one second, then snaps to -0.47
                // so frame rate does not change where it ends; the 3 seconds set here are the wait
                // before the first volley.
                if( lasttime < Time.time )
                {
                    action_ani = 2;
                    lasttime = Time.time + 3.0f ;
                    target = null;
                    count = 0;
                    danimation.anchor.localPosition = new Vector3(0, 0.05f, -0.47f);
                    this.set_event_bulding(REPLAYMODE.EVENT_EAGLE_OPEN_END);
                }else{
                    danimation.anchor.Translate(0,0,-0.01f);
                }
                break;
            //找目标
            case 2:
                target = this.detect_by_housing();
                // No attacker in the ring: aiming stops, the mark hides and state 200 takes over.
                if( target == null )
                {
                    this.record_event_attack_stop();
                    action_ani = 200;
                    this.targetmark.gameObject.SetActive(false);
                }else{
                    chekctime = 0;
                    action_ani = 3;
                    targetmark.gameObject.SetActive(true);
                    targetmark.position = target.tr.position;
                    this.set_event_bulding(REPLAYMODE.EVENT_EAGLE_FOLLOW).addtion_inform = target.ID;
                }
                break;
            // The target is re-chosen if it died or entered the dead zone, and about every second
            // even if not, so the mark can shift to a better cluster; once lasttime passes the
            // tower fires at its current target.
            case 3:
                if( target.alive == true )
                {
                    if( target.GetDistance(this.tr.position) < attack_range_blind )
                    {
                        action_ani = 2;
                    }else{
                        chekctime += Time.deltaTime;
                        targetmark.position = target.tr.position;
                        if( lasttime < Time.time )
                        {
                            action_ani = 4;
                            this.record_event_attack(target.ID, false);
                        }else if( chekctime > 1.0f )
                        {
                            action_ani = 2;
                        }
                    }
                }else{
                    action_ani = 2;
                }
                break;
            // Three shots 0.65 seconds apart; the first leaves at once because lasttime has
            // already passed when state 4 is entered from state 3.
            case 4:
                endpos = target.tr.position;
                targetmark.position = target.tr.position;
                if( lasttime < Time.time )
                {
                    lasttime = Time.time + 0.65f;
                    this.attack();
                    count++;
                    // For a first shot at t: shots at t+0.65 and t+1.3, state 5 until t+5.1,
                    // cooldown until t+9.1, then a 3-second aim, so the next volley comes at
                    // t+12.1 at the earliest.
                    if( count >= 3 )
                    {
                        //再次检测
                        action_ani = 5;
                        lasttime = Time.time + 3.8f;
                        this.count = 0;
                    }
                }
                break;
            //爆炸残局
            case 5:
                // The mark follows a living target until the 3.8 seconds end and hides early if
                // the target dies.
                if( lasttime < Time.time )
                {
                    targetmark.gameObject.SetActive(false);
                    lasttime = Time.time + 4f ;
                    action_ani = 6;
                }else if( target.alive == true ){
                    targetmark.position = target.tr.position;
                }else{
                    targetmark.gameObject.SetActive(false);
                }
                break;
            //冷却
            case 6:
                if( lasttime < Time.time )
                {
                    action_ani = 2;
                    lasttime = Time.time + 3.0f ;
                }
                break;
            //待机
            case 200:
                // Leaves idle whenever the offense list has any entry, alive or dead; state 2 then
                // searches and may send it straight back here.
                if( offenseunit.Count > 0 )
                {
                     action_ani = 2;
                    lasttime = Time.time + 3.0f ;
                }
                break;
        }
    }
    /// <summary>
    /// A recorded stop returns replay to its resting state and hides the mark.
    /// </summary>
    public override void On_Replay__attack_stop()
    {
        replay_action_ani = 0;
        targetmark.gameObject.SetActive(false);
    }
    /// <summary>
    /// A recorded shot jumps replay to firing state 4; lasttime is not reset, so the first shot
    /// leaves as soon as any earlier wait is over. A null target is ignored.
    /// </summary>
    public override void On_Replay__attack_trigger(unit utarget, bool keep)
    {
        this.target = utarget;
        if( this.target == null ) return;

        chekctime = 0;
        replay_action_ani = 4;
        targetmark.gameObject.SetActive(true);
        targetmark.position = this.target.tr.position;
    }
    /// <summary>
    /// end false starts the one-second slide; end true snaps the turret open and resets the bullet
    /// index.
    /// </summary>
    public override void On_Replay_eagle_open(bool end)
    {
        if( end == false )
        {
            replay_action_ani = 1;
            lasttime = Time.time + 1f;
        }else{
            count = 0;
            danimation.anchor.localPosition = new Vector3(0, 0.05f, -0.47f);
        }
    }
    /// <summary>
    /// Shows the mark, which replay state 3 then keeps on the given unit.
    /// </summary>
    public override void On_Replay_eagle_follow(unit utarget)
    {
        this.target = utarget;
        replay_action_ani = 3;
        targetmark.gameObject.SetActive(true);
    }
    /// <summary>
    /// Follows recorded events only and never searches; replay state 6 has no case, so after a
    /// volley the tower waits for the next event.
    /// </summary>
    public override void replay_update(float checktime)
    {
        sub_earthquake_action();
        sub_defense_event(checktime);
        switch( replay_action_ani )
        {
            //进场
            case 1:
                if( lasttime < Time.time )
                {
                    replay_action_ani = 2;
                    target = null;
                    count = 0;
                    danimation.anchor.localPosition = new Vector3(0, 0.05f, -0.47f);
                }else{
                    danimation.anchor.Translate(0,0,-0.01f);
                }
                break;
            case 3:
                targetmark.position = target.tr.position;
                break;
            case 4:
                endpos = target.tr.position;
                targetmark.position = target.tr.position;
                if( lasttime < Time.time )
                {
                    lasttime = Time.time + 0.65f;
                    this.attack();
                    count++;
                    if( count >= 3 )
                    {
                        //再次检测
                        replay_action_ani = 5;
                        lasttime = Time.time + 3.8f;
                        this.count = 0;
                    }
                }
                break;
            //爆炸残局
            case 5:
                // Unlike live state 5, a null target also ends the wait here.
                if( target == null || lasttime < Time.time )
                {
                    targetmark.gameObject.SetActive(false);
                    lasttime = Time.time + 4f ;
                    replay_action_ani = 6;
                }else{
                    targetmark.position = target.tr.position;
                }
                break;
        }
    }
}
