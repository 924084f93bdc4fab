/*
 * Skeleton is a summoned melee unit. During live attacks it starts in APPEAR, and when it leaves
 * that state it records an appear element for replay. Its level does not change its stats. When it
 * is destroyed or killed, it clears its slot in its witch's summonedSkeleton list by setting the
 * entry to null, which keeps the list length unchanged. It also overrides damage to skip hits
 * while tome_state is set, to ignore hits once hp is 0, and to follow separate royal-mode and
 * normal death paths.
 */
using System.Collections.Generic;
using UnityEngine;

public class skeleton : earth
{
    /// <summary>
    /// This is the witch that summoned the skeleton. It is set to null once the skeleton has
    /// removed itself from that witch's list.
    /// </summary>
    public witch parent_summoned;//소환해준놈

    public skeleton(){

        attackAround=0.6f;
        base_speed=3f;
        base_attackspeed=1f;
        mystar = new astar();
        mystar.SetEnvironment(this,attackAround);
        movingObject=true;
        
        move_animation_speed=0.12f;
        

        unitinit("skeleton");
        master_Index=(int)GEN_INX.SKELETON;
    }

    public override int GetHouseNUmber(){
        return 1;
    }
    


    public override void ChangeMode(UNIT_ACT_STATE _us){
        if(!royalmode)
        if(us==UNIT_ACT_STATE.APPEAR && GM.displayMode==DISPLAYMODE.ATTACK){
            replay_active_element rae = GM.rep.get_act_element();
            rae.endtime = GM.getGentime_record();
            rae.replaymode = REPLAYMODE.ACTIVE_APPEAR;
            rgen.r_active.Add(rae);
        }
            
        
        base.ChangeMode(_us);
        
    }
    public override void StartUnit(Vector3 startPosition){//skeleton
        targeteffectOn=true;
        startPosition.y = y_coordinate;
        tr.position = startPosition;
        attackspeed = base_attackspeed;

        replay_action_ani=0;

        
        // In a live attack the skeleton plays its appear animation first. Otherwise it stays idle
        // in NOTHING, and a replay drives it through events such as ON_replay_appear.
        if(GM.displayMode==DISPLAYMODE.ATTACK)ChangeMode(UNIT_ACT_STATE.APPEAR);
        else ChangeMode(UNIT_ACT_STATE.NOTHING);

        
    }

    public override void attack(bool wall){
        audioMNG.Set_sound(SOUNDINX.U_baba);
        base.attack(wall);
    }
    /// <summary>
    /// The stats are fixed at power 25 and hp 30 for any level; only lev records the argument. The
    /// attack speed comes from the constructor, not from this method.
    /// </summary>
    public override void SetLev(int _lev){
        power=25;
        hp=30;

        maxhp=hp;
        base_maxhp = maxhp;

        lev = _lev;

        base_power=power;
        movementspeed = base_speed;
        uanimation.reset();
        
    }
    
    /// <summary>
    /// Frames change every 0.25 s, and the hit lands once the time passes attackspeed, after which
    /// the time resets to 0. With base_attackspeed 1, the skeleton hits every 1 s.
    /// </summary>
    public override void p2attack(){
        base.p2attack();


        switch(animation_inx)
        {
            case 1:
                animation_time = 0f;
                animation_inx=2;
                tempv2.x=0f;
                tempv2.y=0.5f;
                mrenderer.material.mainTextureOffset=tempv2;
            break;
            case 2:
                
                animation_time+=Time.deltaTime;
                if(animation_time>0.25f)
                {
                    tempv2.x=0.25f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_inx=3;
                }
            break;
            case 3:
                animation_time+=Time.deltaTime;
                if(animation_time>0.5f)
                {
                    tempv2.x=0.5f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_inx=4;
                }
            break;
            case 4:
                animation_time+=Time.deltaTime;
                if(animation_time>0.75f)
                {
                    tempv2.x=0.75f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_inx=5;
                }
            break;
            case 5:
                animation_time+=Time.deltaTime;
                if(animation_time>attackspeed)
                {
                    tempv2.x=0.0f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_time = 0f;
                    animation_inx=2;
                    attack(wallAttack);
                }
            break;
        }
    }

