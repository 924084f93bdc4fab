/*
 * Models placed base objects that sit on the grid, take damage, shake under earthquakes and
 * freeze. They write their battle events to rdef.r_event while GM.displayMode is ATTACK and play a
 * stored replay_event list back later. BUILDING_OBJ holds the prefab setup, quake ticking and the
 * replay dispatcher, and building adds HP, an inclusive cell rectangle and the recording helpers.
 * The node classes fix how a left-down cell maps to a centre, grid cells and bounds, and the last
 * classes load a named prefab and set HP per level. SetInfo must place the object before SetMM
 * reads its position.
 */
using UnityEngine;
using System;

public class BUILDING_OBJ : OBJs
{
    /// <summary>
    /// Visual and sound side of the object; Freezing checks it for null, but SelectedBuilding,
    /// disappear, damage and OnEarthquake use it directly, so buildinginit or audioinit must run
    /// first.
    /// </summary>
    public d_animation danimation;
    public GameObject instance;

    public bool playmode = false;
    public bool EarthQuake = false;
    public float earthtime;
    public float earthpower;
    /// <summary>
    /// Damage per 0.4 s tick, set to a quarter of earthpower when a quake starts, so a full charge
    /// drains in four ticks.
    /// </summary>
    public float quater_earthpower;
    public float edtime;
    /// <summary>
    /// Quakes since SetInfo last reset it; building uses it to shrink later quakes and wall to cap
    /// them at full HP.
    /// </summary>
    public int earthquake_count;


    /// <summary>
    /// The recording helpers append their events to rdef.r_event, and sub_defense_event clears
    /// rdef.usethis once the playback list is spent.
    /// </summary>
    public replay_defense_element rdef;

    private int freezeindex=0;
    
    /// <summary>
    /// For objects whose tr is already set: fetches d_animation from tr and hands it the shared
    /// audio manager.
    /// </summary>
    public override void audioinit()
    {
        danimation = this.tr.GetComponent<d_animation>();
        audioMNG = audiomanager.audioMNG;
        danimation.audioMNG=audioMNG;
    }

