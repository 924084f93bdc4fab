/*
 * Drives one battle unit in two ways. In live play, nupdate runs timed status effects (poison,
 * jump, haste, heal, rage, tome, aura, clone) and, when GM.displayMode is ATTACK, logs changes as
 * events or action clips in rgen. In replay, replay_update walks recorded clips and events against
 * a time checktime and feeds them back through the same damage, healing and release methods.
 * Spells and skills either start an effect or push its expiry further ahead if it is already on,
 * and nupdate ends it through its release method once the time passes. Effects share the body
 * material color, each blinking between its own color and preColor, so unitinit must capture
 * preColor first. Recording stops once recording_dead clears rgen.
 */
using UnityEngine;
using System.Collections.Generic;
public class unit : OBJs
{
    public Vector3 destination_node;
    public replay_gen_element rgen;
    /// <summary>
    /// Clips for replay in play order; a clip with usethis true is still pending, and setactive
    /// picks the first such one, so list order decides which clip plays next.
    /// </summary>
    public List<replay_active_element> replay_active;
    /// <summary>
    /// The clip now playing; setactive sets it to null when no pending clip is left, which the
    /// freeze end event uses to tell whether playback can resume.
    /// </summary>
    protected replay_active_element current_replay_clip;
    /// <summary>
    /// Time.time at which a summoned clone dies; setclonemode sets it 15 s ahead and nupdate checks
    /// it.
    /// </summary>
    float clonetime;
    public bool clonemode;
    public int replay_action_ani;
    /// <summary>
    /// Unit number taken from GM in SetID; Get_Master_Id offsets it by 1000 so it can share one
    /// integer range with master indices below 1000.
    /// </summary>
    public ushort ID;
    public bool ready_for_regen;
    public float regentime;
    public GameObject instance;
    public Vector2 tempv2;
    public float move_animation_speed;
    public float movementspeed;
    public float attackAround;
    public float attackspeed;
    public Transform body_anchor;
    public bool aggro;
    public float y_coordinate = 0.2f;
    public float power;
    public float hp;
    public float maxhp;
    public float base_maxhp;
    public bool hiding;
    public bool wallAttack;
    public UNIT_ACT_STATE us;
    public UNIT_MODE umode;
    protected int action_ani;
    protected int animation_inx;
    protected float animation_time;
    public OBJs target;
    public bool infe;
    public Renderer mrenderer;
    public bool aura_state;
    public float aura_time;
    public bool tome_state;
    public bool tome_flick;
    public float tome_time;
    bool tomeflick;
    float tome_time_flick;
    public bool BULK;
    public bool ragestate;
    public bool flick;
    public bool healstate;
    public bool hflick;
    public bool jflick;
    public float ragetime;
    public float flicktime;
    public float hflicktime;
    public float healtime;
    public float jflicktime;
    /// <summary>
    /// Material color captured in unitinit; every blink and release writes it back.
    /// </summary>
    public Color preColor;
    /// <summary>
    /// Unboosted values: releases restore power and attackspeed from these, and Get_mv_speed
    /// rebuilds movementspeed from base_speed.
    /// </summary>
    public float base_power;
    public float base_speed;
    public float base_attackspeed;
    public bool ironfist_ragestate;
    float jumptime;
    bool jumpstate;
    public gmdata GD;
    public u_animation uanimation;
    public bool hastestate;
    public bool hasteflick;
    public float hastetime;
    public float hastecktime;

