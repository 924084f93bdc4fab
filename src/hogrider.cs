/*
 * Defines a ground unit that, on offense, first searches with Detect_dmode under
 * DETECT_MODE.DEFENSE, then falls back to an aggro target or a width search, and walks the astar
 * node list. StartUnit resets state so the first offense detection uses Detect_dmode.
 * action_detect finds a path and switches to MOVE, or in royal mode sends a move request and waits
 * in WAIT_MOVE_RES. Movement and the animations are per-frame state machines keyed on action_ani
 * and animation_inx. The attack animations step a sprite sheet through texture offsets and call
 * attack on the last frame.
 */
using UnityEngine;


public class hogrider : earth {

    /// <summary>
    /// The astar instance is set up with this unit and its 0.6 attack range before unitinit runs.
    /// </summary>
    public hogrider()
        : base()
    {
        detectmode = DETECT_MODE.DEFENSE;
        attackAround =0.6f;
        base_speed = 3f;
        mystar = new astar();
        
        mystar.SetEnvironment(this, attackAround); 
        movingObject = true;
        move_animation_speed = 0.25f;
        unitinit("hogrider");
        master_Index = (int)GEN_INX.HOGRIDER;
    }

    #region "actions"
    public override void setaggro() { } //straight away go to enemy, abandon other targeting



    public override int GetHouseNUmber() {
        return 5;
    }

    /// <summary>
    /// alwaysjump is set after the base call, so it ends up true whatever the base mode switch
    /// assigned.
    /// </summary>
    public override void SetUnitMode(UNIT_MODE um) {
        base.SetUnitMode(um);
        alwaysjump = true;
    }

    /// <summary>
    /// Places the unit at startPosition with its height forced to y_coordinate and sets attackspeed
    /// to 1 s. It enters DETECT with IsDMODE set, so the first offense detection goes through
    /// Detect_dmode.
    /// </summary>
    public override void StartUnit(Vector3 startPosition) {
        targeteffectOn = false;
        startPosition.y = y_coordinate;
        tr.position = startPosition;
        attackspeed = 1.0f;
        replay_action_ani = 0;
        ChangeMode(UNIT_ACT_STATE.DETECT);
        IsDMODE = true;
    }

    public override void attack(bool wall) {
        audioMNG.Set_sound(SOUNDINX.knock2);
        base.attack(wall);
    }

    #endregion

    private DETECT_MODE detectmode;

    /// <summary>
    /// True until the first Detect_dmode search fails; while it is set, action_detect skips the
    /// aggro and width searches.
    /// </summary>
    private bool IsDMODE;

    /// <summary>
    /// Only action_ani 1 does work. Setting it to 2 leaves the unit idle in DETECT, since case 2
    /// does nothing, until action_ani is changed elsewhere. Non-offense units use the base
    /// detection.
    /// </summary>
    public override void action_detect() {
        switch (action_ani) {
            case 1: if (umode == UNIT_MODE.OFFENSE) {
                    if (IsDMODE) {
                        // The position is rounded to whole cells. A false result turns IsDMODE off
                        // for good, and the frame ends, so the next call takes the fallback
                        // branch.
                        IsDMODE = mystar.Detect_dmode(Mathf.RoundToInt(tr.position.x)
                            , Mathf.RoundToInt(tr.position.z), detectmode);
                        if (!IsDMODE)
                            return;
                        // With a path found, royal mode hands the move to the connection and waits
                        // for its reply instead of moving at once.
                        if (mystar.DetectPath(tr.position, target.tr.position, false)) {
                            if (royalmode) {
                                ChangeMode(UNIT_ACT_STATE.WAIT_MOVE_RES);
                                royalnew.royalgm.conn.pk_move_earth(this);
                            }
                            else 
                                ChangeMode(UNIT_ACT_STATE.MOVE);
                        }
                        else {
                            action_ani = 2;
                        }
                    } else {
                        // When getNearesdefense_armyunit_aggro finds nothing, aggro is cleared and
                        // the width search runs from the next frame. If no path to the found unit
                        // exists, detection repeats on the next frame.
                        if (aggro) { 
                            unit u = getNearesdefense_armyunit_aggro();
                            if (u == null) {
                                aggro = false;
                                return;
                            }
                            target = u;
                            if (mystar.DetectPath(tr.position, target.tr.position, false)) {
                                ChangeMode(UNIT_ACT_STATE.MOVE);
                            }
                        }
                        else {
                            // On failure, the width search parks the unit with action_ani 2.
                            if (mystar.Detectw_width(Mathf.RoundToInt(tr.position.x)
                                , Mathf.RoundToInt(tr.position.z))) {
                                if (royalmode) {
                                    ChangeMode(UNIT_ACT_STATE.WAIT_MOVE_RES);
                                    royalnew.royalgm.conn.pk_move_earth(this);
                                } 
                                else 
                                     ChangeMode(UNIT_ACT_STATE.MOVE);
                            }
                            else {
                                action_ani = 2;
                            }
                        }
                    }
                } else {
                    base.action_detect();
                }
                break;
            case 2: break;
        }
    }

