/*
 * Babarian is a melee unit whose attack timer deals the hit at the end of each cycle. It also has
 * a stronger rage variant: ironfist_rage doubles power from base_power and clears the ordinary
 * ragestate so the two never stack. While that variant is active, Spell_Rage does nothing. During
 * live attack the variant's start is recorded as a replay event. In replay, ON_event_partially
 * applies the same state changes when the start and end events arrive.
 */
using UnityEngine;

public class babarian : earth
{

    public babarian(){

        // attackAround is not set here before SetEnvironment; StartUnit assigns it later,
        // depending on the unit mode.
        base_speed=2f;
        mystar = new astar();
        mystar.SetEnvironment(this,attackAround);
        movingObject=true;
        
        move_animation_speed=0.12f;
        

        unitinit("babarian");
        master_Index=(int)GEN_INX.BABARIAN;
    }

    public override int GetHouseNUmber(){
        return 1;
    }

    /// <summary>
    /// After the base damage is applied, remaining hp and the unit mode are written to the Unity
    /// console.
    /// </summary>
    public override void damage(float power){
        base.damage(power);
        Debug.Log(hp+"u"+umode);
    }

    public override void ironfist_rage(){
        // The deadline is pushed 0.35 s ahead on every call, even when the state is already
        // active. Repeated calls therefore keep extending it, but only the first call changes
        // power and animation.
        ragetime = Time.time+0.35f;
        if(ironfist_ragestate){
            return;
        }
        if(ragestate)
        {
            ragestate=false;
        }
        ironfist_ragestate=true;
        // For example, at level 3 base_power is 14, so power becomes 28. Doubling base_power
        // rather than power keeps repeated activation from compounding.
        power=base_power*2f;
        Get_mv_speed();
        BulkAnimation(true);

        // Only live attacks record the start event; a replay gets it back through
        // ON_event_partially.
        if(GM.displayMode==DISPLAYMODE.ATTACK)recording_events(REPLAYMODE.EVENT_ABILITY_KING_START);
    }

    /// <summary>
    /// This mirrors ironfist_rage for replays without touching ragetime or recording, so the end
    /// comes only from the recorded end event.
    /// </summary>
    public override void ON_event_partially(REPLAYMODE rpm){
        base.ON_event_partially(rpm);
        switch(rpm){
        case REPLAYMODE.EVENT_ABILITY_KING_START:
            ironfist_ragestate=true;
            power=base_power*2f;
            Get_mv_speed();
            BulkAnimation(true);
            break;
        case REPLAYMODE.EVENT_ABILITY_KING_END:
            releaseIronfistRage();
            break;
        }
    }
    public override void Spell_Rage(){
        
        // An ordinary rage spell cannot replace or stack on the doubled power.
        if(ironfist_ragestate)return;

        base.Spell_Rage();
    }

    public override void StartUnit(Vector3 startPosition){
        
        replay_action_ani=0;

        targeteffectOn=false;
        startPosition.y = y_coordinate;
        tr.position = startPosition;
        attackspeed = 1f;

        ChangeMode(UNIT_ACT_STATE.DETECT);


        // The range is 0.7 when attacking and 0.6 otherwise, and it is assigned after the unit has
        // already been switched to DETECT.
        if(umode==UNIT_MODE.OFFENSE)
            attackAround=0.7f;
        else
            attackAround=0.6f;
    }

    public override void SetLev(int _lev){
        // Levels 1 to 6 have their own rows. Level 7 and any unlisted value, such as 0 or 10, get
        // power 30 and hp 125.
        switch(_lev)
        {
            case 1:power=8;hp=45;break;
            case 2:power=11;hp=54;break;
            case 3:power=14;hp=65;break;
            case 4:power=18;hp=78;break;
            case 5:power=23;hp=95;break;
            case 6:power=26;hp=110;break;
            case 7:
            default:
            power=30;
            hp=125;break;
        }
        maxhp=hp;
        base_maxhp=maxhp;

        lev = _lev;
        uanimation.reset();
        base_power=power;
        movementspeed = base_speed;
        base_attackspeed = 1f;

    }
    /// <summary>
    /// The frames change every 0.25 s, with the swing sound at 0.75 s. The hit lands once the time
    /// passes attackspeed, and the time then resets to 0, so the period is attackspeed. If
    /// attackspeed were 0.5, the hit would still wait for state 5 at just over 0.75 s.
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
                    audioMNG.Set_sound(SOUNDINX.U_baba);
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

    /// <summary>
    /// This uses the same timeline as p2attack, but attack and action_attack run only in live
    /// attack mode, so a replay plays the frames and sound without dealing damage.
    /// </summary>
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
                    audioMNG.Set_sound(SOUNDINX.U_baba);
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
                    if(GM.displayMode==DISPLAYMODE.ATTACK){
                        attack(wallAttack);
                        action_attack();
                    }
                    
                }
            break;
        }
    }

    /// <summary>
    /// Walking uses row 0.75 and steps x by 0.25 on a Time.time deadline, wrapping to 0 when x
    /// reaches 1.0.
    /// </summary>
    public override void Animation_move(){
        switch(animation_inx)
        {
            case 1://put_start
                animation_time = Time.time;
                animation_inx=2;
                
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
}
