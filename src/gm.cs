/*
 * Runs one battle scene's per-frame flow: Update dispatches on displayMode to touch handling,
 * camera panning and pinch zoom, and in attack or replay mode to the battle clock, unit updates
 * and removal of dead units. A touch on the map reaches subtouch, which calls GenerateObj to
 * deploy the selected slot's troop, hero, spell or castle flag and log it to the replay clip
 * through rep. The battle clock in gamesystem moves running_state from 0 (countdown) to 1 (battle)
 * to 2 (time over) to 3 (finished) and decides victory or defeat from the share of buildings
 * destroyed. readyforsystem must run before a battle so that the building total and counters start
 * from zero.
 */
using LitJson;
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

public partial class gm : MonoBehaviour, iscrollview
{
    /// <summary>
    /// Deploys one item from the selected deploy-bar slot at start_pos and records it for replay.
    /// Troops and heroes are recorded after the switch through obj.rgen; spells log their own
    /// replay entry and return early, and the castle case only places the flag and records nothing
    /// here.
    /// </summary>
    public void GenerateObj(Vector3 start_pos)
    {
        // Deploying while the countdown is still running (state 0) starts the battle at once
        // rather than waiting for the countdown to end.
        if (this.running_state == 0 && gd.Exist_ForGeneration())
        {
            this.battlestartin();
        }
        if (!gd.Exist_ForGeneration())
        {
            return;
        }
        // The stock count is decremented before the slot is read, so dbar_subjects.Number below is
        // already the remaining count after this deploy.
        gd.decountNumber();
        dbar_subjects dbar_subjects = gd.list_attack_subject_units[gd.selected_dbar_index];
        GEN_INX gen_ginx = gd.GetGINX_for_attackmode();
        // Troop indexes up to BOWLER add that unit's unitmamager.unit_info_houseNumber entry to
        // the deployed amount; the three heroes add a flat 25 instead. Spells and the castle add
        // nothing.
        if (gen_ginx <= GEN_INX.BOWLER)
        {
            gd.amount_troop_deployed += unitmamager.unit_info_houseNumber[(int)gen_ginx];
        }
        if (gen_ginx >= GEN_INX.BABARIANKING && gen_ginx <= GEN_INX.GRANDWARDEN)
        {
            gd.amount_troop_deployed += 25;
        }
        unit obj;
        switch (gen_ginx)
        {
            case GEN_INX.LIGHTENING_S:
            case GEN_INX.HEALING_S:
            case GEN_INX.RAGE_S:
            case GEN_INX.JUMP_S:
            case GEN_INX.FREEZE_S:
            case GEN_INX.COPY_S:
            case GEN_INX.POISON_S:
            case GEN_INX.EARTHQUAKE_S:
            case GEN_INX.HASTE_S:
            case GEN_INX.SUMMON_S:
                {
                    // spellcount steps through 1 to 10 and wraps: a value of 10 becomes 11 and is
                    // reset to 1, so it never passes 10.
                    gd.spellcount++;
                    if (gd.spellcount >= 11)
                    {
                        gd.spellcount = 1;
                    }
                    audioMNG.Set_sound(SOUNDINX.A_gen);
                    // The slot is greyed out only once its remaining count has reached zero; the
                    // displayed number is refreshed either way.
                    if (dbar_subjects.Number <= 0)
                    {
                        dbarmanager.Balck(gd.selected_dbar_index);
                    }
                    spell spell = unitmamager.GetSpell(gen_ginx);
                    spell.init(dbar_subjects.Level);
                    gd.spellobjs.Add(spell);
                    dbarmanager.SetNumber(gd.selected_dbar_index, dbar_subjects.Number);
                    // Spells are placed slightly below ground level (y = -0.2), while the castle
                    // flag below uses y = 0.1 and troops keep the y = 0 set by subtouch.
                    start_pos.y = -0.2f;
                    spell.OnSpell(start_pos);
                    replay_gen_element replay_gen_element = this.rep.get_gen_element();
                    this.rep.clip.list_unit_skill.Add(replay_gen_element);
                    replay_gen_element.kindofunit = KINDTROOP.GENERAL_TROOP;
                    replay_gen_element.ginx = gen_ginx;
                    replay_gen_element.pos_x = start_pos.x;
                    replay_gen_element.pos_z = start_pos.z;
                    // For lightning the replay level also carries the spell counter in its tens
                    // digit: with spellcount 3 and Level 4 the stored value is (3 - 1) * 10 + 4 =
                    // 24. Other spells store the plain level.
                    if (gen_ginx == GEN_INX.LIGHTENING_S)
                    {
                        replay_gen_element.lev = (sbyte)((gd.spellcount - 1) * 10 + dbar_subjects.Level);
                    }
                    else
                    {
                        replay_gen_element.lev = dbar_subjects.Level;
                    }
                    replay_gen_element.gentime = this.getGentime_record();
                    return;
                }
            // The castle is not spawned here. It empties the slot, places the flag and stores the
            // drop point; Update then releases the castle units one at a time at cc_unit_spos
            // while offense_cc_unit_expose stays true.
            case GEN_INX.CLANCASTLE:
                {
                    audioMNG.Set_sound(SOUNDINX.A_gen);
                    dbarmanager.SetNumber(gd.selected_dbar_index, 0);
                    dbarmanager.Balck(gd.selected_dbar_index);
                    gd.flag.SetActive(true);
                    start_pos.y = 0.1f;
                    gd.flag.transform.position = start_pos;
                    gd.offense_cc_unit_expose = true;
                    gd.cc_unit_spos = start_pos;
                    return;
                }
            // Each hero case keeps a typed reference to the spawned hero and its slot index, then
            // clears the slot. A hero below level 5 also has its reference nulled and its slot
            // zeroed and greyed.
            case GEN_INX.ARCHERQUEEN:
                {
                    audioMNG.Set_sound(SOUNDINX.A_gen);
                    // The replay element must be attached before GenUnit, because the code after
                    // the switch writes its fields through obj.rgen.
                    obj = unitmamager.GetUnit((GEN_INX)dbar_subjects.inx);
                    this.set_replay_gen_element(obj);
                    gd.offense_archerqueen = (archerqueen)obj;
                    gd.offense_archerqueen.dbar_index = gd.selected_dbar_index;
                    gd.GenUnit(obj, dbar_subjects.Level, UNIT_MODE.OFFENSE, start_pos);
                    dbarmanager.SetNone(gd.selected_dbar_index);
                    if (dbar_subjects.Level < 5)
                    {
                        gd.offense_archerqueen = null;
                        dbarmanager.SetNumber(gd.selected_dbar_index, 0);
                        dbarmanager.Balck(gd.selected_dbar_index);
                    }
                    break;
                }
            case GEN_INX.BABARIANKING:
                {
                    audioMNG.Set_sound(SOUNDINX.A_gen);
                    obj = unitmamager.GetUnit((GEN_INX)dbar_subjects.inx);
                    this.set_replay_gen_element(obj);
                    gd.offense_babarian = (babarianking)obj;
                    gd.offense_babarian.dbar_index = gd.selected_dbar_index;
                    gd.GenUnit(obj, dbar_subjects.Level, UNIT_MODE.OFFENSE, start_pos);
                    dbarmanager.SetNone(gd.selected_dbar_index);
                    if (dbar_subjects.Level < 5)
                    {
                        gd.offense_babarian = null;
                        dbarmanager.Balck(gd.selected_dbar_index);
                        dbarmanager.SetNumber(gd.selected_dbar_index, 0);
                    }
                    break;
                }
            case GEN_INX.GRANDWARDEN:
                {
                    audioMNG.Set_sound(SOUNDINX.A_gen);
                    obj = unitmamager.GetUnit((GEN_INX)dbar_subjects.inx);
                    this.set_replay_gen_element(obj);
                    gd.offense_grandwarden = (grandwarden)obj;
                    gd.offense_grandwarden.dbar_index = gd.selected_dbar_index;
                    gd.GenUnit(obj, dbar_subjects.Level, UNIT_MODE.OFFENSE, start_pos);
                    dbarmanager.SetNone(gd.selected_dbar_index);
                    if (dbar_subjects.Level < 5)
                    {
                        gd.offense_grandwarden = null;
                        dbarmanager.Balck(gd.selected_dbar_index);
                        dbarmanager.SetNumber(gd.selected_dbar_index, 0);
                    }
                    break;
                }
            // Ordinary troops follow the same pattern as spells: grey the slot when empty, spawn,
            // and refresh the displayed count.
            default:
                {
                    if (dbar_subjects.Number <= 0)
                    {
                        dbarmanager.Balck(gd.selected_dbar_index);
                    }
                    obj = unitmamager.GetUnit((GEN_INX)dbar_subjects.inx);
                    this.set_replay_gen_element(obj);
                    gd.GenUnit(obj, dbar_subjects.Level, UNIT_MODE.OFFENSE, start_pos);
                    dbarmanager.SetNumber(gd.selected_dbar_index, dbar_subjects.Number);
                    audioMNG.Set_sound(SOUNDINX.A_gen);
                    break;
                }
        }
        // Only the troop and hero cases reach this point, so obj is always assigned here; it fills
        // in the entry that set_replay_gen_element attached.
        obj.rgen.kindofunit = KINDTROOP.GENERAL_TROOP;
        obj.rgen.ginx = gen_ginx;
        obj.rgen.pos_x = start_pos.x;
        obj.rgen.pos_z = start_pos.z;
        obj.rgen.lev = dbar_subjects.Level;
        obj.rgen.gentime = this.getGentime_record();
    }

