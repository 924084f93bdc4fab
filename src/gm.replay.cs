using UnityEngine;

/// <summary>
/// gm's replay: watching a recorded battle again.
/// </summary>
public partial class gm : MonoBehaviour, iscrollview
{
    /// <summary>
    /// Plays rep.clip on the base it was recorded on. What a battle or an earlier replay left on
    /// the map is stopped; from the results board the attacked base is laid again, from the
    /// mission board the downloaded map is already laid. The record clock restarts as the
    /// replay's clock.
    /// </summary>
    void replay_mode(DISPLAYMODE from)
    {
        if (gd.flag == null)
        {
            gd.flag = new GameObject("flag");
        }
        reset_stage(from == DISPLAYMODE.READY_REPLAY);
        if (from != DISPLAYMODE.READY_REPLAY)
        {
            replay_bar();
        }
        readyforsystem();
        rep.StartReplay();
        recordtime_starttime = Time.time;
        attackmode_cam.enabled = true;
        reset_attackmode_menu(true);
        replay_bt_use(true);
    }

    /// <summary>
    /// A downloaded clip comes without its army: the deploy bar (not shown in a replay) gets a slot
    /// for each kind the attacker put down, for a hero's ability to grey its slot as in the battle.
    /// </summary>
    void replay_bar()
    {
        gd.list_attack_subject_units.Clear();
        for (int i = 0; i < rep.clip.list_unit_skill.Count; i++)
        {
            replay_gen_element g = rep.clip.list_unit_skill[i];
            if (g.kindofunit == KINDTROOP.GENERAL_TROOP && !gd.list_attack_subject_units.Exists(d => d.inx == (int)g.ginx))
            {
                dbar_subjects d;
                d.inx = (int)g.ginx;
                d.Level = g.lev;
                d.Number = 0;
                gd.list_attack_subject_units.Add(d);
            }
        }
        dbarmanager.SetList(gd.list_attack_subject_units, false, false);
    }

    /// <summary>
    /// The first unit or spell a replay puts down starts the battle clock, as the first deployment
    /// did.
    /// </summary>
    public void replay_battlestartin()
    {
        if (running_state == 0)
        {
            battlestartin();
        }
    }
}
