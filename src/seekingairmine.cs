/*
 * Once triggered, the mine reveals itself and flies at movespeed toward its target. It follows the
 * target while it lives and heads for its last position after it dies. On arrival it damages that
 * unit only if it is still alive, then disappears. SetLev sets power and arms the mine by setting
 * action_ani to 1. It records the same airbomb trigger and end events as the air bomb and replays
 * through the same pair of handlers, where it only moves and shows effects.
 */
using UnityEngine;
/// <summary>
/// Homing air mine that triggers only for balloons, healers, dragons, baby dragons and lava hounds,
/// and hits just its one target.
/// </summary>
public class seekingairmine:trap
{
    /// <summary>
    /// 1 after SetLev, 2 scanning, 20 idle in replay, 3 flying; other values do nothing.
    /// </summary>
    int action_ani;
    private float movespeed;
    unit target;
    Vector3 targetPos;
    /// <summary>
    /// Once set, targetPos stops following the target.
    /// </summary>
    bool deadtarget;
    public seekingairmine()
    {
        buildinginit("seekingairmine");
        triggerradius = 4;
        movespeed = 2f;
        offenseunits = s_data.GD.offense_army;
    }
    public override void SetInfo(Info_update info)
    {
        base.SetInfo(info);
        tr.localEulerAngles = Vector3.zero;
    }
    public override void SetLev(int _lev)
    {
        lev = _lev;
        danimation.level.text = "Level " + lev;
        // Each level adds 300 to power; unlisted levels keep the previous value.
        switch (_lev)
        {
            case 1:
                power = 1500;
                break;
            case 2:
                power = 1800;
                break;
            case 3:
                power = 2100;
                break;
        }
        action_ani = 1;
    }
    public override void nupdate()
    {

        switch (action_ani)
        {
            case 1:
                danimation.buildingbody.GetComponent<Renderer>().enabled = false;
                if (GM.displayMode == DISPLAYMODE.ATTACK)
                {
                    action_ani = 2;
                }
                else action_ani = 20;
                break;
            case 20://리플레이 모드 움직이지 않음. 
                break;
            case 2:
                for (int i = 0; i < offenseunits.Count; i++)
                {
                    if (!offenseunits[i].alive) continue;
                    if (!offenseunits[i].skyunit) continue;
                    // A flying unit whose master_Index is none of the five listed types is
                    // skipped.
                    if (offenseunits[i].master_Index != (int)GEN_INX.BABYDRAGON && offenseunits[i].master_Index != (int)GEN_INX.DRAGON && offenseunits[i].master_Index != (int)GEN_INX.BALLON && offenseunits[i].master_Index != (int)GEN_INX.LAVAHOUND && offenseunits[i].master_Index != (int)GEN_INX.HEALER) continue;
                    // The first matching unit in list order wins, not the nearest.
                    if (offenseunits[i].GetDistance(tr.position) <= triggerradius)
                    {
                        action_ani = 3;
                        target = offenseunits[i]; deadtarget = false;
                        targetPos = target.tr.position;
                        danimation.buildingbody.GetComponent<Renderer>().enabled = true;
                        // The trigger event carries the target's ID for replay_ontrigger_airbombs.
                        var r=set_events_trap(REPLAYMODE.EVENT_TRAP_AIRBOMBS_TRIGGER);
                        r.addtion_inform = target.ID;
                        break;
                    }
                }
                break;
            case 3:
                if (GM.displayMode == DISPLAYMODE.REPLAY)
                {
                    if (!deadtarget && !target.alive) deadtarget = true;

                    if (!deadtarget) targetPos = target.tr.position;

                    tr.LookAt(targetPos);
                    tr.Translate(tr.forward * Time.deltaTime * movespeed, Space.World);
                }
                else//어택 모드 
                {
                    // The arrival window is 0.15; at movespeed 2, one frame at 60 fps moves about
                    // 0.033.
                    if (Vector3.Distance(tr.position, targetPos) <= 0.15f)
                    {
                        // A target that died during the flight takes no damage; the mine still
                        // explodes at the last position.
                        if (GM.displayMode == DISPLAYMODE.ATTACK && target.alive)
                        {
                            target.damage(power);
                        }
                        alive = false;

                        disappear();
                        s_data.GD.bomb.effect_start(tr.position);
                        audioMNG.Set_sound(SOUNDINX.EF_bomb);
                        set_events_trap(REPLAYMODE.EVENT_TRAP_AIRBOMBS_END);
                    }
                    else
                    {
                        // Chase step: LookAt, then a world-space move of movespeed × deltaTime, 2
                        // units per second.
                        if (!deadtarget && !target.alive) deadtarget = true;

                        if (!deadtarget) targetPos = target.tr.position;

                        tr.LookAt(targetPos);
                        tr.Translate(tr.forward * Time.deltaTime * movespeed, Space.World);
                    }
                }
                break;
        }
    }
    public override void replay_ontrigger_airbombs(unit utarget)
    {
        // Replay trigger: same setup as the live trigger, without recording an event.
        action_ani = 3;
        target = utarget;
        deadtarget = false;
        targetPos = target.tr.position;
        danimation.buildingbody.GetComponent<Renderer>().enabled = true;
    }
    public override void replay_end_airbombs()
    {
        // Replay end shows the explosion without damage.
        disappear();
        s_data.GD.bomb.effect_start(tr.position);
        audioMNG.Set_sound(SOUNDINX.EF_bomb);
    }
}
