/*
 * Defending castle that releases stored troops beside itself when attackers come within 12 units.
 * SetUnits must run first: it loads the troop list for a challenge or for the current map into ce
 * and sets exist, and nupdate does nothing while exist is false. Every 0.4 seconds nupdate asks
 * detect whether ground or only sky attackers are near, then GetUnit spawns at most one fitting
 * troop at the next of four spots around the castle, lowers its count and logs the spawn for
 * replay. Once every count is zero exist is cleared and the castle stops.
 */
using UnityEngine;
using System.Collections.Generic;

public class clancastle : node3_2
{
    /// <summary>
    /// Result of the latest detect: 1 for ground in range, 2 for sky units only, -1 for none.
    /// </summary>
    int action_ani;
    List<unit> offenseunit;
    float lasttime;
    float disck;
    float tempf;
    unit target;
    /// <summary>
    /// Troops still to release; the Number of each entry is lowered by one per spawned unit.
    /// </summary>
    public dbar_subjects[] ce;

    UnitManager unitmamager;
    gmdata gd;
    Vector3 genPos;
    /// <summary>
    /// Goes 1, 2, 3, 0 and round again, so consecutive spawns land on different sides of the
    /// castle.
    /// </summary>
    int genCount;
    /// <summary>
    /// Stays false until SetUnits finds troops, and goes false again once all are released.
    /// </summary>
    bool exist;

    public clancastle(UnitManager _unitmamager)
    {
        this.buildinginit("clancastle");
        this.attack_range = 12f;
        gd = s_data.GD;
        offenseunit = gd.offense_army;
        this.unitmamager = _unitmamager;
        genPos = this.tr.position;
        // Spawn height stays at 0.12; only x and z change per spawn.
        genPos.y = 0.12f;
        this.detect_mode = DETECT_MODE.RESOURCE;
    }
    public override void dcount()
    {
        s_data.GD.destroyed_building_count++;
    }
    public void SetUnits()
    {
        List<dbar_subjects> units;
        if( gd.challenge_attack == true )
        {
            units = gd.challengemode_clancastle_unit;
        }else{
            units = gd.maps_clancastle_unit[gd.current_map_namenumber];
        }
        if( units.Count > 0 )
        {
            exist = true;

            ce = new dbar_subjects[units.Count];
            for( int i = 0; i < ce.Length; i++)
            {
                ce[i] = units[i];
            }
        }else{
            exist = false;
        }
    }
    public override void SetLev( int _lev )
    {
        lev = _lev;
        danimation.level.text = "Level " + lev;
        switch( _lev )
        {
            case 1:
                SetHp(1000);
                break;
            case 2:
                SetHp(1400);
                break;
            case 3:
                SetHp(2000);
                break;
            case 4:
                SetHp(2600);
                break;
            case 5:
                SetHp(3000);
                break;
            case 6:
                SetHp(3400);
                break;
            case 7:
                SetHp(3800);
                break;
        }
    }
    /// <summary>
    /// Returns lev*5+5, so level 3 gives 20.
    /// </summary>
    public int GetUnitNumber()
    {
        return lev*5+5;
    }
    /// <summary>
    /// Any ground unit in range returns 1 at once, so ground wins over sky; units are not checked
    /// for being alive here.
    /// </summary>
    public int detect()
    {
        bool findsky = false;
        for( int i = 0; i < offenseunit.Count; i++)
        {
            if( offenseunit[i].GetDistance(tr.position) > this.attack_range ) continue;

            if( offenseunit[i].skyunit == false )
            {
                return 1;
            }else{
                findsky = true;
            }
        }
        if( findsky == true ) return 2;
        return -1;
    }
    public bool GetUnit( bool onlysky )
    {
        genCount++;
        if( genCount > 3 ) 
        {
            genCount = 0;
        }
        switch( genCount )
        {
            case 0:
                genPos.x = tr.position.x + 1.5f;
                genPos.z = tr.position.z;
                break;
            case 1:
                genPos.x = tr.position.x;
                genPos.z = tr.position.z - 1.5f;
                break;
            case 2:
                genPos.x = tr.position.x - 1.5f;
                genPos.z = tr.position.z;
                break;
            case 3:
                genPos.x = tr.position.x;
                genPos.z = tr.position.z + 1.5f;
                break;
        }
        // At most one unit spawns per call: the first entry with troops left, limited to the six
        // listed types when onlysky is set.
        for( int i = 0; i < ce.Length; i++)
        {
            if( onlysky == true )
            {
                if( ce[i].inx != (int)GEN_INX.ARCHER && ce[i].inx != (int)GEN_INX.DRAGON && ce[i].inx != (int)GEN_INX.WITCH
                && ce[i].inx != (int)GEN_INX.WIZARD && ce[i].inx != (int)GEN_INX.MINION && ce[i].inx != (int)GEN_INX.BABYDRAGON)
                {
                    continue;
                }
            }
            if( ce[i].Number > 0 )
            {
                unit temp = unitmamager.GetUnit((GEN_INX)ce[i].inx);
                gd.GenUnit( temp, ce[i].Level, UNIT_MODE.DEFENSE, genPos);
                ce[i].Number--;

                // Each spawn is logged as a defense-troop element with type, spot, level, unit ID
                // and time.
                replay_gen_element rge = GM.rep.get_gen_element();
                temp.rgen = rge;
                GM.rep.clip.list_unit_skill.Add(rge);
                rge.kindofunit = KINDTROOP.DEFENSE_TROOP;
                rge.ginx = (GEN_INX)ce[i].inx;
                rge.pos_x = genPos.x;
                rge.pos_z = genPos.z;
                rge.lev = ce[i].Level;
                rge.ID = temp.ID;
                rge.gentime = GM.getGentime_record();
                break;
            }
        }
        // Counts entries of every type, so with onlysky set it still returns true while only
        // ground troops remain; with [barbarian 2, archer 1] the archer is released and true is
        // returned.
        for( int i = 0; i < ce.Length; i++)
        {
            if( ce[i].Number > 0 )
            {
                return true;
            }
        }
        return false;
    }
    public override void nupdate()
    {
        base.nupdate();
        if( !exist ) return;
        // Polls every 0.4 seconds, releasing at most one unit per poll.
        if( lasttime < Time.time )
        {
            lasttime = Time.time + 0.4f;
            Debug.Log("goon??");
            action_ani = detect();
            if( action_ani == 1 )
            {
                if( !GetUnit(false) )
                {
                    exist = false;
                }
            }else if( action_ani == 2 )
            {
                if( !GetUnit(true) )
                {
                    exist = false;
                }
            }
        }
    }
}
