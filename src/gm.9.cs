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
        readyforsystem();
        rep.StartReplay();
        recordtime_starttime = Time.time;
        attackmode_cam.enabled = true;
        reset_attackmode_menu(true);
        replay_bt_use(true);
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
