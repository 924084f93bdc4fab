/*
 * Runs a support hero that always joins the offense. Each detection scores attacking allies near
 * it by cluster weight and heads for the target of the best-scoring one. In earth mode it moves by
 * astar paths; in air mode it flies straight through action_move2. With no such ally, it roams on
 * the ground or flies at the nearest building or defender. nupdate pulses Skill_Aura to nearby
 * allies every 0.2 s, and Skill_Tome as well while the window opened by Tome lasts. Hits deal
 * damage directly and show the effect through grandwarden_ctl. sweeping pushes it along a
 * direction in the WAVE state.
 */
using UnityEngine;
using System.Collections.Generic;

public class grandwarden : earth {
    /// <summary>
    /// buildings and enemies keep the list objects GD holds at construction time, so later reads
    /// see those same lists.
    /// </summary>
    public grandwarden() {
        attackAround = 7.0f;
        base_speed = 2.0f;
        search_range = 8.5f;
        mystar = new astar();
        mystar.SetEnvironment(this, attackAround);
        movingObject = true;
        move_animation_speed = 0.12f;
        unitinit("grandwarden");
        master_Index = (int)GEN_INX.GRANDWARDEN;
        gctl = tr.GetComponent<grandwarden_ctl>();
        buildings = GD.list_building;
        enemies = GD.defense_army;
    }

    int gw_state;
    /// <summary>
    /// True for ground movement by paths, false for straight flight; SetEarthMode sets skyunit to
    /// the opposite value.
    /// </summary>
    public bool earthmode;
    /// <summary>
    /// Filled by SetUnitMode, so that method has to run before action_detect or nupdate touch the
    /// army.
    /// </summary>
    List<unit> team_offense_army;
    List<unit> enemies;
    public List<building> buildings;
    public bool sweep;
    public int dbar_index;

    /// <summary>
    /// Radius of the aura and tome pulses. Ally candidates for support may be up to 5 units further
    /// away, 13.5 in total.
    /// </summary>
    float search_range;
    Vector3 tempv3;
    grandwarden_ctl gctl;

    public bool super_done = false;
    bool SUPER = false;
    /// <summary>
    /// supertime is the tome duration from SetLev, superchecktime its Time.time deadline, and
    /// super_pulse the time of the next tome pulse.
    /// </summary>
    float supertime;
    float superchecktime;
    float super_pulse;

    Vector3 wingBackDirection;
    Vector3 wavefrom;
    Vector3 waveto;
    float waveDtime;
    float ck_wingtime;
    /// <summary>
    /// Time of the next aura pulse in nupdate.
    /// </summary>
    float auratime;

    public override bool Donotattacksky() {
        return false;
    }

    public override void setaggro() {

    }

    public override int GetHouseNUmber() {
        return 25;
    }

    public override void Healing(float energe) {
        if (infe) return;
        hp += energe * 0.5f;
        if (hp > maxhp) hp = maxhp;
        uanimation.SetHPLine(hp / maxhp * 100);
        if (GM.displayMode == DISPLAYMODE.ATTACK) recording_heal(energe);
    }

    /// <summary>
    /// Works like the queen's damage but has no mode check. On death it always clears
    /// GD.offense_grandwarden, and it zeroes and blacks out its dbar slot only if the tome was
    /// never used.
    /// </summary>
    public override void damage(float power) {
        if (tome_state) return;
        if (hp == 0) return;
        hp -= power;
        if (GM.displayMode == DISPLAYMODE.ATTACK) recording_damage(power);

        if (hp <= 0) {
            hp = 0;
            alive = false;
            if (GM.displayMode == DISPLAYMODE.ATTACK) recording_dead();
            disappear();
            GD.offense_grandwarden = null;
            if (super_done == false) {
                GM.dbarmanager.SetNumber(dbar_index, 0);
                GM.dbarmanager.Balck(dbar_index);
            }
        }
        uanimation.SetHPLine(hp / maxhp * 100);
    }

    /// <summary>
    /// In replay, the tome is shown by setting tome_state, which makes damage ignore hits. Turning
    /// it off goes through releaseTome.
    /// </summary>
    public override void replay_tome(bool On) {
        if (On) {
            GD.eftome.effect_start(tr.position);
            super_done = true;
            tome_state = true;
            GM.dbarmanager.Balck(dbar_index);
        } else {
            releaseTome();
        }
    }
    /// <summary>
    /// Opens the SUPER window for supertime seconds; nupdate pulses Skill_Tome until the deadline
    /// passes. For example, level 10 gives 10/5*0.5+3 = 4.0 s.
    /// </summary>
    public void Tome() {
        audioMNG.Set_sound(SOUNDINX.U_ab2);
        GD.eftome.effect_start(tr.position);
        super_done = true;
        SUPER = true;
        superchecktime = Time.time + supertime;
        if (GM.displayMode == DISPLAYMODE.ATTACK) recording_events(REPLAYMODE.EVENT_ABILITY_WARDEN_START);
    }

