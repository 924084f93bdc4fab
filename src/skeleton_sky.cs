/*
 * A flying melee unit that attacks only sky units. It starts in APPEAR, stretching from zero width
 * to full over about half a second, then switches to DETECT unless a replay is shown. Detection
 * picks the nearest living sky enemy. While idle it drifts around randomly. Its attack shows four
 * frames and hits at the end of each attack interval, dealing damage only in attack display mode.
 */
using UnityEngine;





public class skeleton_sky : sky
{
    /// <summary>
    /// Scale vector grown in place by the appear animation.
    /// </summary>
    private Vector3 aniv3;
    /// <summary>
    /// Random nearby point the idle drift moves toward.
    /// </summary>
    Vector3 dpos;

    public skeleton_sky()
    {
        attackAround = 0.4f;
        base_speed = 2f;
        base_attackspeed = 1f;

        movingObject = true;
        move_animation_speed = 0.12f;

       
        unitinit("skeleton_sky");

        master_Index = (int)GEN_INX.SKELETON_SKY;
    }
    /// <summary>
    /// True when any living sky enemy exists, the only kind this unit targets.
    /// </summary>
    public override bool detect_poison()
    {
        if (enemies.Count > 0)
        {
            for (int i = 0; i < enemies.Count; i++)
            {
                if (!enemies[i].alive)
                    continue;

                if (!enemies[i].skyunit)
                    continue;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Unlike the other units here it starts in APPEAR, which switches to DETECT once the grow-in
    /// finishes.
    /// </summary>
    public override void StartUnit(Vector3 startPosition)
    {
        targeteffectOn = true;
        y_coordinate = 0.7f;
        startPosition.y = y_coordinate;
        tr.position = startPosition;
        attackspeed = 1f;

        replay_action_ani = 0;
        ChangeMode(UNIT_ACT_STATE.APPEAR);
    }
    public override bool Donotattacksky()
    {
        return false;
    }
    /// <summary>
    /// A single-target hit with no splash; in offense mode aggro is reported at the target first.
    /// </summary>
    public override void attack(bool wall)
    {


        audioMNG.Set_sound(SOUNDINX.U_baba);

        if (umode == UNIT_MODE.OFFENSE)
        {
            GD.aggro(target.tr.position);
        }

        target.damage(power);
    }

    /// <summary>
    /// Every level, including 0, gets the same 25 power and 45 hp; the attack interval base is also
    /// fixed at 1 here.
    /// </summary>
    public override void SetLev(int _lev)
    {
        switch (_lev)
        {
            case 1:
            default:
                power = 25f;
                hp = 45f;
                break;

        }

        maxhp = hp;
        base_maxhp = maxhp;
        lev = _lev;
        base_power = power;
        movementspeed = base_speed;

        base_attackspeed = 1f;

        uanimation.reset();
    }

    /// <summary>
    /// Nearest living sky enemy by full 3D distance. With no target it goes to POISON if
    /// poison_state is set, and otherwise keeps its current mode.
    /// </summary>
    public override void action_detect()
    {
        float d;
        float target_d = 1000f;
        target = null;

        for (int i = 0; i < enemies.Count; i++)
        {
            if (!enemies[i].alive)
                continue;

            if (!enemies[i].skyunit)
                continue;

            d = enemies[i].GetDistance(tr.position);

            if (d < target_d)
            {
                target_d = d;
                target = enemies[i];

            }
        }

        if (target != null)
        {
            ChangeMode(UNIT_ACT_STATE.MOVE);
        }
        else
        {
            if (poison_state)
            {
                ChangeMode(UNIT_ACT_STATE.POISON);
                return;
            }

        }
    }

    /// <summary>
    /// Step 1 shows the idle frame. Step 2 picks a point within 0.2 on x and z. Step 3 moves toward
    /// it until within 0.1, then picks another.
    /// </summary>
    public override void Animation_detect()
    {
        switch (animation_inx)
        {
            case 1:
                animation_inx = 2;
                tempv2.x = 0;
                tempv2.y = 0.25f;
                mrenderer.material.mainTextureOffset = tempv2;
                break;
            case 2:
                dpos = tr.position;
                dpos.x += Random.Range(-0.2f, 0.2f);
                dpos.z += Random.Range(-0.2f, 0.2f);
                animation_inx = 3;
                break;
            case 3:
                if (Vector3.Distance(tr.position, dpos) < 0.1f)
                {
                    animation_inx = 2;
                }
                else
                {
                    // Lerp by frame time covers that fraction of the remaining distance each
                    // frame, about 1.7 percent at 60 fps, so the drift slows near the point.
                    tr.position = Vector3.Lerp(tr.position, dpos, Time.deltaTime);
                }
                break;
         }
    }
    /// <summary>
    /// The timer runs across steps, showing frames at 0.25, 0.5 and 0.85 seconds. Past attackspeed,
    /// 1 second, it returns to frame 0, hits only in attack display mode, and restarts at step 2
    /// with the timer at zero.
    /// </summary>
    public override void Animation_attack()
    {

        switch (animation_inx)
        {
            case 1:
                animation_time = 0;
                animation_inx = 2;
                tempv2.x = 0;
                tempv2.y = 0f;
                mrenderer.material.mainTextureOffset = tempv2;
                break;
            case 2:
                animation_time += Time.deltaTime;
                if (animation_time > 0.25f)
                {
                    tempv2.x = 0.25f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 3;
                }
                break;
            case 3:
                animation_time += Time.deltaTime;
                if (animation_time > 0.5f)
                {
                    tempv2.x = 0.5f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 4;
                }
                break;
            case 4:
                animation_time += Time.deltaTime;
                if (animation_time > 0.85f)
                {
                    tempv2.x = 0.75f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 5;
                }
                break;
            case 5:
                animation_time += Time.deltaTime;
                if (animation_time > attackspeed)
                {
                    tempv2.x = 0;
                    mrenderer.material.mainTextureOffset = tempv2;

                    if (GM.displayMode == DISPLAYMODE.ATTACK)
                    {
                        firepos = target.tr.position;
                        attack(false);
                        action_attack();
                    }


                    animation_time = 0;
                    animation_inx = 2;
                }
                break;
        }

    }

    /// <summary>
    /// Movement shows one fixed frame on row 0.25, set only once at step 1.
    /// </summary>
    public override void Animation_move()
    {

        switch (animation_inx)
        {
            case 1:
                animation_inx = 2;
               
                tempv2.x = 0;
                tempv2.y = 0.25f;

                mrenderer.material.mainTextureOffset = tempv2;

                break;

        }
    }
    /// <summary>
    /// Replays reuse the live grow-in; step 3 then skips the switch to DETECT.
    /// </summary>
    public override void ON_replay_appear()
    {
        this.Animation_appear();
    }

    /// <summary>
    /// Width starts at 0 and grows by frame time until the 0.5-second deadline, reaching about 0.5,
    /// then snaps to 1. Step 4 has no case, so the animation stops there.
    /// </summary>
    public override void Animation_appear()
    {
        switch (animation_inx)
        {

            case 1:
                animation_time = Time.time + 0.5f;
                animation_inx = 2;
                tempv2.y = 0.25f;
                tempv2.x = 0;
                mrenderer.material.mainTextureOffset = tempv2;

                aniv3.x = 0;
                aniv3.y = 1f;
                aniv3.z = 1f;
                tr.localScale = aniv3;

                break;

            case 2:

                if (animation_time < Time.time)
                {
                    animation_inx = 3;

                    aniv3.x = 1f;

                    tr.localScale = aniv3;
                }
                else
                {
                    aniv3.x += Time.deltaTime ;


                    tr.localScale = aniv3;
                }
                break;
            case 3:
                if (GM.displayMode != DISPLAYMODE.REPLAY)
                {
                    ChangeMode(UNIT_ACT_STATE.DETECT);
                }

                animation_inx = 4;

                break;

        }
    }
}
