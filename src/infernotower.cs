/*
 * Defensive tower that burns offense units with line beams in a mode chosen by SetSingleMode.
 * Single mode locks onto the nearest unit in range and ramps its damage in three stages the longer
 * the lock holds. Multi mode keeps up to five slots filled with the closest units and deals flat
 * power to each. A tick deals power times elapsed time, so power is a per-second rate. Live play
 * runs in nupdate and records start/stop events; replay_update and the On_Replay handlers rebuild
 * beams from them without dealing damage.
 */
using UnityEngine;
using System.Collections.Generic;

public class infernotower : node2_1
{
    /// <summary>
    /// Seconds since the last single-mode damage tick.
    /// </summary>
    private float dtime;
    private float disck;
    private float tempf;
    
    /// <summary>
    /// Single-mode ramp stage, 1 or 2; done3 marks the third stage.
    /// </summary>
    private float state;
	List<unit> offenseunit;

	int action_ani;
    public bool singlemode;

    bool done3;
    /// <summary>
    /// Seconds since lock-on, used only for the single-mode ramp thresholds.
    /// </summary>
    float cktime;
    
    /// <summary>
    /// Damage rates for the three single-mode stages, set by SetLev.
    /// </summary>
    float single_power1;
    float single_power2;
    float single_power3;

	/// <summary>
	/// Target slots 0–4; single mode uses only slot 0. Each slot index matches a beam in lrf.lrs
	/// and a timer in targets_d_time.
	/// </summary>
	unit[] targets;
    float[] targets_d_time;
    int count;

    /// <summary>
    /// Scratch list of the five nearest units, rebuilt by GetNearUnit5.
    /// </summary>
    discheck[] cks;
	lrcontrol_infe lrf;

    unit u;
    /// <summary>
    /// Multi-mode freeze flag; single mode freezes by parking action_ani instead.
    /// </summary>
    bool freezed;

    public infernotower()
    {
        targets = new unit[5];
        targets_d_time = new float[5];
        cks = new discheck[5];
        buildinginit("infernotower");
        
        detect_mode = DETECT_MODE.DEFENSE;
        
		attack_range = 9;
		// Damage tick interval in seconds.
		attack_speed = 0.128f;
		lrf = instance.GetComponent<lrcontrol_infe>();
		
		offenseunit = s_data.GD.offense_army;
		action_ani = 1;
	}

