/*
 * Archer is a ranged unit that hits from a distance by firing a projectile object instead of
 * striking in melee. The constructor creates one bullet_archer instance, and every shot reuses it.
 * SetLev passes the level's power and the projectile speed into that bullet through init.
 * Per-frame animation methods step animation_inx through states 1 to 5, move the sprite-sheet
 * texture offset in 0.25 steps, and call attack once the accumulated time passes attackspeed. In
 * replay display mode, Animation_attack fires a visual-only shot at the target's position and does
 * not call attack.
 */
using UnityEngine;

public class archer : earth
{
    /// <summary>
    /// This projectile is created once in the constructor and reused for every shot; SetLev and
    /// SetRagePower_bullet reconfigure it.
    /// </summary>
    private bullet_archer bullet;
    private float bullet_mv_speed;
    public archer(){
        

        // One projectile object is instantiated per archer, so a second shot reuses the same
        // bullet rather than spawning a new one.
        GameObject bullet_obj = (GameObject)Object.Instantiate(Resources.Load("bullet_archer", typeof(GameObject)));
        bullet=bullet_obj.GetComponent<bullet_archer>();

        // The projectile speed only reaches the bullet when SetLev calls bullet.init.
        bullet_mv_speed=6.25f;

        // A range of 3.6 is far beyond the melee units' 0.5 to 0.7. It is assigned before
        // SetEnvironment because a float argument is passed by value, so a later change to
        // attackAround would not reach mystar.
        attackAround=3.6f;
        base_speed=3f;
        mystar = new astar();
        mystar.SetEnvironment(this,attackAround);
        movingObject=true;
        
        move_animation_speed=0.12f;
        

        unitinit("archer");
        master_Index=(int)GEN_INX.ARCHER;
    }

    public override void set_replay_wait(){

        // Offsets move in 0.25 steps across the sprite sheet; (0, 0.25) is the frame shown while
        // waiting in replay.
        tempv2.x=0f;
        tempv2.y=0.25f;
        mrenderer.material.mainTextureOffset=tempv2;
    }
    public override int GetHouseNUmber(){
        return 1;
    }

    public override bool Donotattacksky(){
        return false;
    }

    /// <summary>
    /// Rage changes power, but the bullet got its power at SetLev time, so the new value is pushed
    /// to the bullet here.
    /// </summary>
    public override void SetRagePower_bullet(){
        bullet.SetPower(power);
    }


    /// <summary>
    /// The wall flag picks target_wall over target. The aggro call below always uses target's
    /// position, even for a wall shot.
    /// </summary>
    public override void attack(bool wall){
        OBJs o;
        if(wall)
            o=target_wall;
        else
            o=target;

        firepos = o.tr.position;
        audioMNG.Set_sound(SOUNDINX.A_archer);
        if(umode==UNIT_MODE.OFFENSE)
            GD.aggro(target.tr.position);
        bullet.Fire(tr.position,o);
    }
    
    public override void StartUnit(Vector3 startPosition){
        targeteffectOn=false;
        startPosition.y = y_coordinate;
        tr.position = startPosition;
        // base_attackspeed is set to 1 by SetLev, so SetLev has to run before StartUnit for this
        // copy to hold the level's value.
        attackspeed = base_attackspeed;

        replay_action_ani=0;

        ChangeMode(UNIT_ACT_STATE.DETECT);
    }
    public override void readypose(){
        tempv2.x= 0.25f;
        tempv2.y= 0.25f;
        mrenderer.material.mainTextureOffset=tempv2;
    }
    /// <summary>
    /// Levels 1 to 6 have their own rows. Level 7 and any other value, including 0 or 9, get the
    /// top row. For example, SetLev(9) gives power 25 and hp 48 while lev still stores 9.
    /// </summary>
    public override void SetLev(int _lev){
        switch(_lev)
        {
            case 1:
                power=7;
                hp=20;
                break;
            case 2:
                power=9;
                hp=23;
                break;
            case 3:
                power=12;
                hp=28;
                break;
            case 4:
                power=16;
                hp=33;
                break;
            case 5:
                power=20;
                hp=40;
                break;
            case 6:
                power=22;
                hp=44;
                break;
            case 7:
            default:
                power=25;
                hp=48;
                break;
        }
        // hp starts full, and the base copies keep the unboosted values for later restoring after
        // rage or similar changes.
        maxhp = hp;
        base_maxhp=maxhp;
        lev = _lev;
        base_power=power;
        movementspeed = base_speed;
        base_attackspeed = 1f;

        // The projectile takes its damage and speed from here, so a level change without this call
        // would keep the old power on shots.
        bullet.init(power,bullet_mv_speed);

        uanimation.reset();
    }


