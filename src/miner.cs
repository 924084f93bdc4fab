/*
 * Miner is a burrowing melee unit. Entering MOVE marks it hiding and not alive, damage is ignored
 * while hiding, and leaving MOVE makes it visible again. It replaces the base detect, wait,
 * poison-flee and movement steps with its own versions, and in royal mode it sends its moves
 * through the royal connection. The attack has a long wind-up: the timer starts at half of
 * attackspeed, and the first frame change waits for 2 s. Once its walk frames finish, a digging
 * effect repeats every 0.3 s.
 */
using UnityEngine;

public class miner : earth
{
    private float cktime;
    /// <summary>
    /// This holds the end of the 0.3 s pause both move routines take before the unit starts
    /// travelling.
    /// </summary>
    private float lasttime;

    public miner(){

        // SetLev later overwrites this with 2.5. StartUnit copies whichever value is current, so
        // the attack speed depends on whether SetLev ran first.
        base_attackspeed = 1.7f;

        attackAround=0.5f;
        base_speed=2.5f;
        mystar = new astar();
        mystar.SetEnvironment(this,attackAround);
        movingObject=true;
        
        move_animation_speed=0.07f;
        

        unitinit("miner");
        master_Index=(int)GEN_INX.MINER;

        // The waiting frame is applied at construction, so the miner shows a pose even before
        // readypose or any animation runs.
        tempv2.x=0f;
        tempv2.y=0.25f;
        mrenderer.material.mainTextureOffset=tempv2;
    }

    public override void readypose(){
        set_replay_wait();
    }
    public override void ON_event_attack_stop(){
        replay_action_ani=0;
        set_replay_wait();
    }

    public override void set_replay_wait(){
        
        tempv2.x=0f;
        tempv2.y=0.25f;
        mrenderer.material.mainTextureOffset=tempv2;
    }

    public override int GetHouseNUmber(){
        return 5;
    }

    /// <summary>
    /// Both checks run. Entering MOVE hides the unit, and leaving MOVE (when the current state us
    /// is MOVE) shows it again. For a MOVE-to-MOVE change, the second check runs last, so the unit
    /// ends up visible.
    /// </summary>
    public override void ChangeMode(UNIT_ACT_STATE _us){
        if(_us==UNIT_ACT_STATE.MOVE){
            hiding = true;//숨고
            alive=false;
        }
        if(us==UNIT_ACT_STATE.MOVE){
            hiding = false;//숨기풀기
            alive=true;
        }
        // In royal mode the destination is the first node of an already computed path, so pathNode
        // must hold at least one node here.
        if(royalmode && _us==UNIT_ACT_STATE.MOVE){
            destination_node.x = mystar.pathNode[0].pos_x;
            destination_node.z = mystar.pathNode[0].pos_y;
            destination_node.y = y_coordinate;
        }
        base.ChangeMode(_us);
    }

    /// <summary>
    /// State 1 asks for a path away from poison and keeps only its first node as a straight-line
    /// destination. It then releases the path and faces the destination. State 2 walks forward each
    /// frame. Arriving within 0.15 returns the unit to DETECT, and finding a defence target first
    /// switches it to MOVE.
    /// </summary>
    public override void action_Poision_Runaway(){
        Animation_move();
        switch(action_ani)
        {
            case 1://찾기
                mystar.DetectPath_poison(tr.position);
                astar_node pn=mystar.pathNode[0];
                destination_node.x=pn.pos_x;
                destination_node.z=pn.pos_y;
                destination_node.y=y_coordinate;
                mystar.releasePathnode();
                body_anchor.LookAt(destination_node);
                action_ani=2;
                sp=tr.position;
                cktime=0f;

            break;
            case 2:
                if(Vector3.Distance(destination_node,tr.position)<0.15f){
                    recording_move();
                    ChangeMode(UNIT_ACT_STATE.DETECT);
                }else{

                    if(SetTarget_for_defencemode()){
                        recording_move();
                        ChangeMode(UNIT_ACT_STATE.MOVE);
                        return;
                    }

                    tr.Translate(body_anchor.forward*movementspeed*Time.deltaTime,Space.World);
                    
                }
                
            break;
        }
    }
    
    /// <summary>
    /// Waiting ends when a defence target appears. Otherwise it switches to poison flight if the
    /// unit is poisoned and standing inside the poison area.
    /// </summary>
    public override void waitmode(){
        if(SetTarget_for_defencemode()){
            ChangeMode(UNIT_ACT_STATE.MOVE);
        }else if(poison_state && check_in_area_poison(tr.position)){
            ChangeMode(UNIT_ACT_STATE.POISON);
        }
    }