    /// <summary>
    /// Instantiates the prefab loaded from Resources under name and takes tr, danimation and audio
    /// from it. The concrete building constructors call it, so a missing prefab or one without
    /// d_animation fails at construction.
    /// </summary>
    public void buildinginit(string name)
    {
        movingObject = false;
        instance = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(name,typeof(GameObject)));
        tr = instance.transform;
        danimation = instance.GetComponent<d_animation>();
        audioMNG = audiomanager.audioMNG;
        danimation.audioMNG = audioMNG;
    }

    public virtual void replay_ontrigger(){}
     
    /// <summary>
    /// Appends one freeze start or end event, stamped with the record clock, to rdef.r_event.
    /// </summary>
    public void record_freeze(bool On)
    {
        replay_event_element e = GM.rep.get_eve_element();
        e.occur = GM.getGentime_record();
        if (On)
        {
            e.replaymode = REPLAYMODE.EVENT_SPELL_FREEZE_START;
        }
        else
        {
            e.replaymode = REPLAYMODE.EVENT_SPELL_FREEZE_END;
        }
        rdef.r_event.Add(e);

    }

    /// <summary>
    /// Live freezes are recorded only in ATTACK display mode, while the animation is toggled in
    /// every mode; sub_defense_event also calls this during playback.
    /// </summary>
    public override void Freezing(bool On)
    {
        if (GM.displayMode==DISPLAYMODE.ATTACK)
        {
            record_freeze(On);
        }
        if(danimation!=null)
        danimation.OnFreezing(On);
    }
    public override bool IsEndReplay()
    {
        return ck_replay_event_end;
    }
    
    /// <summary>
    /// One playback step: advances any running quake, then plays at most one due event.
    /// </summary>
    public override void replay_update(float checktime)
    {
        sub_earthquake_action();
        sub_defense_event(checktime);
    }

    public virtual void On_Replay__attack_trigger(unit utarget,bool keep)
    {}
    public virtual void replay_ontrigger_airbombs(unit utarget)
    { }
    public virtual void replay_end_airbombs()
    { }
    public virtual void On_Replay_inferno_attack_trigger(unit utarget, int index)
    { }
    public virtual void On_Replay_inferno_attack_stop(int index)
    { }
    public virtual void On_Replay__attack_stop()
    {}
    public virtual void On_Replay_eagle_open(bool end)
    { }
    public virtual void On_Replay_eagle_follow(unit utarget)
    { }
    public virtual void On_Replay_Freezing(bool On)
    {
    }
    public virtual void OnEarthquake(float power_percent)
    {
    }
    public void release_earthquake()
    {
        EarthQuake = false;
    }
    public override void nupdate()
    {
        sub_earthquake_action();
    }
    /// <summary>
    /// Drains earthpower in quarter steps every 0.4 s until earthtime passes. Example: earthpower
    /// 100 gives a quarter of 25; ticks at 0.4, 0.8, 1.2 and 1.6 s deal 25 each and leave 0. A
    /// fifth tick, if it comes before release, finds 0 not above 12.5 and deals nothing.
    /// </summary>
    public void sub_earthquake_action()
    {
        if (EarthQuake)
        {
            edtime += Time.deltaTime;
            if (edtime >= 0.4f)
            {
                edtime = 0f;
                // Guards against over-draining. Half a quarter is the bar, so float rounding that
                // leaves earthpower just below quater_earthpower still lets the last quarter land.
                if (earthpower > quater_earthpower / 2)
                {
                    earthpower -= quater_earthpower;
                    damage(quater_earthpower);
                }
            }
            // Release is checked every frame, apart from the tick timer, so damage not yet dealt
            // when the window closes stays in earthpower, where the next OnEarthquake adds to it.
            if (earthtime < Time.time)
            {
                release_earthquake();
            }
        }
    }
    /// <summary>
    /// Plays replay_event back in order, at most one entry per call: when the entry at
    /// replay_event_Count is due at checktime it is dispatched and the index advances, so entries
    /// due together play on successive calls. An entry must exist at replay_event_Count whenever
    /// ck_replay_event_end is false.
    /// </summary>
    public void sub_defense_event(float checktime)
    {
        if (ck_replay_event_end) return;
        if (replay_event[replay_event_Count].occur <= checktime)
        {
                switch (replay_event[replay_event_Count].replaymode)
                {
                    // addtion_inform carries the damage amount here, as damage records it; the
                    // unit cases reuse it for a unit id.
                    case REPLAYMODE.EVENT_DAMAGE:
                        damage(replay_event[replay_event_Count].addtion_inform);
                        break;
                    // Only the animation plays; this case does not call OnEarthquake, so the HP
                    // loss comes back through the EVENT_DAMAGE entries each live tick recorded.
                    case REPLAYMODE.EVENT_SPELL_EARTHQUAKE_START:
                        danimation.OnEarthQuake();
                        break;
                    // Freezing drives the animation, and On_Replay_Freezing lets a subclass park
                    // its own replay state.
                    case REPLAYMODE.EVENT_SPELL_FREEZE_START:
                        Freezing(true);
                        On_Replay_Freezing(true);
                        break;
                    case REPLAYMODE.EVENT_SPELL_FREEZE_END:
                        Freezing(false);
                        On_Replay_Freezing(false);
                        break;
                    case REPLAYMODE.EVENT_TRAP_TRIGGER:
                        replay_ontrigger();
                        break;
                    case REPLAYMODE.EVENT_TRAP_AIRBOMBS_TRIGGER:
                        // Unit ids are stored in addtion_inform and cast back to ushort for the
                        // lookup.
                        unit utarget= GM.Get_Reply_Unit((ushort)replay_event[replay_event_Count].addtion_inform);
                        replay_ontrigger_airbombs(utarget);
                        break;
                    case REPLAYMODE.EVENT_TRAP_AIRBOMBS_END:
                        replay_end_airbombs();
                        break;
                    case REPLAYMODE.EVENT_DEFENSE_ATTACK:
                    case REPLAYMODE.EVENT_DEFENSE_ATTACK_KEEP:
                        unit u_compare = GM.Get_Reply_Unit((ushort)replay_event[replay_event_Count].addtion_inform);
                        if (replay_event[replay_event_Count].replaymode== REPLAYMODE.EVENT_DEFENSE_ATTACK_KEEP)
                        {
                            On_Replay__attack_trigger(u_compare, true);
                        }
                        else
                        {
                            On_Replay__attack_trigger(u_compare, false);
                        }
                        break;
                    case REPLAYMODE.EVENT_DEFENSE_ATTACK_STOP:
                        On_Replay__attack_stop();
                        break;
                    case REPLAYMODE.EVENT_INFERNOTOWER_ATTACK_START_1:
                    case REPLAYMODE.EVENT_INFERNOTOWER_ATTACK_START_2:
                    case REPLAYMODE.EVENT_INFERNOTOWER_ATTACK_START_3:
                    case REPLAYMODE.EVENT_INFERNOTOWER_ATTACK_START_4:
                    case REPLAYMODE.EVENT_INFERNOTOWER_ATTACK_START_5:
                        unit u_compare2 = GM.Get_Reply_Unit((ushort)replay_event[replay_event_Count].addtion_inform);
                        // An unknown unit skips the start, while the other unit cases pass the
                        // lookup result on as it is.
                        if (u_compare2 == null) break;
                        // Turns the enum value into a slot index by subtracting the first START
                        // value. This assumes the five START values sit consecutively. The STOP
                        // cases below assume the same of the STOP values.
                        On_Replay_inferno_attack_trigger(u_compare2, replay_event[replay_event_Count].replaymode - REPLAYMODE.EVENT_INFERNOTOWER_ATTACK_START_1);
                        break;
                    case REPLAYMODE.EVENT_INFERNOTOWER_ATTACK_STOP_1:
                    case REPLAYMODE.EVENT_INFERNOTOWER_ATTACK_STOP_2:
                    case REPLAYMODE.EVENT_INFERNOTOWER_ATTACK_STOP_3:
                    case REPLAYMODE.EVENT_INFERNOTOWER_ATTACK_STOP_4:
                    case REPLAYMODE.EVENT_INFERNOTOWER_ATTACK_STOP_5:
                        On_Replay_inferno_attack_stop(replay_event[replay_event_Count].replaymode - REPLAYMODE.EVENT_INFERNOTOWER_ATTACK_STOP_1);
                        break;
                    case REPLAYMODE.EVENT_EAGLE_OPEN:
                        On_Replay_eagle_open(false);
                        break;
                    case REPLAYMODE.EVENT_EAGLE_OPEN_END:
                        On_Replay_eagle_open(true);
                        break;
                    case REPLAYMODE.EVENT_EAGLE_FOLLOW:
                        unit target_eagle = GM.Get_Reply_Unit((ushort)replay_event[replay_event_Count].addtion_inform);
                        On_Replay_eagle_follow(target_eagle);
                        break;
                    // Makes the hidden body visible again before handing the object to
                    // GM.sub_Set_LM.
                    case REPLAYMODE.EVENT_HIDDENTELSA_APPEAR:
                        danimation.buildingbody.GetComponent<Renderer>().enabled = true;
                        GM.sub_Set_LM(this);
                        break;
                }
            
            // Reaching the end marks the list spent and clears rdef.usethis; IsEndReplay then
            // reports true and the early return stops further indexing.
            replay_event_Count++;
            if (replay_event_Count >= replay_event.Count)
            {
                rdef.usethis = false;
                ck_replay_event_end = true;
            }
            
        }
    }
    
    public virtual void SelectedBuilding()
    {
        danimation.select_animation();
        danimation.OnCircleLine(true);
    }

    public virtual void SetPosition(Vector3 pos)
    {
    }
    public virtual void SetMove(Vector3 pos)
    {
    }
    public virtual void DB_Out(int LeftDown_x,int LeftDown_y)
    {

    }
    /// <summary>
    /// Base mapping from position to left-down cell, returning (0, 0); grid-placed subclasses
    /// override it together with DB_Out.
    /// </summary>
    public virtual INTVector2 DB_In()
    {
        INTVector2 temp;
        temp.x = 0;
        temp.y = 0;
        return temp;
    }
    /// <summary>
    /// Rounds the object onto its grid cell by reading the cell with DB_In and writing it back with
    /// DB_Out, then lifts it to y = 2. Example for node4_3 at x = 13.3: DB_In gives round(11.3) =
    /// 11, and DB_Out puts the centre at 13. With the base pair only the height changes.
    /// </summary>
    public virtual void snap_moving()
    {
        INTVector2 temp = DB_In(); 
        DB_Out(temp.x, temp.y);
        tv3=tr.position;
        tv3.y = 2;
        tr.position = tv3;
    }
    public void SetDepthPosition()
    {
        float temp = 39 - Mathf.RoundToInt(tr.position.x) * 0.4f + (39 - Mathf.RoundToInt(tr.position.z) * 0.01f) + 0.01f;
    }
   
    public override float GetDistance(Vector3 pos)
    {
        return GetDistance(pos.x, pos.z);
    }

    public override int getboxLength() { return 1; }

    /// <summary>
    /// Resets the colour and runs the dcount hook, so counting subclasses add to the destroyed
    /// total, then deactivates the GameObject.
    /// </summary>
    public override void disappear()
    {
        danimation.SetColor(0);
        dcount();
        tr.gameObject.SetActive(false);
    }
    public virtual void dcount() { }
    public override int Get_Master_Id()
    {
        return master_Index;
    }
}