    /// <summary>
    /// Start events use codes 40..44 and stop events 45..49, so slot must be 0..4 or it runs into
    /// the next code range. Only the start event carries the target ID.
    /// </summary>
    public void recording_attack_inferno(int slot, ushort id, bool start)
    {
        var r = GM.rep.get_eve_element();
        r.occur = GM.getGentime_record();

        if (start)
        {
            r.replaymode = REPLAYMODE.EVENT_INFERNOTOWER_ATTACK_START_1 + slot;
            r.addtion_inform = id;
        }
        else
        {
            r.replaymode = REPLAYMODE.EVENT_INFERNOTOWER_ATTACK_STOP_1 + slot;
        }
        rdef.r_event.Add(r);
    }
    public override void dcount()
    {
        s_data.GD.destroyed_building_count++;
    }
    public override void Freezing(bool On)
    {
        if (GM.displayMode == DISPLAYMODE.ATTACK) record_freeze(On); 
        danimation.OnFreezing(On);
        if (singlemode)
        {
            if (On)
            {
                // 10000 has no case in nupdate, so the tower idles until unfreezing resets
                // action_ani to 1 and it searches again.
                action_ani = 10000;
                if (targets[0] != null) OnInfe(0, false);
            }
            else action_ani = 1;
        }
        else
        {
            if (On)
            {
                // Freezing in multi mode drops every target and turns its beam off; nupdate
                // returns early while freezed is set.
                freezed = true;
                for (int i = 0; i < 5; i++)
                {
                    if (targets[i] == null) continue;
                    OnInfe(i, false);
                    targets[i] = null;
                    targets_d_time[i] = 0f;
                }
            }
            else freezed = false;
        }
    }
    public override void forcedeath()
    {
        replay_action_ani = 0;
        if(GM.displayMode==DISPLAYMODE.ATTACK)
        {
            // Multi mode records a stop for all five slots, whether filled or not.
            if (singlemode) record_event_attack_stop();
            else
            {
                recording_attack_inferno(0, 0, false);
                recording_attack_inferno(1, 0, false);
                recording_attack_inferno(2, 0, false);
                recording_attack_inferno(3, 0, false);
                recording_attack_inferno(4, 0, false);
            }
        }

        lrf.visible(false);
        lrf.tmtext.text = string.Empty;
        // Frees every slot, turning beams off and clearing each held unit's infe flag.
        for (int i = 0; i < targets.Length; i++)
        {
            if (targets[i] != null) OnInfe(i, false);
            targets_d_time[i] = 0f;
            targets[i] = null;
        }
    }
	public void SetSingleMode(bool On)
    {
        singlemode = On;
        if (singlemode)
        {
            // The texture offset selects the tower's look for each mode, and the label text names
            // the mode.
            danimation.buildingbody.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0f, 0.25f);
            lrf.init_inferno_mode(true);
            danimation.addtion.text = "Single";
        }
        else
        {
            lrf.init_inferno_mode(false);
            danimation.buildingbody.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.25f, 0.25f);
            danimation.addtion.text = "Multi";
        }
	}
	public void GetTarget()
    {
        // 1000 means no candidate yet; a unit must be within attack_range and closer than the best
        // so far. If none qualifies, targets[0] is left as it was, so callers clear it first.
        disck = 1000f;
        if (singlemode)
        {
            for (int i = 0; i < offenseunit.Count; i++)
            {
                tempf = offenseunit[i].GetDistance(tr.position);
                if (!offenseunit[i].alive) continue;
                if (tempf <= attack_range && disck > tempf)
                {
                    disck = tempf;
                    targets[0] = offenseunit[i];
                }
            }
        }
    }

	void attack(int inx,float rpow)
    {
        // The beam end is set as the offset from the tower on every call, so it follows a moving
        // target. Damage applies only in attack mode, which makes replay calls purely visual.
        lrf.lrs[inx].SetPosition(1, targets[inx].tr.position - tr.position);
        if(GM.displayMode==DISPLAYMODE.ATTACK)targets[inx].damage(rpow);
    }
    void OnInfe(int inx,bool On)
    {
        // The beam is toggled even for an empty slot; the unit's infe flag is set only when a unit
        // is there.
        lrf.lrs[inx].enabled = On;
        if (targets[inx] == null) return;
        u=targets[inx];
        u.infe = On;
    }
	public override void SetLev(int _lev)
    {
        lev = _lev;
        danimation.level.text = "Level " + lev;
        // power is the flat multi-mode rate. single_power3 is ten times single_power2 at every
        // level. Unlisted levels keep the old values.
        switch (_lev)
        {
            case 1:
                SetHp(1500);
					power = 30;
					single_power1 = 30;
					single_power2 = 100;
					single_power3 = 1000;
					
            break;
            case 2:
                SetHp(1800);
					power = 37;
					single_power1 = 37;
					single_power2 = 125;
					single_power3 = 1250;
			break;
            case 3:
                SetHp(2100);
					power = 41;
					single_power1 = 41;
					single_power2 = 140;
					single_power3 = 1400;
			break;
            case 4:
                SetHp(2400);
					power = 45;
					single_power1 = 50;
					single_power2 = 155;
					single_power3 = 1550;
			break;
            case 5:
                SetHp(2700);
					power = 57;
					single_power1 = 47;
					single_power2 = 175;
					single_power3 = 1750;
			break;
		}
		action_ani = 1;
	}

    bool Check_targets_empty()
    {
        // Returns true if any slot is free, including slots freed here. A slot is freed when its
        // unit is dead or farther than attack_range, and a stop event with that unit's ID is
        // recorded.
        bool found = false;

        for (int i = 0; i < targets.Length; i++)
        {
            if (targets[i] == null) found = true;
            else if (!targets[i].alive || targets[i].GetDistance(tr.position) > attack_range)
            {
                recording_attack_inferno(i, targets[i].ID, false);
                found = true;
                OnInfe(i, false);
                targets[i] = null;
                targets_d_time[i] = 0f;
            }
        }
        return found;
    }
	void resetCKS()
    {
        // Only targets are cleared; Far is read only after all five slots are refilled with new
        // distances.
        for (int i = 0; i < cks.Length; i++) cks[i].target = null;
    }
	bool subsetnearunit(unit cunit,float dis)
    {
        // Puts the unit in the first empty slot; false means all five are taken.
        for(int i=0;i<cks.Length;i++)
        {
            if(cks[i].target==null)
            {
                cks[i].target = cunit;
                cks[i].distance = dis;
                return true;
            }
        }
        return false;
    }
    int Far()
    {
        // Index of the largest distance; ties keep the lower index.
        int resultinx = 0;
        float mdis = cks[0].distance;

        for(int i=1;i<cks.Length;i++)
        {
            if (cks[i].distance > mdis)
            {
                resultinx = i;
                mdis = cks[i].distance;
            }
        }
        return resultinx;
    }
    void GetNearUnit5()
    {
        int tinx;
        bool kstop=false;

        resetCKS();

        // Keeps the five closest live units strictly inside attack_range. Example: in-range
        // distances 2, 8, 3, 5, 6, 1 fill five slots, then 1 replaces the farthest (8), leaving 2,
        // 1, 3, 5, 6.
        for (int i = 0; i < offenseunit.Count; i++)
        {
            if (!offenseunit[i].alive) continue;
            tempf = offenseunit[i].GetDistance(tr.position);

            if (tempf < attack_range)
            {
                if (kstop == false)
                {
                    if (subsetnearunit(offenseunit[i], tempf)) continue;
                    // Once a fill fails the list stays full, so later units go straight to the
                    // replace-farthest test.
                    kstop = true;
                    tinx = Far();
                    if (tempf < cks[tinx].distance)
                    {
                        cks[tinx].target = offenseunit[i];
                        cks[tinx].distance = tempf;
                    }
                }
                else
                {
                    tinx = Far();
                    if (tempf < cks[tinx].distance)
                    {
                        cks[tinx].target = offenseunit[i];
                        cks[tinx].distance = tempf;
                    }
                }
            }
        }
    }
    bool IsExist(OBJs t)
    {
        for (int i = 0; i < targets.Length; i++)
        {
            // The casts to object force a reference comparison.
            if ((object)targets[i] == (object)t) return true;
        }
        return false;
    }
	public override void damage(float power)
    {
        // A destroyed tower ignores further hits.
        if (currentHP == 0f) return;
        currentHP -= power;
        // Damage is recorded only during live attack and not in royalmode.
        if(GM.displayMode==DISPLAYMODE.ATTACK && royalmode==false)
        {
            var r = set_event_bulding(REPLAYMODE.EVENT_DAMAGE);
            r.addtion_inform = power;
        }
            
		if (currentHP <= 0f)
        {
            audioMNG.Set_sound(SOUNDINX.Damage);
			currentHP = 0f;
            // Beams and unit infe flags are released before the tower disappears.
            for(int i=0; i < targets.Length; i++) if (targets[i] != null) OnInfe(i, false);

			alive = false;
			disappear();
            
		}
        else
        {
            // The HP bar takes a percentage: 900 of 1500 gives 60.
            danimation.SetHPLine((currentHP / maxHP) * 100f);
        }
        
	}
    public override void nupdate()
    {
        base.nupdate();
        if(singlemode){
			switch (action_ani)
            {
				case 1:
					if (offenseunit.Count > 0)
                    {
						// Cleared first because GetTarget leaves targets[0] unchanged when nobody
						// is in range.
						targets[0] = null;
						GetTarget();
						if (targets[0] != null)
                        {
							action_ani = 2;
							// Lock-on restarts the ramp at stage 1 with single_power1.
							dtime = 0f;cktime = 0;
							power = single_power1;
							state = 1f;
							done3 = false;
							OnInfe(0, true);
							lrf.SetLine_rate(1);
							lrf.lrs[0].SetPosition(1, targets [0].tr.position - tr.position);
                            record_event_attack(targets[0].ID, false);
						}
					}
				break;
				case 2:
					tempf = targets[0].GetDistance(tr.position);
					// Losing the target records a stop and returns to state 1, which searches
					// again on the next frame.
					if (!targets[0].alive || tempf > attack_range)
                    {
                        record_event_attack_stop();
                        action_ani = 1;
						OnInfe(0, false);
						lrf.SetLine_rate(1);
						targets[0] = null;
					}
					else
                    {
						if (done3 == false)
                        {
							cktime += Time.deltaTime;
							// Ramp: power is single_power1 until 1.5 s after lock-on,
							// single_power2 until 4.5 s, then single_power3. The else-if allows
							// one step per frame, and done3 stops the timer.
							if (state == 1f && cktime > 1.5f)
                            {
								lrf.SetLine_rate(2);
								state = 2f;
								power = single_power2;
							}
							else if (state == 2f && cktime >4.5f)
                            {
								lrf.SetLine_rate(3);
								done3 = true;power = single_power3;
							}
						}
						dtime += UnityEngine.Time.deltaTime;
						if (dtime > attack_speed)
                        {
							// Damage scales with elapsed time: at level 1 stage 1 (power 30), a
							// tick after 0.133 s deals 30 × 0.133 ≈ 4.
							attack(0, power * dtime);
							dtime = 0f;
						}
					}
				break;	
			}
		}
        else
        {
            if (freezed) return;
			// Refill runs only when some slot is free. Candidates already held are skipped, and
			// the rest go into the first empty slots, each with a start event.
			if (Check_targets_empty())
            {
                GetNearUnit5();
                for (int i = 0; i < cks.Length; i++)
                {
                    if (cks[i].target == null) continue;
                    if (IsExist(cks[i].target)) continue;
                    for (int l = 0; l < targets.Length; l++)
                    {
                        if (targets[l] == null)
                        {
                            targets[l] = (unit)cks[i].target;
                            OnInfe(l, true);
                            lrf.lrs[l].SetPosition(1, targets[l].tr.position - tr.position);
                            recording_attack_inferno(l, targets[l].ID, true);
                            break;
                        }
                    }
                }
            }
            for (int i = 0; i < targets.Length; i++)
            {
                if(targets[i]!=null)
                {   
                    // Each slot has its own timer, so slots filled at different times tick
                    // independently.
                    targets_d_time[i] += UnityEngine.Time.deltaTime;
                    if(targets_d_time[i]>attack_speed)
                    {
                        attack(i, targets_d_time[i] * power);
                        targets_d_time[i] = 0f;
                    }
                }
            }
        }
	}

    public override void On_Replay__attack_stop()
    {
        replay_action_ani = 0;
        // Replay stop for single mode clears slot 0 only.
        OnInfe(0, false);
        targets[0] = null;
        targets_d_time[0] = 0f;
        lrf.tmtext.text = string.Empty;
    }

    public override void On_Replay__attack_trigger(unit utarget, bool keep)
    {
        targets[0] = utarget;
        
        if (targets[0] == null) return;
        // Same lock-on setup as live state 1; replay_update then drives the ramp while
        // replay_action_ani is 1.
        replay_action_ani = 1;
		dtime = 0f;cktime = 0;
		power = single_power1;
		state = 1f;
		done3 = false;
		OnInfe(0, true);
		lrf.SetLine_rate(1);
		lrf.lrs[0].SetPosition(1, targets [0].tr.position - tr.position);
    }
    public override void On_Replay_inferno_attack_trigger(unit utarget, int index)
    {
        // Replay of a multi-mode start; index is the slot carried by the recorded event.
        targets[index] = utarget;
        OnInfe(index, true);
        lrf.lrs[index].SetPosition(1, targets[index].tr.position - tr.position);
    }
    public override void On_Replay_inferno_attack_stop(int index)
    {
        OnInfe(index, false);
        targets[index] = null;
        targets_d_time[index] = 0f;
    }
    public override void replay_update(float checktime)
    {
        // Shared earthquake handling and recorded-event processing run before the beams are
        // animated.
        sub_earthquake_action();
        sub_defense_event(checktime);
        if (singlemode)
        {
            switch (replay_action_ani)
            {
                case 1:
                    // Same thresholds as live single mode, so line rates change at the same times
                    // after lock-on.
                    if (done3 == false)
                    {
                        cktime += Time.deltaTime;
                        if (state == 1f && cktime > 1.5f)
                        {
                            lrf.SetLine_rate(2);
                            state = 2f;
                            power = single_power2;
                        }
                        else if (state == 2f && cktime > 4.5f)
                        {
                            lrf.SetLine_rate(3);
                            done3 = true; power = single_power3;
                        }
                    }
                    dtime += UnityEngine.Time.deltaTime;
                    if (dtime > attack_speed)
                    {
                        attack(0, power * dtime);
                        dtime = 0f;
                    }
                    break;
            }
        }
        else
        {
            for (int i = 0; i < targets.Length; i++)
            {
                // Replay attack deals no damage, so this only moves each beam end to its target.
                if (targets[i] != null) attack(i, targets_d_time[i] * power);
            }
        }
    }
}
