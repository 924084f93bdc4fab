/*
 * Shows area spells as flat ground circles and applies each spell's effect to units, buildings or
 * walls held in the shared s_data.GD game data. A cast starts with OnSpell (live) or replayOnSpell
 * (replay), which places the circle, picks a texture offset and sets action_ani to 1. After that,
 * nupdate or replay_update is called each frame. Both shrink the circle over one second from
 * basic_scale toward downscale, call ChangeColorCircle once, and then enter state 10, where live
 * play runs action() and replay waits replay_get_endtime seconds. release() hides the circle and
 * clears usethis, and init(level) sets the level-dependent values used by later casts.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Base class for a reusable area spell. usethis marks an active cast, and action_ani holds the
/// state: 0 after release, 1 just cast, 2 shrinking, 10 active, and in spell_freeze also 11 waiting
/// to thaw.
/// </summary>
public class spell
{
    /// <summary>
    /// Identifies the spell kind; releaseFreezing compares it with GEN_INX.FREEZE_S to find other
    /// freeze spells before casting them to spell_freeze.
    /// </summary>
    public GEN_INX ginx;
    public List<replay_event_element> replay_event;

    /// <summary>
    /// basic_scale is the circle size at the cast and downscale the size it shrinks toward in state
    /// 2; both have y 0, so the circle stays flat.
    /// </summary>
    public Vector3 basic_scale, downscale;
    public Transform tr;
    public Renderer renderer;
    public bool usethis;

    public int action_ani;
    /// <summary>
    /// Elapsed seconds, reset to 0 when state 1 runs and then advanced with Time.deltaTime, so the
    /// Time.time values the casts assign are overwritten before use.
    /// </summary>
    public float dtime;

    public Vector2 tempv2;
    /// <summary>
    /// Material colour read at construction; every cast restores it because ChangeColorCircle
    /// replaces it with the spell's own colour.
    /// </summary>
    public Color preColor;

    /// <summary>
    /// Set to true when the replay duration runs out, and read through IsEndReplay.
    /// </summary>
    public bool ck_replay_end;

    /// <summary>
    /// Each instance instantiates its own copy of the "circle" prefab and keeps it hidden until a
    /// cast, so one spell object can be reused for repeated casts.
    /// </summary>
    public spell()
    {
        GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("circle", typeof(GameObject)));
        tr = obj.transform;
        renderer = obj.GetComponent<Renderer>();
        renderer.enabled = false;
        preColor = renderer.material.color;
        basic_scale = new Vector3(4f, 0f, 4f);
        downscale = new Vector3(0.2f, 0f, 0.2f);
    }

    /// <summary>
    /// Sets level-dependent values; a level outside a subclass's switch leaves the previous values
    /// in place.
    /// </summary>
    public virtual void init(int _lev) { }

    public virtual void action()
    {
    }
    public virtual void replayOnSpell(Vector3 pos)
    { }
    public bool IsEndReplay() { return ck_replay_end; }
    /// <summary>
    /// Seconds the replay stays in state 10 before the spell ends; the base value 0 ends it on the
    /// first frame after the shrink, since dtime is then above 0.
    /// </summary>
    public virtual float replay_get_endtime()
    { return 0f; }

    /// <summary>
    /// Cached on entering state 10 so the end time is read once per cast.
    /// </summary>
    float endtime;
    /// <summary>
    /// Replay counterpart of nupdate. It does not check usethis and applies no effect; it only
    /// animates and counts time so the replay knows when the spell ends. Example: spell_rage
    /// returns 18, so the spell ends about 19 seconds after state 1, one second of shrinking plus
    /// 18 in state 10.
    /// </summary>
    public virtual void replay_update()
    {
        switch (action_ani)
        {
            case 1: //show
                dtime = 0f;
                action_ani = 2;
                break;
            case 2:
                dtime += Time.deltaTime;
                // Vector3.Lerp clamps t to 0..1, so at dtime 0.5 the scale is (2.1, 0, 2.1),
                // halfway from 4 to 0.2, and from dtime 1 on it stays downscale.
                tr.localScale = Vector3.Lerp(basic_scale, downscale, dtime);
                if (dtime >= 1f)
                {
                    // Reset so that state 10 measures its time from the end of the shrink.
                    dtime = 0f;
                    action_ani = 10;
                    ChangeColorCircle();
                    // Read after the switch to state 10, so values that init sets for the end time
                    // must be in place before this frame.
                    endtime = replay_get_endtime();
                }
                break;
            case 10: //spelling..
                dtime += Time.deltaTime;
                if (dtime > endtime)
                {
                    release();
                    ck_replay_end = true;
                }
                break;

        }
    }

    /// <summary>
    /// Live per-frame driver. Unlike replay_update, state 2 does not reset dtime, because state 10
    /// hands timing to action(), which keeps its own Time.time deadlines.
    /// </summary>
    public virtual void nupdate()
    {
        if (!usethis) return;

        switch (action_ani)
        {
            case 1: //show
                dtime = 0f;
                action_ani = 2;
                break;
            case 2:
                dtime += Time.deltaTime;
                tr.localScale = Vector3.Lerp(basic_scale, downscale, dtime);

                if (dtime >= 1f)
                {
                    action_ani = 10;
                    ChangeColorCircle();
                }
                break;
            case 10: //spelling..
                // Called every frame in state 10; subclasses throttle their ticks with lasttime
                // and call release to leave this state.
                action();
                break;
        }
    }

    /// <summary>
    /// Ends a cast early; subclasses override it to undo lasting effects before release.
    /// </summary>
    public virtual void force_release()
    {
        release();
    }

    /// <summary>
    /// Called once at the switch from shrinking to active, from both nupdate and replay_update, so
    /// its side effects also happen during replays.
    /// </summary>
    public virtual void ChangeColorCircle()
    {
    }

    /// <summary>
    /// Returns the spell to state 0 and hides the circle; with usethis false, nupdate returns at
    /// once.
    /// </summary>
    protected virtual void release()
    {
        renderer.enabled = false;
        action_ani = 0;
        usethis = false;
    }

    /// <summary>
    /// Starts a live cast at pos; subclasses ignore pos.y and place the circle at height 0.5.
    /// </summary>
    public virtual void OnSpell(Vector3 pos)
    {
    }
}

/// <summary>
/// Rage: while active, every 0.3 seconds it calls Spell_Rage on each living offense unit within 5
/// units of the centre, for 60 ticks, about 18 seconds, which matches its replay end time of 18.
/// </summary>
class spell_rage : spell
{
    float damagerate;
    float movementspeed;
    float lasttime;

    /// <summary>
    /// The list object s_data.GD.offense_army held at construction, so units added to it later are
    /// included.
    /// </summary>
    public List<unit> offenseunits;
    /// <summary>
    /// Ticks left in the live cast, set to 60 by OnSpell.
    /// </summary>
    private int pulse;

    public spell_rage()
    {
        ginx = GEN_INX.RAGE_S;
        offenseunits = s_data.GD.offense_army;
    }
    public override float replay_get_endtime()
    { return 18f; }

    /// <summary>
    /// Sets no pulse count, because the replay ends through replay_update's timer rather than
    /// through action.
    /// </summary>
    public override void replayOnSpell(Vector3 pos)
    {
        usethis = true;
        renderer.enabled = true;

        pos.y = 0.5f;
        tr.position = pos;

        action_ani = 1;
        dtime = Time.time;
        tempv2.y = 0.75f;
        tempv2.x = 0f;
        renderer.material.mainTextureOffset = tempv2;
        tr.localScale = basic_scale;
        renderer.material.color = preColor;

        s_data.GD.amount_troop_deployed += 10;
    }
    /// <summary>
    /// Writes speed and power into shared game data, where the rage effect reads them; for example,
    /// level 3 sets rage_mv_speed 3.0 and rage_power 2.5.
    /// </summary>
    public override void init(int lev)
    {
        switch (lev)
        {
            case 1:
                damagerate = 2.3f;
                movementspeed = 2.5f;
                break;
            case 2:
                damagerate = 2.4f;
                movementspeed = 2.75f;
                break;
            case 3:
                damagerate = 2.5f;
                movementspeed = 3.0f;
                break;
            case 4:
                damagerate = 2.6f;
                movementspeed = 3.25f;
                break;
            case 5:
                damagerate = 2.7f;
                movementspeed = 3.5f;
                break;
        }
        s_data.GD.rage_mv_speed = movementspeed;
        s_data.GD.rage_power = damagerate;

    }

    public override void OnSpell(Vector3 pos)
    {
        usethis = true;
        renderer.enabled = true;
        pulse = 60;
        pos.y = 0.5f;
        tr.position = pos;

        action_ani = 1;
        dtime = Time.time;
        tempv2.y = 0.75f;
        tempv2.x = 0f;
        renderer.material.mainTextureOffset = tempv2;
        tr.localScale = basic_scale;
        renderer.material.color = preColor;
        s_data.GD.amount_troop_deployed += 10;
    }

    /// <summary>
    /// Widens the circle to 10 and turns it magenta; the first tick comes 0.3 seconds later.
    /// </summary>
    public override void ChangeColorCircle()
    {
        tempv2.x = 0.25f;
        tempv2.y = 0.5f;
        tr.localScale = new Vector3(10, 0f, 10);
        Vector3 tempv3 = tr.position;
        tempv3.y = 0.5f;
        tr.position = tempv3;
        renderer.material.mainTextureOffset = tempv2;
        renderer.material.color = Color.magenta;
        lasttime = Time.time + 0.3f;
    }

    /// <summary>
    /// Runs a tick on the first frame after lasttime, then sets the next deadline 0.3 seconds on,
    /// so ticks come slightly more than 0.3 seconds apart.
    /// </summary>
    public override void action()
    {
        if (lasttime < Time.time)
        {
            pulse -= 1;
            lasttime = Time.time + 0.3f;
            for (int i = 0; i < offenseunits.Count; i++)
            {
                if (!offenseunits[i].alive) continue;
                if (offenseunits[i].GetDistance(tr.position) < 5f)
                {
                    offenseunits[i].Spell_Rage();
                }
            }
            // The unit pass runs before this test, so the 60th tick still applies rage before the
            // spell ends.
            if (pulse <= 0)
            {
                release();
            }
        }
    }
}

/// <summary>
/// Healing follows the rage pattern with 40 ticks of 0.3 seconds, about 12 seconds, matching its
/// replay end time of 12; each tick calls Spell_Healing and Healing(healing_pulse) on living
/// offense units within 5 units.
/// </summary>
class spell_healing : spell
{
    float lasttime;
    float healing_pulse;
    public List<unit> offenseunits;
    private int pulse;

    public spell_healing()
    {
        ginx = GEN_INX.HEALING_S;
        offenseunits = s_data.GD.offense_army;
    }

    public override float replay_get_endtime()
    { return 12f; }

    public override void replayOnSpell(Vector3 pos)
    {
        usethis = true;
        renderer.enabled = true;

        pos.y = 0.5f;
        tr.position = pos;

        action_ani = 1;
        dtime = Time.time;
        tempv2.y = 0.75f;
        tempv2.x = 0.75f;
        renderer.material.mainTextureOffset = tempv2;
        tr.localScale = basic_scale;
        renderer.material.color = preColor;

        s_data.GD.amount_troop_deployed += 10;
    }

    /// <summary>
    /// Levels 1 to 7 give 15 to 45 per tick in steps of 5; at level 2 a unit in range for all 40
    /// ticks receives 40 calls of Healing(20), 800 in total.
    /// </summary>
    public override void init(int lev)
    {
        switch (lev)
        {
            case 1:
                healing_pulse = 15f;
                break;
            case 2:
                healing_pulse = 20f;
                break;
            case 3:
                healing_pulse = 25f;

                break;
            case 4:
                healing_pulse = 30f;
                break;
            case 5:
                healing_pulse = 35f;
                break;
            case 6:
                healing_pulse = 40f;
                break;
            case 7:
                healing_pulse = 45f;
                break;
        }
    }

    public override void OnSpell(Vector3 pos)
    {
        usethis = true;
        renderer.enabled = true;
        // Forty ticks for the live cast.
        pulse = 40;
        pos.y = 0.5f;
        tr.position = pos;

        action_ani = 1;
        dtime = Time.time;
        tempv2.y = 0.75f;
        tempv2.x = 0.75f;
        renderer.material.mainTextureOffset = tempv2;
        tr.localScale = basic_scale;
        renderer.material.color = preColor;
        s_data.GD.amount_troop_deployed += 10;
    }

    public override void ChangeColorCircle()
    {
        tempv2.x = 0.25f;
        tempv2.y = 0.5f;
        tr.localScale = new Vector3(10, 0f, 10);
        renderer.material.mainTextureOffset = tempv2;
        renderer.material.color = Color.yellow;
        lasttime = Time.time + 0.3f;
        Vector3 tempv3 = tr.position;
        tempv3.y = 0.5f;
        tr.position = tempv3;
    }

    public override void action()
    {
        if (lasttime < Time.time)
        {
            pulse -= 1;
            lasttime = Time.time + 0.3f;
            for (int i = 0; i < offenseunits.Count; i++)
            {
                if (!offenseunits[i].alive) continue;
                if (offenseunits[i].GetDistance(tr.position) < 5f)
                {
                    offenseunits[i].Spell_Healing();
                    offenseunits[i].Healing(healing_pulse);
                }
            }
            if (pulse <= 0)
            {
                release();
            }
        }
    }
}

/// <summary>
/// Lightning: six strikes 0.4 seconds apart, the first at the circle centre and the next five
/// offset by row spellcount-1 of gd.pattern. Each strike damages buildings, walls and defense units
/// near its point, and a second circle (subtr) marks that point, parked at y 5000 while idle.
/// </summary>
class spell_lightning : spell
{
    float lasttime;
    float power;

    /// <summary>
    /// Strikes done in this cast, from 0 up to 6.
    /// </summary>
    int count;
    float slippower;

    /// <summary>
    /// Point of the current strike.
    /// </summary>
    Vector3 posv3;
    Transform subtr;
    Renderer subrenderer;

    gmdata gd;

    /// <summary>
    /// Selects the row of gd.pattern; OnSpell copies it from gd.spellcount, while replayOnSpell
    /// leaves it as it is.
    /// </summary>
    public int spellcount;

    /// <summary>
    /// Builds the strike marker: a second circle, white, hidden and parked far above the map at y
    /// 5000.
    /// </summary>
    public spell_lightning()
    {
        ginx = GEN_INX.LIGHTENING_S;

        GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("circle", typeof(GameObject)));
        subtr = obj.transform;
        subtr.position = new Vector3(0f, 5000f, 0f);
        subtr.localScale = new Vector3(4f, 0f, 4f);
        subrenderer = obj.GetComponent<Renderer>();

        subrenderer.material.color = Color.white;
        subrenderer.enabled = false;
        tempv2.y = 0.5f;
        tempv2.x = 0.25f;
        subrenderer.material.mainTextureOffset = tempv2;
    }
    /// <summary>
    /// Levels 1 to 7 set power from 50 to 95. gd is assigned here as well, so init must run before
    /// OnSpell, which reads gd.spellcount.
    /// </summary>
    public override void init(int lev)
    {
        switch (lev)
        {
            case 1:
                power = 50;
                break;
            case 2:
                power = 55f;
                break;
            case 3:
                power = 60f;
                break;
            case 4:
                power = 65f;
                break;
            case 5:
                power = 75f;
                break;
            case 6:
                power = 85f;
                break;
            case 7:
                power = 95f;
                break;
        }
        gd = s_data.GD;
    }

    /// <summary>
    /// Three seconds in state 10, enough for six markers 0.4 seconds apart, the last at about 2.4
    /// seconds.
    /// </summary>
    public override float replay_get_endtime()
    {
        return 3f;
    }

    public override void replayOnSpell(Vector3 pos)
    {
        usethis = true;
        renderer.enabled = true;
        pos.y = 0.5f;
        tr.position = pos;

        action_ani = 1;
        dtime = Time.time;
        tempv2.y = 0.75f;
        tempv2.x = 0.5f;
        count = 0;
        renderer.material.mainTextureOffset = tempv2;
        tr.localScale = basic_scale;
        renderer.material.color = preColor;

        s_data.GD.amount_troop_deployed += 10;
    }

    /// <summary>
    /// Draws the strike markers at the same points as shot() but deals no damage; it runs after the
    /// base update, so the strike check sees state 10 in the frame where it is entered.
    /// </summary>
    public override void replay_update()
    {
        base.replay_update();
        if (action_ani == 10 && count < 6 && lasttime < Time.time)
        {
            lasttime = Time.time + 0.4f;

            if (count == 0)
            {
                posv3 = tr.position;
                posv3.y = 0.12f;
            }
            else
            {
                posv3 = tr.position;
                posv3.y = 0.12f;
                // Strike k, for k from 1 to 5, uses column k-1, so columns 0 to 4 of the pattern
                // row are read.
                posv3 += gd.pattern[spellcount - 1, count - 1];
            }
            // The marker is drawn at height 0.5.
            posv3.y = 0.5f;
            subtr.position = posv3;
            subrenderer.enabled = true;
            count++;
        }
    }

    public override void OnSpell(Vector3 pos)
    {
        usethis = true;
        renderer.enabled = true;
        pos.y = 0.5f;
        tr.position = pos;

        action_ani = 1;
        dtime = Time.time;
        tempv2.y = 0.75f;
        tempv2.x = 0.5f;
        count = 0;
        renderer.material.mainTextureOffset = tempv2;
        tr.localScale = basic_scale;
        renderer.material.color = preColor;
        // Keeps the pattern row chosen at cast time for all six strikes.
        spellcount = gd.spellcount;

        s_data.GD.amount_troop_deployed += 10;
    }

    public override void ChangeColorCircle()
    {
        tempv2.x = 0.25f;
        tempv2.y = 0.5f;
        tr.localScale = new Vector3(7, 0f, 7);
        renderer.material.mainTextureOffset = tempv2;
        renderer.material.color = Color.blue;
        lasttime = Time.time + 0.4f;
        Vector3 tempv3 = tr.position;
        tempv3.y = 0.5f;
        tr.position = tempv3;
    }

    /// <summary>
    /// Resolves one strike: count 0 hits the circle centre, and later counts add gd.pattern
    /// offsets. Damage to buildings and walls falls off linearly: full power up to 1 unit from the
    /// strike point, power*(2-dis) from 1 to 2 units, none beyond; for example, power 60 at 1.5
    /// units deals 30.
    /// </summary>
    void shot()
    {
        if (count == 0)
        {
            posv3 = tr.position;
            posv3.y = 0.12f;
        }
        else
        {
            posv3 = tr.position;
            posv3.y = 0.12f;
            posv3 += gd.pattern[spellcount - 1, count - 1];
        }
        int i;
        int def_i;
        float dis;

        for (i = 0; i < gd.list_building.Count; i++)
        {
            if (!gd.list_building[i].alive) continue;

            def_i = gd.list_building[i].master_Index;
            // Skips buildings with master_Index from 40 to 48, and those for which
            // gd.ck_hiddentesla returns true.
            if (def_i > (39) && def_i < (49)) continue;

            if (gd.ck_hiddentesla(gd.list_building[i].master_Index))
                continue;

            // A building within 1 unit of the circle centre takes full power on each strike
            // wherever that strike lands; other buildings are measured from the strike point.
            if (gd.list_building[i].GetDistance(tr.position) <= 1f)
            {
                gd.list_building[i].damage(power);
            }
            else
            {
                dis = gd.list_building[i].GetDistance(posv3);
                if (dis <= 2)
                {
                    if (dis <= 1f)
                        gd.list_building[i].damage(power);
                    else
                        gd.list_building[i].damage(power * (2 - dis));
                }
            }
        }
        for (i = 0; i < gd.walls.Count; i++)
        {
            if (!gd.walls[i].alive) continue;

            dis = gd.walls[i].GetDistance(posv3);
            if (dis <= 2)
            {
                if (dis <= 1f)
                    gd.walls[i].damage(power);
                else
                    gd.walls[i].damage(power * (2 - dis));
            }

        }

        // Defense units take full power anywhere within 2 units of the strike point, with no
        // falloff.
        for (i = 0; i < gd.defense_army.Count; i++)
        {
            if (!gd.defense_army[i].alive) continue;

            if (gd.defense_army[i].GetDistance(posv3) <= 2f)
            {
                gd.defense_army[i].damage(power);
            }
        }

        posv3.y = 0.5f;
        subtr.position = posv3;
        subrenderer.enabled = true;
    }

    /// <summary>
    /// After the sixth strike, the spell releases the next time lasttime passes, about 0.4 seconds
    /// later.
    /// </summary>
    public override void action()
    {
        if (count < 6 && lasttime < Time.time)
        {
            lasttime = Time.time + 0.4f;
            shot();
            count++;
        }
        else if (lasttime < Time.time)
        {
            release();
        }
    }
    /// <summary>
    /// Also parks and hides the strike marker, which the base release does not know about.
    /// </summary>
    protected override void release()
    {
        subtr.position = new Vector3(0f, 5000f, 0f);
        subrenderer.enabled = false;
        renderer.enabled = false;
        action_ani = 0;
        usethis = false;
    }
}

/// <summary>
/// Jump: on activation it collects the walls within jump_radius into its list gwall, adds that list
/// to the shared gwalls and announces a re-detection at the circle. For pulsetime seconds it then
/// calls Spell_Jump every 0.3 seconds on living offense units within the radius, and at the end it
/// removes its list from gwalls and empties it.
/// </summary>
class spell_jump : spell
{
    float lasttime;
    float jumptime;

    public List<unit> offenseunits;
    int pulsetime;

    float jump_radius = 3.5f;
    /// <summary>
    /// The single list object this spell adds to gwalls; removal finds it by reference.
    /// </summary>
    List<wall> gwall;
    List<List<wall>> gwalls;

    List<wall> walls;

    bool jumpstate;

    public spell_jump()
    {
        ginx = GEN_INX.JUMP_S;
        offenseunits = s_data.GD.offense_army;
        // Both lists are the ones s_data.GD holds, so walls added there later are seen by
        // SetJumpwall.
        gwalls = s_data.GD.gwalls; walls = s_data.GD.walls;
        gwall = new List<wall>();
    }
    /// <summary>
    /// pulsetime serves as both the live duration and the replay end time; levels 1 to 3 give 20,
    /// 40 and 60 seconds.
    /// </summary>
    public override float replay_get_endtime()
    {
        return pulsetime;
    }
    public override void replayOnSpell(Vector3 pos)
    {
        usethis = true;
        renderer.enabled = true;
        pos.y = 0.5f;
        tr.position = pos;
        action_ani = 1;
        dtime = Time.time;
        tempv2.y = 0.75f;
        tempv2.x = 0.25f;
        renderer.material.mainTextureOffset = tempv2;
        tr.localScale = basic_scale;

        s_data.GD.amount_troop_deployed += 10;
        renderer.material.color = preColor;
    }
    public override void init(int lev)
    {
        switch (lev)
        {
            case 1:
                pulsetime = 20;
                break;
            case 2:
                pulsetime = 40;
                break;
            case 3:
                pulsetime = 60;
                break;
        }
    }

    public override void OnSpell(Vector3 pos)
    {
        usethis = true;
        renderer.enabled = true;
        pos.y = 0.5f;
        tr.position = pos;

        action_ani = 1;
        dtime = Time.time;
        tempv2.y = 0.75f;
        tempv2.x = 0.25f;
        renderer.material.mainTextureOffset = tempv2;
        tr.localScale = basic_scale;
        s_data.GD.amount_troop_deployed += 10;
        renderer.material.color = preColor;
    }

    public override void ChangeColorCircle()
    {
        tempv2.x = 0.25f;
        tempv2.y = 0.5f;
        // The circle is lowered by 0.2 while walls are measured and the re-detection is announced,
        // then its y is set to 0.5 at the end.
        tr.position += new Vector3(0f, -0.2f, 0f);
        tr.localScale = new Vector3(7, 0f, 7);
        renderer.material.mainTextureOffset = tempv2;
        renderer.material.color = Color.green;
        renderer.enabled = true;

        lasttime = Time.time + 0.3f;
        // Absolute time at which action stops jumping and cleans up.
        jumptime = pulsetime + Time.time;
        SetJumpwall();
        s_data.GD.announce_reDetection(tr.position);
        Vector3 tempv3 = tr.position;
        tempv3.y = 0.5f;
        tr.position = tempv3;

    }
    /// <summary>
    /// Includes walls at exactly jump_radius and adds to whatever gwall holds; the end of action
    /// and force_release empty it, so a reused spell starts from an empty list.
    /// </summary>
    void SetJumpwall()
    {
        for (int i = 0; i < walls.Count; i++)
        {
            if (walls[i].GetDistance(tr.position) <= jump_radius)
            {
                gwall.Add(walls[i]);
            }
        }
        gwalls.Add(gwall);


    }
    /// <summary>
    /// Empties gwall so the walls it held no longer appear through the shared gwalls entry.
    /// </summary>
    public override void force_release()
    {
        gwall.Clear();
        release();
    }
    public override void action()
    {
        if (jumptime >= Time.time)
        {
            if (lasttime < Time.time)
            {
                lasttime = Time.time + 0.3f;
                for (int i = 0; i < offenseunits.Count; i++)
                {
                    if (!offenseunits[i].alive) continue;
                    if (offenseunits[i].GetDistance(tr.position) < jump_radius)
                    {
                        offenseunits[i].Spell_Jump();
                    }
                }
            }
        }
        else
        {
            int i;
            // Searches by reference, so a list from another jump spell holding the same walls is
            // not matched.
            for (i = 0; i < gwalls.Count; i++)
            {
                if (gwalls[i] == gwall)
                {
                    break;
                }
            }
            gwalls.RemoveAt(i);
            gwall.Clear();
            release();
        }
    }
}

/// <summary>
/// Freeze: when active, it makes one pass that freezes each living defense building whose nearest
/// point lies within 3 units of the centre and each living defense unit within 3 units, records
/// them in freezingObj, and then waits freezingTime in state 11. When that time is up, it thaws
/// only the objects no other active freeze still holds.
/// </summary>
class spell_freeze : spell
{
    float freezingTime;
    float movementspeed;
    float lasttime;
    float freezingRadius;

    public List<unit> defenseunits;
    public List<building> defensebuildings;
    /// <summary>
    /// Objects frozen by this cast; other freeze spells read it through sub_isexist.
    /// </summary>
    public List<OBJs> freezingObj;

    /// <summary>
    /// Circle centre at height 0.1, set by OnSpell and used by action for all distances.
    /// </summary>
    Vector3 tempv3;

    public spell_freeze()
    {
        ginx = GEN_INX.FREEZE_S;
        freezingObj = new List<OBJs>();
        freezingRadius = 3f;

        defenseunits = s_data.GD.defense_army;
        defensebuildings = s_data.GD.list_building;
    }
    public override float replay_get_endtime()
    { return this.freezingTime; }

    public override void replayOnSpell(Vector3 pos)
    {
        usethis = true;
        renderer.enabled = true;

        pos.y = 0.5f;
        tr.position = pos;

        action_ani = 1;
        dtime = Time.time;
        tempv2.y = 0.25f;
        tempv2.x = 0.5f;
        renderer.material.mainTextureOffset = tempv2;
        tr.localScale = basic_scale;
        renderer.material.color = preColor;
        s_data.GD.amount_troop_deployed += 10;
    }

    /// <summary>
    /// Levels 1 to 6 give 5 to 9 seconds of freeze.
    /// </summary>
    public override void init(int _lev)
    {
        switch (_lev)
        {
            case 1:
                freezingTime = 5f;
                break;
            case 2:
                freezingTime = 5.75f;
                break;
            case 3:
                freezingTime = 6.5f;
                break;
            case 4:
                freezingTime = 7.25f;
                break;
            case 5:
                freezingTime = 8f;
                break;
            case 6:
                freezingTime = 9f;
                break;
        }
    }

    public override void OnSpell(Vector3 pos)
    {
        usethis = true;
        renderer.enabled = true;
        pos.y = 0.5f;
        tr.position = pos;

        action_ani = 1;
        dtime = Time.time;
        tempv2.y = 0.25f;
        tempv2.x = 0.5f;
        renderer.material.mainTextureOffset = tempv2;
        tr.localScale = basic_scale;
        renderer.material.color = preColor;
        tempv3 = tr.position;
        tempv3.y = 0.1f;

        s_data.GD.amount_troop_deployed += 10;
    }

    public override void force_release()
    {
        for (int i = 0; i < freezingObj.Count; i++)
        {
            freezingObj[i].Freezing(false);
        }
        release();
    }

    public override void ChangeColorCircle()
    {
        tempv2.x = 0.25f;
        tempv2.y = 0.5f;
        tr.localScale = new Vector3(6, 0f, 6);
        renderer.material.mainTextureOffset = tempv2;
        renderer.material.color = Color.cyan;
        lasttime = Time.time + 0.3f;
        Vector3 tempv3 = tr.position;
        tempv3.y = 0.5f;
        tr.position = tempv3;
    }

    /// <summary>
    /// Runs once per cast: it ends by moving to state 11, which only this class's nupdate handles.
    /// freezingObj is cleared first so a reused spell forgets its previous targets.
    /// </summary>
    public override void action()
    {
        freezingObj.Clear();

        for (int i = 0; i < defensebuildings.Count; i++)
        {
            if (!defensebuildings[i].alive) continue;

            if (s_data.GD.ck_hiddentesla(defensebuildings[i].master_Index))
                continue;

            // Measures to the building point nearest the centre, so a large building counts when
            // its edge is within the radius.
            if (Vector3.Distance(defensebuildings[i].GetNearDPosition(tempv3.x, tempv3.z), tempv3) < freezingRadius)
            {
                defensebuildings[i].Freezing(true);
                freezingObj.Add(defensebuildings[i]);
            }
        }

        for (int i = 0; i < defenseunits.Count; i++)
        {
            if (!defenseunits[i].alive) continue;

            if (defenseunits[i].GetDistance(tempv3) < freezingRadius)
            {
                defenseunits[i].Freezing(true);
                freezingObj.Add(defenseunits[i]);
            }
        }
        // Absolute thaw time; at level 3 it is 6.5 seconds after this pass.
        lasttime = Time.time + freezingTime;
        action_ani = 11;
    }

    /// <summary>
    /// Linear search by reference equality through the other spell's frozen list.
    /// </summary>
    bool sub_isexist(spell_freeze another_freeze_spell, OBJs one)
    {
        List<OBJs> others = another_freeze_spell.freezingObj;
        for (int i = 0; i < others.Count; i++)
        {
            if (one == others[i])
                return true;
        }
        return false;
    }
    /// <summary>
    /// Unfreezes only the objects that no other freeze spell still in use in the shared spell list
    /// has captured.
    /// </summary>
    void releaseFreezing()
    {
        int i, j;
        List<spell> spells = s_data.GD.spellobjs;
        for (i = 0; i < freezingObj.Count; i++)
        {
            bool stillfreeze = false;
            for (j = 0; j < spells.Count; j++)
            {
                if (spells[j].ginx != GEN_INX.FREEZE_S)
                    continue;
                // A freeze that ended in this frame, before this one, holds nothing any more.
                if (spells[j] == this || !spells[j].usethis)
                    continue;
                if (sub_isexist((spell_freeze)spells[j], freezingObj[i]))
                {
                    stillfreeze = true;
                    break;
                }
            }
            if (!stillfreeze)
                freezingObj[i].Freezing(false);
        }
    }

    /// <summary>
    /// Adds state 11 to the base live driver; replays use the base replay_update, which only waits
    /// freezingTime and freezes nothing.
    /// </summary>
    public override void nupdate()
    {
        if (!usethis) return;

        switch (action_ani)
        {
            case 1: //show
                dtime = 0f;
                action_ani = 2;
                break;
            case 2:
                dtime += Time.deltaTime;
                tr.localScale = Vector3.Lerp(basic_scale, downscale, dtime);

                if (dtime >= 1f)
                {
                    action_ani = 10;
                    ChangeColorCircle();
                }
                break;
            case 10: //spelling..
                action();
                break;
            case 11://cool time
                if (lasttime < Time.time)
                {
                    releaseFreezing();
                    // Thawing runs before release, and objects still held by another active freeze
                    // stay frozen until that spell ends.
                    release();
                }
                break;
        }
    }

}

/// <summary>
/// Haste: for hastetime seconds after activation, every 0.3 seconds it calls Spell_Haste on living
/// offense units within 4 units; each cast adds 5 to amount_troop_deployed instead of 10.
/// </summary>
class spell_haste : spell
{
    float movementspeed;
    float lasttime;
    float fulltime;
    float hastetime;

    public List<unit> offenseunits;
    private int duration;
    private float radius;

    public spell_haste()
    {
        ginx = GEN_INX.HASTE_S;
        offenseunits = s_data.GD.offense_army;
    }
    public override float replay_get_endtime()
    {
        return hastetime;
    }

    public override void replayOnSpell(Vector3 pos)
    {
        usethis = true;
        renderer.enabled = true;

        pos.y = 0.5f;
        tr.position = pos;

        action_ani = 1;
        dtime = Time.time;
        tempv2.y = 0.25f;
        tempv2.x = 0f;
        renderer.material.mainTextureOffset = tempv2;
        tr.localScale = basic_scale;
        renderer.material.color = preColor;

        s_data.GD.amount_troop_deployed += 5;
    }
    /// <summary>
    /// Levels 1 to 4 give speeds of 3.5 to 5.75 and durations of 10 to 25 seconds; level 2 sets
    /// 4.25 and 15 seconds and stores the speed in haste_mv_speed.
    /// </summary>
    public override void init(int lev)
    {
        switch (lev)
        {

            case 1:
                movementspeed = 3.5f;
                hastetime = 10f;
                break;
            case 2:
                movementspeed = 4.25f;
                hastetime = 15f;
                break;
            case 3:
                movementspeed = 5f;
                hastetime = 20f;
                break;
            case 4:
                movementspeed = 5.75f;
                hastetime = 25f;
                break;
        }
        s_data.GD.haste_mv_speed = movementspeed;

    }

    public override void OnSpell(Vector3 pos)
    {
        usethis = true;
        renderer.enabled = true;
        pos.y = 0.5f;
        tr.position = pos;

        action_ani = 1;
        dtime = Time.time;
        tempv2.y = 0.25f;
        tempv2.x = 0f;
        renderer.material.mainTextureOffset = tempv2;
        tr.localScale = basic_scale;
        renderer.material.color = preColor;
        s_data.GD.amount_troop_deployed += 5;


    }

    public override void ChangeColorCircle()
    {
        tempv2.x = 0.25f;
        tempv2.y = 0.5f;
        tr.localScale = new Vector3(8, 0f, 8);
        renderer.material.mainTextureOffset = tempv2;
        renderer.material.color = new Color(0.95f, 0.1f, 0.1f);
        lasttime = Time.time + 0.3f;
        // Absolute end of the effect; action releases on the first frame after it.
        fulltime = Time.time + hastetime;
        Vector3 tempv3 = tr.position;
        tempv3.y = 0.5f;
        tr.position = tempv3;
    }
    public override void action()
    {
        if (fulltime > Time.time)
        {
            if (lasttime < Time.time)
            {
                lasttime = Time.time + 0.3f;
                for (int i = 0; i < offenseunits.Count; i++)
                {
                    if (!offenseunits[i].alive) continue;

                    if (offenseunits[i].GetDistance(tr.position) <= 4f)
                    {
                        offenseunits[i].Spell_Haste();
                    }
                }
            }
        }
        else
        {
            release();
        }
    }
}

/// <summary>
/// Poison: for 15 seconds after activation, every 0.2 seconds it calls Spell_Poison on living
/// defense units within 4 units, passing the seconds gathered since the previous tick; init writes
/// the strength values into shared game data.
/// </summary>
class spell_poison : spell
{
    float lasttime;
    public List<unit> defenseunits;
    float poison_radius;
    float fulltime;
    /// <summary>
    /// Inside spell_poison's own methods this name refers to this field, while the base nupdate and
    /// replay_update keep using the inherited dtime.
    /// </summary>
    float dtime;
    public spell_poison()
    {
        ginx = GEN_INX.POISON_S;
        defenseunits = s_data.GD.defense_army;
        poison_radius = 4f;
    }
    public override float replay_get_endtime()
    {
        return 15f;
    }
    public override void replayOnSpell(Vector3 pos)
    {
        usethis = true;
        renderer.enabled = true;

        pos.y = 0.5f;
        tr.position = pos;

        action_ani = 1;
        dtime = Time.time;
        tempv2.y = 0.25f;
        tempv2.x = 0.25f;
        renderer.material.mainTextureOffset = tempv2;
        tr.localScale = basic_scale;
        renderer.material.color = preColor;

        s_data.GD.amount_troop_deployed += 5;
    }

    /// <summary>
    /// Each level sets three shared values together; level 3, for example, gives 45, 66 and 145.
    /// </summary>
    public override void init(int lev)
    {
        switch (lev)
        {
            case 1:
                s_data.GD.poison_down_at_speed = 35f;
                s_data.GD.poison_down_mv_speed = 74f;
                s_data.GD.poison_power = 90f;
                break;
            case 2:
                s_data.GD.poison_down_at_speed = 40f;
                s_data.GD.poison_down_mv_speed = 70f;
                s_data.GD.poison_power = 115f;
                break;
            case 3:
                s_data.GD.poison_down_at_speed = 45f;
                s_data.GD.poison_down_mv_speed = 66f;
                s_data.GD.poison_power = 145f;
                break;
            case 4:
                s_data.GD.poison_down_at_speed = 50f;
                s_data.GD.poison_down_mv_speed = 62f;
                s_data.GD.poison_power = 180f;
                break;
            case 5:
                s_data.GD.poison_down_at_speed = 55f;
                s_data.GD.poison_down_mv_speed = 60f;
                s_data.GD.poison_power = 220f;
                break;
        }
    }

    public override void OnSpell(Vector3 pos)
    {
        usethis = true;
        renderer.enabled = true;

        pos.y = 0.5f;
        tr.position = pos;

        action_ani = 1;
        dtime = Time.time;
        tempv2.y = 0.25f;
        tempv2.x = 0.25f;
        renderer.material.mainTextureOffset = tempv2;
        tr.localScale = basic_scale;
        renderer.material.color = preColor;
        dtime = 0f;
        s_data.GD.amount_troop_deployed += 5;
    }

    public override void ChangeColorCircle()
    {
        tempv2.x = 0.25f;
        tempv2.y = 0.5f;
        tr.localScale = new Vector3(8, 0f, 8);
        renderer.material.mainTextureOffset = tempv2;
        renderer.material.color = new Color(0.9f, 0.2f, 0f);
        // Fixed 15-second duration, equal to the replay end time.
        fulltime = Time.time + 15f;
        lasttime = Time.time + 0.3f;
        Vector3 tempv3 = tr.position;
        tempv3.y = 0.5f;
        tr.position = tempv3;
    }

    public override void action()
    {
        if (fulltime > Time.time)
        {
            // Adds up frame times so each tick passes the real elapsed time, about 0.2 seconds or
            // slightly more, because a tick waits for the first frame after lasttime.
            dtime += Time.deltaTime;
            if (lasttime < Time.time)
            {
                lasttime = Time.time + 0.2f;
                for (int i = 0; i < defenseunits.Count; i++)
                {
                    if (!defenseunits[i].alive) continue;
                    if (defenseunits[i].GetDistance(tr.position) <= 4f)
                    {
                        defenseunits[i].Spell_Poison(dtime);
                    }
                }
                // Restarts the count so the next tick passes only the time since this one.
                dtime = 0f;
            }
        }
        else
        {
            release();
        }
    }
}