    public bool poison_state;
    public bool poison_flick;
    public float poison_time;
    public float poison_ck_time;
    /// <summary>
    /// Sum of the dtime passed to Spell_Poison during phase 1, reset by relasePoison; it chooses
    /// the phase 1 damage rate in nupdate.
    /// </summary>
    public float poison_duration_time;
    /// <summary>
    /// Per-second poison rates for phase 1, set in Spell_Poison to 6% and 12% of GD.poison_power.
    /// </summary>
    public float p1;
    public float p2;
    public float p3;
    /// <summary>
    /// Poison phase: Spell_Poison sets 1 when poisoning starts, and nupdate sets 3 once the
    /// exposure sum reaches 9.5 s.
    /// </summary>
    public int poison_count;
    public int dcount;
    public bool targeteffectOn;
    /// <summary>
    /// Next Time.time at which the clone's cyan tint is reapplied.
    /// </summary>
    float clone_ck_time;
    public float replay_interpolate_moving_starttime;
    float stime;
    /// <summary>
    /// Caches the shared game data from s_data so each unit reads the same GD tables.
    /// </summary>
    public unit()
    {
        GD = s_data.GD;
    }
    /// <summary>
    /// Both overrides only pass a new state to ChangeMode, which is empty at this level and does
    /// something only when overridden.
    /// </summary>
    public override void attack_cancel()
    {
        ChangeMode(UNIT_ACT_STATE.DETECT);
    }
    public override void attack_wait()
    {
        ChangeMode(UNIT_ACT_STATE.resend_attack_res);
    }
    /// <summary>
    /// Empty hooks; replay_update and setactive call them to set up and run replayed actions and
    /// events, and they do something only when overridden.
    /// </summary>
    public virtual void ON_event_attack_start(bool units, int inx_or_id, OBJs target) { }
    public virtual void ON_event_attack_stop() { }
    public virtual void set_replay_wait() { }
    public virtual void set_replay_move(float checktime, replay_active_element rae) { }
    public virtual void set_replay_sweep(float checktime, replay_active_element rae) { }
    public virtual void ON_replay_move(float checktime) { }
    public virtual void ON_replay_sweep(float checktime) { }
    public virtual void ON_replay_attack() { }
    public virtual void ON_replay_appear() { }
    public virtual void On_event_jumpAnimation(bool On) { }
    public virtual void ON_replay_wait() { }
    /// <summary>
    /// Only EVENT_DIE acts at this level: the unit is marked dead and hidden through disappear,
    /// which also ends its running effects. The king and queen ability events also arrive here from
    /// replay_update but have no effect unless this method is overridden.
    /// </summary>
    public virtual void ON_event_partially(REPLAYMODE rpm)
    {
        if (rpm == REPLAYMODE.EVENT_DIE)
        {
            alive = false;
            disappear();
        }
    }
    /// <summary>
    /// In replay the tome has no timer. It stays on until an EVENT_TOME_END arrives, and turning it
    /// off goes through releaseTome, which also restores preColor.
    /// </summary>
    public virtual void replay_tome(bool ON)
    {
        if (ON)
        {
            tome_state = true;
        }
        else
        {
            releaseTome();
        }
    }
    /// <summary>
    /// Makes the first entry current without checking usethis, so the list must hold at least one
    /// clip. Only a move clip gets its setup call here.
    /// </summary>
    public void set_replay_active(List<replay_active_element> _replay_active, float cktime)
    {
        replay_active = _replay_active;
        current_replay_clip = replay_active[0];
        if (current_replay_clip.replaymode == REPLAYMODE.ACTIVE_MOVE)
        {
            set_replay_move(cktime, current_replay_clip);
        }
    }
    /// <summary>
    /// Makes the first clip still marked usethis current, resets the animation counters to frame 1
    /// at time 0, and runs the setup hook for move, sweep or wait clips; attack and appear clips
    /// get no setup. When none are left, it clears current_replay_clip and returns false.
    /// </summary>
    bool setactive(float checktime)
    {
        for (int i = 0; i < replay_active.Count; i++)
        {
            if (!replay_active[i].usethis) { continue; }
            current_replay_clip = replay_active[i];
            animation_time = 0;
            animation_inx = 1;
            switch (current_replay_clip.replaymode)
            {
                case REPLAYMODE.ACTIVE_MOVE:
                    set_replay_move(checktime, current_replay_clip);
                    break;
                case REPLAYMODE.ACTIVE_SWEEP:
                    set_replay_sweep(checktime, current_replay_clip);
                    break;
                case REPLAYMODE.ACTIVE_WAIT:
                    set_replay_wait();
                    break;

            }
            return true;
        }
        current_replay_clip = null;
        return false;
    }
    /// <summary>
    /// Runs one replay step at time checktime: status blinks driven only by their flags, then the
    /// action clips, then every pending event whose occur time has come. Apart from heal, effects
    /// here end only through their recorded END events, not through timers.
    /// </summary>
    public override void replay_update(float checktime)
    {
        // The cyan is reapplied every 0.3 s because the blinks below overwrite the same material
        // color.
        if (clonemode)
        {
            if (clone_ck_time < Time.time)
            {
                mrenderer.material.color = Color.cyan;
                clone_ck_time = Time.time + 0.3f;
            }
        }
        // Each blink toggles the color once its deltaTime sum passes 0.3 s (0.5 s for haste) and
        // then resets the sum. When several effects are on, the block that writes last in the
        // frame decides the color.
        if (poison_state)
        {
            poison_ck_time += Time.deltaTime;
            if (poison_ck_time > 0.3f)
            {
                poison_flick = !poison_flick;
                if (poison_flick)
                {
                    mrenderer.material.color = new Color(0.95f, 0.48f, 0.0f);
                }
                else
                {
                    mrenderer.material.color = preColor;
                }
                poison_ck_time = 0;
            }

        }
        if (jumpstate)
        {
            jflicktime += Time.deltaTime;
            if (jflicktime > 0.3f)
            {
                jflick = !jflick;
                if (jflick)
                {
                    mrenderer.material.color = Color.green;
                }
                else
                {
                    mrenderer.material.color = preColor;
                }
                jflicktime = 0;
            }

        }
        if (hastestate)
        {
            hastecktime += Time.deltaTime;
            if (hastecktime > 0.5f)
            {
                hasteflick = !hasteflick;
                if (hasteflick)
                {
                    mrenderer.material.color = Color.red;
                }
                else
                {
                    mrenderer.material.color = preColor;
                }
                hastecktime = 0;
            }

        }
        // Heal is the only effect timed here, because EVENT_SPELL_HEAL sets healtime and no heal
        // end event exists in the switch below.
        if (healstate)
        {
            if (healtime > Time.time)
            {
                hflicktime += Time.deltaTime;
                if (hflicktime > 0.3f)
                {
                    hflick = !hflick;
                    if (hflick)
                    {
                        mrenderer.material.color = Color.yellow;
                    }
                    else
                    {
                        mrenderer.material.color = preColor;
                    }
                    hflicktime = 0;
                }
            }
            else
            {
                releaseHeal();
            }
        }
        if (ragestate || ironfist_ragestate)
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
                flicktime = 0;
            }

        }
        if (tome_state)
        {
            tome_time_flick += Time.deltaTime;
            if (tome_time_flick > 0.3f)
            {
                tomeflick = !tomeflick;
                if (tomeflick)
                {
                    mrenderer.material.color = Color.yellow;
                }
                else
                {
                    mrenderer.material.color = preColor;
                }
                tome_time_flick = 0;
            }

        }
        // Active clips run one after another. Each clip whose endtime has been reached is marked
        // used and the next unused clip takes over, so the clip played ends after checktime. Once
        // no clips remain, playback of actions stops for good.
        if (!ck_replay_active_end)
        {
            while (!ck_replay_active_end && current_replay_clip.endtime <= checktime)
            {
                // The clip is marked used before the next search, or setactive would pick the same
                // clip again.
                current_replay_clip.usethis = false;
                if (!setactive(checktime))
                {
                    ck_replay_active_end = true;
                }

            }
            if (!ck_replay_active_end)
            {
                // Attack clips do nothing per step here; the EVENT_DEFENSE_ATTACK events below
                // start and stop attacks.
                switch (current_replay_clip.replaymode)
                {
                    case REPLAYMODE.ACTIVE_ATTACK:
                        break;
                    case REPLAYMODE.ACTIVE_MOVE:
                        ON_replay_move(checktime);
                        break;
                    case REPLAYMODE.ACTIVE_SWEEP:
                        ON_replay_sweep(checktime);
                        break;
                    case REPLAYMODE.ACTIVE_APPEAR:
                        ON_replay_appear();
                        break;
                    case REPLAYMODE.ACTIVE_WAIT:
                        ON_replay_wait();
                        break;
                }
            }
        }
        // Events fire in list order, not occur order, and only once each, because usethis is
        // cleared when an event fires. eveactive records whether any event was still pending when
        // reached in this pass, so the event list is marked finished only on a pass that finds
        // none pending.
        if (!ck_replay_event_end)
        {
            bool eveactive = false;
            for (int i = 0; i < replay_event.Count; i++)
            {
                if (!replay_event[i].usethis) { continue; }
                eveactive = true;
                if (replay_event[i].occur <= checktime)
                {
                    replay_event[i].usethis = false;
                    switch (replay_event[i].replaymode)
                    {
                        case REPLAYMODE.EVENT_DAMAGE:
                            damage(replay_event[i].addtion_inform);
                            break;
                        case REPLAYMODE.EVENT_HEALER_HEAL:
                            Healing(replay_event[i].addtion_inform);
                            break;
                        case REPLAYMODE.EVENT_TOME_START:
                            replay_tome(true);
                            break;
                        case REPLAYMODE.EVENT_TOME_END:
                            replay_tome(false);
                            break;
                        case REPLAYMODE.EVENT_AURA_START:
                            // The recorded addtion_inform is cast to a level index into the
                            // Grandwarden tables.
                            SetAuraMaxHp((int)replay_event[i].addtion_inform);
                            break;
                        case REPLAYMODE.EVENT_AURA_END:
                            releaseAura();
                            break;
                        case REPLAYMODE.EVENT_SPELL_HEAL:
                            Healing(replay_event[i].addtion_inform);
                            // Healing opens a 0.5 s heal window, which is widened here to 0.7 s.
                            healtime = Time.time + 0.7f;
                            healstate = true;
                            break;
                        case REPLAYMODE.EVENT_SPELL_RAGE_START:
                            ragestate = true;
                            BulkAnimation(true);
                            break;
                        case REPLAYMODE.EVENT_SPELL_RAGE_END:
                            releaseRage();
                            break;
                        case REPLAYMODE.EVENT_SPELL_HASTE_START:
                            hastestate = true;
                            break;
                        case REPLAYMODE.EVENT_SPELL_HASTE_END:
                            releaseHaste();
                            break;
                        case REPLAYMODE.EVENT_SPELL_POISON_START:
                            // A second poison start while already poisoned is ignored, so
                            // attackspeed is not raised twice. The increase adds
                            // poison_down_at_speed percent: 30 turns 1.0 into 1.3.
                            if (poison_state)
                            {
                                break;
                            }
                            attackspeed = GD.poison_down_at_speed * attackspeed / 100 + attackspeed;
                            poison_state = true;
                            break;
                        case REPLAYMODE.EVENT_SPELL_POISON_END:
                            relasePoison();
                            break;
                        case REPLAYMODE.EVENT_SPELL_JUMP_START:
                            jumpstate = true;
                            break;
                        case REPLAYMODE.EVENT_SPELL_JUMP_END:
                            releaseJump();
                            break;
                        case REPLAYMODE.EVENT_SPELL_FREEZE_START:
                            // A freeze halts action playback through the same flag that marks the
                            // clips as finished; the freeze end event clears the flag so playback
                            // resumes, unless the clips ran out (current_replay_clip null).
                            ck_replay_active_end = true;
                            Freezing(true);
                            ON_event_attack_stop();
                            break;
                        case REPLAYMODE.EVENT_SPELL_FREEZE_END:
                            ck_replay_active_end = current_replay_clip == null;
                            Freezing(false);
                            break;
                        case REPLAYMODE.EVENT_TRAP_SPRING:
                            // The spring effect plays at the unit's position, with master_Index
                            // passed as its GEN_INX.
                            GD.springeffect.effect_start(tr.position, (GEN_INX)master_Index);
                            break;
                        case REPLAYMODE.EVENT_SPELL_SUMMONED:
                            setclonemode();
                            break;
                        case REPLAYMODE.EVENT_DIE:
                        case REPLAYMODE.EVENT_ABILITY_KING_START:
                        case REPLAYMODE.EVENT_ABILITY_KING_END:
                        case REPLAYMODE.EVENT_ABILITY_QUEEN_START:
                        case REPLAYMODE.EVENT_ABILITY_QUEEN_END:
                            ON_event_partially(replay_event[i].replaymode);
                            break;
                        case REPLAYMODE.EVENT_DEFENSE_ATTACK:
                            // addtion_inform encodes the target: below 1000 it is an index into
                            // GD.MasterArray, otherwise a unit ID plus 1000, the same offset
                            // Get_Master_Id adds. For example, 1005 is unit ID 5, looked up
                            // through GM.Get_Reply_Unit.
                            int inx = (int)replay_event[i].addtion_inform;
                            if (inx < 1000)
                            {
                                ON_event_attack_start(false, inx, GD.MasterArray[inx]);
                            }
                            else
                            {
                                ON_event_attack_start(true, inx - 1000, GM.Get_Reply_Unit((ushort)(inx - 1000)));
                            }
                            break;
                        case REPLAYMODE.EVENT_DEFENSE_ATTACK_STOP:
                            ON_event_attack_stop();
                            break;
                        case REPLAYMODE.EVENT_JUMPING_START:
                            On_event_jumpAnimation(true);
                            break;
                        case REPLAYMODE.EVENT_JUMPING_END:
                            On_event_jumpAnimation(false);
                            break;
                    }
                }
            }
            if (!eveactive)
            {
                ck_replay_event_end = true;
            }
        }
    }
    /// <summary>
    /// Adds a freeze start or end event stamped with the current record time, taking the element
    /// from GM.rep; a unit with no recorder logs nothing.
    /// </summary>
    public void record_freeze(bool On)
    {
        if (rgen == null) { return; }
        replay_event_element rev = GM.rep.get_eve_element();
        rev.occur = GM.getGentime_record();
        if (On)
        {
            rev.replaymode = REPLAYMODE.EVENT_SPELL_FREEZE_START;

        }
        else
        {
            rev.replaymode = REPLAYMODE.EVENT_SPELL_FREEZE_END;
        }
        rgen.r_event.Add(rev);
    }
    /// <summary>
    /// Marks the unit as a summoned clone that nupdate kills through force_death 15 s later. It is
    /// tinted cyan at once, and the tint is renewed every 0.3 s while the clone lives.
    /// </summary>
    public void setclonemode()
    {
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            recording_events(REPLAYMODE.EVENT_SPELL_SUMMONED);
        }
        clonemode = true;
        mrenderer.material.color = Color.cyan;
        clonetime = Time.time + 15;
    }
    public void SetID()
    {
        ID = GM.Get_UNIT_ID();
    }
    /// <summary>
    /// Loads the named prefab from Resources, instantiates it at the origin and caches its
    /// transform, u_animation, body renderer and anchor. It must run before any other method here
    /// that touches tr, uanimation or mrenderer, and the material color it stores is what every
    /// effect later restores.
    /// </summary>
    public void unitinit(string name)
    {
        instance = (GameObject)Object.Instantiate(Resources.Load(name, typeof(GameObject)));
        tr = instance.transform;
        uanimation = instance.GetComponent<u_animation>();
        mrenderer = uanimation.body_renderer;
        body_anchor = uanimation.body_anchor;
        tr.position = Vector3.zero;
        us = UNIT_ACT_STATE.NOTHING;
        preColor = mrenderer.material.color;
        audioMNG = audiomanager.audioMNG;

    }
    /// <summary>
    /// Freeze is only a blue tint at this level; while recording, each toggle is also logged
    /// through record_freeze.
    /// </summary>
    public override void Freezing(bool On)
    {
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            record_freeze(On);
        }
        if (On)
            mrenderer.material.color = Color.blue;
        else
            mrenderer.material.color = preColor;
    }
    public virtual bool Donotattacksky() { return true; }
    public virtual void ironfist_rage() { }
    /// <summary>
    /// Each call pushes the rage end one second ahead, but only the first call applies the boost.
    /// power becomes GD.rage_power times base_power, so rage_power 1.4 with base_power 50 gives 70.
    /// ragestate is set before Get_mv_speed so the new speed includes the rage bonus.
    /// </summary>
    public virtual void Spell_Rage()
    {
        ragetime = Time.time + 1f;
        if (ragestate) { return; }
        power = GD.rage_power * base_power;
        ragestate = true;
        Get_mv_speed();
        BulkAnimation(true);
        SetRagePower_bullet();
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            recording_events(REPLAYMODE.EVENT_SPELL_RAGE_START);
        }
    }
    /// <summary>
    /// Raises maxhp by a percentage of the current maxhp, capped by GD.Grandwarden_HP_Max for the
    /// level, and scales hp by the same ratio. With base_maxhp and maxhp 1000, 20 percent and a cap
    /// of 150, amp 200 is capped to 150, maxhp becomes 1150 and hp 500 becomes 575.
    /// </summary>
    public void SetAuraMaxHp(int lev_inx)
    {
        float amp = (maxhp * GD.Grandwarden_HP_increase_percent[lev_inx] / 100);
        if (amp > GD.Grandwarden_HP_Max[lev_inx])
        {
            amp = GD.Grandwarden_HP_Max[lev_inx];
        }
        maxhp = base_maxhp + amp;
        hp = maxhp * hp / base_maxhp;
    }
    /// <summary>
    /// The aura lasts 0.4 s past the latest call. Repeated calls only extend aura_time, so the
    /// maxhp increase is applied once, and nupdate ends the aura through releaseAura.
    /// </summary>
    public void Skill_Aura(int lev_inx)
    {
        aura_time = Time.time + 0.4f;
        if (aura_state) { return; }
        if (GM.displayMode == DISPLAYMODE.ATTACK) { recording_events(REPLAYMODE.EVENT_AURA_START); }
        aura_state = true;
        SetAuraMaxHp(lev_inx);
    }
    /// <summary>
    /// disappear runs before the die event is recorded, so while recording the end events of
    /// running effects are logged first. recording_dead then closes the current action and detaches
    /// rgen.
    /// </summary>
    public void force_death()
    {
        alive = false;
        hiding = false;
        disappear();
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            recording_event_die();
            recording_dead();
        }

    }
    /// <summary>
    /// Rebuilds movementspeed from base_speed. The iron fist bonus replaces the normal rage bonus
    /// when both flags are set, and the haste bonus adds on top: base 2, rage 1 and haste 0.5 give
    /// 3.5. Poison's slowdown is not part of this sum.
    /// </summary>
    public void Get_mv_speed()
    {
        movementspeed = base_speed;
        if (ironfist_ragestate)
        {
            movementspeed += GD.srage_mv_speed;
        }
        else if (ragestate)
        {
            movementspeed += GD.rage_mv_speed;
        }
        if (hastestate)
        {
            movementspeed += GD.haste_mv_speed;
        }
    }
    /// <summary>
    /// The tome lasts 0.4 s past the latest call; while it is on, damage ignores every hit.
    /// </summary>
    public void Skill_Tome()
    {
        tome_time = Time.time + 0.4f;
        if (tome_state) { return; }
        tome_state = true;
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            recording_events(REPLAYMODE.EVENT_TOME_START);
        }
    }
    /// <summary>
    /// True when any poison spell object lies within 4.2 units of pos. Height counts in this
    /// distance, unlike in GetDistance.
    /// </summary>
    public bool check_in_area_poison(Vector3 pos)
    {
        for (int i = 0; i < GD.spellobjs.Count; i++)
        {
            if (GD.spellobjs[i].ginx == GEN_INX.POISON_S && Vector3.Distance(GD.spellobjs[i].tr.position, pos) < 4.2f)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Each call keeps the poison going: in phase 3 it resets the 7 s tail; otherwise it adds dtime
    /// to the exposure sum and allows 0.5 s more before nupdate ends the poison. Only the first
    /// call sets the rates and slowdowns; with poison_power 50, p1 is 3 and p2 is 6.
    /// </summary>
    public void Spell_Poison(float dtime)
    {
        if (poison_count == 3)
        {
            poison_time = Time.time + 7;
        }
        else
        {
            poison_duration_time += dtime;
            poison_time = Time.time + 0.5f;
        }
        if (poison_state) { return; }
        poison_state = true;
        poison_count = 1;
        p1 = (GD.poison_power / 100f) * 6;
        p2 = (GD.poison_power / 100f) * 12;
        // Movement speed becomes a percentage of its current value, not an increase:
        // poison_down_mv_speed 40 turns speed 5 into 2. relasePoison recomputes the speed from
        // base_speed and the rage and haste still on (Get_mv_speed) and restores base_attackspeed
        // rather than undoing the percentage.
        movementspeed = GD.poison_down_mv_speed * movementspeed / 100;
        // attackspeed rises by poison_down_at_speed percent: 30 turns 1.0 into 1.3.
        attackspeed = GD.poison_down_at_speed * attackspeed / 100 + attackspeed;
        stime = 0;
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            recording_events(REPLAYMODE.EVENT_SPELL_POISON_START);
        }
    }
    /// <summary>
    /// The early return makes the speed and color reset and the end event happen once per
    /// poisoning. poison_count is left unchanged, and Spell_Poison sets it back to 1 on the next
    /// start.
    /// </summary>
    public void relasePoison()
    {
        if (!poison_state) { return; }
        poison_duration_time = 0;
        poison_state = false;
        mrenderer.material.color = preColor;
        Get_mv_speed();
        attackspeed = base_attackspeed;
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            recording_events(REPLAYMODE.EVENT_SPELL_POISON_END);
        }

    }
    /// <summary>
    /// Undoes SetAuraMaxHp by scaling hp by base_maxhp over maxhp before maxhp is reset, so 575 of
    /// 1150 returns to 500 of 1000.
    /// </summary>
    public void releaseAura()
    {
        hp = hp * base_maxhp / maxhp;
        maxhp = base_maxhp;
        aura_state = false;
        if (GM.displayMode == DISPLAYMODE.ATTACK) { recording_events(REPLAYMODE.EVENT_AURA_END); }
    }
    public virtual void SetRagePower_bullet() { }
    /// <summary>
    /// Only opens or extends a 0.3 s heal blink; no hp is added here, since Healing does that.
    /// </summary>
    public void Spell_Healing()
    {
        healtime = Time.time + 0.3f;
        if (healstate) { return; }
        healstate = true;
    }
    /// <summary>
    /// Jump is a 0.3 s window renewed by each call; while recording, the start event is logged
    /// before the flag is set.
    /// </summary>
    public void Spell_Jump()
    {
        jumptime = Time.time + 0.3f;
        if (jumpstate) { return; }
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            if (rgen == null) { return; }
            recording_events(REPLAYMODE.EVENT_SPELL_JUMP_START);
        }
        jumpstate = true;
    }
    /// <summary>
    /// Haste lasts one second past the latest call; hastestate is set before Get_mv_speed so the
    /// haste bonus is included.
    /// </summary>
    public virtual void Spell_Haste()
    {
        hastetime = Time.time + 1f;
        if (hastestate) { return; }
        hastestate = true;
        Get_mv_speed();
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            recording_events(REPLAYMODE.EVENT_SPELL_HASTE_START);
        }
    }
    /// <summary>
    /// Adds a bare event stamped with the current record time to rgen and returns it. It returns
    /// null and logs nothing when the unit has no recorder.
    /// </summary>
    public replay_event_element recording_events(REPLAYMODE eventmode)
    {
        if (rgen == null) { return null; }
        replay_event_element rev = new replay_event_element();
        rev.occur = GM.getGentime_record();
        rev.replaymode = eventmode;
        rgen.r_event.Add(rev);
        return rev;

    }
    /// <summary>
    /// The flag and color are reset first, so the effect ends even when the early return for a
    /// missing rgen skips the end event.
    /// </summary>
    public void releaseTome()
    {
        tome_state = false;
        mrenderer.material.color = preColor;
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            if (rgen == null) { return; }
            recording_events(REPLAYMODE.EVENT_TOME_END);
        }
    }
    public void releaseJump()
    {
        jumpstate = false;
        mrenderer.material.color = preColor;
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            if (rgen == null) { return; }
            recording_events(REPLAYMODE.EVENT_SPELL_JUMP_END);
        }
    }
    /// <summary>
    /// power is restored before SetRagePower_bullet runs, and ragestate is cleared before
    /// Get_mv_speed so the rage bonus drops out of the speed.
    /// </summary>
    public virtual void releaseRage()
    {
        power = base_power;
        ragestate = false;
        mrenderer.material.color = preColor;
        BulkAnimation(false);
        SetRagePower_bullet();
        Get_mv_speed();
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            if (rgen == null) { return; }
            recording_events(REPLAYMODE.EVENT_SPELL_RAGE_END);
        }
    }
    /// <summary>
    /// Same reset as releaseRage, but for the iron fist state; its end is recorded as
    /// EVENT_ABILITY_KING_END.
    /// </summary>
    public virtual void releaseIronfistRage()
    {
        ironfist_ragestate = false;
        mrenderer.material.color = preColor;
        power = base_power;
        BulkAnimation(false);
        SetRagePower_bullet();
        Get_mv_speed();
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            if (rgen == null) { return; }
            recording_events(REPLAYMODE.EVENT_ABILITY_KING_END);
        }
    }
    public void releaseHaste()
    {
        hastestate = false;
        mrenderer.material.color = preColor;
        Get_mv_speed();
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            if (rgen == null) { return; }
            recording_events(REPLAYMODE.EVENT_SPELL_HASTE_END);
        }
    }
    /// <summary>
    /// Heal has no recorded end event; replay times it with healtime instead.
    /// </summary>
    public void releaseHeal()
    {
        healstate = false;
        mrenderer.material.color = preColor;
    }
    /// <summary>
    /// Runs once per live frame. It kills a clone whose time is up and applies poison damage; each
    /// other effect blinks while its timer is ahead of Time.time and calls its release method once
    /// it is not.
    /// </summary>
    public override void nupdate()
    {
        if (clonemode)
        {
            if (clonetime < Time.time)
            {
                force_death();
            }
            else if (clone_ck_time < Time.time)
            {
                mrenderer.material.color = Color.cyan;
                clone_ck_time = Time.time + 0.3f;
            }
        }

        // Phase 1 damage depends on the exposure sum: under 4.5 s it is p1 times 0.222 per second,
        // under 9.5 s it is p2, and past that the poison moves to phase 3 with a 7 s tail. With
        // poison_power 50 that is about 0.67, then 6, then 50 per second.
        if (poison_state)
        {
            stime += Time.deltaTime;
            switch (poison_count)
            {
                case 1:
                    if (poison_duration_time < 4.5f)
                    {
                        damage(p1 * Time.deltaTime * 0.222f);
                    }
                    else if (poison_duration_time < 9.5f)
                    {
                        damage(p2 * Time.deltaTime);
                    }
                    else
                    {
                        poison_count = 3;
                        poison_time = Time.time + 7;
                        // The king and the queen stay at the p2 rate instead of the full poison_power
                        // rate.
                        if (master_Index == (int)GEN_INX.ARCHERQUEEN || master_Index == (int)GEN_INX.BABARIANKING)
                        {
                            damage(p2 * Time.deltaTime);
                        }
                        else
                        {
                            damage(GD.poison_power * Time.deltaTime);
                        }
                    }
                    break;
                // Phase 3 tapers by the time left before poison_time: full rate while more than 3
                // s remain, then 50, 25 and 12.5 percent of poison_power in the last three
                // seconds. Spell_Poison resets the tail to 7 s, so after its calls stop, 4 s at
                // full rate come before the taper.
                case 3:

                    if (poison_time - 1 < Time.time)
                    {
                        damage(GD.poison_power * 0.125f * Time.deltaTime);
                    }
                    else if (poison_time - 2 < Time.time)
                    {
                        damage(GD.poison_power * 0.25f * Time.deltaTime);
                    }
                    else if (poison_time - 3 < Time.time)
                    {
                        damage(GD.poison_power * 0.5f * Time.deltaTime);
                    }
                    else
                    {
                        if (master_Index == (int)GEN_INX.ARCHERQUEEN || master_Index == (int)GEN_INX.BABARIANKING)
                        {
                            damage(p2 * Time.deltaTime);
                        }
                        else
                        {
                            damage(GD.poison_power * Time.deltaTime);
                        }
                    }
                    break;
            }
            // This frame's damage is dealt before the expiry check, and the poison ends through
            // relasePoison on the first frame where poison_time is not ahead of Time.time.
            if (poison_time > Time.time)
            {
                poison_ck_time += Time.deltaTime;
                if (poison_ck_time > 0.3f)
                {
                    poison_flick = !poison_flick;
                    if (poison_flick)
                    {
                        mrenderer.material.color = new Color(0.95f, 0.48f, 0.0f);
                    }
                    else
                    {
                        mrenderer.material.color = preColor;
                    }
                    poison_ck_time = 0;
                }

            }
            else
            {
                relasePoison();
            }

        }
        if (jumpstate)
        {
            if (jumptime > Time.time)
            {
                jflicktime += Time.deltaTime;
                if (jflicktime > 0.3f)
                {
                    jflick = !jflick;
                    if (jflick)
                    {
                        mrenderer.material.color = Color.green;
                    }
                    else
                    {
                        mrenderer.material.color = preColor;
                    }
                    jflicktime = 0;
                }
            }
            else
            {
                releaseJump();
            }
        }
        if (hastestate)
        {
            if (hastetime > Time.time)
            {
                hastecktime += Time.deltaTime;
                if (hastecktime > 0.5f)
                {
                    hasteflick = !hasteflick;
                    if (hasteflick)
                    {
                        mrenderer.material.color = Color.red;
                    }
                    else
                    {
                        mrenderer.material.color = preColor;
                    }
                    hastecktime = 0;
                }
            }
            else
            {
                releaseHaste();
            }
        }
        if (healstate)
        {
            if (healtime > Time.time)
            {
                hflicktime += Time.deltaTime;
                if (hflicktime > 0.3f)
                {
                    hflick = !hflick;
                    if (hflick)
                    {
                        mrenderer.material.color = Color.yellow;
                    }
                    else
                    {
                        mrenderer.material.color = preColor;
                    }
                    hflicktime = 0;
                }
            }
            else
            {
                releaseHeal();
            }
        }
        // Both rage kinds share ragetime. If both flags are set at expiry, the iron fist state is
        // released first; plain rage is released on the next frame, because this block runs again
        // while ragestate is still true.
        if (ragestate || ironfist_ragestate)
        {

            if (ragetime > Time.time)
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
                    flicktime = 0;
                }
            }
            else
            {
                if (ironfist_ragestate)
                {
                    releaseIronfistRage();
                }
                else
                {
                    releaseRage();
                }
            }
        }
        // Aura has no blink; it just ends once aura_time is reached.
        if (aura_state)
        {
            if (aura_time <= Time.time)
            {
                releaseAura();
            }
        }
        if (tome_state)
        {
            if (tome_time > Time.time)
            {
                tome_time_flick += Time.deltaTime;
                if (tome_time_flick > 0.3f)
                {
                    tomeflick = !tomeflick;
                    if (tomeflick)
                    {
                        mrenderer.material.color = Color.yellow;
                    }
                    else
                    {
                        mrenderer.material.color = preColor;
                    }
                    tome_time_flick = 0;
                }

            }
            else
            {
                releaseTome();
            }
        }
    }
    public virtual void StartUnit(Vector3 startPosition) { }
    public override void SetLev(int _lev) { }
    /// <summary>
    /// Copies this unit's height into pos so only horizontal distance counts; pos is a struct copy,
    /// so the caller's vector is unchanged.
    /// </summary>
    public override float GetDistance(Vector3 pos)
    {
        pos.y = tr.position.y;
        return Vector3.Distance(pos, tr.position);
    }
    /// <summary>
    /// The 0 height is replaced inside the call above, so only x and z matter.
    /// </summary>
    public override float GetDistance(float x, float z)
    {
        return GetDistance(new Vector3(x, 0, z));
    }
    /// <summary>
    /// Hides the unit and ends its effects through their release methods, so power, speed,
    /// attackspeed and color return to base. While recording, with rgen still set, their end events
    /// are logged. regentime is set one second ahead.
    /// </summary>
    public override void disappear()
    {
        clonemode = false;
        regentime = Time.time + 1f;
        aggro = false;
        infe = false;
        if (poison_state) { relasePoison(); }
        if (jumpstate) { releaseJump(); }
        if (hastestate) { releaseHaste(); }
        if (healstate) { releaseHeal(); }
        if (ragestate) { releaseRage(); }
        if (ironfist_ragestate) { releaseIronfistRage(); }
        if (tome_state) { releaseTome(); }
        mrenderer.material.color = preColor;
        tr.gameObject.SetActive(false);


    }
    /// <summary>
    /// Action clips are logged when an action ends, with endtime set to the current record time; in
    /// replay a clip stays current until checktime reaches that endtime. Nothing is logged without
    /// a recorder or in royalmode.
    /// </summary>
    public void recording_attack()
    {
        if (rgen == null || royalmode) { return; }
        replay_active_element rac = GM.rep.get_act_element();
        rac.endtime = GM.getGentime_record();
        rac.replaymode = REPLAYMODE.ACTIVE_ATTACK;
        rgen.r_active.Add(rac);
    }
    /// <summary>
    /// Move and sweep clips also store the unit's current x and z as the clip's end point.
    /// </summary>
    public void recording_move()
    {
        if (rgen == null || royalmode) { return; }
        replay_active_element rac = GM.rep.get_act_element();
        rac.d_x = tr.position.x;
        rac.d_z = tr.position.z;
        rac.endtime = GM.getGentime_record();
        rac.replaymode = REPLAYMODE.ACTIVE_MOVE;
        rgen.r_active.Add(rac);
    }
    public void recording_sweeper()
    {
        if (rgen == null || royalmode) { return; }
        replay_active_element rac = GM.rep.get_act_element();
        rac.d_x = tr.position.x;
        rac.d_z = tr.position.z;
        rac.endtime = GM.getGentime_record();
        rac.replaymode = REPLAYMODE.ACTIVE_SWEEP;
        rgen.r_active.Add(rac);
    }
    /// <summary>
    /// Closes the action running at death: WAIT and MOVE add their clip, ATTACK adds a stop event
    /// and an attack clip, and APPEAR and other states add nothing. Clearing rgen afterwards makes
    /// every later recording call a no-op for this unit.
    /// </summary>
    public void recording_dead()
    {
        if (rgen == null || royalmode) { return; }
        switch (us)
        {
            case UNIT_ACT_STATE.WAIT:
                recording_wait();
                break;
            case UNIT_ACT_STATE.ATTACK:
                recording_events(REPLAYMODE.EVENT_DEFENSE_ATTACK_STOP);
                recording_attack();
                break;
            case UNIT_ACT_STATE.APPEAR:

                break;
            case UNIT_ACT_STATE.MOVE:
                recording_move();
                break;
        }
        rgen = null;
    }
    /// <summary>
    /// Logs EVENT_DIE, which replay passes to ON_event_partially to hide the unit.
    /// </summary>
    public void recording_event_die()
    {
        if (rgen == null || royalmode) { return; }
        replay_event_element rev = GM.rep.get_eve_element();
        rev.replaymode = REPLAYMODE.EVENT_DIE;
        rev.occur = GM.getGentime_record();
        rgen.r_event.Add(rev);
    }
    public void recording_wait()
    {
        if (rgen == null || royalmode) { return; }
        replay_active_element rac = GM.rep.get_act_element();
        rac.replaymode = REPLAYMODE.ACTIVE_WAIT;
        rac.endtime = GM.getGentime_record();
        rgen.r_active.Add(rac);
    }
    public void recording_damage(float power)
    {
        if (rgen == null || royalmode) { return; }
        replay_event_element rev = GM.rep.get_eve_element();
        rev.replaymode = REPLAYMODE.EVENT_DAMAGE;
        rev.occur = GM.getGentime_record();
        rev.addtion_inform = power;
        rgen.r_event.Add(rev);
    }
    public void recording_heal(float power)
    {
        if (rgen == null || royalmode) { return; }
        replay_event_element rev = GM.rep.get_eve_element();
        rev.replaymode = REPLAYMODE.EVENT_SPELL_HEAL;
        rev.occur = GM.getGentime_record();
        rev.addtion_inform = power;
        rgen.r_event.Add(rev);
    }
    public override void rpc_destroy()
    {
        alive = false;
        disappear();
    }
    /// <summary>
    /// Hits are ignored while the tome is on and once hp is 0, so a dead unit is not killed twice.
    /// In royalmode only the room master destroys the unit and reports it with pk_die. Otherwise
    /// the death is recorded before disappear, so rgen is already cleared and the releases inside
    /// disappear log nothing. The HP bar takes a percentage: hp 30 of maxhp 120 shows 25.
    /// </summary>
    public override void damage(float power)
    {
        if (tome_state) { return; }
        if (hp == 0) { return; }
        hp -= power;
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            recording_damage(power);
        }
        if (hp <= 0)
        {
            hp = 0;
            if (royalmode)
            {
                if (royalnew.royalgm.conn.room_master)
                {
                    rpc_destroy();
                    royalnew.royalgm.conn.pk_die(royalid);
                }
            }
            else
            {
                alive = false;
                if (GM.displayMode == DISPLAYMODE.ATTACK)
                {
                    recording_dead();
                }
                disappear();
            }
        }
        uanimation.SetHPLine((hp / maxhp) * 100);
    }
    public virtual void attack(bool wall) { }
    /// <summary>
    /// infe blocks healing entirely. hp is clamped to maxhp, the bar is updated and a 0.5 s heal
    /// blink starts; the recording stores the amount passed in, not the clamped gain.
    /// </summary>
    public virtual void Healing(float energe)
    {
        if (infe) { return; }
        hp += energe;
        if (hp > maxhp)
            hp = maxhp;
        uanimation.SetHPLine((hp / maxhp) * 100);
        healstate = true;
        healtime = Time.time + 0.5f;
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            recording_heal(energe);
        }
    }
    public virtual void SetUnitMode(UNIT_MODE um)
    {
        umode = um;

    }
    public virtual void GetElixir() { }
    public virtual void ReDetect() { }
    public virtual void ChangeMode(UNIT_ACT_STATE _us) { }
    public virtual void Animation_move() { }
    public virtual void Animation_attack() { }
    public virtual void Animation_appear() { }
    public virtual void Animation_detect() { }
    public virtual void setaggro() { }
    /// <summary>
    /// Returns the closest living defense_army unit within 8.5 units by horizontal distance, or
    /// null when none is in range. Sky units are skipped when Donotattacksky returns true, which is
    /// the default here.
    /// </summary>
    public unit getNearesdefense_armyunit_aggro()
    {
        float d_ijk;
        float dtemp = 1000;
        unit dt = null;
        for (int i = 0; i < GD.defense_army.Count; i++)
        {
            if (!GD.defense_army[i].alive)
            {
                continue;
            }
            if (Donotattacksky())
            {
                if (GD.defense_army[i].skyunit)
                {
                    continue;
                }
            }
            d_ijk = GD.defense_army[i].GetDistance(tr.position);
            if (d_ijk <= (8.5f))
            {
                if (d_ijk < dtemp)
                {
                    dtemp = d_ijk;
                    dt = GD.defense_army[i];
                }
            }

        }
        return dt;
    }
    public override Vector3 GetNearDPosition(float x, float z)
    {
        return tr.position;
    }
    public virtual void wave(Vector3 pos) { }
    /// <summary>
    /// Turning on scales the body anchor by 1.2 once; the BULK guard stops a second call from
    /// compounding it to 1.44. Turning off restores uanimation.preScale instead of dividing.
    /// </summary>
    public void BulkAnimation(bool On)
    {
        if (!On)
        {
            BULK = false;
            uanimation.body_anchor.localScale = uanimation.preScale;
        }
        else
        {
            if (BULK) { return; }
            BULK = true;
            uanimation.body_anchor.localScale *= 1.2f;
        }
    }
    public virtual int GetHouseNUmber()
    {
        return 1;
    }
    /// <summary>
    /// Adding 1000 keeps unit IDs apart from master indices below 1000; EVENT_DEFENSE_ATTACK in
    /// replay_update splits them at that value.
    /// </summary>
    public override int Get_Master_Id()
    {
        return ID + 1000;
    }
}