    public void SetEarthMode(bool EARTH) {
        earthmode = EARTH;
        skyunit = !EARTH;
    }

    /// <summary>
    /// Ignores the argument and always sets offense. randomf gets a random offset in -0.3 to 0.3,
    /// and ground or air comes from GD.GW_earth_mode.
    /// </summary>
    public override void SetUnitMode(UNIT_MODE um) {
        umode = UNIT_MODE.OFFENSE;
        team_offense_army = GD.offense_army;
        alwaysjump = true;
        randomf = Random.Range(-0.3f, 0.3f);

        mystar.enemylist = GD.defense_army;
        sweep = false;
        SetEarthMode(GD.GW_earth_mode);
    }

    /// <summary>
    /// Damage is applied to target at once, with no projectile; gctl only shows the hit. The wall
    /// flag is not read.
    /// </summary>
    public override void attack(bool wall) {
        audioMNG.Set_sound(SOUNDINX.A_wizard);
        target.damage(power);
        gctl.attack2(target.tr.position);
        firepos = target.tr.position;
    }
    /// <summary>
    /// Height depends on skyunit, so SetUnitMode must run first. attackspeed copies
    /// base_attackspeed, which SetLev sets to 1.8, so SetLev must come before this.
    /// </summary>
    public override void StartUnit(Vector3 startPosition) {
        targeteffectOn = false;
        super_done = false;
        SUPER = false;
        attackspeed = base_attackspeed;
        if (!skyunit) {
            y_coordinate = 0.2f;
        } else {
            y_coordinate = 0.6f;
        }
        replay_action_ani = 0;
        startPosition.y = y_coordinate;
        tr.position = startPosition;
        ChangeMode(UNIT_ACT_STATE.DETECT);
        gctl.visible(false);
    }
    /// <summary>
    /// Levels above 20 are clamped to 20, and the GD tables are indexed by _lev-1. Tome time is 3.0
    /// s plus 0.5 s per five levels; level 20 gives 5.0 s.
    /// </summary>
    public override void SetLev(int _lev) {
        if (_lev > 20) _lev = 20;
        power = GD.Grandwarden_DPH[_lev - 1];
        hp = GD.Grandwarden_HP[_lev - 1];
        supertime = (_lev / 5) * 0.5f + 3.0f;
        lev = _lev;
        maxhp = hp;
        base_maxhp = maxhp;
        base_power = power;
        movementspeed = base_speed;
        base_attackspeed = 1.8f;
        uanimation.reset();
        uanimation.SetText("" + lev);
    }

    /// <summary>
    /// Scores a troop by adding its own house number to those of every living ally within 2 units,
    /// not counting itself or wardens or healers.
    /// </summary>
    int GetHnumber(unit tunit) {
        // Example: a troop of weight 25 with one other weight-25 ally within 2 units scores 50;
        // allies exactly 2 units away still count.
        int houseNumber = tunit.GetHouseNUmber();
        for (int i = 0; i < team_offense_army.Count; i++) {
            if (team_offense_army[i].alive == false) continue;
            if (tunit == team_offense_army[i]) continue;
            if (team_offense_army[i].master_Index == (int)GEN_INX.GRANDWARDEN || team_offense_army[i].master_Index == (int)GEN_INX.HEALER) continue;
            if (team_offense_army[i].GetDistance(tunit.tr.position) <= 2)
                houseNumber += team_offense_army[i].GetHouseNUmber();
        }
        return houseNumber;
    }

