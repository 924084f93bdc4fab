/*
 * Handles the war-base editor, the attack and replay menu, and the saving and loading of up to ten
 * stored base layouts. Touch handlers raycast from the active camera and route each hit by object
 * name into mode switches, level changes, deletes and slot navigation. Edits change the live
 * objects in gd.MasterArray. setSave copies that live state into the per-slot arrays in gd.maps,
 * gd.maps_addtion and gd.maps_clancastle_unit. getpack_map and setpack_map turn one slot into a
 * flat byte array and back. The buildingNumber counts, the building_round_inx index ranges and the
 * town-hall level caps tie it together, and each edit that changes placement or level recounts or
 * rebuilds the build bar.
 */
using UnityEngine;
using System.Collections.Generic;

using LitJson;

using UnityEngine.UI;
using System;
using System.Text;




public partial class gm : MonoBehaviour
    ,iscrollview
    {

    public void
        On_confirm_challenger_board(bool On)
    {

        // Opening the challenge board freezes game time and turns off the attack camera and the
        // scroll view, so gameplay and drag input stop behind the board.
        if (On)
        {
            Time.timeScale = 0;

            challengeboard.gameObject.SetActive(true);
            challengeboard.On(true);

            attackmode_cam.enabled = false;
            sv.Off();

        }
        else
        {
            // Closing always puts timeScale back to 1, so any x2 or x4 replay speed chosen earlier
            // is not restored here.
            Time.timeScale = 1;
            challengeboard.gameObject.SetActive(false);
            challengeboard.cancel();
            attackmode_cam.enabled = true;
            sv.On();
        }


    }


    //공격모드 메뉴 입력 
    bool
        ckmenuTouch_attackmode()
    {
        // Only the first frame of touch 0 is handled; tslip and sdistance are cleared so that a
        // drag cannot follow from a tap that hit a menu button.
        if (Input.GetTouch(0).phase == TouchPhase.Began)
        {
            tslip = false;
            sdistance = Vector3.zero;
            ray = attackmode_cam.ScreenPointToRay(this.tochedV2);
            // The ray is cast at most 50 units from the attack camera, and the button is chosen by
            // the name of the transform it hits.
            if (Physics.Raycast(ray, out hit, 50.0f))
            {
                switch (hit.transform.name)
                {

                    #region 다시보기
                    case "play":
                        // Playback speed only matters in replay, so in other modes the tap is
                        // ignored.
                        if (displayMode != DISPLAYMODE.REPLAY)
                        { return false; }

                     audioMNG.Set_sound(SOUNDINX.CLICK);
                        // playspeed steps through 0, 1, 2 and back to 0, giving x2, x4 and then
                        // x1. For example, two taps from 0 leave playspeed 2 at timeScale 4, and a
                        // third tap returns to x1.
                        switch (playspeed)
                        {
                            case 0:
                                px_tm.text = "x2";
                                Time.timeScale = 2;
                                playspeed = 1;
                                break;
                            case 1:
                                px_tm.text = "x4";
                                playspeed = 2;
                                Time.timeScale = 4;
                                break;
                            case 2:
                                px_tm.text = "x1";
                                Time.timeScale = 1;
                                playspeed = 0;
                                break;
                        }
                        // The speed and pause buttons return false, so the caller treats the touch
                        // as not consumed by the menu.
                        return false;
                    case "pause":
                        if (displayMode != DISPLAYMODE.REPLAY)
                        { return false; }
                        audioMNG.Set_sound(SOUNDINX.CLICK);
                        // Pause only stops time and leaves playspeed as it was, so the next "play"
                        // tap moves to the next speed in the cycle rather than resuming the old
                        // one.
                        Time.timeScale = 0;
                        return false;
		#endregion
                    case "back":
                        audioMNG.Set_sound(SOUNDINX.CLICK);
                        reset_attackmode_menu(false);
                        return true;
                    case "yes":
                        
                        audioMNG.Set_sound(SOUNDINX.CLICK);
                        // If an attack ends before its recording is finished, the stage is reset
                        // first and the clip is then closed with the elapsed time and the current
                        // percent. This keeps the saved replay in step with the attack that ended.
                        if (displayMode == DISPLAYMODE.ATTACK && !rep.clip.recordingDone)
                        {
                            { reset_stage(false);
                                rep.clip.EndRecord(getGentime_record(),percent);
                            }
                        }
                        // After confirming, a challenge goes to the challenge board, a replay goes
                        // to the mission screen in re-attack mode, and every other case returns to
                        // READY.
                        if (during_challenge)
                            On_confirm_challenger_board(true);
                        else if (displayMode == DISPLAYMODE.REPLAY)
                        {
                            ms_replay_msON();
                        }
                        else
                        { ChangeDisplayMode(DISPLAYMODE.READY); }
                        return true;
                    case "no":
                        audioMNG.Set_sound(SOUNDINX.CLICK);
                        reset_attackmode_menu(true);
                        return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Linear search over the rows of building_round_inx for the inclusive [start, end]
    /// master-index range holding masterinx. For example, if row 3 were [10, 13], index 12 would
    /// give 3. The result is -1 if no row matches.
    /// </summary>
    int get_Bnum_Index(int masterinx)
    {
        // GetLength(0) is the number of rows. Each row maps one build-bar group to its span of
        // slots in gd.MasterArray.
        for (int a = 0; a < building_round_inx.GetLength(0); a++)
        {
            if (masterinx >= building_round_inx[a, 0] &&
                masterinx <= building_round_inx[a, 1])
            {
                return a;
            }
        }
        return -1;
    }

    /// <summary>
    /// Gives the first master index inside the given group's range whose object is not placed in
    /// the map, or -1 when every slot in the range is in use.
    /// </summary>
    int get_Mobj_Index_nouse(int building_base32_index)
    {
        for (int a = building_round_inx[building_base32_index, 0];
            a <= building_round_inx[building_base32_index, 1]; a++)
        {
            if (gd.MasterArray[a].useInMap == 0)
            {
                return a;
            }
        }

        return -1;
    }
    /// <summary>
    /// Resets the per-group count of objects still available to place, to every slot in each range.
    /// Row 0 is set to 0, and SettingByHall places index 0 directly instead of offering it on the
    /// bar.
    /// </summary>
    void
        reset_bnArray()
    {
        buildingNumber[0] = 0;
        for (int a = 1; a < buildingNumber.Length; a++)
        {
            // The range is inclusive, so a row of [36, 40] gives 5 objects.
            buildingNumber[a] = building_round_inx[a, 1] - building_round_inx[a, 0] + 1;
        }
    }
    /// <summary>
    /// Recounts the available objects from the live map: an object counts only if it is unplaced
    /// and the current town-hall level allows it.
    /// </summary>
    void
        setdbar_from_msterobj()
    {
        int temp;
        // The hall level is 1-based and the limit tables are indexed by level - 1, so a level-5
        // hall reads row 4.
        int TB_Max_levle_index = gd.MasterArray[0].lev - 1;
        int wallStartIndex = building_round_inx[35, 0];

        for (var a = 0; a < buildingNumber.Length; a++)
        { buildingNumber[a] = 0; }

        // Every object before the wall range is checked against limit_hall, which is indexed by
        // master index. A cap of 0 means the hall level does not allow that object yet.
        for (int a = 0; a < wallStartIndex; a++)
        {
            temp = get_Bnum_Index(a);
            if (limit_hall[TB_Max_levle_index, a] == 0)
            {
                continue;
            }
            if (gd.MasterArray[a].useInMap == 0)
            {
                buildingNumber[temp]++;
            }
        }

        // Only the first limit_wall[level, 0] wall slots count; wall slots past that count are
        // never offered, even when they are unplaced.
        int WallMaxNumber_index = wallStartIndex + limit_wall[TB_Max_levle_index, 0];
        for (int a = wallStartIndex; a < WallMaxNumber_index; a++)
        {
            if (gd.MasterArray[a].useInMap == 0)
            {
                // Row 35 of building_round_inx is the wall range, so all free walls add to one
                // shared bar entry.
                buildingNumber[35]++;
            }
        }
    }
    //defencemode  입력 윈도우 변경될때 한번만 실행된다.
    private void On_defensemode2_event(bool On)
    {
        // Edit mode and browse mode use opposite button sets, so each browse control is shown with
        // !On and each edit control with On.
        left.gameObject.SetActive(!On);
        right.gameObject.SetActive(!On);
        copy.gameObject.SetActive(!On);
        paste.gameObject.SetActive(!On);
        exit.gameObject.SetActive(!On);
        edit.gameObject.SetActive(!On);
        // While an upload is running the upload button stays as it is, so edit mode cannot bring
        // it back.
        if (!gd.uploading)
        { upload.gameObject.SetActive(!On); }
        cancel.gameObject.SetActive(On);
        save.gameObject.SetActive(On);
        alldelete.gameObject.SetActive(On);
        delete.gameObject.SetActive(On);
        BG.gameObject.SetActive(On);

        if (On)
        {
            bgstate = false;
            group_continue = false;
            sv.On();
            // A slot with no stored layout gets the default layout. Otherwise the loaded objects
            // are kept and the town hall is selected.
            if (gd.maps[gd.current_map_namenumber] == null)
            {
                SettingByHall();
            }
            else
            {
                // Index 0 is the town hall and is skipped, so only the other objects have their
                // info display turned off.
                for (int a = 1; a < gmdata.allobjectNumber; a++)
                {
                    ((BUILDING_OBJ)gd.MasterArray[a]).danimation.ShowInfo(false);
                }

                BUILDING_OBJ temp = (BUILDING_OBJ)gd.MasterArray[0];
                // movingbuilding = 2 together with movingIndex 0 makes the town hall the current
                // selection. The map marker is moved onto it with its extra part hidden.
                movingbuilding = 2;
                movingIndex = 0;
                selectedName = "0";
                buildinginfo(true);
                gd.mmark.gameObject.SetActive(true);
                gd.mmark.move(temp.tr.position);
                gd.mmark.emm.gameObject.SetActive(false);



                // The bar counts must be rebuilt from the loaded objects before SetDbar, because
                // SetDbar lists only the groups whose count is above 0.
                setdbar_from_msterobj();
                SetDbar();
            }
        }
        else
        {
            // Leaving edit mode drops the selection and hides the scroll view, the line button and
            // the marker.
            movingbuilding = 0;
            sv.Off();
            line.gameObject.SetActive(false);
            gd.mmark.gameObject.SetActive(false);
        }

    }

    private void SetVisible_de2_set(bool On)
    {
    }



	
	//최초 실행시 또는 리셋할때 입력되는 초기값.
	void SettingByHall()
	{
        // A single Info_update struct is reused for every slot. Only index, lev and onInMap change
        // per object, so the town hall's x and y of 20 are carried into every later SetInfo call.
        Info_update temp;
        temp.index = 0;
        temp.lev = 11;

        temp.x = 20;
        temp.y = 20;
        temp.onInMap = 1;
        // The town hall is the only object left active and placed, at level 11.
        gd.MasterArray[0].tr.gameObject.SetActive(true);
        gd.MasterArray[0].SetInfo(temp);

        BUILDING_OBJ masterobj = (BUILDING_OBJ)gd.MasterArray[0];
        movingbuilding = 2;
        movingIndex = 0;
        selectedName = "0";
        buildinginfo(true);
        gd.mmark.gameObject.SetActive(true);
        gd.mmark.move(masterobj.tr.position);
        gd.mmark.emm.gameObject.SetActive(false);

        int wallStartIndex = building_round_inx[35, 0];
        int wallMaxIndex = building_round_inx[35, 1];

        // Every other object gets the level cap from row 10 of limit_hall, the row for a level-11
        // hall, and is hidden as unplaced.
        for (int a = 1; a < wallStartIndex; a++)
        {
            temp.index = a;
            temp.lev = limit_hall[10,a];
            temp.onInMap = 0;
            gd.MasterArray[a].SetInfo(temp);
            gd.MasterArray[a].disappear();

        }
        // Walls are handled in their own loop because their level comes from column 1 of
        // limit_wall and not from limit_hall.
        for (int a = wallStartIndex; a <= wallMaxIndex; a++)
        {
            temp.index = a;
            temp.lev = (byte)limit_wall[10,1];
            temp.onInMap = 0;
            gd.MasterArray[a].SetInfo(temp);
            gd.MasterArray[a].disappear();
        }

        
        
        // Each group is then counted as fully available, which fits the state just set up where
        // nothing but the hall is placed.
        reset_bnArray();
        SetDbar();
        line.gameObject.SetActive(false);

        // unitboard.ready() is the last step, after the bar and the line button are reset.
        unitboard.ready();
    }

    void setCC(int masterinx)
    {
        int buildingIndex = get_Bnum_Index(masterinx);

        // The existing comment names group 26 as the clan castle. Selecting any object in that
        // range shows the unit board.
        if(buildingIndex == 26)//clancastle
        {
            unitboard.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Applies a new town-hall level to the live map: objects the level forbids are removed,
    /// unplaced objects are reset to the new cap, and placed objects above the cap are lowered.
    /// </summary>
    void SettingByHall(int Lev)
	{
        // Callers pass the 1-based hall level, and it is turned into the row index of the limit
        // tables here.
        Lev--;
        int temp;
        int wallStart_Index;
        

        Info_update info;
        // x and y are 0 and the starting level is 1 for every object reset in this method, since
        // info is shared across all three loops.
        info.x = 0;
        info.y = 0;
        info.lev = 1;

        wallStart_Index = building_round_inx[35, 0];
        for (int a = 1; a < wallStart_Index; a++)
        {
            info.index = a;
            // A cap of 0 means the object is not allowed at this hall level, so it is taken off
            // the map whatever its current state.
            if (limit_hall[Lev, a] == 0)
            {
                gd.MasterArray[a].useInMap = 0;
                gd.MasterArray[a].disappear();
            }
            else
            {
                // Unplaced objects are rebuilt at the maximum allowed level. This matches the
                // level SetDbar shows for their group.
                if (gd.MasterArray[a].useInMap ==0)
                {
                    info.onInMap = 0;
                    info.lev = limit_hall[Lev, a];
                    gd.MasterArray[a].SetInfo(info);
                    gd.MasterArray[a].disappear();

                }

                else if (limit_hall[Lev, a] < gd.MasterArray[a].lev)
                {
                    gd.MasterArray[a].SetLev(limit_hall[Lev, a]);
                }


                temp = get_Bnum_Index(a);
                
                    // The castle check runs for any allowed object in group 26, placed or not.
                    // Stored castle units are dropped and the board is reset to the capacity for
                    // the castle's level, but only when units are present.
                    if(temp == 26)
                    {
                        List<dbar_subjects> cc = gd.maps_clancastle_unit[gd.current_map_namenumber];
                        if (cc.Count > 0)
                        {
                            cc.Clear();
                            unitboard.settext(0, unitboard.GetCapacity(gd.MasterArray[a].lev));
                            unitboard.unitsclear();
                        }
                    }
                
            }

        }
       
       // Walls up to limit_wall[Lev, 0] are kept and capped. For example, a start of 100 and an
       // allowed count of 25 keeps indices 100 to 124.
       int  wallMaxIndex = wallStart_Index + limit_wall[Lev, 0];
        for (int a = wallStart_Index; a < wallMaxIndex; a++)
        {
            info.index = a;
            if (gd.MasterArray[a].useInMap == 0)
            {
                info.onInMap = 0;
                info.lev = (byte)limit_wall[Lev, 1];
                gd.MasterArray[a].SetInfo(info);
                gd.MasterArray[a].disappear();
            }
            else if (limit_wall[Lev, 1] < gd.MasterArray[a].lev)
            {
                
                    gd.MasterArray[a].SetLev(limit_wall[Lev, 1]);
            }
        }

        // Every slot from the wall limit to the end of MasterArray is reset as unplaced and
        // hidden. This includes walls beyond the allowed count that were placed before.
        for (int a = wallMaxIndex; a < gmdata.allobjectNumber; a++)
        {
            info.index = a;
            info.onInMap = 0;
                    gd.MasterArray[a].SetInfo(info);
                    gd.MasterArray[a].disappear();
        }
       
        // Counts are recomputed from the adjusted objects, and the bar is then rebuilt from those
        // counts.
        setdbar_from_msterobj();
        SetDbar();
     
      
	}

    /// <summary>
    /// Rebuilds the build-bar list from buildingNumber, with one entry per group that still has
    /// objects to place. Each entry shows the cap level at the current hall level.
    /// </summary>
    void
        SetDbar()
    {
        // The shared list is cleared first, so the entries always match the counts and never pile
        // up.
        gd.list_dedit_subject_buildings.Clear();
        dbar_subjects temp;

        BUILDING_OBJ TH = (BUILDING_OBJ)gd.MasterArray[0];
        int TB_Level_Index = TH.lev - 1;

        for (int a = 0; a < buildingNumber.Length ; a++)
        { if (buildingNumber[a] >0)
            {
                temp.inx = a;
                if (a == 35)
                {
                    // Walls take their level from column 1 of limit_wall. Other groups look up
                    // limit_hall at the first master index of their range, taken as the level for
                    // the whole group.
                    temp.Level = limit_wall[TB_Level_Index, 1];
                }
                else
                {
                    temp.Level = limit_hall[TB_Level_Index, building_round_inx[a, 0]];
                }
                temp.Number = buildingNumber[a];
                gd.list_dedit_subject_buildings.Add(temp);
            }
        }
        
       
        // The finished list is passed to dbarmanager, and its object is then handed to the scroll
        // view.
        dbarmanager.SetList(gd.list_dedit_subject_buildings, true, false);
        sv.SetObjectw(dbarmanager.DOBJ);
       
	}

    /// <summary>
    /// Shows or hides the delete-all confirmation. dfalg is the flag ck_de1_Touch checks to send
    /// touches only to the yes and no buttons.
    /// </summary>
    void
        sub_d_confirm(bool On)
    {
        d_yes.gameObject.SetActive(On);
        d_no.gameObject.SetActive(On);
        d_alldelete.gameObject.SetActive(On);
        d_bg.gameObject.SetActive(On);
        dfalg = On;
    }

    //선택한 대상을 삭제한다.
    void deleteMasterObj()
    {
        // Removes either the current wall line or the one selected object, returns the objects to
        // the bar count, and clears the selection.
        audioMNG.Set_sound(SOUNDINX.DBAR_DELETE);
        to_dbar = false;
        int objnumber = 0;
        int dbarinx = -1;

        int count = 1;
        // In group mode, every object of the chosen line is taken off the map and the count grows
        // by the line size. The group is taken as walls, group 35.
        if (group_continue)
        {
            group_continue = false;
            count = list_group.Count;
            for (int a = 0; a < list_group.Count; a++)
            {
                list_group[a].useInMap = 0;
                list_group[a].disappear();
            }
            objnumber = 35;
        }
        else
        {
            // A deleted town hall keeps its level, while any other object is reset to level 1 and
            // to the origin.
            if (movingIndex == 0)
            {
                temp_info_update.lev = (byte)gd.MasterArray[0].lev;
            }
            else
            {
                temp_info_update.lev = 1;
            }
            temp_info_update.index = movingIndex;
            temp_info_update.onInMap = 0;
            temp_info_update.x = 0;
            temp_info_update.y = 0;
            gd.MasterArray[movingIndex].SetInfo(temp_info_update);
            gd.MasterArray[movingIndex].disappear();
            
            // The group of a single deleted object is found from its master index so the right bar
            // entry can be updated.
            objnumber = get_Bnum_Index(movingIndex);
            count = 1;
        }

        // Deleting the clan castle drops its stored units and resets the unit board with level 1.
        if(objnumber == 26)
        {
            List<dbar_subjects> cc = gd.maps_clancastle_unit[gd.current_map_namenumber];
            cc.Clear();
            unitboard.Renovate_clancastle(1);
        }

        // Searches the bar list for the entry of this group. If more than one entry matched, the
        // last one would win.
        for (int a = 0; a < gd.list_dedit_subject_buildings.Count; a++)
        {
            if (gd.list_dedit_subject_buildings[a].inx == objnumber)
            {
                dbarinx = a;
            }
        }
        // If the group already has a bar entry, only its number is updated. A count of 0 means the
        // entry was left out of the list, so the whole bar is rebuilt. For example, deleting a
        // 3-wall line with no free walls left gives a count of 3 and a new wall entry.
        if (buildingNumber[objnumber] > 0)
        {
                buildingNumber[objnumber] += count;
                dbarmanager.SetNumber(dbarinx, buildingNumber[objnumber]);
        }
        else
        {
            buildingNumber[objnumber] += count;
            this.SetDbar();
        }
        
        buildinginfo(false);
        movingbuilding = 0;
        selectedName = null;
        delete.gameObject.SetActive(false);
        gd.mmark.gameObject.SetActive(false);
        line.gameObject.SetActive(false);
    }



    /// <summary>
    /// Copies the live MasterArray state into the current slot of gd.maps and gd.maps_addtion. The
    /// slot arrays are created the first time a slot is saved.
    /// </summary>
    public void setSave()
    {
        buildinginfo(false);
        BUILDING_OBJ bobj;
        INTVector2 grid;
        Info_update[] infolist = gd.maps[gd.current_map_namenumber];
        if (infolist == null)
        {
            infolist = new Info_update[gmdata.allobjectNumber];
            gd.maps[gd.current_map_namenumber] = infolist;
            gd.maps_addtion[gd.current_map_namenumber] = new addtion_Info();
        }

        addtion_Info addi = gd.maps_addtion[gd.current_map_namenumber];

        for (int a = 0; a < gmdata.allobjectNumber; a++)
        {
            // An unplaced object is stored with onInMap 0, position 0,0 and level 1. Its live
            // level is not kept.
            if (gd.MasterArray[a].useInMap == 0)
            {
                infolist[a].onInMap = 0;
                infolist[a].index = a;
                infolist[a].x = 0;
                infolist[a].y = 0;
                infolist[a].lev = 1;
            }
            else
            {
                infolist[a].onInMap = 1;
                infolist[a].index = a;
                bobj = (BUILDING_OBJ)gd.MasterArray[a];
                // DB_In gives the building's grid cell, and each coordinate is stored in a single
                // byte.
                grid = bobj.DB_In();
                infolist[a].x = (byte)grid.x; infolist[a].y = (byte)grid.y;
                Debug.Log("in"+a+"cn:" +building_round_inx[3, 0]);
                // The first mortar, cannon and archer tower slots, the start of groups 1, 3 and 4,
                // store level + 100 when twotwo is set. A level-5 tower in that state is saved as
                // 105.
                if (a == building_round_inx[1, 0])
                {
                    mortar tw = (mortar)gd.MasterArray[a];
                    if (tw.twotwo)
                        infolist[a].lev = (byte)(gd.MasterArray[a].lev + 100);
                    else
                    { infolist[a].lev = (byte)gd.MasterArray[a].lev; }
                }else if( a == building_round_inx[3, 0])
                {
                    cannon tw = (cannon)gd.MasterArray[a];
                    if (tw.twotwo)
                        infolist[a].lev = (byte)(gd.MasterArray[a].lev + 100);
                    else
                    { infolist[a].lev = (byte)gd.MasterArray[a].lev; }
                }else if (a == building_round_inx[4, 0])
                {
                    archertower tw = (archertower)gd.MasterArray[a];
                    if (tw.twotwo)
                        infolist[a].lev = (byte)(gd.MasterArray[a].lev + 100);
                    else
                    { infolist[a].lev = (byte)gd.MasterArray[a].lev; }
                }
                else
                {
                    infolist[a].lev = (byte)gd.MasterArray[a].lev;
                }

                Debug.Log("out");

                #region temp_xow1 skwwpwer ,portal addtion setting
                // Extra per-object settings go into the slot's addition info by offset from each
                // type's start index. There are four xbows, two air sweepers, three skeleton traps
                // and two inferno towers, so the cast matches the type kept in each range.
                if (a >= gd.xbow_ginx_start && a < gd.xbow_ginx_start + 4)
                {

                    xbow tempd = (xbow)gd.MasterArray[a];
                    switch (a - gd.xbow_ginx_start)
                    {
                        case 0:
                            addi.xbow1_ground = tempd.attack_mode_earth; break;
                        case 1:
                            addi.xbow2_ground = tempd.attack_mode_earth; break;
                        case 2:
                            addi.xbow3_ground = tempd.attack_mode_earth; break;
                        case 3:
                            addi.xbow4_ground = tempd.attack_mode_earth; break;
                    }
                }
                else if (a >= gd.sw_ginx_start && a < gd.sw_ginx_start + 2)
                {
                    airsweeper temp = (airsweeper)gd.MasterArray[a];
                    switch (a - gd.sw_ginx_start)
                    {
                        case 0:
                            addi.sw1 = temp.sweeper_direction; break;
                        case 1:
                            addi.sw2 = temp.sweeper_direction; break;

                    }

                }
                else if (a >= gd.st_ginx_start && a < gd.st_ginx_start + 3)
                {
                    skeletontrap temp = (skeletontrap)gd.MasterArray[a];
                    switch (a - gd.st_ginx_start)
                    {
                        case 0:
                            addi.st1_ground = temp.earthMode; break;
                        case 1:
                            addi.st2_ground = temp.earthMode; break;
                        case 2:
                            addi.st3_ground = temp.earthMode; break;
                    }
                }
                else if (a >= gd.inf_ginx_start && a < gd.inf_ginx_start + 2)
                {
                    infernotower temp = (infernotower)gd.MasterArray[a];
                    switch (a - gd.inf_ginx_start)
                    {
                        case 0:
                            addi.inferno1_single = temp.singlemode; break;
                        case 1:
                            addi.inferno2_single = temp.singlemode; break;
                    }
                }

                #endregion

            }

        }
    }




    /// <summary>
    /// Reads the three stored structures of the given slot into locals, and that is all it does.
    /// </summary>
    public void getdb_setpack_map(int nameinx, byte[] pack)
    {
        Info_update[] infolist = gd.maps[nameinx];
        addtion_Info addi = gd.maps_addtion[nameinx];
        List<dbar_subjects> cc = gd.maps_clancastle_unit[nameinx];
    }


    /// <summary>
    /// Decodes a packed map into existing slot storage. gd.maps[nameinx] and
    /// gd.maps_addtion[nameinx] must already be allocated, and pack must follow the layout written
    /// by getpack_map.
    /// </summary>
    public void setpack_map(int nameinx, byte[] pack)
        {
            Info_update[] infolist = gd.maps[nameinx];
        addtion_Info addi = gd.maps_addtion[nameinx];
        List<dbar_subjects> cc = gd.maps_clancastle_unit[nameinx];

        int getinx = 0;
        // Each object takes 4 bytes in this order: level, x, y, onInMap. The level byte is read as
        // it is, so a +100 marker stays in the stored level.
        for (int a = 0; a < gmdata.allobjectNumber; a++)
        {
            infolist[a].index = a;
            infolist[a].lev = pack[getinx];
            getinx++;
            infolist[a].x = pack[getinx];
            getinx++;
            infolist[a].y = pack[getinx];
            getinx++;
            infolist[a].onInMap = pack[getinx];
            getinx++;
        }

        // The addition settings follow as one 32-bit int read with BitConverter in the machine's
        // byte order.
        addi.SetDataFromDB(BitConverter.ToInt32(pack, getinx));
        getinx += 4;

        // A single count byte gives the number of castle units, and each unit is a 4-byte int
        // appended to the slot's unit list.
        int temp = pack[getinx]; getinx++;
        if (temp > 0)
        {
            for (int a = 0; a < temp; a++)
            {
                dbar_subjects ccd;
                ccd = new dbar_subjects();
                ccd.SetDataFromDB(BitConverter.ToInt32(pack, getinx));
                cc.Add(ccd);
                getinx += 4;
            }
        }
    }




    /// <summary>
    /// Packs one stored slot into bytes. Its size is allobjectNumber * 4 + 4 + 1 + 4 per unit, so 3
    /// units give allobjectNumber * 4 + 17 bytes.
    /// </summary>
    public byte[] getpack_map(int nameinx)
    {
        Info_update[] infolist = gd.maps[nameinx];
        addtion_Info addi = gd.maps_addtion[nameinx];
        List<dbar_subjects> cc = gd.maps_clancastle_unit[nameinx];

        byte[] pack = new byte[gmdata.allobjectNumber * 4 + 4
            +1 //unit number
            +cc.Count*4//units
            ];

        int getinx = 0;

        int a;

        // The twotwo marker adds 100 to the stored level. setSave may already have added it, so
        // the < 100 check keeps it from being added twice.
        byte twotwo_addtion_mask = 100;

        for (a = 0; a < infolist.Length; a++)
        {
            // The marker comes from the live object in MasterArray, not from the stored slot.
            // Packing another slot still reads these flags from the current scene.
            if (a == building_round_inx[1, 0])
            {
                mortar tw = (mortar)gd.MasterArray[a];
                if (tw.twotwo && infolist[a].lev < 100)
                    pack[getinx] =(byte) (twotwo_addtion_mask + infolist[a].lev);
                else
                { pack[getinx] = infolist[a].lev; }
            }
            else if(a == building_round_inx[3, 0])
            {

                cannon tw = (cannon)gd.MasterArray[a];
                if (tw.twotwo && infolist[a].lev < 100)
                    pack[getinx] = (byte)(twotwo_addtion_mask + infolist[a].lev);
                else
                { pack[getinx] = infolist[a].lev; }
            }else if (a == building_round_inx[4, 0])
            {

                archertower tw = (archertower)gd.MasterArray[a];
                if (tw.twotwo && infolist[a].lev < 100)
                    pack[getinx] = (byte)(twotwo_addtion_mask + infolist[a].lev);
                else
                { pack[getinx] = infolist[a].lev; }
            }
            else
            {
                pack[getinx] = infolist[a].lev;
            }



            getinx++;
            pack[getinx] = infolist[a].x;
            getinx++;
            pack[getinx] = infolist[a].y;
            getinx++;
            pack[getinx] = infolist[a].onInMap;
            getinx++;
        }


        // GetBytes gives 4 bytes in machine byte order, copied in the same order that
        // setpack_map's ToInt32 reads them back.
        byte[] temp = BitConverter.GetBytes(addi.GetDB());

        for (a = 0; a < 4; a++)
        {
            pack[getinx] = temp[a];
            getinx++;
        }

        // The unit count is stored in one byte.
        pack[getinx] = (byte)cc.Count;
        getinx++;

        for (a = 0; a < cc.Count; a++)
        {
            temp = BitConverter.GetBytes(cc[a].GETDB());
            for (int b = 0; b < 4; b++)
            {
                pack[getinx] = temp[b];
                getinx++;
            }
        }

        return pack;
    }

    /// <summary>
    /// Shortcut that packs the slot currently shown.
    /// </summary>
    public byte[] getpack_map()
        {
          return  getpack_map(gd.current_map_namenumber);
      }


    /// <summary>
    /// Rebuilds the scene from the current slot. An empty slot goes through the no-argument
    /// SetDefenseObj, and a stored one is loaded by slot number.
    /// </summary>
    public void setStage()
    {
        if (gd.maps[gd.current_map_namenumber] == null)
        {
            SetDefenseObj();
        }
        else
        {
            SetDefenseObj(gd.current_map_namenumber);
        }
        // The label shows the 0-based slot number as 1-based, out of gd.max_map_namenumber.
        tx_mapstate.text = "War Base   "+(gd.current_map_namenumber+1) + "/" +gd.max_map_namenumber;
    }

    /// <summary>
    /// Handles taps in the defense editor and returns true when a tap was consumed. While the
    /// delete-all confirmation is open, only yes and no are checked.
    /// </summary>
    bool ck_de1_Touch()
    {
        if (dfalg)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                tslip = false;
                sdistance = Vector3.zero;
                ray = defensemode_cam.ScreenPointToRay(this.tochedV2);
                if (Physics.Raycast(ray, out hit, 50.0f))
                {
                    switch (hit.transform.name)
                    {
                        case "yes":
                            // Confirming delete-all rebuilds the default layout, drops the slot's
                            // castle units, and resets the unit board with level 1.
                            audioMNG.Set_sound(SOUNDINX.DBAR_DELETE);
                            sub_d_confirm(false);
                            SettingByHall();
                            gd.maps_clancastle_unit[gd.current_map_namenumber].Clear();
                            unitboard.Renovate_clancastle( 1);
                            break;
                        case "no":
                            audioMNG.Set_sound(SOUNDINX.CLICK);
                            sub_d_confirm(false);
                            break;

                    }
                }
            }
            // While the confirmation is open every touch is reported as consumed, even one that
            // hits nothing, so input behind the dialog is blocked.
            return true;
        }
        else
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                tslip = false;
                sdistance = Vector3.zero;
                ray = defensemode_cam.ScreenPointToRay(this.tochedV2);
                if (Physics.Raycast(ray, out hit, 50.0f))
                {
                    switch (hit.transform.name)
                    {
                        case "left":
                            audioMNG.Set_sound(SOUNDINX.CLICK);
                            if (!gd.uploading)
                            { upload.gameObject.SetActive(true); }
                            // Slots wrap within 0 to 9: stepping left from slot 0 gives 9, and
                            // stepping right from 9 gives 0.
                            gd.current_map_namenumber--;
                            if (gd.current_map_namenumber < 0)
                            {
                                gd.current_map_namenumber = 9;
                            }
                            buildinginfo(false);
                            setStage();
                            return true;
                        case "right":
                            if (!gd.uploading)
                            { upload.gameObject.SetActive(true); }
                            audioMNG.Set_sound(SOUNDINX.CLICK);
                            buildinginfo(false);
                            gd.current_map_namenumber++;
                            if (gd.current_map_namenumber > 9)
                            {
                                gd.current_map_namenumber = 0;
                            }
                            setStage();
                            return true;
                        case "copy":
                            audioMNG.Set_sound(SOUNDINX.CLICK);
                            // Copy only records the source slot number. The data is read later,
                            // when paste is tapped.
                            selected_copy_index = gd.current_map_namenumber;
                            paste.gameObject.SetActive(true);

                            return true;
                        case "paste":
                            audioMNG.Set_sound(SOUNDINX.CLICK);
                            Info_update[] infolist = gd.maps[selected_copy_index];
                            Info_update[] cjoInfolist = gd.maps[gd.current_map_namenumber];
                            addtion_Info addinfo = gd.maps_addtion[selected_copy_index];
                            addtion_Info cjoaddinfo = gd.maps_addtion[gd.current_map_namenumber];

                            List<dbar_subjects> cc = gd.maps_clancastle_unit[selected_copy_index];
                            List<dbar_subjects> cjocc = gd.maps_clancastle_unit[gd.current_map_namenumber];


                            // Pasting an empty source clears the target's layout and units, so the
                            // target is then loaded with the default layout.
                            if (infolist == null)
                            {
                                gd.maps[gd.current_map_namenumber] = null;
                                cjoaddinfo = null;
                                cjocc.Clear();
                            }
                            else
                            {
                                if (cjoInfolist == null)
                                {
                                    // A target that was never saved gets new arrays, so the copies
                                    // below have somewhere to go.
                                    gd.maps[gd.current_map_namenumber] = new Info_update[gmdata.allobjectNumber];
                                    cjoInfolist = gd.maps[gd.current_map_namenumber];
                                    cjoaddinfo = new addtion_Info();
                                    gd.maps_addtion[gd.current_map_namenumber] = cjoaddinfo;
                     
                                }

                                for (int a = 0; a < infolist.Length; a++)
                                {
                                    // Info_update entries are copied one by one into the target
                                    // array, so the two slots do not share array storage.
                                    cjoInfolist[a] = infolist[a];

                                }

                                cjoaddinfo.copyfrom(addinfo);

                                cjocc.Clear();
                                // The target's unit list is cleared and refilled with the source's
                                // entries.
                                for (int a = 0; a < cc.Count; a++)
                                {
                                    cjocc.Add(cc[a]);
                                }

                            }
                            // The target slot is reloaded, and paste is hidden, so each copy can
                            // be pasted only once.
                            setStage();
                            paste.gameObject.SetActive(false);
                            return true;
                        case "exit":
                            
                            audioMNG.Set_sound(SOUNDINX.CLICK);
                            buildinginfo(false);
                            ChangeDisplayMode(DISPLAYMODE.READY);
                            return true;
                        case "edit":
                            // defensemode_event_state is 2 in edit mode, 1 when browsing and 3 in
                            // the background editor (see editBG).
                            defensemode_event_state = 2;
                            buildinginfo(false);
                            On_defensemode2_event(true);
                            return true;
                        case "alldelete":
                            sub_d_confirm(true);
                            audioMNG.Set_sound(SOUNDINX.CLICK);
                            return true;
                        case "delete":
                            deleteMasterObj();
                            return true;
                        case "cancel":
                            bgimg.BGtr.gameObject.SetActive(false);
                            defensemode_event_state = 1;
                            audioMNG.Set_sound(SOUNDINX.CLICK);
                            // A line chosen before cancel keeps its highlight unless the color is
                            // reset to 0 here.
                            if (group_continue)
                            {
                                for (int a = 0; a < list_group.Count; a++)
                                {
                                    list_group[a].danimation.SetColor(0);
                                }
                            }
                            buildinginfo(false);
                            On_defensemode2_event(false);
                            paste.gameObject.SetActive(false);
                            // setStage reloads the scene from the stored slot, which replaces the
                            // live edits made since the last save.
                            setStage();
                            return true;
                        case "BG":
                            audioMNG.Set_sound(SOUNDINX.CLICK);
                            editBG(true);
                            // BG uses break rather than return, so this tap ends at the final
                            // return false.
                            break;
                        case "save":
                            audioMNG.Set_sound(SOUNDINX.CLICK);
                            // Saving needs check_putitdown to pass and a placed town hall.
                            // Otherwise an error message is shown and edit mode stays open.
                            if (!check_putitdown())
                            {
                                MSG.SetMSG("can't save");
                                return true;
                            }
                            if (gd.MasterArray[0].useInMap == 0)
                            {
                                MSG.SetMSG("can't save");
                                MSG.SetMSG("Set the Town Hall");
                                return true;
                            }
                            bgimg.BGtr.gameObject.SetActive(false);
                            defensemode_event_state = 1;
                            On_defensemode2_event(false);
                            paste.gameObject.SetActive(false);

                            if (group_continue)
                            {
                                for (int a = 0; a < list_group.Count; a++)
                                {
                                    list_group[a].danimation.SetColor(0);
                                }
                            }

                            // The live state is first written to the slot, and that slot is then
                            // packed and passed to the Java-side static method setStageN. The
                            // thread is attached to the Java VM before the call.
                            setSave();
                                AndroidJNI.AttachCurrentThread();
                                jc.CallStatic("setStageN", new object[] {gd.current_map_namenumber, getpack_map(gd.current_map_namenumber)});
                            return true;
                        case "upload":
                            audioMNG.Set_sound(SOUNDINX.CLICK);
                            // A second upload tap is ignored while one is running.
                            if (gd.uploading) { return true; }
                            msup.gameObject.SetActive(true);

                            msup.OnUse(true);
                            return true;
                        case "line":
                            audioMNG.Set_sound(SOUNDINX.BUILDING_SELECTED);
                            bobj = (BUILDING_OBJ) gd.MasterArray[movingIndex];
                            // chek_line gives the objects in a line with the selected building.
                            // Group mode starts only when there is more than one, and every member
                            // gets color 2.
                            list_group = chek_line(bobj);
                            if (list_group.Count > 1)
                            {
                                group = true;
                                group_continue = true;
                                line.gameObject.SetActive(false);
                                for (int a = 0; a < list_group.Count; a++)
                                {

                                    list_group[a].danimation.SetColor(2);
                                }
                            }
                            return true;

                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Leaves the mission screen for replay: the mission view is hidden, the main camera is turned
    /// back on, and ads are switched off.
    /// </summary>
    public void
        mission_to_replay()
    {
        ms.gameObject.SetActive(false);
        mainCam.enabled = true;
        ChangeDisplayMode(DISPLAYMODE.REPLAY);
        admob(false);
    }

    public void
        mission_challenge()
    {
        ms.gameObject.SetActive(false);
        mainCam.enabled = true;
        ChangeDisplayMode(DISPLAYMODE.CHALLENGE_OFFENSE);
    }

    public void
        ms_replay_msON()
    {
       
        sv.Off();
        attackmode_cam.enabled = false;
        mainCam.enabled = false;
        // displayMode is set to REATTACK before ChangeDisplayMode(MISSION) is called, so that call
        // starts from REATTACK rather than from the replay mode.
        displayMode = DISPLAYMODE.REATTACK;

        ChangeDisplayMode(DISPLAYMODE.MISSION);
        ms.gameObject.SetActive(true);
        // The mission screen opens in re-attack form, with ads switched on.
        ms.OnMissionRE();
        admob(true);
    }

    public void 
        mission_page(bool On)
    {
        // Opening the mission page turns off the main camera, and closing it turns the camera back
        // on and returns to READY.
        if (On)
        {
            mainCam.enabled = false;
            ChangeDisplayMode(DISPLAYMODE.MISSION);
            ms.gameObject.SetActive(true);
            ms.OnMission(true);
        }
        else
        {
            ms.gameObject.SetActive(false);
            mainCam.enabled = true;
            ChangeDisplayMode(DISPLAYMODE.READY);
        }

       
    }

    public void 
        editBG(bool On)
    {
        // While the background editor is open the scroll view and defense camera are off, and
        // state 3 marks this sub-mode. Closing it goes back to edit state 2.
        if (On)
        {
            defensemode_event_state = 3;
        sv.gameObject.SetActive(false);
            defensemode_cam.enabled = false;
            bgimg.OnUse(true);
        }
        else
        {
            defensemode_event_state = 2;
            sv.gameObject.SetActive(true);
            defensemode_cam.enabled = true;
            bgimg.OnUse(false);
        }
    }

    /// <summary>
    /// Changes the selected object's level by up, for example +1 or -1. A step that would leave the
    /// allowed range is ignored.
    /// </summary>
    void setLevel(int up)
    {
        audioMNG.Set_sound(SOUNDINX.CLICK);
        leveltouched = true;
        int a;
        int b = gd.MasterArray[movingIndex].lev;
        b += up;

        if (movingIndex == 0)
        {

            // The town hall stays within levels 1 to 11. A new hall level also runs
            // SettingByHall(b), which applies the caps of that level to every other object.
            if (b > 11 || b < 1) { return; }
            gd.MasterArray[0].SetLev(b);
            SettingByHall(b);
        }
        else
        {
            // Other objects are capped by the row for the current hall level, so a level-5 hall
            // uses row 4.
            a = gd.MasterArray[0].lev - 1;
            int bn = get_Bnum_Index(movingIndex);
            // Non-wall groups read their cap from limit_hall at the object's own master index, and
            // walls read theirs from column 1 of limit_wall.
            if (bn < 35)
            { if (b<1||b > limit_hall[a, movingIndex]) return; }
            else
            {
                if (b<1||b > limit_wall[a, 1]) return;
                // When a wall line is selected, every wall in it gets the new level, and the
                // method returns before the single selected object is changed.
                if (group_continue)
                {
                    for (int c = 0; c < list_group.Count; c++)
                    {
                        list_group[c].SetLev(b);
                    }
                    return;
                }
            }
            // A clan castle level change drops its stored units and resets the unit board for the
            // new level.
            if (bn == 26)
            {
                gd.maps_clancastle_unit[gd.current_map_namenumber].Clear();
                unitboard.Renovate_clancastle(b);
            }

            gd.MasterArray[movingIndex].SetLev(b);
        }

    }

    /// <summary>
    /// Fills the ten castle-unit icon slots for the current page. Page 1 shows unit icons 0 to 9,
    /// and page 2 shows icons 10 to 18 with the last slot blank.
    /// </summary>
    void init_cc_screen()
    {
        int a;
        if (cc_page1)
        {
            for( a = 0; a < 10; a++)
            {
                defense_cc_unit[a].material.mainTextureOffset = dbarmanager.GetIconoffset_units(a);
            }

        }
        else
        {
            for (a = 0; a < 9; a++)
            {
                defense_cc_unit[a].material.mainTextureOffset = dbarmanager.GetIconoffset_units(a+10);
            }
            // Page 2 has only nine unit icons, so slot 9 gets the none_for_dbar offset.
            defense_cc_unit[9].material.mainTextureOffset = none_for_dbar;

        }

    }
}
