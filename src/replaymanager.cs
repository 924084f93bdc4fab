using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records an attack into clip and plays a clip back.
/// </summary>
public class replaymanager
{
    public replayclip clip = new replayclip();

    // The pools: the elements handed out while recording pooled_clip. A recording starts with a
    // new clip (attack_mode), and the elements of the clip it replaces are handed out again.
    replayclip pooled_clip;
    List<replay_gen_element> gen_pool = new List<replay_gen_element>();
    List<replay_event_element> eve_pool = new List<replay_event_element>();
    List<replay_active_element> act_pool = new List<replay_active_element>();
    int gen_used;
    int eve_used;
    int act_used;

    void ck_new_recording()
    {
        if (pooled_clip == clip) return;
        pooled_clip = clip;
        gen_used = 0;
        eve_used = 0;
        act_used = 0;
    }

    public replay_gen_element get_gen_element()
    {
        ck_new_recording();
        if (gen_used == gen_pool.Count) gen_pool.Add(new replay_gen_element());
        replay_gen_element g = gen_pool[gen_used++];
        g.ID = 0;
        g.kindofunit = KINDTROOP.GENERAL_TROOP;
        g.ginx = GEN_INX.BABARIAN;
        g.pos_x = 0f;
        g.pos_z = 0f;
        g.lev = 0;
        g.gentime = 0f;
        g.r_event.Clear();
        g.r_active.Clear();
        g.usethis = false;
        return g;
    }

    public replay_event_element get_eve_element()
    {
        ck_new_recording();
        if (eve_used == eve_pool.Count) eve_pool.Add(new replay_event_element());
        replay_event_element e = eve_pool[eve_used++];
        e.occur = 0f;
        e.replaymode = REPLAYMODE.ACTIVE_APPEAR;
        e.addtion_inform = 0f;
        e.usethis = true;
        return e;
    }

    public replay_active_element get_act_element()
    {
        ck_new_recording();
        if (act_used == act_pool.Count) act_pool.Add(new replay_active_element());
        replay_active_element a = act_pool[act_used++];
        a.endtime = 0f;
        a.replaymode = REPLAYMODE.ACTIVE_APPEAR;
        a.d_x = 0f;
        a.d_z = 0f;
        a.usethis = true;
        return a;
    }

    /// <summary>
    /// A clip downloaded from the map server becomes the clip to play.
    /// </summary>
    public void Setpack(byte[] p)
    {
        replayclip c = new replayclip();
        c.setPack(p);
        clip = c;
    }

    /// <summary>
    /// Readies clip to be played from its start: every unit, spell, action and event unused again,
    /// and each building, wall and trap given its recorded events.
    /// </summary>
    public void StartReplay()
    {
        for (int i = 0; i < clip.list_unit_skill.Count; i++)
        {
            replay_gen_element g = clip.list_unit_skill[i];
            g.usethis = true;
            for (int j = 0; j < g.r_event.Count; j++) g.r_event[j].usethis = true;
            for (int j = 0; j < g.r_active.Count; j++) g.r_active[j].usethis = true;
        }
        OBJs[] objs = s_data.GD.MasterArray;
        for (int a = 0; a < objs.Length; a++)
        {
            BUILDING_OBJ b = (BUILDING_OBJ)objs[a];
            b.rdef = clip.list_defense[a];
            b.rdef.usethis = true;
            for (int j = 0; j < b.rdef.r_event.Count; j++) b.rdef.r_event[j].usethis = true;
            b.replay_event = b.rdef.r_event;
            b.replay_event_Count = 0;
            b.ck_replay_event_end = b.replay_event.Count == 0;
        }
    }

    /// <summary>
    /// One frame of the replay, at gm's record clock: what was put down by now appears, then units,
    /// spells, buildings, walls and traps play what they recorded. At the clip's end the replay
    /// stops on the recorded percent.
    /// </summary>
    public void replaying()
    {
        gmdata gd = s_data.GD;
        gm GM = gd.GM;
        float checktime = GM.getGentime_record();
        for (int i = 0; i < clip.list_unit_skill.Count; i++)
        {
            replay_gen_element g = clip.list_unit_skill[i];
            if (!g.usethis || g.gentime > checktime) continue;
            g.usethis = false;
            GM.replay_battlestartin();
            if (g.ginx >= GEN_INX.LIGHTENING_S && g.ginx <= GEN_INX.SUMMON_S)
            {
                gen_spell(gd, g);
            }
            else
            {
                gen_unit(gd, g, checktime);
            }
        }
        for (int i = 0; i < gd.offense_army.Count; i++) gd.offense_army[i].replay_update(checktime);
        for (int i = 0; i < gd.defense_army.Count; i++) gd.defense_army[i].replay_update(checktime);
        for (int i = 0; i < gd.spellobjs.Count; i++) gd.spellobjs[i].replay_update();
        for (int i = 0; i < gd.list_building.Count; i++) gd.list_building[i].replay_update(checktime);
        for (int i = 0; i < gd.walls.Count; i++) gd.walls[i].replay_update(checktime);
        for (int i = 0; i < gd.list_trap.Count; i++) gd.list_trap[i].replay_update(checktime);
        if (checktime > clip.endtime)
        {
            GM.percent = clip.percent;
            GM.playpercent.text = clip.percent + "%";
            GM.GAMEOVER = true;
        }
    }

    /// <summary>
    /// A spell as GenerateObj casts it; lightning's level carries its strike pattern in the tens.
    /// </summary>
    void gen_spell(gmdata gd, replay_gen_element g)
    {
        spell s = gd.unitmamager.GetSpell(g.ginx);
        if (g.ginx == GEN_INX.LIGHTENING_S)
        {
            s.init(g.lev % 10);
            ((spell_lightning)s).spellcount = g.lev / 10 + 1;
        }
        else
        {
            s.init(g.lev);
        }
        s.ck_replay_end = false;
        gd.spellobjs.Add(s);
        s.replayOnSpell(new Vector3(g.pos_x, -0.2f, g.pos_z));
    }

    /// <summary>
    /// A unit as GenerateObj or the castle puts it down, with its recorded id, actions and events.
    /// </summary>
    void gen_unit(gmdata gd, replay_gen_element g, float checktime)
    {
        unit u = gd.unitmamager.GetUnit(g.ginx);
        u.ID = g.ID;
        u.rgen = g;
        UNIT_MODE umode = g.kindofunit == KINDTROOP.DEFENSE_TROOP ? UNIT_MODE.DEFENSE : UNIT_MODE.OFFENSE;
        gd.GenUnit(u, g.lev, umode, new Vector3(g.pos_x, 0f, g.pos_z));
        // A hero's ability greys its slot on the deploy bar.
        int slot = gd.list_attack_subject_units.FindIndex(d => d.inx == (int)g.ginx);
        switch (g.ginx)
        {
            case GEN_INX.BABARIANKING: ((babarianking)u).dbar_index = slot; break;
            case GEN_INX.ARCHERQUEEN: ((archerqueen)u).dbar_index = slot; break;
            case GEN_INX.GRANDWARDEN: ((grandwarden)u).dbar_index = slot; break;
        }
        u.replay_event = g.r_event;
        u.ck_replay_event_end = false;
        u.ck_replay_active_end = g.r_active.Count == 0;
        if (g.r_active.Count > 0)
        {
            u.set_replay_active(g.r_active, checktime);
        }
    }
}