    public override void ON_event_attack_stop(){
        replay_action_ani=0;
        tempv2.x= 0.0f;
        tempv2.y= 0.25f;
        mrenderer.material.mainTextureOffset=tempv2;
    }

    /// <summary>
    /// With attackspeed 1, state 1 resets the time to 0. Frames change at 0.6 s and 0.8 s, and the
    /// shot fires just after 1.0 s. At 1.2 s the time is reset to 0.2, so each later shot comes 0.8
    /// s after the reset, giving a steady period equal to attackspeed.
    /// </summary>
    public override void p2attack(){
        base.p2attack();
        switch(animation_inx)
        {
            case 1:
                animation_time = 0f;
                animation_inx=2;
                tempv2.x=0f;
                tempv2.y=0.0f;
                mrenderer.material.mainTextureOffset=tempv2;
            break;
            case 2:
                animation_time+=Time.deltaTime;
                if(animation_time>0.6f)
                {
                    tempv2.x=0.25f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_inx=3;
                }
            break;
            case 3:
                animation_time+=Time.deltaTime;
                if(animation_time>0.8f)
                {
                    tempv2.x=0.5f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_inx=4;
                }
            break;
            case 4:
                animation_time+=Time.deltaTime;
                // If attackspeed is 0.8 or less, this fires on the first frame of state 4, so the
                // 0.6 s and 0.8 s wind-up sets a floor on the first shot.
                if(animation_time>attackspeed)
                {
                    attack(wallAttack);
                    tempv2.x=0.75f;
                    mrenderer.material.mainTextureOffset=tempv2;
                    animation_inx=5;
                }
            break;
            case 5:
                animation_time+=Time.deltaTime;
                if(animation_time>attackspeed+0.2f)
                {
                    // Resetting to 0.2 rather than 0 subtracts the 0.2 s recovery, keeping each
                    // cycle exactly attackspeed long.
                    animation_time = 0.2f;
                    animation_inx=2;
                }
            break;
        }
    }


    public override void Animation_attack(){
        // In live attack mode, action_attack runs every frame while the wind-up is still before
        // the firing state.
        if(GM.displayMode==DISPLAYMODE.ATTACK && animation_inx<4){
            action_attack();
        }

                switch(animation_inx)
                {
                    case 1:
                        animation_time = 0f;
                        animation_inx=2;
                        tempv2.x=0f;
                        tempv2.y=0.0f;
                        mrenderer.material.mainTextureOffset=tempv2;
                    break;
                    case 2:

                        animation_time+=Time.deltaTime;
                        if(animation_time>0.6f)
                        {
                            tempv2.x=0.25f;
                            mrenderer.material.mainTextureOffset=tempv2;
                            animation_inx=3;
                        }
                    break;
                    case 3:
                        animation_time+=Time.deltaTime;
                        if(animation_time>0.8f)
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
                            // A replay only needs the visual. The projectile flies to the target's
                            // position flattened to the unit's height, and no damage or aggro call
                            // is made.
                            if(GM.displayMode==DISPLAYMODE.REPLAY)
                            {

                                tv3=target.tr.position;
                                tv3.y=y_coordinate;
                                bullet.Firereplay(tr.position,tv3);
                            }
                            else
                            {
                                
                                attack(wallAttack);
                                action_attack();
                                
                            }
                            
                            tempv2.x=0.75f;
                            mrenderer.material.mainTextureOffset=tempv2;
                            animation_inx=5;
                        }
                    break;
                    case 5:
                        animation_time+=Time.deltaTime;
                        if(animation_time>attackspeed+0.2f)
                        {
                            animation_time = 0.2f;
                            animation_inx=2;
                        }
                    break;
        
        }
    }
    

    /// <summary>
    /// The walk cycle is timed with Time.time deadlines, not accumulated deltaTime. It steps x
    /// through 0, 0.25, 0.5 and 0.75 on row 0.25, and when x reaches 1.0 (the first value above
    /// 0.8) it wraps back to 0.
    /// </summary>
    public override void Animation_move(){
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
                        tempv2.x=0f;
                    }
                    mrenderer.material.mainTextureOffset=tempv2;
                }
            break;
        }
    }
}