    public override void action_detect(){
        // The else-if below binds to the inner if, so both the royal branch and the aggro branch
        // run only for offense units.
        if(umode==UNIT_MODE.OFFENSE)
        if(royalmode)
        {
            target = mystar.Get_Nearest_Target_royal(tr.position.x,tr.position.z);
            if(target==null){
                ChangeMode(UNIT_ACT_STATE.WAIT);
            }else{
                mystar.DetectPath(tr.position,target.tr.position,false);
                ChangeMode(UNIT_ACT_STATE.WAIT_MOVE_RES);
                // The royal branch hands pathing to the royal connection and waits in
                // WAIT_MOVE_RES instead of moving at once.
                royalnew.royalgm.conn.pk_move_earth(this);
            }
            return;
        }else if(aggro){
            

            // In aggro mode the unit targets the nearest defending army unit. If none is left, it
            // drops aggro and falls through to ordinary target search.
            unit u = getNearesdefense_armyunit_aggro();
            if(u==null){
                aggro=false;
            }else{
                target = u;

                if(target.GetDistance(tr.position)<=attackAround){
                    ChangeMode(UNIT_ACT_STATE.ATTACK);
                }else{
                    
                    ChangeMode(UNIT_ACT_STATE.MOVE);
                }
            }
            
            return;
        }

        target = mystar.Get_Nearest_Target(tr.position.x,tr.position.z);
        if(target==null){
            ChangeMode(UNIT_ACT_STATE.WAIT);
        }else{
            //탱커 유닛 타겟이면서 오펜스보드 안에 잇을때 군단 타겟잡기
            if(umode==UNIT_MODE.OFFENSE && target.movingObject)
                aggro=true;

            
            if(target.GetDistance(tr.position)<=attackAround){
                ChangeMode(UNIT_ACT_STATE.ATTACK);
            }else{
                
                // Only the first path node becomes the destination; a route of several nodes is
                // not followed node by node here.
                mystar.DetectPath(tr.position,target.tr.position,false);
                destination_node.x = mystar.pathNode[0].pos_x;
                destination_node.z = mystar.pathNode[0].pos_y;
                destination_node.y = y_coordinate;

                

                ChangeMode(UNIT_ACT_STATE.MOVE);
            }
        }
    }

    


    public override void StartUnit(Vector3 startPosition){
        // alwaysjump is set only for this unit type's start.
        alwaysjump=true;
        targeteffectOn=false;
        startPosition.y = y_coordinate;
        tr.position = startPosition;
        attackspeed = base_attackspeed;

        replay_action_ani=0;

        ChangeMode(UNIT_ACT_STATE.DETECT);
    }

    public override void SetLev(int _lev){
        switch(_lev)
        {
            // Each level adds 13.6 power, which is 10% of 136; for example, level 2 gives 136 ×
            // 1.1 = 149.6. Level 5 and any unlisted value get 190.4 power and 800 hp.
            case 1:power=136;hp=550;break;
            case 2:power=149.6f;hp=600;break;
            case 3:power=163.2f;hp=650;break;
            case 4:power=176.8f;hp=700;break;
            case 5:
            default:power=190.4f;hp=800;break;
        }
        maxhp=hp;
        base_maxhp=maxhp;

        lev = _lev;

        base_power=power;
        movementspeed = base_speed;
        base_attackspeed = 2.5f;
        uanimation.reset();
    }


    /// <summary>
    /// With attackspeed 2.5, the time starts at 1.25. Frames change at 2.0 s and 2.2 s, and the hit
    /// comes just past 2.5, about 1.25 s in. At 2.65 the time resets to 0.15, so later hits repeat
    /// every 2.5 s. Damage is dealt only in live attack mode.
    /// </summary>
    public override void p2attack(){
        switch(animation_inx)
        {
            case 1:
                animation_time = attackspeed*0.5f;
                animation_inx=2;
                tempv2.x=0f;
                tempv2.y=0.0f;
                mrenderer.material.mainTextureOffset=tempv2;
            break;
            case 2:
                
                animation_time+=Time.deltaTime;
                if(animation_time>2f)
                {
                    tempv2.x=0.25f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_inx=3;
                }
            break;
            case 3:
                animation_time+=Time.deltaTime;
                if(animation_time>2.2f)
                {
                    tempv2.x=0.5f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_inx=4;
                }
            break;
            case 4:
                animation_time+=Time.deltaTime;
                // If attackspeed is 2.2 or less, this fires on the first frame of state 4, so the
                // fixed 2.0 s and 2.2 s thresholds set a floor on the hit time.
                if(animation_time>attackspeed)
                {
                    tempv2.x=0.75f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_inx=5;
                    if(GM.displayMode==DISPLAYMODE.ATTACK)
                        attack(false);
                }
            break;
            case 5:
                animation_time+=Time.deltaTime;
                if(animation_time>attackspeed+0.15f)
                {
                    tempv2.x=0.0f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_time = 0.15f;
                    animation_inx=2;
                }
            break;
        }
    }