    /// <summary>
    /// Takes a new element from rep, links it to the unit both ways (obj.rgen, and the element's ID
    /// set from obj.ID) and appends it to the clip. Callers then fill in the kind, index, position,
    /// level and time.
    /// </summary>
    public void set_replay_gen_element(unit obj)
    {
        replay_gen_element replay_gen_element = this.rep.get_gen_element();
        obj.rgen = replay_gen_element;
        replay_gen_element.ID = obj.ID;
        this.rep.clip.list_unit_skill.Add(replay_gen_element);
    }

    /// <summary>
    /// Time in seconds since recordtime_starttime; for example, a unit placed when Time.time is
    /// 75.5 with a start at 60 is logged at 15.5.
    /// </summary>
    public float getGentime_record()
    {
        return Time.time - this.recordtime_starttime;
    }

    /// <summary>
    /// Puts the scene back into the pre-battle countdown and counts the buildings that take part in
    /// the map. gamesystem divides by this total when it computes the destroyed percentage.
    /// </summary>
    private void readyforsystem()
    {
        this.GAMEOVER = false;
        this.GAMEOVERWAIT_CK = false;
        // A ready time of 31 with runtime 0 gives a countdown whose first shown value is 30s;
        // battlestartin fires once the remaining time is 1 second or less.
        this.readytime = 31f;
        this.runtime = 0f;
        this.running_state = 0;
        this.playtitle.text = string.Empty;
        this.playtime.text = string.Empty;
        this.total_building_count = 0;
        gd.amount_troop_deployed = 0;
        // Only buildings with useInMap greater than zero count toward the total that victory is
        // measured against.
        for (int i = 0; i < gd.list_building.Count; i++)
        {
            if (gd.list_building[i].useInMap > 0)
            {
                this.total_building_count++;
            }
        }
        gd.destroyed_building_count = 0;
    }

    /// <summary>
    /// Switches to the battle phase. runtime restarts at zero, so the 181-second budget counts down
    /// from the moment this is called, from the countdown or from the first deploy.
    /// </summary>
    private void battlestartin()
    {
        this.running_state = 1;
        this.readytime = 181f;
        this.runtime = 0f;
        this.playtitle.text = "Battle ends in";
        this.playtime.text = " 3m";
    }

