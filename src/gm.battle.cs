using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// gm's army and battle pieces.
/// </summary>
public partial class gm : MonoBehaviour, iscrollview
{
    ushort unit_id;

    /// <summary>
    /// The army screen: the troop list on the deploy bar, the castle list above it, the first unit
    /// page. A challenge takes its limits from the mission's conditions and starts a new army.
    /// </summary>
    void offense_mode(DISPLAYMODE from)
    {
        offensemode_cam.enabled = true;
        if (displayMode == DISPLAYMODE.CHALLENGE_OFFENSE)
        {
            setting_challenger_unit_condition();
            reset_dbarobject();
            gd.number_current_unit = 0;
            gd.number_current_spell = 0;
            gd.number_current_unit_castle = 0;
            gd.number_current_spell_castle = 0;
        }
        else
        {
            gd.number_max_unit = 240;
            gd.number_max_spell = 11;
            gd.number_max_unit_castle = 35;
            gd.number_max_spell_castle = 2;
        }
        dbarmanager.SetList(gd.list_ready_subject_units_castle, false, true);
        cou.SetObjectw(dbarmanager.DOBJ_CASTLE);
        dbarmanager.SetList(gd.list_ready_subject_units, false, false);
        sv.SetObjectw(dbarmanager.DOBJ);
        // The bars' items are shared with the deploy bar, which greys what a battle used up.
        dbarmanager.RebootColor();
        sv.On();
        cou.On();
        unit_screen_index = 0;
        OnTroopScreen(true);
        offensemode_screen();
        inx_dbar = 0;
        if (gd.list_ready_subject_units.Count > 0)
        {
            dbarmanager.selectObj(0);
        }
        else
        {
            dbarmanager.relese_none_selected();
        }
        renovate_selected_img();
        SetGWbutton();
        tx_troop_info.text = GetText_TroopAndSpell(false);
        tx_castle_info.text = GetText_TroopAndSpell(true);
    }

    string GetText_TroopAndSpell(bool castle)
    {
        if (castle)
        {
            return "Castle Troops " + gd.number_current_unit_castle + "/" + gd.number_max_unit_castle
                + "  Spells " + gd.number_current_spell_castle + "/" + gd.number_max_spell_castle;
        }
        return "Troops " + gd.number_current_unit + "/" + gd.number_max_unit
            + "  Spells " + gd.number_current_spell + "/" + gd.number_max_spell;
    }

    /// <summary>
    /// Ids of the units made during an attack, counted from 1 in each attack.
    /// </summary>
    public ushort Get_UNIT_ID()
    {
        unit_id++;
        return unit_id;
    }

    /// <summary>
    /// The battle. From the army screen the current war base is attacked, from a challenge's army
    /// screen the downloaded map, and a retry from the results board attacks the same base again;
    /// gd.challenge_attack tells the clan castle which defenders it holds, so it is true only for
    /// a downloaded map. The deploy bar gets the chosen army, then one clan-castle slot when castle
    /// troops were chosen; castle spells are cast from the bar like the army's own.
    /// </summary>
    void attack_mode(DISPLAYMODE from)
    {
        if (from != DISPLAYMODE.REATTACK)
        {
            gd.challenge_attack = from == DISPLAYMODE.CHALLENGE_OFFENSE;
        }
        if (gd.flag == null)
        {
            gd.flag = new GameObject("flag");
        }
        reset_stage(true);
        ((clancastle)gd.MasterArray[gd.cc_binx]).SetUnits();

        gd.list_attack_subject_units.Clear();
        gd.list_attack_subject_units.AddRange(gd.list_ready_subject_units);
        gd.list_attack_subject_units_castle.Clear();
        for (int i = 0; i < gd.list_ready_subject_units_castle.Count; i++)
        {
            dbar_subjects d = gd.list_ready_subject_units_castle[i];
            if (d.inx >= (int)GEN_INX.LIGHTENING_S)
            {
                gd.list_attack_subject_units.Add(d);
            }
            else
            {
                gd.list_attack_subject_units_castle.Add(d);
            }
        }
        if (gd.list_attack_subject_units_castle.Count > 0)
        {
            dbar_subjects cc;
            cc.inx = (int)GEN_INX.CLANCASTLE;
            cc.Level = 1;
            cc.Number = 1;
            gd.list_attack_subject_units.Add(cc);
        }
        dbarmanager.SetList(gd.list_attack_subject_units, false, false);
        dbarmanager.RebootColor();
        sv.SetObjectw(dbarmanager.DOBJ);
        sv.On();
        gd.selected_dbar_index = -1;

        unit_id = 0;
        readyforsystem();
        rep.clip = new replayclip();
        recordtime_starttime = Time.time;
        for (int a = 0; a < gmdata.allobjectNumber; a++)
        {
            ((BUILDING_OBJ)gd.MasterArray[a]).rdef.r_event.Clear();
        }

        attackmode_cam.enabled = true;
        reset_attackmode_menu(true);
        replay_bt_use(false);
    }