    /// <summary>
    /// Only living, attacking allies within 13.5 units are considered, and wardens and healers are
    /// skipped. The comparison is strict and maxns starts at 0, so ties keep the earlier troop and
    /// a score of 0 is never chosen. 10000 marks that nothing was found.
    /// </summary>
    public override void action_detect() {
        int maxns = 0;
        int maxnsindex = 10000;
        int _temp = 0;

        for (int i = 0; i < team_offense_army.Count; i++) {
            if (team_offense_army[i].alive == false) continue;
            if (team_offense_army[i].master_Index == (int)GEN_INX.GRANDWARDEN || team_offense_army[i].master_Index == (int)GEN_INX.HEALER) continue;
            if (team_offense_army[i].GetDistance(tr.position) > (search_range + 5)) continue;
            if (team_offense_army[i].us != UNIT_ACT_STATE.ATTACK) continue;
            _temp = GetHnumber(team_offense_army[i]);
            if (_temp > maxns) {
                maxns = _temp;
                maxnsindex = i;
            }
        }
        if (maxnsindex != 10000) {
            // The warden supports by heading for the chosen ally's own target, not for the ally.
            target = team_offense_army[maxnsindex].target;
            if (earthmode) {
                if (mystar.DetectPath(tr.position, target.tr.position, false)) {
                    ChangeMode(UNIT_ACT_STATE.MOVE);
                } else {
                    // With no path it stays in detection and tries again.
                    action_ani = 2;
                }
            } else {
                tempv3 = target.tr.position;
                tempv3.y = y_coordinate;
                body_anchor.LookAt(tempv3);
                ChangeMode(UNIT_ACT_STATE.MOVE);
            }
        } else {
            if (earthmode) {
                // With no troop to support, ground mode roams using Detectw_width from its
                // position rounded to grid cells.
                if (mystar.Detectw_width(Mathf.RoundToInt(tr.position.x), Mathf.RoundToInt(tr.position.z))) {
                    ChangeMode(UNIT_ACT_STATE.MOVE);
                } else {
                    action_ani = 2;
                }
            } else {
                // Air mode picks the nearest living building within 100 units, skipping those
                // GD.ck_hiddentesla flags. A living defender that is strictly closer replaces it.
                // If none is found, target stays null and no move starts.
                float mindis = 100f;
                target = null;
                float dd;
                for (int i = 0; i < buildings.Count; i++) {
                    if (buildings[i].alive == false) continue;
                    if (GD.ck_hiddentesla(buildings[i].master_Index)) continue;
                    dd = buildings[i].GetDistance(tr.position.x, tr.position.z);
                    if (dd < mindis) {
                        mindis = dd;
                        target = buildings[i];
                    }
                }
                for (int i = 0; i < enemies.Count; i++) {
                    if (enemies[i].alive == false) continue;
                    dd = enemies[i].GetDistance(tr.position);
                    if (dd < mindis) {
                        mindis = dd;
                        target = enemies[i];
                    }
                }
                if (target != null) {
                    tempv3 = target.tr.position;
                    tempv3.y = y_coordinate;
                    body_anchor.LookAt(tempv3);
                    ChangeMode(UNIT_ACT_STATE.MOVE);
                }
            }
        }
    }

    /// <summary>
    /// Earth mode uses the base movement but discards its result and returns true. Air mode returns
    /// to detection if the target is gone or dead, otherwise flies straight at it and switches to
    /// attack within 7 units. It returns false whenever the state changes.
    /// </summary>
    public override bool action_move2() {
        if (earthmode) {
            base.action_move2();
        } else {
            if (target == null) {
                ChangeMode(UNIT_ACT_STATE.DETECT);
                return false;
            }
            if (target.alive == false) {
                ChangeMode(UNIT_ACT_STATE.DETECT);
                return false;
            }
            switch (action_ani) {
                case 1:
                    tempv3 = target.tr.position;
                    tempv3.y = y_coordinate;
                    body_anchor.LookAt(tempv3);
                    tr.Translate(body_anchor.forward * movementspeed * Time.deltaTime, Space.World);
                    if (target.GetDistance(tr.position) <= attackAround) {
                        ChangeMode(UNIT_ACT_STATE.ATTACK);
                        return false;
                    } 
                break;
            }
        }
        return true;
    }

    /// <summary>
    /// Ground movement uses sprite row 0.75 and flight uses row 0.5. Four frames step every 0.12 s.
    /// </summary>
    public override void Animation_move() {
        switch (animation_inx) {
            case 1:
                animation_time = Time.time;
                animation_inx = 2;
                if (earthmode) {
                    tempv2.y = 0.75f;
                } else {
                    tempv2.y = 0.5f;
                }
            break;
            case 2:
                if (animation_time < Time.time) {
                    animation_time = Time.time + move_animation_speed;
                    tempv2.x += 0.25f;
                    if (tempv2.x > 0.8) tempv2.x = 0;
                    mrenderer.material.mainTextureOffset = tempv2;
                }
            break;
        }
    }