    public override void Animation_attack(){
        switch(animation_inx)
        {
            case 1:
                animation_time = 0f;
                animation_inx=2;
                tempv2.x=0f;
                tempv2.y=0.5f;
                mrenderer.material.mainTextureOffset=tempv2;
            break;
            case 2:
                
                animation_time+=Time.deltaTime;
                if(animation_time>0.25f)
                {
                    tempv2.x=0.25f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_inx=3;
                }
            break;
            case 3:
                animation_time+=Time.deltaTime;
                if(animation_time>0.5f)
                {
                    tempv2.x=0.5f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_inx=4;
                }
            break;
            case 4:
                animation_time+=Time.deltaTime;
                if(animation_time>0.75f)
                {
                    tempv2.x=0.75f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_inx=5;
                }
            break;
            case 5:
                animation_time+=Time.deltaTime;
                if(animation_time>attackspeed)
                {
                    tempv2.x=0.0f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_time = 0f;
                    animation_inx=2;
                    // A replay plays only the frames, so damage and the attack record happen only
                    // in live attack mode.
                    if(GM.displayMode==DISPLAYMODE.ATTACK){
                        attack(wallAttack);
                        action_attack();
                    }
                    
                }
            break;
        }
    }


    public override void Animation_move(){
        switch(animation_inx)
        {
            case 1://put_start
                animation_time = Time.time;
                animation_inx=2;
                // Unlike the other walk animations, this one resets x to 0, so walking always
                // starts on the first frame of row 0.75.
                tempv2.x=0f;
                tempv2.y=0.75f;
            break;
            case 2:
                if(animation_time<Time.time)
                {
                    animation_time = Time.time+move_animation_speed;
                    
                    tempv2.x+=0.25f;
                    if(tempv2.x>0.8)
                    {
                        tempv2.x=0f;
                    }
                    mrenderer.material.mainTextureOffset=tempv2;
                }
            break;
        }
    }

    public override void rpc_destroy(){
        base.rpc_destroy();
        if(parent_summoned!=null)
        {
            List<unit> ul = parent_summoned.summonedSkeleton;
            // The skeleton's slot is set to null rather than removed, so the list keeps its count
            // and the other skeletons keep their indexes. The search stops at the first match.
            for(int i = 0, cnt = ul.Count; i < cnt; i++){
                if(ul[i]==this)
                {
                    ul[i]=null;
                    parent_summoned=null;
                    break;
                }
            }

        }
    }




    public override void damage(float power)
    {
        if(tome_state)return;//톰상태 ㄴㄴ

        // Once hp has reached 0, later hits are ignored, so the death steps run only once.
        if(hp==0)//싱크 체크.
        {
            return;
        }
        
        // For example, with 30 hp a 12-point hit leaves 18, and the HP line at the end receives
        // 18/30 × 100 = 60.
        hp-=power;

        if(GM.displayMode==DISPLAYMODE.ATTACK)
            recording_damage(power);

        if(hp<=0)
        {
            hp=0;
            
            // In royal mode only the room master destroys the unit and sends the death packet.
            // Every client still calls disappear below.
            if(royalmode){
                
                if(royalnew.royalgm.conn.room_master)
                {
                    rpc_destroy();
                    royalnew.royalgm.conn.pk_die(royalid);
                }
                    
            }
            else{
                alive=false;

                // Recording the death and unlinking from the witch happen only in live attacks;
                // replays skip both.
                if(GM.displayMode==DISPLAYMODE.ATTACK){
                    recording_dead();
                    if(parent_summoned!=null)
                    {
                        List<unit> ul = parent_summoned.summonedSkeleton;
                        for(int i = 0, cnt = ul.Count; i < cnt; i++){
                            if(ul[i]==this)
                            {
                                ul[i]=null;
                                parent_summoned=null;
                                break;
                            }
                        }

                    }
                }
            }
            disappear();                
        }
        uanimation.SetHPLine((hp/maxhp)*100);
    }


    public override void ON_replay_appear(){
        Animation_appear();
    }

    /// <summary>
    /// Cases 0 and 1 both start the sequence, so an appear with an index that was never set still
    /// begins cleanly. Frames step across row 0.25. Once x passes 0.8, a live unit switches to
    /// DETECT. In replay the break skips the offset update on every later tick, so the 0.75 frame
    /// stays shown.
    /// </summary>
    public override void Animation_appear(){
        switch(animation_inx)
        {
            case 0:
            case 1:
            animation_time = Time.time +move_animation_speed;
            animation_inx=2;
                tempv2.y=0.25f;
                tempv2.x=0f;
            break;
            case 2:
                if(animation_time<Time.time)
                {
                    animation_time = Time.time+move_animation_speed;
                    
                    tempv2.x+=0.25f;
                    if(tempv2.x>0.8){
                        if(GM.displayMode!=DISPLAYMODE.REPLAY)
                        {
                            ChangeMode(UNIT_ACT_STATE.DETECT);
                        }
                        break;


                    }

                    mrenderer.material.mainTextureOffset=tempv2;
                }
            break;
        }
    }
}