    /// <summary>
    /// Opens the quit dialog by handing input to quit_confirm_cam; Update's READY branch then reads
    /// touches only for the yes and no buttons until confirming_quit is cleared.
    /// </summary>
    private void quitgame()
    {
        this.confirming_quit = true;
        this.quit_confirm_cam.enabled = true;
        this.menu_view_cam.enabled = false;
        this.view = true;
        this.view_option();
        this.menuCam.enabled = false;
    }

    /// <summary>
    /// Advances the battle clock once per frame and applies the phase rules for the current
    /// running_state. The destroyed-percentage check at the end runs in every state except 3, so a
    /// victory can end any active phase.
    /// </summary>
    private void gamesystem()
    {
        this.runtime += Time.deltaTime;
        if (this.running_state == 0)
        {
            // Example for the countdown: readytime 31 and runtime 10.4 give packtime 20.6, which
            // is shown as "20s".
            this.packtime = this.readytime - this.runtime;
            if (this.packtime <= 1f)
            {
                this.battlestartin();
            }
            else
            {
                this.playtitle.text = "Battle starts in";
                this.playtime.text = (int)packtime + "s";
            }
        }
        else if (this.running_state == 1)
        {
            this.packtime = this.readytime - this.runtime;
            this.playtitle.text = "Battle ends in";
            // The cast binds to packtime before the division, so 125.7 becomes 125, shown as "2m
            // 5s".
            this.playtime.text = (int)this.packtime / 60 + "m " + (int)this.packtime % 60 + "s";
            if (this.packtime <= 1f)
            {
                // The time-over state is handled on the next frame, in the state 2 branch below.
                this.running_state = 2;
            }
        }
        else if (this.running_state == 2)
        {
            MSG.SetMSG("Defeat " + this.playpercent.text);
            this.playtime.text = "Time Over";
            this.running_state = 3;
            // Setting timeScale to zero freezes all scaled time, and Time.time stops advancing
            // with it. Update's ATTACK branch also compares against Time.time while the game is
            // over.
            Time.timeScale = 0f;
            // The clip is ended only once: if recording has already finished, for example after a
            // victory, nothing is recorded again.
            if (!this.rep.clip.recordingDone)
            {
                this.rep.clip.EndRecord(this.getGentime_record(), this.percent);
            }
            this.GAMEOVER = true;
        }
        else if (this.running_state == 3)
        {
            // A finished battle returns before the percentage is recomputed, so the shown
            // percentage stays frozen.
            return;
        }
        // Example: 13 of 40 buildings destroyed gives 100 / 40 * 13 = 32.5, which rounds up to
        // 33%. Because of rounding up, 100 is reached only when every counted building is
        // destroyed.
        this.percent = Mathf.CeilToInt(100f / this.total_building_count * gd.destroyed_building_count);
        this.playpercent.text = this.percent.ToString() + "%";
        if (percent == 100)
        {
            MSG.SetMSG("Victory");
            this.running_state = 3;
            Time.timeScale = 0f;
            this.GAMEOVER = true;
            // In live attack mode every unit still alive, and the archer queen when ACRoyalCloak
            // is set, gets recording_dead called before the clip is closed.
            if (this.displayMode == DISPLAYMODE.ATTACK)
            {
                for (int i = 0; i < gd.offense_army.Count; i++)
                {
                    if (gd.offense_army[i].alive)
                    {
                        gd.offense_army[i].recording_dead();
                    }
                }
                for (int j = 0; j < gd.defense_army.Count; j++)
                {
                    if (gd.defense_army[j].alive)
                    {
                        gd.defense_army[j].recording_dead();
                    }
                }
                if (gd.ACRoyalCloak)
                {
                    gd.offense_archerqueen.recording_dead();
                }
            }
            if (!this.rep.clip.recordingDone)
            {
                // The victory clip is given an end time 2 seconds past the current record time.
                this.rep.clip.EndRecord(this.getGentime_record() + 2f, this.percent);
            }
        }
    }

    /// <summary>
    /// Attaches the current thread to the Java VM and calls a static method on jc with no
    /// arguments; On chooses which of the two method names is called.
    /// </summary>
    public void admob(bool On)
    {
        if (On)
        {
            AndroidJNI.AttachCurrentThread();
            this.jc.CallStatic("admobshow", new object[0]);
        }
        else
        {
            AndroidJNI.AttachCurrentThread();
            this.jc.CallStatic("admobhide", new object[0]);
        }
    }

