/*
 * Sets up one flying unit type on top of sky, and animates it by moving the texture offset across
 * a four-column sprite sheet. The constructor sets the movement and attack constants and creates
 * the one bullet object that every shot reuses. SetLev then fills power and hit points and passes
 * them to that bullet, so it has to run after construction and before the first attack. Attack
 * frames run through Animation_attack on the local and replay paths and through p2attack on the
 * p2update path. Both paths advance the same animation_inx and animation_time state, which
 * ChangeMode and ON_event_attack_start reset to 1.
 */
using UnityEngine;
using System;

public class minion : sky
{
    /// <summary>
    /// One bullet instance is created per minion and fired again on every shot, so any change of
    /// power has to be pushed to it through SetLev or SetRagePower_bullet.
    /// </summary>
    bullet_archer bullet;
    float bullet_mv_speed;
  
    public override void SetRagePower_bullet()
    {
        bullet.SetPower(power);
    }
    public minion()
    {
        // attackAround is the range at which sky.action_move stops and attacks; sky.action_attack
        // gives up only beyond attackAround plus 0.3.
        attackAround = 2.75f;
        base_speed = 4f;
        base_attackspeed = 1f;
        movingObject = true;
        move_animation_speed = 0.1f;
        unitinit("minion");

        // The bullet_minion prefab must carry a bullet_archer component, because bullet is used
        // without a null check in SetLev and in both attack paths.
        GameObject tempobj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("bullet_minion", typeof(GameObject)));
        bullet = tempobj.GetComponent<bullet_archer>();
        bullet_mv_speed = 5f;
        master_Index = (int)GEN_INX.MINION;
    }


    public override void ON_event_attack_stop()
    {
        // Clears the replay attack flag so sky.replay_update stops calling Animation_attack, then
        // shows column 0 of the 0.5 row, the row every frame of this class uses, instead of the
        // 0.75 row the sky version sets.
        replay_action_ani = 0;
        tempv2.x = 0;
        tempv2.y = 0.5f;
        mrenderer.material.mainTextureOffset = tempv2;
    }


    public override bool Donotattacksky()
    {
        return false;
    }
    public override void StartUnit(Vector3 startPosition)
    {
        // Places the unit at flight height 0.7, the height every LookAt and replay move here
        // reuses so facing stays level. It also restores the one-second shot interval, and clears
        // targeteffectOn so ChangeMode can show the target marker again.
        targeteffectOn = false;
        y_coordinate = 0.7f;
        startPosition.y = y_coordinate;
        tr.position = startPosition;
        attackspeed = 1f;
        ChangeMode(UNIT_ACT_STATE.DETECT);
        replay_action_ani = 0;
        sweep = false;
    }
    public override void SetLev(int _lev)
    {
        lev = _lev;
        // Levels 1 to 6 each have their own values; 7 and any other number, including 0 or
        // anything above 7, take the top row. For example, SetLev(3) gives power 42 and hp 66, and
        // maxhp and base_maxhp then both become 66.
        switch (_lev)
        {
            case 1:
                power = 35f;
                hp = 55f;
                break;
            case 2:
                power = 38f;
                hp = 60f;
                break;
            case 3:
                power = 42f;
                hp = 66f;
                break;
            case 4:
                power = 46f;
                hp = 72f;
                break;
            case 5:
                power = 50f;
                hp = 78f;
                break;
            case 6:
                power = 54f;
                hp = 84f;
                break;
            case 7:
            default:
                power = 58f;
                hp = 90f;
                break;
        }
        maxhp = hp;
        base_maxhp = maxhp;
        uanimation.reset();
        base_power = power;
        // The bullet is initialised here because its power depends on the level; its move speed
        // stays at the constructor's 5.
        bullet.init(power, bullet_mv_speed);
        movementspeed = base_speed;
    }




    public override void ON_event_attack_start(bool units, int inx_or_id, OBJs targetobj)
    {
   
        // Faces the target at the unit's own height and sets replay_action_ani so that
        // replay_update keeps driving Animation_attack. animation_time is not reset here; case 1
        // of the attack animation resets it when it next runs.
        target = targetobj;
        animation_inx = 1;
        replay_action_ani = (int)UNIT_POTISION.ATTACK;
        tv3 = target.tr.position;
        tv3.y = y_coordinate;
        body_anchor.LookAt(tv3);
    }
    public override void p2attack()
    {

        // Cases 2 to 8 each move one column per 0.125 s of accumulated animation_time, walking the
        // four columns twice. Case 9 fires once the total passes attackspeed, so with attackspeed
        // 1 a shot leaves after just over 1 s. Only one case advances per call, so an attackspeed
        // below 0.875 still waits until case 9 is reached.
        switch (animation_inx)
        {
            case 1:
                animation_time = 0f;
                animation_inx = 2;
                tempv2.x = 0;
                tempv2.y = 0.5f;
                mrenderer.material.mainTextureOffset = tempv2;
                look_check_replay();
                break;
            case 2:
                animation_time += Time.deltaTime;
                if (animation_time > 0.125f)
                {
                    tempv2.x = 0.25f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 3;
                }
                break;
            case 3:
                animation_time += Time.deltaTime;
                if (animation_time > 0.25f)
                {
                    tempv2.x = 0.5f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 4;
                }
                break;
            case 4:
                animation_time += Time.deltaTime;
                if (animation_time > 0.375f)
                {
                    tempv2.x = 0.75f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 5;
                }
                break;
            case 5:
                animation_time += Time.deltaTime;
                if (animation_time > 0.5f)
                {
                    tempv2.x = 0f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 6;
                }
                break;
            case 6:
                animation_time += Time.deltaTime;
                if (animation_time > 0.625f)
                {
                    tempv2.x = 0.25f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 7;
                }
                break;
            case 7:
                animation_time += Time.deltaTime;
                if (animation_time > 0.75f)
                {
                    tempv2.x = 0.5f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 8;
                }
                break;
            case 8:
                animation_time += Time.deltaTime;
                if (animation_time > 0.875f)
                {
                    tempv2.x = 0.75f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 9;
                }
                break;
            case 9:
                animation_time += Time.deltaTime;
                if (animation_time > attackspeed)
                {
                    // This path fires without checking replay mode, raising aggro or calling
                    // action_attack, so target death and range are not rechecked here.
                    audioMNG.Set_sound(SOUNDINX.U_minion);

                    firepos = target.tr.position;
                    bullet.Fire(tr.position, target);
                    tempv2.x = 0;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_time = 0f;
                    // Restarting at 2 skips case 1, so on this path the target is not faced again
                    // between shots.
                    animation_inx = 2;
                }
                break;
        }
    }
    public override void Animation_attack()
    {

        switch (animation_inx)
        {
            case 1:
                animation_time = 0f;
                animation_inx = 2;
                tempv2.x = 0;
                tempv2.y = 0.5f;
                mrenderer.material.mainTextureOffset = tempv2;
                look_check_replay();
                break;

            case 2:
                animation_time += Time.deltaTime;
                if (animation_time > 0.125f)
                {
                    tempv2.x = 0.25f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 3;
                }
                break;
            case 3:
                animation_time += Time.deltaTime;
                if (animation_time > 0.25f)
                {
                    tempv2.x = 0.5f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 4;
                }
                break;
            case 4:
                animation_time += Time.deltaTime;
                if (animation_time > 0.375f)
                {
                    tempv2.x = 0.75f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 5;
                }
                break;
            case 5:
                animation_time += Time.deltaTime;
                if (animation_time > 0.5f)
                {
                    tempv2.x = 0f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 6;
                }
                break;
            case 6:
                animation_time += Time.deltaTime;
                if (animation_time > 0.625f)
                {
                    tempv2.x = 0.25f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 7;
                }
                break;
            case 7:
                animation_time += Time.deltaTime;
                if (animation_time > 0.75f)
                {
                    tempv2.x = 0.5f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 8;
                }
                break;
            case 8:
                animation_time += Time.deltaTime;
                if (animation_time > 0.875f)
                {
                    tempv2.x = 0.75f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 9;
                }
                break;
            case 9:
                animation_time += Time.deltaTime;
                if (animation_time > attackspeed)
                {
                    audioMNG.Set_sound(SOUNDINX.U_minion);
                    // look_check_replay faces the target before the branch. In replay mode only a
                    // visual shot toward tempv3 is fired, with no aggro and no range check.
                    if (look_check_replay() == false)
                    {
                        firepos = target.tr.position;
                        bullet.Fire(tr.position, target);


                        if (umode == UNIT_MODE.OFFENSE)
                        {
                            GD.aggro(target.tr.position);
                        }

                        action_attack();
                    }
                    else
                    {
                        bullet.Firereplay(tr.position, tempv3);
                    }

                    tempv2.x = 0;
                    mrenderer.material.mainTextureOffset = tempv2;

                    animation_time = 0f;
                    animation_inx = 2;
                }
                break;
        }
    }

    /// <summary>
    /// Faces the target at flight height when one exists, and leaves that point in tempv3 for
    /// Firereplay; the return value only reports whether the game is showing a replay.
    /// </summary>
    public bool look_check_replay()
    {
        if (target != null)
        {
            tempv3 = target.tr.position;
            tempv3.y = y_coordinate;
            body_anchor.LookAt(tempv3);
        }
        if (GM.displayMode == DISPLAYMODE.REPLAY)
        {
            return true;
        }
        return false;
    }

    public override void Animation_move()
    {
        // Case 1 only starts the clock and selects the 0.5 row; case 2 then steps one column every
        // move_animation_speed seconds. The 0.8 test wraps after the fourth column: 0, 0.25, 0.5,
        // 0.75, then 1.0 becomes 0. tempv2.x is not reset, so the walk resumes from the last
        // column shown.
        switch (animation_inx)
        {
            case 1:
                sky_move_anitime = Time.time;
                animation_inx = 2;
                tempv2.y = 0.5f;
                break;
            case 2:
                if (sky_move_anitime < Time.time)
                {
                    sky_move_anitime = Time.time + move_animation_speed;
                    tempv2.x += 0.25f;
                    if (tempv2.x > 0.8)
                    {
                        tempv2.x = 0;

                    }
                    mrenderer.material.mainTextureOffset = tempv2;
                }
                break;
        }
    }

    public override int GetHouseNUmber()
    {
        return 2;
    }
}