    /// <summary>
    /// Levels 1 to 6 have their own power and hp. Any other value, including 0 or a negative, takes
    /// the top row (135 power, 640 hp). hp also becomes maxhp and base_maxhp, and movement speed is
    /// reset to base_speed.
    /// </summary>
    public override void SetLev(int _lev) {
        switch (_lev) {
            case 1: power = 60f; hp = 270f; break;
            case 2: power = 70f; hp = 312f; break;
            case 3: power = 80f; hp = 360f; break;
            case 4: power = 92f; hp = 415f; break;
            case 5: power = 105f; hp = 480f; break;
            case 6: power = 118f; hp = 550f; break;
            default: power = 135f; hp = 640f; break;
        }
        maxhp = hp;
        base_maxhp = maxhp;
        
        lev = _lev;
        base_power = power;
        movementspeed = base_speed;
        base_attackspeed = 1.0f;
        uanimation.reset();
    }

    /// <summary>
    /// Shows the attack row (y 0.5) at columns 0, 0.25, 0.5 and 0.75 after 0.25, 0.5 and 0.75 s. At
    /// attackspeed (1 s after StartUnit) it returns to column 0, restarts the clock at 0 and calls
    /// attack. Because it goes back to index 2, not 1, each later swing also lasts attackspeed.
    /// </summary>
    public override void p2attack() {
        base.p2attack();
        switch (animation_inx) {
            case 1: animation_time = 0f;  animation_inx = 2; 
                tempv2.x = 0f;
                tempv2.y = 0.5f;
                mrenderer.material.mainTextureOffset = tempv2;
                break;
            case 2: animation_time += Time.deltaTime; 
                if (animation_time > 0.25f) {
                    tempv2.x = 0.25f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 3; 
                }
                break;
            case 3: 
                animation_time += Time.deltaTime; 
                if (animation_time > 0.5f) { 
                    tempv2.x = 0.5f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 4; 
                }
                break;
            case 4: 
                animation_time += Time.deltaTime; 
                if (animation_time > 0.75f) { 
                    tempv2.x = 0.75f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 5; 
                }
                break;
            case 5: 
                animation_time += Time.deltaTime;
                if (animation_time > attackspeed) { //attack effect.
                    tempv2.x = 0f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_time = 0f;
                    animation_inx = 2; 
                    attack(wallAttack);                    
                }
                break;
        }
    }

    /// <summary>
    /// In royal mode the method returns false when the target is dead or checktarget reports true.
    /// Otherwise it walks node by node: case 1 pops a node and computes the travel time, and case 2
    /// interpolates toward it.
    /// </summary>
    public override bool action_move2() {
        if (!royalmode) {
            base.action_move2();
        } else {
            if (target.alive == false) {
                UnityEngine.Debug.Log("here go detect");
                ChangeMode(UNIT_ACT_STATE.DETECT);
                return false;
            }
            if (checktarget())
                return false;            
            switch (action_ani) {
                case 1: if (mystar.pathNode.Count < 1) {
                        // With no nodes left, the unit snaps to the last destination_node before
                        // detecting again.
                        tr.position = destination_node;
                        ChangeMode(UNIT_ACT_STATE.DETECT);
                        return false;
                    } 
                    destination_node = mystar.decountPathnode();                
                
                    // Only intermediate nodes get the randomf offset; when the popped node is the
                    // last one, the unit ends exactly on it.
                    if (mystar.pathNode.Count != 0) {
                        destination_node.x += randomf;
                        destination_node.z += randomf; 
                    }     
                    destination_node.y = y_coordinate;  
                    body_anchor.LookAt(destination_node, Vector3.up);
                    sp = tr.position;
                    // A node 3 units away at speed 3 takes 1 s, and cktime / move_get_time runs
                    // from 0 to 1 over that time. Vector3.Lerp clamps t, so the unit never passes
                    // the node.
                    move_get_time = Vector3.Distance(sp, destination_node) / movementspeed;
                    action_ani = 2;
                    cktime = 0f;
                
                
                    break;
                // Within 0.15 units the node counts as reached, and the next one is popped on the
                // following frame.
                case 2: if (Vector3.Distance(destination_node, tr.position) < 0.15f) {
                        action_ani = 1;
                    } else {
                        cktime += Time.deltaTime;
                        tr.position = Vector3.Lerp(sp, destination_node, cktime / move_get_time);
                    }
                    break;
            }
        }
        return true;
    }

    /// <summary>
    /// Uses the same frame timing as p2attack. The hit deals damage and runs action_attack only
    /// when GM.displayMode is ATTACK; the clock resets either way.
    /// </summary>
    public override void Animation_attack() {
        switch (animation_inx) {
            case 1: animation_time = 0f;  animation_inx = 2; 
                tempv2.x = 0f;
                tempv2.y = 0.5f;
                mrenderer.material.mainTextureOffset = tempv2;
                break;
            case 2: animation_time += Time.deltaTime; 
                if (animation_time > 0.25f) {
                    tempv2.x = 0.25f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 3; 
                }
                break;
            case 3: animation_time += Time.deltaTime; 
                if (animation_time > 0.5f) { 
                    tempv2.x = 0.5f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 4; 
                }
                break;
            case 4: animation_time += Time.deltaTime; 
                if (animation_time > 0.75f) { 
                    tempv2.x = 0.75f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 5; 
                }
                break;
            case 5: 
                animation_time += Time.deltaTime;
                if (animation_time > attackspeed) { //attack effect.
                    tempv2.x = 0f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_time = 0f;
                    animation_inx = 2; 
                    if (GM.displayMode == DISPLAYMODE.ATTACK) {
                        attack(wallAttack);
                        action_attack();
                    }
                }
                break;
        }


    }

    /// <summary>
    /// The walking row is y 0.75. The column advances 0.25 every move_animation_speed (0.25 s) and
    /// wraps after 0.75, because 1.0 exceeds 0.8, giving 0, 0.25, 0.5, 0.75, 0.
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