    public override void attack(bool wall){

        // The knock sound plays before the base attack, for both this method's callers.
        audioMNG.Set_sound(SOUNDINX.knock2);

        base.attack(wall);
    }
    /// <summary>
    /// This uses the same timeline as p2attack, plus a check in state 2 that abandons a target
    /// which is no longer alive.
    /// </summary>
    public override void Animation_attack(){
        switch(animation_inx)
        {
            case 1:
                animation_time = attackspeed*0.5f;
                animation_inx=2;
                tempv2.x=0f;
                tempv2.y=0.0f;
                mrenderer.material.mainTextureOffset=tempv2;
            break;
            case 2:
                animation_time+=Time.deltaTime;
                if(GM.displayMode==DISPLAYMODE.ATTACK && !target.alive)
                {
                    // A miner target reports not alive while it is hidden underground, so !alive
                    // alone does not mean dead. A hidden miner target is kept, and any other
                    // non-alive target sends this unit back to DETECT.
                    if(target.master_Index==(int)GEN_INX.MINER)//miner 였을시
                    {
                            // The empty statement keeps the hidden miner as the target and falls
                            // through to the frame timer below.
                            if(((miner)target).hiding);
                            else
                            {
                                ChangeMode(UNIT_ACT_STATE.DETECT);
                                target_wall = null;
                                target = null;
                                return;
                            }
                    }
                    else
                    {
                        ChangeMode(UNIT_ACT_STATE.DETECT);
                        target_wall = null;
                        target = null;
                        return;
                    }
                }

                if(animation_time>2f)
                {
                    tempv2.x=0.25f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_inx=3;
                }
            break;
            case 3:
                animation_time+=Time.deltaTime;
                if(animation_time>2.2f)
                {
                    tempv2.x=0.5f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_inx=4;
                }
            break;
            case 4:
                animation_time+=Time.deltaTime;
                if(animation_time>attackspeed)
                {
                    tempv2.x=0.75f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_inx=5;
                    if(GM.displayMode==DISPLAYMODE.ATTACK){
                        attack(false);
                        action_attack();
                    }
                        
                    
                }
                    
            break;
            case 5:
                animation_time+=Time.deltaTime;
                if(animation_time>attackspeed+0.15f)
                {
                    tempv2.x=0.0f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_time = 0.15f;
                    animation_inx=2;
                }
            break;

        }
    }
    public override void damage(float power)
    {
        // While the miner is moving underground, every hit is ignored.
        if(hiding)return;//숨을떈 ㄴㄴ

        base.damage(power);
    }
    /// <summary>
    /// After a 0.3 s pause, the unit faces the destination once and walks in a straight line. It
    /// stops in NOTHING once it is within attackAround of the destination.
    /// </summary>
    public override void action_move_royal(){
        switch(action_ani)
        {
            case 1://이동 준비
                sp=tr.position;
                action_ani=2;
                lasttime=Time.time+0.3f;
            break;
            case 2:
                if(lasttime<Time.time)
                {
                    action_ani=3;
                    cktime = 0f;
                    body_anchor.LookAt(destination_node);
                }
            break;
            case 3:
            tr.Translate(body_anchor.forward*movementspeed*Time.deltaTime,Space.World);

            
            if(GetDistance(destination_node)<=attackAround)
            {
                
                ChangeMode(UNIT_ACT_STATE.NOTHING);
            }   
            break;
        }
    }

    /// <summary>
    /// This takes the same 0.3 s pause, then re-aims at the target's current position every frame
    /// so a moving target is followed. It returns false only when the target died and the mode went
    /// back to DETECT.
    /// </summary>
    public override bool action_move2(){
        switch(action_ani)
        {
            case 1://이동 준비
                sp=tr.position;
                action_ani=2;
                lasttime=Time.time+0.3f;
            break;
            case 2:
                if(lasttime<Time.time)
                {
                    action_ani=3;
                    cktime = 0f;
                    body_anchor.LookAt(destination_node);
                }
            break;
            case 3:
                if(!target.alive)
                {
                    ChangeMode(UNIT_ACT_STATE.DETECT);
                    return false;
                }
                tv3 = target.tr.position;
                tv3.y=y_coordinate;
                body_anchor.LookAt(tv3);
                tr.Translate(body_anchor.forward*movementspeed*Time.deltaTime,Space.World);
                
                if(target.GetDistance(tr.position)<=attackAround)
                {
                    ChangeMode(UNIT_ACT_STATE.ATTACK);
                }
            break;
        }
        return true;
    }

    public override void Animation_move(){
        // State 1 does not reset x, so the walk starts from the current frame. Once x passes 0.8,
        // it is clamped to 0.75 and the animation moves to state 3, which keeps that frame and
        // spawns the digging effect every 0.3 s.
        switch(animation_inx)
        {
            case 1://put_start
                animation_time = Time.time;
                animation_inx=2;
                
                tempv2.y=0.25f;
            break;
            case 2:
                if(animation_time<Time.time)
                {
                    animation_time = Time.time+move_animation_speed;
                    
                    tempv2.x+=0.25f;
                    if(tempv2.x>0.8)
                    {
                        tempv2.x=0.75f;
                        tempv2.y=0.25f;
                        animation_inx=3;
                    }
                    mrenderer.material.mainTextureOffset=tempv2;
                }
            break;
            case 3:
                if(animation_time<Time.time)
                {
                    animation_time = Time.time+0.3f;

                    GD.minereffect.effect_start(tr.position);
                }
            break;
        }
    }
    
}
