/*
 * Hidden air trap that waits for a live flying unit of the offense army within triggerradius, then
 * shows itself and flies toward that unit at movespeed until it explodes. The explosion damages
 * every live flying unit within damageradius. SetLev arms it by setting action_ani to 1. nupdate
 * then runs a small state machine: 1 hides the body and picks 2 (live scanning) or 20 (replay,
 * idle), and 3 is the homing flight. In replay the trap is driven by replay_ontrigger_airbombs and
 * replay_end_airbombs, which repeat the trigger setup and the explosion effects without dealing
 * damage.
 */
using UnityEngine;
public class airbomb:trap
{
    /// <summary>
    /// Current state for nupdate: 1 after SetLev, 2 scanning, 20 idle in replay, 3 flying; any
    /// other value does nothing.
    /// </summary>
    int action_ani;
    private float movespeed;
    unit target;
    /// <summary>
    /// Point the mine flies to. Once the target is seen dead (deadtarget), it stays frozen at the
    /// target's last position, so the mine still finishes its flight and explodes there.
    /// </summary>
    Vector3 targetPos;
    bool deadtarget;
    public airbomb()
    {
        buildinginit("airbomb");
        damageradius = 3;
        triggerradius = 5;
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
        action_ani = 1;
        // Each level is about 1.2 times the previous one: 100 × 1.2 = 120, 120 × 1.2 = 144, 144 ×
        // 1.2 ≈ 173. A level outside 1–4 keeps the earlier power.
        switch (_lev)
        {
            case 1:
                power = 100;
                break;
            case 2:
                power = 120;
                break;
            case 3:
                power = 144;
                break;
            case 4:
                power = 173;
                break;
        }
    }
    /// <summary>
    /// Replay counterpart of the live trigger in state 2: same target, position reset and body
    /// reveal, but no event is recorded.
    /// </summary>
    public override void replay_ontrigger_airbombs(unit utarget)
    {
        action_ani = 3;
        target = utarget;
        deadtarget = false;
        targetPos = target.tr.position;
        danimation.buildingbody.GetComponent<Renderer>().enabled = true;
    }
    /// <summary>
    /// Replay explosion shows effect and sound only; damage is dealt solely by the attack-mode
    /// branch of nupdate.
    /// </summary>
    public override void replay_end_airbombs()
    {
        disappear();
        s_data.GD.bomb.effect_start(tr.position);
        audioMNG.Set_sound(SOUNDINX.EF_bomb);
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
                else
                {
                    action_ani = 20;
                }
                break;
            case 20://리플레이 모드 움직이지 않음.
                break;
            case 2:
                // Takes the first qualifying unit in list order, not the nearest; break stops the
                // scan after one trigger.
                for (int i = 0; i < offenseunits.Count; i++)
                {
                    if (!offenseunits[i].alive) continue;
                    if (!offenseunits[i].skyunit) continue;
                    if (offenseunits[i].GetDistance(tr.position) <= triggerradius)
                    {
                        action_ani = 3;
                        target = offenseunits[i]; deadtarget = false;
                        targetPos = target.tr.position;
                        danimation.buildingbody.GetComponent<Renderer>().enabled = true;
                        // The trigger event stores the target's ID, which lets
                        // replay_ontrigger_airbombs be handed the same unit.
                        var r = set_events_trap(REPLAYMODE.EVENT_TRAP_AIRBOMBS_TRIGGER);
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
                    // Arrival test. For example, at movespeed 2 and 60 frames per second, one step
                    // is about 2/60 ≈ 0.033, well inside the 0.1 window.
                    if (Vector3.Distance(tr.position, targetPos) <= 0.1f)
                    {
                        for (int i = 0; i < offenseunits.Count; i++)
                        {
                            if (!offenseunits[i].alive) continue;
                            if (!offenseunits[i].skyunit) continue;
                            // Splash hits every live flying unit within damageradius (3), not only
                            // the chased target.
                            if (offenseunits[i].GetDistance(tr.position) <= damageradius)
                            {
                                offenseunits[i].damage(power);
                            }
                        }
                        alive = false;

                        disappear();
                        s_data.GD.bomb.effect_start(tr.position);
                        audioMNG.Set_sound(SOUNDINX.EF_bomb);
                        set_events_trap(REPLAYMODE.EVENT_TRAP_AIRBOMBS_END);
                    }
                    else
                    {
                        // Chasing follows the live target, or the frozen point once it has died.
                        // LookAt then a world-space Translate along forward moves the mine
                        // movespeed (2) units per second.
                        if (!deadtarget && !target.alive) deadtarget = true;

                        if (!deadtarget) targetPos = target.tr.position;

                        tr.LookAt(targetPos);
                        tr.Translate(tr.forward * Time.deltaTime * movespeed, Space.World);
                    }
                }
                break;
        }
    }
}
