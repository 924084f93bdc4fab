/*
 * A flying unit that fires a splash projectile and becomes enraged when it is isolated, that is
 * when no other living ally is within 3 units. While enraged its bullets hit for double power, its
 * attack interval is halved and it flashes magenta. The constructor creates one projectile
 * instance, and SetLev sets its power, speed and splash. SetUnitMode fills the ally list, which
 * the isolation check in p2update and nupdate scans every 0.3 seconds while no spell rage is
 * active. releaseAngry undoes everything the rage changed.
 */
using UnityEngine;
using System.Collections.Generic;


public class babydragon : sky
{
    /// <summary>
    /// Projectile component created once in the constructor and reused for every shot; its power is
    /// changed in place when the isolation rage starts or ends.
    /// </summary>
    bullet_wizard bullet;

    float bullet_mv_speed;
    /// <summary>
    /// Radius within which any other living ally cancels the isolation rage; set to 3 in the
    /// constructor.
    /// </summary>
    float angry_round;

    /// <summary>
    /// True while the isolation rage is active: bullet power is doubled and the attack loops fire
    /// at half the attack interval.
    /// </summary>
    bool angry;
    float splash_round;

    /// <summary>
    /// Friendly units scanned by the isolation check; assigned only in SetUnitMode, so that must
    /// run before either update method loops over it.
    /// </summary>
    List<unit> ally;


    /// <summary>
    /// Next Time.time at which the isolation check may run, which limits the scan to once per 0.3
    /// seconds.
    /// </summary>
    float angrycktime;
    int a_inx;
    /// <summary>
    /// Scratch flag shared by two loops: in the isolation scan true means no ally is near, and in
    /// the attack loops true means a shot is due.
    /// </summary>
    bool ck;
    public babydragon()
    {
        attackAround = 3f;
        base_speed = 2f;
        base_attackspeed = 1f;
        splash_round = 0.3f;

        movingObject = true;
        move_animation_speed = 0.1f;

        angry_round = 3f;

        unitinit("babydragon");

        // Each instance loads and instantiates its own copy of the bullet prefab, so power changes
        // affect only this unit's shots.
        GameObject bullet_prefab = (GameObject)Object.Instantiate(Resources.Load("bullet_babydragon", typeof(GameObject)));
        bullet = bullet_prefab.GetComponent<bullet_wizard>();
        bullet_mv_speed = 10f;

        master_Index = (int)GEN_INX.BABYDRAGON;
    }
    /// <summary>
    /// Pushes the current power into the projectile; releaseAngry calls this to restore normal
    /// bullet damage.
    /// </summary>
    public override void SetRagePower_bullet()
    {

        bullet.SetPower(power);
    }

    /// <summary>
    /// Clears the replay attack flag and resets the sprite to the first frame of the row at
    /// vertical offset 0.5.
    /// </summary>
    public override void ON_event_attack_stop()
    {
        replay_action_ani = 0;
        tempv2.x = 0;
        tempv2.y = 0.5f;
        mrenderer.material.mainTextureOffset = tempv2;

    }
    public override bool Donotattacksky()
    {
        return false;
    }
    /// <summary>
    /// Clears the isolation-rage flag before the spell rage is applied, so the attack loops stop
    /// using the halved interval that the flag triggers.
    /// </summary>
    public override void Spell_Rage()
    {
        if (angry)
        {
            angry = false;
        }

        base.Spell_Rage();
    }

    /// <summary>
    /// In royal mode royal_p1 picks which side is the enemy; otherwise an OFFENSE unit targets the
    /// defense army and counts the offense army as allies, and every other mode does the reverse.
    /// </summary>
    public override void SetUnitMode(UNIT_MODE um)
    {
        umode = um;

        if (royalmode)
        {
            if (royal_p1)
            {
                enemies = royalnew.royalgm.p2;
                ally = royalnew.royalgm.p1;
            }
            else
            {
                enemies = royalnew.royalgm.p1;
                ally = royalnew.royalgm.p2;
                Debug.Log("here");
            }
        }
        else
        {
            if (um == UNIT_MODE.OFFENSE)
            {
                enemies = GD.defense_army;
                ally = GD.offense_army;
            }
            else
            {
                enemies = GD.offense_army;
                ally = GD.defense_army;
            }
        }
    }