    /// <summary>
    /// Uses the same timing as Animation_attack but plays the effect at the recorded hit point.
    /// After attackspeed it loops back to frame 1 instead of returning to detection.
    /// </summary>
    public override void ON_replay_attack() {
        switch (animation_inx) {
            case 1:
                animation_time = 0;
                animation_inx = 2;
                tempv2.x = 0;
                tempv2.y = 0.25f;
                mrenderer.material.mainTextureOffset = tempv2;
            break;
            case 2:
                animation_time += Time.deltaTime;
                if (animation_time > 0.7f) {
                    tempv2.x = 0.25f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 3;
                }
            break;
            case 3:
                animation_time += Time.deltaTime;
                if (animation_time > 1.0f) {
                    tempv2.x = 0.5f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 4;
                }
            break;
            case 4:
                animation_time += Time.deltaTime;
                if (animation_time > 1.6f) {
                    tempv2.x = 0.75f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 5;
                    tv3.x = current_replay_clip.d_x;
                    tv3.z = current_replay_clip.d_z;
                    tv3.y = y_coordinate;
                    gctl.attack2(tv3);
                }
            break;
            case 5:
                animation_time += Time.deltaTime;
                if (animation_time >= attackspeed) {
                    animation_inx = 1;
                }
            break;
        }
    }
    /// <summary>
    /// Frames change at 0.7 s and 1.0 s, and the hit lands at 1.6 s. After attackspeed (1.8 s) it
    /// goes back to detection, so the support target is chosen again after every swing.
    /// </summary>
    public override void Animation_attack() {
        switch (animation_inx) {
            case 1:
                animation_time = 0;
                animation_inx = 2;
                tempv2.x = 0;
                tempv2.y = 0.25f;
                mrenderer.material.mainTextureOffset = tempv2;
                break;
            case 2:
                animation_time += Time.deltaTime;
                if (animation_time > 0.7f) {
                    tempv2.x = 0.25f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 3;
                }
                break;
            case 3:
                animation_time += Time.deltaTime;
                if (animation_time > 1.0f) {
                    tempv2.x = 0.5f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 4;
                }
                break;
            case 4:
                animation_time += Time.deltaTime;
                if (animation_time > 1.6f) {
                    tempv2.x = 0.75f;
                    mrenderer.material.mainTextureOffset = tempv2;
                    animation_inx = 5;
                    attack(wallAttack);
                }
                break;
            case 5:
                animation_time += Time.deltaTime;
                if (animation_time >= attackspeed) {
                    ChangeMode(UNIT_ACT_STATE.DETECT);
                }
                break;
        }
    }

    /// <summary>
    /// Moves linearly from wavefrom to waveto over ck_wingtime seconds. Once time is up it snaps to
    /// the end point, clears sweep and resumes MOVE.
    /// </summary>
    public override void Animation_wave() {
        if (waveDtime > ck_wingtime) {
            tr.position = Vector3.Lerp(wavefrom, waveto, 1.0f);
            ChangeMode(UNIT_ACT_STATE.MOVE);
            sweep = false;
        } else {
            waveDtime += Time.deltaTime;
            tr.position = Vector3.Lerp(wavefrom, waveto, (1.0f / ck_wingtime) * waveDtime);
        }
    }
    /// <summary>
    /// Pushes the warden by backdirection*power over 0.35*power seconds. For example, power 2 moves
    /// twice the direction vector in 0.7 s.
    /// </summary>
    public void sweeping(Vector3 backdirection, float power) {
        wingBackDirection = backdirection;
        sweep = true;
        ChangeMode(UNIT_ACT_STATE.WAVE);
        waveDtime = 0;
        ck_wingtime = 0.35f * power;
        wavefrom = tr.position;
        waveto = tr.position + wingBackDirection * power;
    }

    /// <summary>
    /// The base update runs first. Every 0.2 s, allies within 8.5 units get Skill_Aura(lev-1);
    /// wardens are excluded, but healers are included.
    /// </summary>
    public override void nupdate() {
        base.nupdate();
        if (auratime < Time.time) {
            auratime = Time.time + 0.2f;
            for (int i = 0; i < team_offense_army.Count; i++) {
                if (team_offense_army[i].alive == false) continue;
                if (team_offense_army[i].master_Index == (int)GEN_INX.GRANDWARDEN) continue;
                if (team_offense_army[i].GetDistance(tr.position) > search_range) continue;
                team_offense_army[i].Skill_Aura(lev - 1);
            }
        }
        // Tome pulses also come every 0.2 s but have no warden exclusion. SUPER is cleared only
        // after the pulse check, once the deadline from Tome has passed.
        if (SUPER) {
            if (super_pulse < Time.time) {
                super_pulse = Time.time + 0.2f;
                for (int i = 0; i < team_offense_army.Count; i++) {
                    if (team_offense_army[i].alive == false) continue;
                    if (team_offense_army[i].GetDistance(tr.position) > search_range) continue;
                    team_offense_army[i].Skill_Tome();
                }
            }
            if (superchecktime < Time.time) {
                SUPER = false;
            }
        }
    }
}
