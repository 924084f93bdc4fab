using UnityEngine;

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

    void attack_mode(DISPLAYMODE from)
    {
        throw new System.NotImplementedException();
    }

    void reset_stage(bool b)
    {
        throw new System.NotImplementedException();
    }

    void army_bar_touched(int inx)
    {
        throw new System.NotImplementedException();
    }

    void attack_bar_touched(int inx)
    {
        throw new System.NotImplementedException();
    }
}