    /// <summary>
    /// Restores power to base_power and the material colour to preColor, resets bullet damage and
    /// move speed, and records an end event in attack display mode, but only when rgen is set.
    /// </summary>
    public void releaseAngry()
    {
        power = base_power;
        angry = false;
        mrenderer.material.color = preColor;

        BulkAnimation(false);

        SetRagePower_bullet();
        Get_mv_speed();

        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            if (rgen == null)
                return;

            recording_events(REPLAYMODE.EVENT_SPELL_RAGE_END);
        }
    }
    /// <summary>
    /// Runs the base update, then scans allies on the 0.3-second timer; any other living ally
    /// closer than angry_round clears ck and stops the scan. State changes only on a transition: an
    /// isolated calm dragon enrages (bullet power doubled, start event recorded), and an angry one
    /// with company calls releaseAngry. Example: at level 1, with power 75, an isolated dragon's
    /// bullets hit for 150 until an ally comes within 3 units.
    /// </summary>
    public override void p2update()
    {
        base.p2update();
        if (!ragestate && (angrycktime < Time.time))
        {
            angrycktime = Time.time + 0.3f;

            ck = true;
            if (ally == null)
            {
                Debug.Log("null");
            }
            for (int i = 0; i < ally.Count; i++)
            {

                // Skipping itself keeps the dragon from counting as its own company if it is in
                // the ally list.
                if (ally[i] == this)
                    continue;
                if (ally[i].alive && ally[i].GetDistance(tr.position) < angry_round)
                {
                    ck = false;
                    break;
                }
            }

            if (!angry && ck)
            {
                angry = true;

                bullet.SetPower(power * 2f);
                recording_events(REPLAYMODE.EVENT_SPELL_RAGE_START);
            }
            else if (angry && !ck)
            {
                angry = false;
                releaseAngry();

                bullet.SetPower(power);

            }
        }

        // While angry, toggles the colour between magenta and preColor; flicktime adds up frame
        // time and resets at each toggle, giving one toggle per 0.3 seconds.
        if (angry)
        {
            flicktime += Time.deltaTime;
            if (flicktime > 0.3f)
            {
                flick = !flick;
                if (flick)
                {
                    mrenderer.material.color = Color.magenta;
                }
                else
                {
                    mrenderer.material.color = preColor;
                }
                flicktime = 0f;
            }
        }
    }
    /// <summary>
    /// The same isolation check and flashing as p2update, reached through nupdate instead.
    /// </summary>
    public override void nupdate()
    {
        base.nupdate();

        if (!ragestate && (angrycktime < Time.time))
        {
            angrycktime = Time.time + 0.3f;

            ck = true;

            for (int i = 0; i < ally.Count; i++)
            {
                if (ally[i] == this)
                    continue;

                if (ally[i].alive && ally[i].GetDistance(tr.position) < angry_round)
                {
                    ck = false;
                    break;
                }
            }

            if (!angry && ck)
            {
                angry = true;

                bullet.SetPower(power * 2f);
                recording_events(REPLAYMODE.EVENT_SPELL_RAGE_START);
            }
            else if (angry && !ck)
            {
                angry = false;
                releaseAngry();

                bullet.SetPower(power);
            }
        }

        if (angry)
        {
            flicktime += Time.deltaTime;
            if (flicktime > 0.3f)
            {
                flick = !flick;
                if (flick)
                {
                    mrenderer.material.color = Color.magenta;
                }
                else
                {
                    mrenderer.material.color = preColor;
                }
                flicktime = 0f;
            }
        }
    }
    /// <summary>
    /// Places the unit at a flying height of 0.7, resets the attack interval to its base value and
    /// starts detection.
    /// </summary>
    public override void StartUnit(Vector3 startPosition)
    {
        targeteffectOn = false;
        y_coordinate = 0.7f;
        sweep = false;
        startPosition.y = y_coordinate;
        tr.position = startPosition;

        attackspeed = base_attackspeed;

        ChangeMode(UNIT_ACT_STATE.DETECT);
        replay_action_ani = 0;
    }

    /// <summary>
    /// Levels 1 to 4 have their own power and hp; any other value, including 0, gets 115 power and
    /// 1600 hp. base_power is kept here for releaseAngry to restore. The bullet is set up with this
    /// power, speed 10 and splash 0.3, and gets royal_p1 as well in royal mode.
    /// </summary>
    public override void SetLev(int _lev)
    {
        lev = _lev;

        switch (_lev)
        {
            case 1:
                power = 75f;
                hp = 1200f;

                break;
            case 2:
                power = 85f;
                hp = 1300f;

                break;
            case 3:
                power = 95f;
                hp = 1400f;
                break;
            case 4:
                power = 105f;
                hp = 1500f;
                break;
            default:
                power = 115f;
                hp = 1600f;
                break;
        }
        maxhp = hp;
        base_maxhp = maxhp;

        uanimation.reset();
        base_power = power;
        movementspeed = base_speed;

        if (royalmode)
        {
            bullet.init(power, bullet_mv_speed, splash_round, umode, royal_p1);
        }
        else
        {
            bullet.init(power, bullet_mv_speed, splash_round, umode);
        }
    }
    /// <summary>
    /// Replay handler: takes the recorded target, restarts the attack loop at step 1 and turns the
    /// body toward the target at flying height.
    /// </summary>
    public override void ON_event_attack_start(bool units, int inx_or_id, OBJs targetobj)
    {

        target = targetobj;

        animation_inx = 1;
        replay_action_ani = 1;

        tv3 = target.tr.position;
        tv3.y = y_coordinate;
        body_anchor.LookAt(tv3);
    }
    /// <summary>
    /// Step 1 faces the target and moves on to step 9. Step 9 adds frame time and fires once it
    /// passes attackspeed, or half of it while angry; with attackspeed 1 that is a shot each
    /// second, or about every 0.5 seconds while angry. The loop then returns to step 1 so facing is
    /// refreshed before each shot.
    /// </summary>
    public override void p2attack()
    {

        Animation_move();
        switch (animation_inx)
        {
            case 1:
                animation_inx = 9;
                look_check_replay();

                break;
            case 9:
                animation_time += Time.deltaTime;
                if (!angry)
                {
                    ck = (animation_time > attackspeed);
                }
                else
                {
                    ck = (animation_time > attackspeed * 0.5f);
                }

                if (ck)
                {
                    firepos = target.tr.position;
                    audioMNG.Set_sound(SOUNDINX.U_witch);

                    bullet.Fireball_minidragon(tr.position, target);

                    animation_time = 0;
                    animation_inx = 1;
                }

                break;

        }
    }
    /// <summary>
    /// Same loop as p2attack, but after each shot it also reports aggro in offense mode and calls
    /// action_attack.
    /// </summary>
    public override void Animation_attack()
    {
        Animation_move();
        switch (animation_inx)
        {
            case 1:
                animation_inx = 9;
                look_check_replay();

                break;
            case 9:
                animation_time += Time.deltaTime;

                if (!angry)
                {
                    ck = (animation_time > attackspeed);
                }
                else
                {
                    ck = (animation_time > attackspeed * 0.5f);
                }

                if (ck)
                {
                    firepos = target.tr.position;
                    audioMNG.Set_sound(SOUNDINX.U_witch);

                    bullet.Fireball_minidragon(tr.position, target);

                    if (umode == UNIT_MODE.OFFENSE)
                    {
                        GD.aggro(target.tr.position);
                    }
                    action_attack();

                    animation_time = 0;
                    animation_inx = 1;
                }

                break;

        }
    }


    /// <summary>
    /// Faces the target, if there is one, at flying height and returns whether the display is in
    /// replay mode; the callers here ignore the result.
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

    /// <summary>
    /// Step 1 stamps the time and selects the sprite row at offset 0.5. Step 2 moves x forward 0.25
    /// every move_animation_speed seconds, giving frames 0, 0.25, 0.5 and 0.75, and wraps to 0 once
    /// x passes 0.8.
    /// </summary>
    public override void Animation_move()
    {
        switch (sky_animation_inx)
        {

            case 1:
                sky_move_anitime = Time.time;
                sky_animation_inx = 2;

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
        return 10;
    }
}