    /// <summary>
    /// Stops a battle: every unit still on the map dies and goes back to its pool, spells end, the
    /// pooled arrows and fireballs land nowhere, the heroes' abilities end and the castle flag is
    /// taken away. With relay the base is laid again, so what fell stands again.
    /// </summary>
    void reset_stage(bool relay)
    {
        List<unit>[] armies = { gd.offense_army, gd.defense_army };
        for (int k = 0; k < armies.Length; k++)
        {
            for (int i = 0; i < armies[k].Count; i++)
            {
                if (armies[k][i].alive || armies[k][i].hiding)
                {
                    armies[k][i].force_death();
                }
                armies[k][i].ready_for_regen = true;
            }
            armies[k].Clear();
        }
        for (int i = 0; i < gd.spellobjs.Count; i++)
        {
            if (gd.spellobjs[i].usethis)
            {
                gd.spellobjs[i].force_release();
            }
        }
        gd.spellobjs.Clear();
        List<arrowsc>[] arrows = { gd.list_arrow, gd.list_fireball, gd.list_fireball_witch };
        for (int k = 0; k < arrows.Length; k++)
        {
            for (int i = 0; i < arrows[k].Count; i++)
            {
                arrows[k][i].usethis = false;
                arrows[k][i].renderer.enabled = false;
            }
        }
        gd.offense_babarian = null;
        gd.offense_archerqueen = null;
        gd.offense_grandwarden = null;
        gd.ACRoyalCloak = false;
        gd.offense_cc_unit_expose = false;
        gd.spellcount = 0;
        gd.flag.SetActive(false);
        releasetouchflick();
        if (relay)
        {
            if (gd.challenge_attack)
            {
                ms.repack_for_retry();
            }
            else
            {
                setStage();
            }
        }
    }

    /// <summary>
    /// A tap on the army screen's troop or castle list selects that entry.
    /// </summary>
    void army_bar_touched(int inx)
    {
        audioMNG.Set_sound(SOUNDINX.DBAR_SELECTED);
        inx_dbar = inx;
        if (selected_castle_dbar)
        {
            dbarmanager.selectObj_castle(inx);
        }
        else
        {
            dbarmanager.selectObj(inx);
        }
        renovate_selected_img();
    }

    /// <summary>
    /// A tap on the deploy bar selects that slot; a tap on the slot of a hero on the map whose
    /// ability is still unused fires the ability and greys the slot.
    /// </summary>
    void attack_bar_touched(int inx)
    {
        audioMNG.Set_sound(SOUNDINX.DBAR_SELECTED);
        switch ((GEN_INX)gd.list_attack_subject_units[inx].inx)
        {
            case GEN_INX.BABARIANKING:
                if (gd.offense_babarian != null && gd.offense_babarian.alive && !gd.offense_babarian.super_done)
                {
                    gd.offense_babarian.Ironfist();
                    dbarmanager.Balck(inx);
                    return;
                }
                break;
            case GEN_INX.ARCHERQUEEN:
                if (gd.offense_archerqueen != null && gd.offense_archerqueen.alive && !gd.offense_archerqueen.super_done)
                {
                    gd.offense_archerqueen.RoyalCloak();
                    dbarmanager.Balck(inx);
                    return;
                }
                break;
            case GEN_INX.GRANDWARDEN:
                if (gd.offense_grandwarden != null && gd.offense_grandwarden.alive && !gd.offense_grandwarden.super_done)
                {
                    gd.offense_grandwarden.Tome();
                    dbarmanager.Balck(inx);
                    return;
                }
                break;
        }
        gd.selected_dbar_index = inx;
        dbarmanager.selectObj(inx);
    }
}