    /// <summary>
    /// Per-frame dispatcher keyed on displayMode. Each mode reads its own touch input; most also
    /// run extension_interpolation so that a flicked camera keeps gliding.
    /// </summary>
    private void Update()
    {
        switch (this.displayMode)
        {
            case DISPLAYMODE.READY:
                {
                    if (this.confirming_quit)
                    {
                        // While the quit dialog is open, touches are raycast (up to 50 units) only
                        // through quit_confirm_cam, and camera inertia is cancelled so the map
                        // stops moving behind the dialog.
                        if (Input.touchCount > 0)
                        {
                            this.tslip = false;
                            this.sdistance = Vector3.zero;
                            this.ray = this.quit_confirm_cam.ScreenPointToRay(Input.GetTouch(0).position);
                            if (Physics.Raycast(this.ray, out this.hit, 50f))
                            {
                                string name;
                                if ((name = this.hit.transform.name) != null)
                                {
                                    // Any hit other than "quit_yes" or "quit_no" is ignored.
                                    // "quit_no" restores the menu camera; "quit_yes" makes one
                                    // more static Java call and then ends the process.
                                    if (!(name == "quit_yes"))
                                    {
                                        if (name == "quit_no")
                                        {
                                            audioMNG.Set_sound(SOUNDINX.CLICK);
                                            this.confirming_quit = false;
                                            this.quit_confirm_cam.enabled = false;
                                            this.menu_view_cam.enabled = true;
                                        }
                                    }
                                    else
                                    {
                                        AndroidJNI.AttachCurrentThread();
                                        this.jc.CallStatic("admobdestroy", new object[0]);
                                        audioMNG.Set_sound(SOUNDINX.CLICK);
                                        Process.GetCurrentProcess().Kill();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        this.readymode_touchevent();
                        this.extension_interpolation();
                    }
                    // Escape opens the quit dialog only when it is not already showing; a second
                    // press while it is open does nothing.
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        if (this.confirming_quit)
                        {
                            return;
                        }
                        this.quitgame();
                        return;
                    }
                    break;
                }
            case DISPLAYMODE.DEFFENSE:
                {
                    this.defensemode_touchevent();
                    this.extension_interpolation();
                    return;
                }
            case DISPLAYMODE.OFFENSE:
                {
                    this.offensemode_touchevent();
                    return;
                }
            case DISPLAYMODE.CHALLENGE_OFFENSE:
                {
                    this.offensemode_touchevent();
                    return;
                }
            // Attack frame order: advance the clock, update all live objects, handle input, then
            // remove the dead. The game-over checks below therefore see this frame's removals only
            // on the next frame.
            case DISPLAYMODE.ATTACK:
                {
                    this.gamesystem();
                    this.playgame();
                    this.attackmode_touchevent();
                    this.ckalive();
                    // Once GAMEOVER is set, the code waits until Time.time passes GAMEOVERWAIT,
                    // then does the defeat bookkeeping at most once (guarded by GAMEOVERWAIT_CK).
                    // If the clip is already done, for example after a victory, only the flag is
                    // set.
                    if (this.GAMEOVER)
                    {
                        if (this.GAMEOVERWAIT_CK)
                        {
                            break;
                        }
                        if (this.GAMEOVERWAIT < Time.time)
                        {
                            this.GAMEOVERWAIT_CK = true;
                            if (!this.rep.clip.recordingDone)
                            {
                                MSG.SetMSG("Defeat " + this.playpercent.text);
                                this.rep.clip.EndRecord(this.getGentime_record(), this.percent);
                                Time.timeScale = 0f;
                            }
                        }
                    }
                    else
                    {
                        // This stays true only if no slot has anything left except the listed
                        // support spells. Those spells alone cannot win, so leftover ones do not
                        // keep the battle going.
                        bool stock_spent = true;
                        int slot = 0;
                        while (slot < gd.list_attack_subject_units.Count)
                        {
                            GEN_INX inx = (GEN_INX)gd.list_attack_subject_units[slot].inx;
                            if (inx != GEN_INX.HASTE_S && inx != GEN_INX.HEALING_S && inx != GEN_INX.JUMP_S && inx != GEN_INX.FREEZE_S && inx != GEN_INX.POISON_S && inx != GEN_INX.RAGE_S)
                            {
                                if (gd.list_attack_subject_units[slot].Number > 0)
                                {
                                    stock_spent = false;
                                    break;
                                }
                            }
                            slot++;
                        }
                        // Defeat is declared only when nothing is left to act: no usable stock, no
                        // pending castle units, no live attackers and no active spells. It takes
                        // effect 2 seconds later through GAMEOVERWAIT.
                        if (stock_spent && !gd.offense_cc_unit_expose && gd.offense_army.Count == 0 && gd.spellobjs.Count == 0)
                        {
                            this.GAMEOVERWAIT = Time.time + 2f;
                            this.GAMEOVER = true;
                        }
                        // Releases castle units one per 0.4 seconds. Each pass spawns from the
                        // first slot that still has units, then returns at once, which also skips
                        // the rest of this frame's attack work. When every slot is empty, the
                        // release stops.
                        if (gd.offense_cc_unit_expose && this.cctime < Time.time)
                        {
                            this.cctime = Time.time + 0.4f;
                            for (int i = 0; i < gd.list_attack_subject_units_castle.Count; i++)
                            {
                                dbar_subjects dbar_subjects = gd.list_attack_subject_units_castle[i];
                                if (dbar_subjects.Number > 0)
                                {
                                    dbar_subjects.Number--;
                                    unit unit = unitmamager.GetUnit((GEN_INX)dbar_subjects.inx);
                                    gd.GenUnit(unit, dbar_subjects.Level, UNIT_MODE.OFFENSE, gd.cc_unit_spos);
                                    // The decremented count is written back into the list so that
                                    // the next pass sees the reduced number.
                                    gd.list_attack_subject_units_castle[i] = dbar_subjects;
                                    this.set_replay_gen_element(unit);
                                    // Castle units are logged as OCASTLE_TROOP at the flag
                                    // position, so replay can tell them apart from units deployed
                                    // by hand.
                                    unit.rgen.kindofunit = KINDTROOP.OCASTLE_TROOP;
                                    unit.rgen.ginx = (GEN_INX)dbar_subjects.inx;
                                    unit.rgen.pos_x = gd.cc_unit_spos.x;
                                    unit.rgen.pos_z = gd.cc_unit_spos.z;
                                    unit.rgen.lev = dbar_subjects.Level;
                                    unit.rgen.gentime = this.getGentime_record();
                                    return;
                                }
                            }
                            gd.offense_cc_unit_expose = false;
                        }
                    }
                    this.extension_interpolation();
                    // The touch-limit warning toggles the mesh renderer every 0.5 seconds. After
                    // the seventh toggle (touch_count 7) it is switched off, which is about 3.5
                    // seconds of flashing.
                    if (this.touch_limit_flick_state)
                    {
                        if (this.touch_time < Time.time)
                        {
                            this.touch_time = Time.time + 0.5f;
                            this.TouchLimitMesh.GetComponent<Renderer>().enabled = this.touch_limit_flick;
                            this.touch_limit_flick = !this.touch_limit_flick;
                            this.touch_count++;
                        }
                        if (this.touch_count > 6)
                        {
                            this.releasetouchflick();
                        }
                    }
                    break;
                }
            case DISPLAYMODE.REPLAY:
                {
                    // Replay advances the clock and the walls and traps, and rep.replaying drives
                    // the recorded events. After GAMEOVER only camera input keeps running.
                    if (!this.GAMEOVER)
                    {
                        this.gamesystem();
                        this.replaygame();
                        this.rep.replaying();
                        this.ckalive_replay();
                    }
                    this.replaymode_touchevent();
                    this.extension_interpolation();
                    return;
                }
            case DISPLAYMODE.MISSION:
                {
                    // Map input is ignored entirely until mission_map_control is set; one finger
                    // moves or selects, and two or more fingers zoom.
                    if (!this.mission_map_control)
                    {
                        return;
                    }
                    if (Input.touchCount > 0)
                    {
                        this.tochedV2 = Input.GetTouch(0).position;
                        if (Input.touchCount == 1)
                        {
                            if (Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Began)
                            {
                                this.before_touched = this.mainCam.ScreenToWorldPoint(this.tochedV2);
                            }
                            this.MoveOrSelected();
                        }
                        else
                        {
                            this.Extension();
                        }
                    }
                    this.extension_interpolation();
                    break;
                }
            default:
                return;
        }
    }

    /// <summary>
    /// Starts the touch-limit flash; Update's ATTACK branch runs it and releasetouchflick ends it.
    /// </summary>
    private void touchflick()
    {
        this.touch_count = 0;
        this.touch_limit_flick_state = true;
        this.touch_limit_flick = true;
    }

    private void releasetouchflick()
    {
        this.touch_limit_flick_state = false;
        this.TouchLimitMesh.GetComponent<Renderer>().enabled = false;
    }

    /// <summary>
    /// Glides the camera after a drag is released. The velocity sdistance comes from
    /// MoveOrGenUnit's Ended case, and the camera position is clamped to the same -3..46 box in x
    /// and z that dragging uses.
    /// </summary>
    private void extension_interpolation()
    {
        if (this.tslip)
        {
            this.single_current = this.mainCamTr.position + Time.deltaTime * this.sdistance;
            if (this.single_current.x < -3f)
            {
                this.single_current.x = -3f;
            }
            if (this.single_current.x > 46f)
            {
                this.single_current.x = 46f;
            }
            if (this.single_current.z < -3f)
            {
                this.single_current.z = -3f;
            }
            if (this.single_current.z > 46f)
            {
                this.single_current.z = 46f;
            }
            // Exponential damping: each frame multiplies the velocity by (1 - 5 * deltaTime). At
            // 0.02 s per frame that is 0.9, so about 10% of the speed is lost per frame.
            this.sdistance -= Time.deltaTime * this.sdistance * 5f;
            this.mainCamTr.position = this.single_current;
            // The glide stops after 1 second in total even if some velocity remains; lasstime is
            // reset whenever a new drag starts.
            this.lasstime += Time.deltaTime;
            if (this.lasstime > 1f)
            {
                this.tslip = false;
            }
        }
    }

    /// <summary>
    /// Pinch zoom for two fingers. It returns true only on a frame where the orthographic size was
    /// changed; attackmode_touchevent uses that to mark the gesture as a move so that no units are
    /// deployed during it.
    /// </summary>
    private bool Extension()
    {
        // When the second finger lands, the starting finger distance is saved and multi_after is
        // set, so the next one-finger drag in MoveOrGenUnit re-anchors rather than jumping.
        if (Input.GetTouch(1).phase == TouchPhase.Began)
        {
            this.multi_after = true;
            this.preDelta = Vector2.Distance(this.tochedV2, Input.GetTouch(1).position);
        }
        else if (Input.GetTouch(0).phase == TouchPhase.Moved && Input.GetTouch(1).phase == TouchPhase.Moved)
        {
            if (this.displayMode == DISPLAYMODE.ATTACK)
            {
                // In attack mode, finger moves smaller than 1 pixel are ignored so that a
                // near-still two-finger hold can still become multi-deploy instead of zoom.
                if (Vector3.Distance(Vector3.zero, Input.GetTouch(0).deltaPosition) < 1f)
                {
                    return false;
                }
                if (Vector3.Distance(Vector3.zero, Input.GetTouch(1).deltaPosition) < 1f)
                {
                    return false;
                }
            }
            this.currentDelta = Vector2.Distance(this.tochedV2, Input.GetTouch(1).position);
            // Spreading the fingers shrinks the orthographic size, which zooms in. Example: a
            // distance that grows by 40 pixels lowers the size by 40 * 0.05 = 2 before clamping to
            // the min/max range.
            this.currentMapSize -= (this.currentDelta - this.preDelta) * 0.05f;
            this.preDelta = this.currentDelta;
            if (this.currentMapSize < this.currentMinSize)
            {
                this.currentMapSize = this.currentMinSize;
            }
            if (this.currentMapSize > this.currentMaxSize)
            {
                this.currentMapSize = this.currentMaxSize;
            }
            this.mainCam.orthographicSize = this.currentMapSize;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows or hides the info overlay of the selected building. selectedName must hold an integer
    /// index into gd.MasterArray; null does nothing, and text that int.Parse cannot read throws.
    /// </summary>
    public void buildinginfo(bool On)
    {
        if (this.selectedName == null)
        {
            return;
        }
        BUILDING_OBJ building_OBJ = (BUILDING_OBJ)gd.MasterArray[int.Parse(this.selectedName)];
        int bnum_Index = this.get_Bnum_Index(building_OBJ.master_Index);
        building_OBJ.danimation.ShowInfo(On);
        if (On)
        {
            building_OBJ.danimation.SetColor(2);
            // Sets the extra info line or the range circle for the building types handled here;
            // other indexes only get the colour change.
            switch (bnum_Index)
            {
                case 22:
                    {
                        xbow xbow = (xbow)building_OBJ;
                        if (xbow.attack_mode_earth)
                        {
                            building_OBJ.danimation.addtion.text = "Ground";
                        }
                        else
                        {
                            building_OBJ.danimation.addtion.text = "air & Ground";
                        }
                        break;
                    }
                case 23:
                    {
                        infernotower infernotower = (infernotower)building_OBJ;
                        if (infernotower.singlemode)
                        {
                            building_OBJ.danimation.addtion.text = "Single";
                        }
                        else
                        {
                            building_OBJ.danimation.addtion.text = "Multi";
                        }
                        break;
                    }
                case 24:
                    {
                        skeletontrap skeletontrap = (skeletontrap)building_OBJ;
                        if (skeletontrap.earthMode)
                        {
                            building_OBJ.danimation.addtion.text = "Ground";
                        }
                        else
                        {
                            building_OBJ.danimation.addtion.text = "air";
                        }
                        break;
                    }
                case 1:
                    {
                        mortar mortar = (mortar)building_OBJ;
                        break;
                    }
                case 3:
                    {
                        cannon cannon = (cannon)building_OBJ;
                        if (cannon.twotwo)
                        {
                            // The range circle is scaled to 14 when twotwo is set and otherwise to
                            // 18 for the cannon (20 for the archer tower below).
                            cannon.danimation.circleLine[0].transform.localScale = new Vector3(14f, 0f, 14f);
                        }
                        else
                        {
                            cannon.danimation.circleLine[0].transform.localScale = new Vector3(18f, 0f, 18f);
                        }
                        break;
                    }
                case 4:
                    {
                        archertower archertower = (archertower)building_OBJ;
                        if (archertower.twotwo)
                        {
                            archertower.danimation.circleLine[0].transform.localScale = new Vector3(14f, 0f, 14f);
                        }
                        else
                        {
                            archertower.danimation.circleLine[0].transform.localScale = new Vector3(20f, 0f, 20f);
                        }
                        break;
                    }
            }
        }
        else
        {
            building_OBJ.danimation.SetColor(0);
        }
        // Index 26 opens the unit board at the building's position when shown, and resets the
        // board and hides the defense unit screen when hidden.
        if (bnum_Index == 26)
        {
            if (!On)
            {
                this.unitboard.ready();
                this.defense_unit_screen.gameObject.SetActive(false);
                return;
            }
            this.unitboard.simple_view(building_OBJ.tr.position);
        }
    }

    /// <summary>
    /// Removes dead, non-hiding units from both armies and finished spells, in place. The index
    /// advances only when nothing was removed, so the element that shifts into the freed slot is
    /// checked too. Removed units get ready_for_regen set first; hiding units are kept even when
    /// not alive.
    /// </summary>
    public void ckalive()
    {
        int i = 0;
        int count = gd.offense_army.Count;
        while (i < count)
        {
            if (!gd.offense_army[i].hiding && !gd.offense_army[i].alive)
            {
                gd.offense_army[i].ready_for_regen = true;
                gd.offense_army.RemoveAt(i);
                count--;
            }
            else
            {
                i++;
            }
        }
        i = 0;
        count = gd.defense_army.Count;
        while (i < count)
        {
            if (!gd.defense_army[i].hiding && !gd.defense_army[i].alive)
            {
                gd.defense_army[i].ready_for_regen = true;
                gd.defense_army.RemoveAt(i);
                count--;
            }
            else
            {
                i++;
            }
        }
        i = 0;
        count = gd.spellobjs.Count;
        while (i < count)
        {
            if (!gd.spellobjs[i].usethis)
            {
                gd.spellobjs.RemoveAt(i);
                count--;
            }
            else
            {
                i++;
            }
        }
    }

    /// <summary>
    /// Replay version of ckalive: an object is removed only when it is dead or finished and its
    /// IsEndReplay also returns true. While ACRoyalCloak is set, offense units with master_Index 34
    /// are never removed.
    /// </summary>
    private void ckalive_replay()
    {
        int i = 0;
        int count = gd.offense_army.Count;
        while (i < count)
        {
            if (gd.ACRoyalCloak)
            {
                if (gd.offense_army[i].master_Index != 34 && !gd.offense_army[i].alive && gd.offense_army[i].IsEndReplay())
                {
                    gd.offense_army[i].ready_for_regen = true;
                    gd.offense_army.RemoveAt(i);
                    count--;
                }
                else
                {
                    i++;
                }
            }
            else if (!gd.offense_army[i].alive && gd.offense_army[i].IsEndReplay())
            {
                gd.offense_army[i].ready_for_regen = true;
                gd.offense_army.RemoveAt(i);
                count--;
            }
            else
            {
                i++;
            }
        }
        i = 0;
        count = gd.defense_army.Count;
        while (i < count)
        {
            if (!gd.defense_army[i].alive && gd.defense_army[i].IsEndReplay())
            {
                gd.defense_army[i].ready_for_regen = true;
                gd.defense_army.RemoveAt(i);
                count--;
            }
            else
            {
                i++;
            }
        }
        i = 0;
        count = gd.spellobjs.Count;
        while (i < count)
        {
            if (!gd.spellobjs[i].usethis && gd.spellobjs[i].IsEndReplay())
            {
                gd.spellobjs.RemoveAt(i);
                count--;
            }
            else
            {
                i++;
            }
        }
    }

    /// <summary>
    /// Looks up a unit by ID, first in the offense army and then in the defense army; it returns
    /// the first match, or null when neither list has it.
    /// </summary>
    public unit Get_Reply_Unit(ushort ID)
    {
        for (int i = 0; i < gd.offense_army.Count; i++)
        {
            if (gd.offense_army[i].ID == ID)
            {
                return gd.offense_army[i];
            }
        }
        for (int j = 0; j < gd.defense_army.Count; j++)
        {
            if (gd.defense_army[j].ID == ID)
            {
                return gd.defense_army[j];
            }
        }
        return null;
    }

    /// <summary>
    /// Per-frame update for live battle objects: units that are alive or hiding, spells in use, and
    /// alive buildings, walls and traps, in that order.
    /// </summary>
    private void playgame()
    {
        for (int i = 0; i < gd.offense_army.Count; i++)
        {
            if (gd.offense_army[i].alive || gd.offense_army[i].hiding)
            {
                gd.offense_army[i].nupdate();
            }
        }
        for (int j = 0; j < gd.defense_army.Count; j++)
        {
            if (gd.defense_army[j].alive || gd.defense_army[j].hiding)
            {
                gd.defense_army[j].nupdate();
            }
        }
        for (int k = 0; k < gd.spellobjs.Count; k++)
        {
            if (gd.spellobjs[k].usethis)
            {
                gd.spellobjs[k].nupdate();
            }
        }
        for (int l = 0; l < gd.list_building.Count; l++)
        {
            if (gd.list_building[l].alive)
            {
                gd.list_building[l].nupdate();
            }
        }
        for (int m = 0; m < gd.walls.Count; m++)
        {
            if (gd.walls[m].alive)
            {
                gd.walls[m].nupdate();
            }
        }
        for (int n = 0; n < gd.list_trap.Count; n++)
        {
            if (gd.list_trap[n].alive)
            {
                gd.list_trap[n].nupdate();
            }
        }
    }

    /// <summary>
    /// During replay only walls and traps are stepped here; units, spells and buildings are not
    /// updated in this method.
    /// </summary>
    private void replaygame()
    {
        for (int i = 0; i < gd.walls.Count; i++)
        {
            if (gd.walls[i].alive)
            {
                gd.walls[i].nupdate();
            }
        }
        for (int j = 0; j < gd.list_trap.Count; j++)
        {
            if (gd.list_trap[j].alive)
            {
                gd.list_trap[j].nupdate();
            }
        }
    }

    /// <summary>
    /// Attack-mode input. It applies only while the first touch lies inside gd.screen1; one finger
    /// pans or deploys through MoveOrGenUnit unless a menu button took the touch.
    /// </summary>
    private void attackmode_touchevent()
    {
        if (Input.touchCount > 0)
        {
            this.tochedV2 = Input.GetTouch(0).position;
            if (gd.screen1.Contains(this.tochedV2))
            {
                if (Input.touchCount == 1)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        this.before_touched = this.mainCam.ScreenToWorldPoint(this.tochedV2);
                    }
                    if (!this.ckmenuTouch_attackmode())
                    {
                        this.MoveOrGenUnit(this.tochedV2);
                    }
                }
                else
                {
                    // Multi-finger tap: when the first finger lifts and the gesture was neither a
                    // hold nor a pinch, each finger's position is raycast and gets one deploy.
                    if (!this.multigen && !this.multimove && Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        for (int i = 0; i < Input.touchCount; i++)
                        {
                            this.ray = this.mainCam.ScreenPointToRay(Input.GetTouch(i).position);
                            if (Physics.Raycast(this.ray, out this.hit, 50f))
                            {
                                this.subtouch(this.hit);
                            }
                        }
                    }
                    // Two still fingers held for more than 0.3 seconds switch to multigen, which
                    // deploys under every still or moving finger every 0.2 seconds.
                    if (Input.GetTouch(0).phase == TouchPhase.Stationary && Input.GetTouch(1).phase == TouchPhase.Stationary && !this.multimove)
                    {
                        this.multi_time += Time.deltaTime;
                        if (this.multi_time > 0.3f)
                        {
                            this.multigen = true;
                        }
                    }
                    if (this.multigen)
                    {
                        if (this.gtime < Time.time)
                        {
                            this.gtime = Time.time + 0.2f;
                            for (int j = 0; j < Input.touchCount; j++)
                            {
                                if (Input.GetTouch(j).phase == TouchPhase.Stationary || Input.GetTouch(j).phase == TouchPhase.Moved)
                                {
                                    this.tochedV2 = Input.GetTouch(j).position;
                                    this.ray = this.mainCam.ScreenPointToRay(this.tochedV2);
                                    if (Physics.Raycast(this.ray, out this.hit, 50f))
                                    {
                                        this.subtouch(this.hit);
                                    }
                                }
                            }
                        }
                    }
                    else if (this.Extension())
                    {
                        this.multimove = true;
                        this.genTiming = 0;
                    }
                }
            }
            // Lifting the first finger ends every multi-touch gesture, so the next touch starts
            // from a clean state.
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                this.multi_time = 0f;
                this.multigen = false;
                this.multimove = false;
            }
        }
    }

    /// <summary>
    /// Replay input: one finger only pans the camera unless a menu button took the touch, and two
    /// or more fingers zoom. Nothing is deployed.
    /// </summary>
    private void replaymode_touchevent()
    {
        if (Input.touchCount > 0)
        {
            this.tochedV2 = Input.GetTouch(0).position;
            if (gd.screen1.Contains(this.tochedV2))
            {
                if (Input.touchCount == 1)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        this.before_touched = this.mainCam.ScreenToWorldPoint(this.tochedV2);
                    }
                    if (!this.ckmenuTouch_attackmode())
                    {
                        this.OnlyMoveEvent();
                        return;
                    }
                }
                else
                {
                    this.Extension();
                }
            }
        }
    }