/// <summary>
/// Grid building with HP and an inclusive cell rectangle [minx, maxx] x [miny, maxy], which
/// subclasses fill in SetMM from the current position.
/// </summary>
public class building : BUILDING_OBJ
{
    public int minx;
    public int miny;
    public int maxx;
    public int maxy;

    public DETECT_MODE detect_mode;


    public float maxHP = 0f;
    public float currentHP = 0f;

    public float power = 0f;
    public float attack_range = 0f;
    public float attack_speed = 0f;

    
    
    /// <summary>
    /// Current replay animation state; On_Replay_Freezing parks it at -1 while frozen and keeps the
    /// prior value in pre_replay_action_ani.
    /// </summary>
    public int replay_action_ani=0;

    private int pre_replay_action_ani=0;

    public virtual void forcedeath()
    {
        replay_action_ani = 0;
    }

    /// <summary>
    /// Closes a recording that ends mid-attack: if the last recorded entry starts an attack, plain
    /// or KEEP, a stop entry is appended so playback does not leave the defense attacking. Skipped
    /// in royal mode and outside ATTACK display mode.
    /// </summary>
    public void end_check_recording()
    {
        if (royalmode) return;
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            int count = rdef.r_event.Count;
            if (count > 0)
            {
                if (rdef.r_event[count - 1].replaymode == REPLAYMODE.EVENT_DEFENSE_ATTACK
                    || rdef.r_event[count - 1].replaymode == REPLAYMODE.EVENT_DEFENSE_ATTACK_KEEP)
                {
                    record_event_attack_stop();
                }
            }
        }
    }

    public override void On_Replay_Freezing(bool On)
    {
        // Repeated freeze-on events keep the first saved animation value instead of overwriting it
        // with -1, and a freeze-off event with no freeze on leaves the value alone.
        if (On)//freeze
        {
            if (replay_action_ani != -1)
            {
                pre_replay_action_ani = replay_action_ani;
                replay_action_ani = -1;
                
            }
        }
        else if (replay_action_ani == -1)
        {
            replay_action_ani = pre_replay_action_ani;
            pre_replay_action_ani = -1;
        }
    }
    public void record_event_attack_stop()
    {
        replay_event_element temp_event = GM.rep.get_eve_element();
        temp_event.occur = GM.getGentime_record();
        temp_event.replaymode = REPLAYMODE.EVENT_DEFENSE_ATTACK_STOP;
        rdef.r_event.Add(temp_event);
    }
    /// <summary>
    /// Records an attack start with the target unit id in addtion_inform; keep selects the KEEP
    /// mode, which playback turns back into the keep flag of On_Replay__attack_trigger.
    /// </summary>
    public void record_event_attack(ushort target_id, bool keep)
    {
        replay_event_element temp_event = GM.rep.get_eve_element();
        temp_event.occur = GM.getGentime_record();
        temp_event.addtion_inform = target_id;
        if (keep)
        {
            temp_event.replaymode = REPLAYMODE.EVENT_DEFENSE_ATTACK_KEEP;
        }
        else
        {
            temp_event.replaymode = REPLAYMODE.EVENT_DEFENSE_ATTACK;
        }
        rdef.r_event.Add(temp_event);
    }
    /// <summary>
    /// Records an event of the given mode at the current record time and returns the element, which
    /// damage uses to set addtion_inform.
    /// </summary>
    public replay_event_element set_event_bulding(REPLAYMODE repmode)
    {
        replay_event_element temp_event = GM.rep.get_eve_element();
        temp_event.occur = GM.getGentime_record();
        temp_event.replaymode = repmode;
        rdef.r_event.Add(temp_event);
        return temp_event;
    }
    /// <summary>
    /// Adds a quake's damage to earthpower, dividing the nth quake by 2n - 1. Example: maxHP 1000
    /// and power_percent 20 give 200; the first quake adds 200 (quarter 50), and the second divides
    /// by 3 and adds about 66.7 to what is left, so after a full drain the quarter is about 16.7.
    /// </summary>
    public override void OnEarthquake(float power_percent)
    {
        earthquake_count++;
        earthtime = Time.time + 2f;
        EarthQuake = true;
            
        float temp = (maxHP / 100) * power_percent;
        earthpower = earthpower + temp / (earthquake_count + (earthquake_count - 1));

        quater_earthpower = (earthpower / 4);
        edtime = 0f;

        danimation.OnEarthQuake();

        // Only the start is recorded; each tick records its own damage through damage.
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            replay_event_element temp_event = GM.rep.get_eve_element();
            temp_event.occur = GM.getGentime_record();
            temp_event.replaymode = REPLAYMODE.EVENT_SPELL_EARTHQUAKE_START;
            rdef.r_event.Add(temp_event);
        }
    }

    /// <summary>
    /// True when cell (x, y) lies inside the rectangle, edges included.
    /// </summary>
    public bool IsCrash(int x, int y)
    {
        if (minx > x || maxx < x || miny > y || maxy < y)
        {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Sets both max and current HP, so a level change also heals fully.
    /// </summary>
    public void SetHp(int _maxhp)
    {
        maxHP = _maxhp;
        currentHP = _maxhp;
    }
    public override INTVector2 getNearNode_int(float sx, float sy)
    {
        INTVector2 t;
        Vector2 temp = getNearNode(sx, sy);
        t.x = Mathf.RoundToInt(temp.x);
        t.y = Mathf.RoundToInt(temp.y);
        return t;
    }
    public override float GetDistance(float x, float z)
    {
        return getNearNodeDistance(x, z);
    }
    /// <summary>
    /// Distance to the nearest footprint cell; a point inside the rectangle measures to its rounded
    /// cell, so it can be up to about 0.71 rather than 0.
    /// </summary>
    protected float getNearNodeDistance(float x, float y)
    {
        return Vector2.Distance(new Vector2(x, y), getNearNode(x, y));
    }
    /// <summary>
    /// Clamps the point into the rectangle per axis and rounds an axis that is already inside.
    /// Example: with minx 11 and maxx 13, x = 8.2 gives 11, x = 12.4 gives 12 and x = 15 gives 13.
    /// </summary>
    public Vector2 getNearNode(float x, float y)
    {
        float temp1;
        float temp2;

        if (minx > x)
            temp1 = minx;
        else if (maxx < x)
            temp1 = maxx;
        else
            temp1 = Mathf.RoundToInt(x);

        if (miny > y)
            temp2 = miny;
        else if (maxy < y)
            temp2 = maxy;
        else
            temp2 = Mathf.RoundToInt(y);

        return new Vector2(temp1, temp2);
    }
    public override Vector3 GetNearDPosition(float x, float z)
    {
        Vector2 temp = getNearNode(x, z);
        return new Vector3(temp.x,0.1f,temp.y);
    }
    /// <summary>
    /// DB_Out places the transform from the left-down cell before SetMM derives the rectangle from
    /// that position; in the other order the bounds would come from the old position. alive follows
    /// onInMap &gt; 0.
    /// </summary>
    public override void SetInfo(Info_update info)
    {
        master_Index = info.index;

        DB_Out(info.x, info.y);
        useInMap = info.onInMap;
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
        // Laid for a new battle: the quakes of an earlier one no longer count.
        earthquake_count = 0;
        earthpower = 0f;
    }
    public virtual void SetMM()
    {
    }
    public override void rpc_destroy()
    {
        alive = false;
        disappear();
    }
    /// <summary>
    /// Returns at once when HP is already exactly 0. In royal mode only the room master destroys
    /// the object and sends pk_die, and other clients stay at 0 HP. Otherwise each hit is recorded
    /// in ATTACK display mode before the death check, so the killing hit is replayed, and a killed
    /// building returns before the HP bar update.
    /// </summary>
    public override void damage(float power)
    {
        if (currentHP == 0)
            return;

        currentHP -= power;

        if (royalmode)
        {
            if (currentHP <= 0)
            {
                currentHP = 0;
                if (royalnew.royalgm.conn.room_master)
                {
                    audioMNG.Set_sound(SOUNDINX.Damage);
                    rpc_destroy();
                    royalnew.royalgm.conn.pk_die(royalid);
                }
            }
        }
        else
        {
            if (GM.displayMode == DISPLAYMODE.ATTACK)
            {
                replay_event_element temp_event = set_event_bulding(REPLAYMODE.EVENT_DAMAGE);
                temp_event.addtion_inform = power;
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
        danimation.SetHPLine(currentHP / maxHP * 100);
    }
}

/// <summary>
/// Four-cell box whose centre is the left-down cell + 2 on both axes, with a 3 x 3 footprint around
/// it. Example: left-down (10, 10) puts the centre at (12, 12), and set_wall and SetMM both cover
/// cells 11 to 13.
/// </summary>
public class node4_3 : building
{
    public override int getboxLength() { return 4; }

    public override void DB_Out(int LeftDown_x, int LeftDown_y)
    {
        tv3.x = LeftDown_x + 2;
        tv3.y = 0f;
        tv3.z = LeftDown_y + 2;
        tr.position = tv3;
    }
    /// <summary>
    /// i / 3 - 1 and i % 3 - 1 each run from -1 to 1, so the loop writes all nine cells around the
    /// centre into the shared ck_building grid.
    /// </summary>
    public override void set_wall()
    {
        OBJs[,] CK_B = s_data.GD.ck_building;
        for (int i = 0; i < 9; i++)
            CK_B[Mathf.RoundToInt(tr.position.x+(i/3)-1),Mathf.RoundToInt(tr.position.z+(i%3)-1)]=this;
    }
    public override INTVector2 DB_In()
    {
        INTVector2 temp;
        temp.x = Mathf.RoundToInt(tr.position.x - 2f);
        temp.y = Mathf.RoundToInt(tr.position.z - 2f);
        return temp;
    }
    /// <summary>
    /// Snaps the current transform, not pos, to its cell centre with y = 0.
    /// </summary>
    public override void SetPosition(Vector3 pos)
    {
        tr.position = new Vector3(Mathf.RoundToInt(tr.position.x-2) +2, 0, Mathf.RoundToInt(tr.position.z - 2) + 2);
    }
    public override void SetMM()
    {
        minx = Mathf.RoundToInt(tr.position.x-1);
        miny = Mathf.RoundToInt(tr.position.z-1);
        maxx = Mathf.RoundToInt(tr.position.x+1);
        maxy = Mathf.RoundToInt(tr.position.z+1);
    }
}
/// <summary>
/// Three-cell box with the centre at left-down + 1.5 and a 2 x 2 footprint. Example: left-down 10
/// gives centre 11.5; the ±0.5 offsets land on 11.0 and 12.0, so cells 11 and 12 are marked and
/// bounded.
/// </summary>
public class node3_2 : building
{
    public override int getboxLength() { return 3; }

    public override void DB_Out(int LeftDown_x, int LeftDown_y)
    {
        tv3.x = LeftDown_x + 1.5f;
        tv3.y = 0f;
        tv3.z = LeftDown_y + 1.5f;
        tr.position = tv3;
    }

    public override void set_wall()
    {
        OBJs[,] CK_B = s_data.GD.ck_building;
        CK_B[Mathf.RoundToInt(tr.position.x - 0.5f), Mathf.RoundToInt(tr.position.z - 0.5f)] = this;
        CK_B[Mathf.RoundToInt(tr.position.x + 0.5f), Mathf.RoundToInt(tr.position.z + 0.5f)] = this;
        CK_B[Mathf.RoundToInt(tr.position.x - 0.5f), Mathf.RoundToInt(tr.position.z + 0.5f)] = this;
        CK_B[Mathf.RoundToInt(tr.position.x + 0.5f), Mathf.RoundToInt(tr.position.z - 0.5f)] = this;
    }

    public override INTVector2 DB_In()
    {
        INTVector2 temp;
        temp.x = Mathf.RoundToInt(tr.position.x - 1.5f);
        temp.y = Mathf.RoundToInt(tr.position.z - 1.5f);
        return temp;
    }
    public override void SetPosition(Vector3 pos)
    {
        tr.position = new Vector3(Mathf.RoundToInt(tr.position.x - 1.5f) + 1.5f, 0, Mathf.RoundToInt(tr.position.z - 1.5f) + 1.5f);
    }
    public override void SetMM()
    {
        minx = Mathf.RoundToInt(tr.position.x - 0.5f);
        miny = Mathf.RoundToInt(tr.position.z - 0.5f);
        maxx = Mathf.RoundToInt(tr.position.x + 0.5f);
        maxy = Mathf.RoundToInt(tr.position.z + 0.5f);
    }
}
/// <summary>
/// Five-cell box with the centre at left-down + 2.5 and a 2 x 2 footprint around it: left-down 10
/// gives centre 12.5 and cells 12 and 13.
/// </summary>
public class node5_2 : building
{
    public override int getboxLength() { return 5; }
    public override void DB_Out(int LeftDown_x, int LeftDown_y)
    {
        tv3.x = LeftDown_x + 2.5f;
        tv3.y = 0f;
        tv3.z = LeftDown_y + 2.5f;
        tr.position = tv3;
    }
    public override void set_wall()
    {
        OBJs[,] CK_B = s_data.GD.ck_building;
        CK_B[Mathf.RoundToInt(tr.position.x - 0.5f), Mathf.RoundToInt(tr.position.z - 0.5f)] = this;
        CK_B[Mathf.RoundToInt(tr.position.x + 0.5f), Mathf.RoundToInt(tr.position.z + 0.5f)] = this;
        CK_B[Mathf.RoundToInt(tr.position.x - 0.5f), Mathf.RoundToInt(tr.position.z + 0.5f)] = this;
        CK_B[Mathf.RoundToInt(tr.position.x + 0.5f), Mathf.RoundToInt(tr.position.z - 0.5f)] = this;
    }
    public override INTVector2 DB_In()
    {
        INTVector2 temp;
        temp.x = Mathf.RoundToInt(tr.position.x - 2.5f);
        temp.y = Mathf.RoundToInt(tr.position.z - 2.5f);
        return temp;
    }
    public override void SetPosition(Vector3 pos)
    {
        tr.position = new Vector3(Mathf.RoundToInt(tr.position.x-2.5f) +2.5f, 0, Mathf.RoundToInt(tr.position.z-2.5f) + 2.5f);
    }
    public override void SetMM()
    {
        minx = Mathf.RoundToInt(tr.position.x-0.5f);
        miny = Mathf.RoundToInt(tr.position.z-0.5f);
        maxx = Mathf.RoundToInt(tr.position.x+0.5f);
        maxy = Mathf.RoundToInt(tr.position.z+0.5f);
    }
}
/// <summary>
/// Two-cell box with the centre at left-down + 1 and a single footprint cell: left-down 10 gives
/// cell 11, so minx equals maxx and miny equals maxy.
/// </summary>
public class node2_1 : building
{
    public override int getboxLength() { return 2; }

    public override void DB_Out(int LeftDown_x, int LeftDown_y)
    {
        tv3.x = LeftDown_x+1;
        tv3.y = 0f;
        tv3.z = LeftDown_y+1;
        tr.position = tv3;
    }

    public override void set_wall()
    {
        OBJs[,] CK_B = s_data.GD.ck_building;
        CK_B[Mathf.RoundToInt(tr.position.x), Mathf.RoundToInt(tr.position.z)] = this;
    }

    public override INTVector2 DB_In()
    {
        INTVector2 temp;
        temp.x = Mathf.RoundToInt(tr.position.x-1);
        temp.y = Mathf.RoundToInt(tr.position.z-1);
        return temp;
    }
    public override void SetPosition(Vector3 pos)
    {
        tr.position = new Vector3(Mathf.RoundToInt(tr.position.x), 0, Mathf.RoundToInt(tr.position.z));
    }
    /// <summary>
    /// Measured to the single cell (minx, miny) rather than through the clamped rounding of
    /// building.
    /// </summary>
    public override float GetDistance(float x, float z)
    {
        return Vector2.Distance(new Vector2(this.minx, this.miny), new Vector2(x, z));
    }
    public override void SetMM()
    {
        minx = Mathf.RoundToInt(tr.position.x);
        miny = Mathf.RoundToInt(tr.position.z);
        maxx = minx;
        maxy = miny;
    }
}

public class buildershut : node2_1
{
    public buildershut()
    {
        buildinginit("buildershut");
    }

    public override void dcount()
    {
        s_data.GD.destroyed_building_count++;
    }

    /// <summary>
    /// Only level 1 sets HP (250); other levels leave HP as it was.
    /// </summary>
    public override void SetLev(int _lev)
    {
        lev = _lev;
        switch (_lev)
        {
            case 1:
                SetHp(250);
                break;
            default:
                break;
        }
    }
}
public class armycamp : node5_2
{
    
    public armycamp()
    {
        buildinginit("armycamp");
    }
    public override void dcount()
    {
        s_data.GD.destroyed_building_count++;
    }
    /// <summary>
    /// Levels outside 1 to 8 leave HP unchanged.
    /// </summary>
    public override void SetLev(int _lev)
    {
        lev = _lev;
        danimation.level.text = "Level " + lev;
        switch (_lev)
        {
            case 1:
                SetHp(250);
                break;
            case 2:
                SetHp(270);
                break;
            case 3:
                SetHp(290);
                break;
            case 4:
                SetHp(310);
                break;
            case 5:
                SetHp(330);
                break;
            case 6:
                SetHp(350);
                break;
            case 7:
                SetHp(400);
                break;
            case 8:
                SetHp(500);
                break;
            default:
                break;
        }
    }

}
public class townhall : node4_3
{
    public townhall()
    {
        buildinginit("townhall");
        detect_mode = DETECT_MODE.RESOURCE;
    }
    public override void dcount()
    {
        s_data.GD.destroyed_building_count++;
    }
    
    /// <summary>
    /// Levels outside 1 to 11 leave HP unchanged.
    /// </summary>
    public override void SetLev(int _lev)
    {
        lev = _lev;
        danimation.level.text = "Level " + lev;
        switch (_lev)
        {
            case 1:
                SetHp(450);
                break;
            case 2:
                SetHp(1600);
                break;
            case 3:
                SetHp(1850);
                break;
            case 4:
                SetHp(2100);
                break;
            case 5:
                SetHp(2400);
                break;
            case 6:
                SetHp(2800);
                break;
            case 7:
                SetHp(3300);
                break;
            case 8:
                SetHp(3900);
                break;
            case 9:
                SetHp(4600);
                break;
            case 10:
                SetHp(5500);
                break;
            case 11:
                SetHp(6800);
                break;
            default:
                break;
        }
    }
}
public class laboratory : node4_3
{
    public laboratory()
    {
        buildinginit("laboratory");

    }
    public override void dcount()
    {
        s_data.GD.destroyed_building_count++;
    }
    /// <summary>
    /// Levels outside 1 to 9 leave HP unchanged.
    /// </summary>
    public override void SetLev(int _lev)
    {
        lev = _lev;
        danimation.level.text = "Level " + lev;
        switch (_lev)
        {
            case 1:
                SetHp(500);
                break;
            case 2:
                SetHp(550);
                break;
            case 3:
                SetHp(600);
                break;
            case 4:
                SetHp(650);
                break;
            case 5:
                SetHp(700);
                break;
            case 6:
                SetHp(750);
                break;
            case 7:
                SetHp(830);
                break;
            case 8:
                SetHp(950);
                break;
            case 9:
                SetHp(1070);
                break;
            default:
                break;
        }
    }
}
