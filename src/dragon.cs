/*
 * A flying unit that breathes fire at range 3, with a 0.3 splash. Its attack loop starts half an
 * interval in, so at 1.25 seconds the first breath comes after 0.625 seconds and then every 1.25
 * seconds. attack chooses how damage is spread by mode: royal splash, offense splash against
 * moving targets, offense direct hit plus a neighbour splash against buildings, or a defense
 * radius check. The replay loop plays only the breath effect.
 */
using UnityEngine;


public class dragon : sky
{
    float splash_around;

    /// <summary>
    /// Time added up by the attack loops; it starts at half of attackspeed so the first breath
    /// comes after half an interval.
    /// </summary>
    float attacktime;
    public dragon()
    {
        splash_around = 0.3f;

        attackAround = 3f;
        base_speed = 2f;
        base_attackspeed = 1.25f;

        movingObject = true;
        move_animation_speed = 0.2f;

        unitinit("dragon");

        master_Index = (int)GEN_INX.DRAGON;
    }

    public override void StartUnit(Vector3 startPosition)
    {
        targeteffectOn = false;
        y_coordinate = 0.6f;
        startPosition.y = y_coordinate;
        tr.position = startPosition;

        attacktime = 0;

        replay_action_ani = 0;

        attackspeed = base_attackspeed;
        ChangeMode(UNIT_ACT_STATE.DETECT);
        sweep = false;
    }
    public override bool Donotattacksky()
    {
        return false;
    }

    /// <summary>
    /// The parameter is unused. The unit faces the target and fires the breath effect from
    /// effect_pos before any damage is dealt.
    /// </summary>
    public override void attack(bool wall)
    {
        audioMNG.Set_sound(SOUNDINX.U_dragon);
      
        tempv3 = target.tr.position;
        tempv3.y = y_coordinate;
        body_anchor.LookAt(tempv3);

        Vector3 targetposition = Vector3.zero;
        
        firepos = tempv3;
        GD.bullet_dragon.effect_start_direction(uanimation.effect_pos);
        if (royalmode)
        {
            targetposition = target.GetNearDPosition(tr.position.x, tr.position.z);
            targetposition.y = target.tr.position.y;
           
            royalnew.royalgm.royal_splashdamage(power, targetposition, splash_around, royal_p1, false);
        }
        else
        {
            if (umode == UNIT_MODE.OFFENSE)
            {
                // A moving target gets area splash at its position, using its sky flag; a building
                // takes full power itself.
                if (target.movingObject)
                {
                    GD.splashdamage(power, target.tr.position, splash_around, umode, target.skyunit);
                }
                else
                {
                    target.damage(power);
                    // Other living enemies within splash_around of the building's nearest point
                    // also take full power, and the building is skipped so it is not hit twice.
                    targetposition = target.GetNearDPosition(tr.position.x, tr.position.z);

                    for (int i = 0; i < enemies.Count; i++)
                    {
                        if (!enemies[i].alive)
                            continue;

                        if (target.Equals(enemies[i]))
                            continue;

                        if (enemies[i].GetDistance(targetposition) <= splash_around)
                        {
                            enemies[i].damage(power);
                        }
                    }
                }
            }
            else
            {
                // In defense every living enemy within 0.3 of the target, the target included,
                // takes full power, with aggro reported once per enemy hit.
                targetposition = target.tr.position;
                for (int i = 0; i < enemies.Count; i++)
                {
                    if (!enemies[i].alive)
                        continue;

                    if (enemies[i].GetDistance(targetposition) <= splash_around)
                    {

                        GD.aggro(target.tr.position);
                        enemies[i].damage(power);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Levels 1 to 5 have their own values; any other value, including 0, gets 337.5 power and 2900
    /// hp.
    /// </summary>
    public override void SetLev(int _lev)
    {

        switch (_lev)
        {
            case 1:
                power = 175f;
                hp = 1900f;

                break;
            case 2:
                power = 200f;
                hp = 2100f;

                break;
            case 3:
                power = 225f;
                hp = 2300f;

                break;
            case 4:
                power = 262.5f;
                hp = 2500f;

                break;
            case 5:
                power = 300f;
                hp = 2700f;

                break;
            default:
                power = 337.5f;
                hp = 2900f;
                break;
        }

        maxhp = hp;
        base_maxhp = maxhp;

        uanimation.reset();
        lev = _lev;
        base_power = power;
        movementspeed = base_speed;
    }

    /// <summary>
    /// Replay loop: same timing as the live loop, but it only plays the breath effect.
    /// </summary>
    public void replay_Animation_attack()
    {
        Animation_move();
        switch (action_ani)
        {
            case 1:
                attacktime = attackspeed * 0.5f;
                action_ani = 2;
                break;
            case 2:
                attacktime += Time.deltaTime;

                if (attacktime > attackspeed)
                {
                    GD.bullet_dragon.effect_start_direction(uanimation.effect_pos);
                    attacktime = 0;
                }
                break;
        }
    }
    public override void p2attack()
    {
        Animation_move();
        switch (action_ani)
        {
            case 1:
                attacktime = attackspeed * 0.5f;
                action_ani = 2;
                break;
            case 2:
                attacktime += Time.deltaTime;

                if (attacktime > attackspeed)
                {
                    tempv3 = target.tr.position;
                    tempv3.y = y_coordinate;
                    body_anchor.LookAt(tempv3);

                    attack(false);
                    attacktime = 0;
                }
                break;
        }
    }
    /// <summary>
    /// Replays go to the effect-only loop; the live loop re-aims, attacks, and calls action_attack
    /// after each breath.
    /// </summary>
    public override void Animation_attack()
    {

        if (GM.displayMode == DISPLAYMODE.REPLAY)
        {
            replay_Animation_attack();
            return;
        }
        Animation_move();

        switch (action_ani)
        {
            case 1:
                attacktime = attackspeed * 0.5f;
                action_ani = 2;
                break;
            case 2:
                attacktime += Time.deltaTime;

                if (attacktime > attackspeed)
                {
                    tempv3 = target.tr.position;
                    tempv3.y = y_coordinate;
                    body_anchor.LookAt(tempv3);

                    attack(false);
                    attacktime = 0;
                    action_attack();
                }
                break;
        }
    }
    /// <summary>
    /// The attack loops step action_ani, so they do not clash with animation_inx here. Row 0.75
    /// cycles four frames, 0.25 apart, every move_animation_speed seconds and wraps once x passes
    /// 0.8.
    /// </summary>
    public override void Animation_move()
    {

        switch (animation_inx)
        {

            case 1:
                animation_time = Time.time;
                animation_inx = 2;

                tempv2.y = 0.75f;

                break;

            case 2:

                if (animation_time < Time.time)
                {
                    animation_time = Time.time + move_animation_speed;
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
        return 20;
    }
}