    /// <summary>
    /// Single-finger state machine. genTiming is 0 for idle or dragging, 1 for a fresh press on a
    /// hit, and 2 for hold-to-repeat. A quick tap deploys once on release, a hold longer than 0.3 s
    /// deploys repeatedly, and a drag pans the camera.
    /// </summary>
    private void MoveOrGenUnit(Vector2 tv2)
    {
        TouchPhase phase = Input.GetTouch(0).phase;
        if (phase == TouchPhase.Began)
        {
            // A new touch stops any glide. The press arms a deploy only if the ray hits something
            // within 50 units.
            this.tslip = false;
            this.sdistance = Vector3.zero;
            this.ray = this.mainCam.ScreenPointToRay(tv2);
            if (Physics.Raycast(this.ray, out this.hit, 50f))
            {
                this.gtime = Time.time + 0.3f;
                this.genTiming = 1;
            }
        }
        else if (phase == TouchPhase.Moved)
        {
            // Jitter under 1 pixel is not treated as movement, so a slightly trembling hold is not
            // turned into a drag.
            if (Vector3.Distance(Vector3.zero, Input.GetTouch(0).deltaPosition) < 1f)
            {
                return;
            }
            // Moving before the hold has turned into repeat mode cancels the deploy and pans
            // instead; once in repeat mode, moving keeps deploying every 0.2 seconds along the
            // finger's path.
            if (this.genTiming != 2)
            {
                this.genTiming = 0;
                this.tslip = true;
                this.lasstime = 0f;
                // Right after a pinch, the drag anchor is reset to the current point with zero
                // offset, so the camera does not jump by the gap between the fingers.
                if (this.multi_after)
                {
                    this.multi_after = false;
                    this.before_touched = this.mainCam.ScreenToWorldPoint(this.tochedV2);
                    this.tempv3 = Vector3.zero;
                }
                else
                {
                    this.tempv3 = this.mainCam.ScreenToWorldPoint(this.tochedV2);
                    // The camera moves opposite to the finger's world-space offset from the
                    // anchor, flattened to the ground plane, so the map follows the finger.
                    this.tempv3 = this.tempv3 - this.before_touched;
                    this.tempv3 *= -1f;
                    this.tempv3.y = 0f;
                }
                this.single_current = this.mainCamTr.position + this.tempv3;
                if (this.single_current.x < -3f)
                {
                    this.single_current.x = -3f;
                }
                if (this.single_current.x > 46f)
                {
                    this.single_current.x = 46f;
                }
                if (this.single_current.z < -3f)
                {
                    this.single_current.z = -3f;
                }
                if (this.single_current.z > 46f)
                {
                    this.single_current.z = 46f;
                }
                this.mainCamTr.position = this.single_current;
                // dtime keeps the last drag frame's duration for the release velocity below.
                this.dtime = Time.deltaTime;
            }
            else if (this.gtime < Time.time)
            {
                this.gtime = Time.time + 0.2f;
                this.ray = this.mainCam.ScreenPointToRay(tv2);
                if (Physics.Raycast(this.ray, out this.hit, 50f))
                {
                    this.subtouch(this.hit);
                }
            }
        }
        else if (phase == TouchPhase.Stationary)
        {
            if (this.tslip)
            {
                this.tslip = false;
            }
            // A press held still for more than 0.3 seconds becomes repeat mode. From then on it
            // deploys every 0.3 seconds while the finger stays still.
            if (this.genTiming == 1)
            {
                if (this.gtime < Time.time)
                {
                    this.genTiming = 2;
                }
            }
            else if (this.genTiming == 2)
            {
                if (this.gtime < Time.time)
                {
                    this.gtime = Time.time + 0.3f;
                    this.ray = this.mainCam.ScreenPointToRay(tv2);
                    if (Physics.Raycast(this.ray, out this.hit, 50f))
                    {
                        this.subtouch(this.hit);
                    }
                }
            }
        }
        else if (phase == TouchPhase.Ended)
        {
            // A release still in state 1 is a quick tap and deploys once at the release point.
            if (this.genTiming == 1)
            {
                this.ray = this.mainCam.ScreenPointToRay(tv2);
                if (Physics.Raycast(this.ray, out this.hit, 50f))
                {
                    this.subtouch(this.hit);
                }
            }
            // Guards the division below against a zero frame time.
            if (this.dtime == 0f)
            {
                this.dtime = 0.1f;
            }
            if (this.genTiming == 0)
            {
                // Release velocity from the last drag step, scaled down to 75%. Example: an offset
                // of 0.5 over a 0.02 s frame gives 0.5 / 0.02 * 0.75 = 18.75 units per second,
                // which extension_interpolation then damps.
                this.sdistance = this.tempv3 / this.dtime * 0.75f;
            }
            this.genTiming = 0;
        }
    }

