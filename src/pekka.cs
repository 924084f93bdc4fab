/*
 * Defines a slow, heavy ground unit whose attack animation is timed from attackspeed (1.8 s, from
 * base_attackspeed) rather than from fixed steps. StartUnit copies base_attackspeed into
 * attackspeed and enters DETECT; detection and movement come from the base class. p2attack and
 * Animation_attack share one timing loop that lands the hit when the clock passes attackspeed.
 * Animation_attack also drops a dead target, and it deals damage only in ATTACK display mode or
 * royal mode.
 */
using UnityEngine;

public class pekka : earth {
    /// <summary>
    /// The astar instance gets this unit and its 0.8 range. base_attackspeed is set only here;
    /// SetLev leaves it alone.
    /// </summary>
    public pekka()
        : base() {    
        attackAround = 0.8f;
        base_speed = 2f;
        base_attackspeed = 1.8f;
        mystar = new astar();
        mystar.SetEnvironment(this, attackAround); 
        movingObject = true;
        move_animation_speed = 0.12f;
        unitinit("pekka");
        master_Index = (int)GEN_INX.PEKKA;
    }
    
    #region "actions" 

    public override int GetHouseNUmber() { return 25; }

    public override void StartUnit(Vector3 startPosition) {
        targeteffectOn = false;
        startPosition.y = y_coordinate;
        tr.position = startPosition;
        attackspeed = base_attackspeed;
        replay_action_ani = 0;
        ChangeMode(UNIT_ACT_STATE.DETECT);
    }

    /// <summary>
    /// Power is the per-level base times 1.8; level 1 gives 240 × 1.8 = 432. Levels outside 1 to 5
    /// take the top row (828 power, 5000 hp).
    /// </summary>
    public override void SetLev(int _lev) {

        switch (_lev) {
            case 1: power = 240f * 1.8f; hp = 2800f; break;
            case 2: power = 270f * 1.8f; hp = 3100f; break;
            case 3: power = 310f * 1.8f; hp = 3500f; break;
            case 4: power = 360f * 1.8f; hp = 4000f; break;
            case 5: power = 410f * 1.8f; hp = 4500f; break;
            default: power = 460f * 1.8f; hp = 5000f; break;
        }
        maxhp = hp;
        base_maxhp = maxhp;
        
        lev = _lev;

        base_power = power;

        movementspeed = base_speed;        
        uanimation.reset();
    }


    /// <summary>
    /// The first swing starts the clock at half of attackspeed, so the first hit lands after 0.9 s.
    /// After each hit the last frame holds 0.15 s and the clock restarts at 0.15. Later hits
    /// therefore come one full attackspeed apart: the 0.15 s hold plus 1.65 s from 0.15 to 1.8.
    /// </summary>
    public override void p2attack() {
        base.p2attack();
        switch (animation_inx) {
            case 1: animation_time = attackspeed * 0.5f;  animation_inx = 2; 
                tempv2.x = 0f;
                tempv2.y = 0.5f;
                mrenderer.material.mainTextureOffset = tempv2;
                break;
            case 2: animation_time += Time.deltaTime; 
                // Frames 3 and 4 show 0.4 s and 0.2 s before the hit, which fires at attackspeed.
                if (animation_time > attackspeed - 0.4f) {
                    tempv2.x = 0.25f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 3; 
                }
                break;
            case 3: 
                animation_time += Time.deltaTime; 
                if (animation_time > attackspeed - 0.2f) { 
                    tempv2.x = 0.5f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 4; 
                }
                break;
            case 4: 
                animation_time += Time.deltaTime; 
                if (animation_time > attackspeed) {
                    tempv2.x = 0.75f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 5; 
                    attack(wallAttack);                    
                }
                break;
            case 5: 
                animation_time += Time.deltaTime;
                if (animation_time > attackspeed + 0.15f) {
                    tempv2.x = 0f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_time = 0.15f;
                    animation_inx = 2; 
                }
                break;
        }
    }

    public override void Animation_attack() {
        switch (animation_inx) {
            case 1: animation_time = attackspeed * 0.5f;  animation_inx = 2; 
                tempv2.x = 0f;
                tempv2.y = 0.5f;
                mrenderer.material.mainTextureOffset = tempv2;
                break;
            case 2: animation_time += Time.deltaTime;

                // In ATTACK display mode, a dead target sends the unit back to DETECT with target
                // and target_wall cleared, and the frame step is skipped.
                if (GM.displayMode == DISPLAYMODE.ATTACK && target.alive == false) {
                    ChangeMode(UNIT_ACT_STATE.DETECT);
                    target_wall = null;
                    target = null;
                    return;
                }

                if (animation_time > attackspeed - 0.4f) {
                    tempv2.x = 0.25f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 3; 
                }
                break;
            case 3: 
                animation_time += Time.deltaTime; 
                if (animation_time > attackspeed - 0.2f) { 
                    tempv2.x = 0.5f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 4; 
                }
                break;
            case 4: 
                animation_time += Time.deltaTime; 
                if (animation_time > attackspeed) {
                    tempv2.x = 0.75f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 5;

                    // Outside ATTACK display mode and royal mode, the swing is only shown and
                    // deals no damage.
                    if (GM.displayMode == DISPLAYMODE.ATTACK || royalmode) {
                        attack(wallAttack);
                        action_attack();
                    }
                }
                break;
            case 5: 
                animation_time += Time.deltaTime;
                if (animation_time > attackspeed + 0.15f) {
                    tempv2.x = 0f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_time = 0.15f;
                    animation_inx = 2; 
                }
                break;
        }
    }


    public  override void attack(bool wall) {
        audioMNG.Set_sound(SOUNDINX.U_pekka);
        base.attack(wall);
    }
    #endregion

    /// <summary>
    /// The walking row is y 0.75, advancing one 0.25 column every 0.12 s and wrapping to 0 after
    /// 0.75.
    /// </summary>
    public override void Animation_move() {
        switch (animation_inx) {
            case 1: animation_time = Time.time; animation_inx = 2;
                tempv2.y = 0.75f;
                break;
            case 2: if (animation_time < Time.time) {
                    animation_time = Time.time + move_animation_speed;
                    tempv2.x += 0.25f;
                    if (tempv2.x > 0.8) {
                        tempv2.x = 0.0f;
                    }
                    mrenderer.material.mainTextureOffset = tempv2;
                }
                break;
        }
    }

}