    /// <summary>
    /// Routes a map hit to a deploy. Hits outside the area tagged "touchlimit" always deploy, at
    /// ground level.
    /// </summary>
    private void subtouch(RaycastHit hit)
    {
        if (hit.transform.tag != "touchlimit")
        {
            this.GenerateObj(new Vector3(hit.point.x, 0f, hit.point.z));
            return;
        }
        if (gd.selected_dbar_index == -1)
        {
            return;
        }
        GEN_INX gen_ginx = gd.GetGINX_for_attackmode();
        // This range test depends on the spell members lying between LIGHTENING_S and SUMMON_S in
        // GEN_INX. Spells may be cast inside the limit area; anything else there triggers the
        // warning flash.
        if (gen_ginx >= GEN_INX.LIGHTENING_S && gen_ginx <= GEN_INX.SUMMON_S)
        {
            this.GenerateObj(new Vector3(hit.point.x, 0f, hit.point.z));
            return;
        }
        this.touchflick();
    }

    /// <summary>
    /// On shows only the end-battle button and hides the confirm, yes, no and background elements;
    /// passing false reverses each of them.
    /// </summary>
    private void reset_attackmode_menu(bool On)
    {
        this.confirm.gameObject.SetActive(!On);
        this.yes.gameObject.SetActive(!On);
        this.no.gameObject.SetActive(!On);
        this.endbattle.gameObject.SetActive(On);
        this.at_bg.gameObject.SetActive(!On);
    }

    public void challenge_mode_reset_map()
    {
    }

    /// <summary>
    /// Turning the replay controls on also resets the speed index to 0 and shows the label "x1";
    /// turning them off hides both buttons and clears the label.
    /// </summary>
    private void replay_bt_use(bool On)
    {
        if (On)
        {
            this.pause.enabled = true;
            this.playx.enabled = true;
            this.px_tm.text = "x1";
            this.playspeed = 0;
            return;
        }
        this.pause.enabled = false;
        this.playx.enabled = false;
        this.px_tm.text = string.Empty;
    }
}
