/*
 * Drives the army screen of the game manager: touch handling in the offense and ready modes, the
 * two ready lists of units and spells (the troop board and the castle board) with their housing
 * caps, and the drag that lays a straight row of walls. In offense mode touches are routed by
 * screen rectangles: a touch inside gd.screen2 switches to the castle board, other touches inside
 * gd.screen1 raycast named buttons, and touches outside gd.screen1 switch back to the troop board.
 * The button handlers share selected_castle_dbar, which chooses the list, and inx_dbar, which
 * chooses the entry; they adjust the gd.number_current_* counts and then refresh the bar through
 * dbarmanager and the panel through renovate_selected_img. setting_challenger_unit_condition fills
 * challenger_unit_level_condition, which GetUnitIndex, offensemode_screen, setLeveltext and
 * crateDbar read in challenge offense mode, so it has to run before those are used there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class gm : MonoBehaviour, iscrollview
{
    /// <summary>
    /// Grows or shrinks one straight row of walls from the anchor cell (auto_wall_x, auto_wall_y)
    /// toward the current touch. One call either lays new walls or removes walls from the end of
    /// list_automaking, never both, and each wall laid or removed moves one unit between the row
    /// and the buildingNumber[35] stock.
    /// </summary>
    void autoMakeWALL()
    {
        // Index 35 is the wall type here; with none left in stock and none laid by this drag there
        // is nothing to drag out or pull back, so the row is not touched.
        if (buildingNumber[35] < 1 && list_automaking.Count < 1)
        {
            return;
        }

        int x = 0;
        int y = 0;
        int Length = 0;
        // Only touch 0 is read; world x becomes the grid x and world z becomes the grid y, both
        // rounded to the nearest cell.
        Vector3 tp = mainCam.ScreenToWorldPoint(Input.GetTouch(0).position);

        // Direction 1 runs toward +y, 2 toward +x, 3 toward -y and 4 toward -x. Length is the
        // number of cells from the anchor to the touch, not counting the anchor. For example,
        // direction 1 with auto_wall_y = 10 and a touch at z = 13.4 rounds to 13, giving Length 3.
        // Any other direction value leaves Length at 0, so no cell is walked.
        switch (autoMakingDirection)
        {
            case 1:
                y = Mathf.RoundToInt(tp.z);

                // A touch on the anchor or behind it ends the call, so the row keeps its current
                // length until the finger moves forward again.
                if (y <= auto_wall_y)
                {
                    return;
                }

                // An endpoint beyond 43 is ignored rather than clamped, so the row cannot be
                // dragged past that coordinate.
                if (y > 43)
                {
                    return;
                }


                Length = y - auto_wall_y;
                x = auto_wall_x;

                break;

            case 2:
                x = Mathf.RoundToInt(tp.x);

                if (x <= auto_wall_x)
                {
                    return;
                }

                if (x > 43)
                {
                    return;
                }


                Length = x - auto_wall_x;
                y = auto_wall_y;

                break;

            case 3:
                y = Mathf.RoundToInt(tp.z);

                if (y >= auto_wall_y)
                {
                    return;
                }

                // The lower bound is 0 for the decreasing directions, which mirrors the upper
                // bound of 43 for the increasing ones.
                if (y < 0)
                {
                    return;
                }

                Length = auto_wall_y - y;
                x = auto_wall_x;

                break;

            case 4:
                x = Mathf.RoundToInt(tp.x);

                if (x >= auto_wall_x)
                {
                    return;
                }

                if (x < 0)
                {
                    return;
                }

                Length = auto_wall_x - x;
                y = auto_wall_y;

                break;
        }



        int i, j, k, l;
        INTVector2 t, b;
        bool first_pass;
        bool colide_detected = false;

        // k counts the cells within the new Length that already hold a wall from this drag; the
        // shrink step uses it to decide how many walls to keep.
        k = 0;

        // Cells are walked from the anchor outward. Cells that already hold one of this drag's
        // walls are counted and skipped, and occupied cells are skipped without stopping the walk,
        // so the row can pass over obstacles and leave gaps. Only an empty stock stops the walk
        // early.
        for (i = 1; i <= Length; i++)
        {

            t = get_automaking_coord(i);
            first_pass = false;

            // This is a linear search of the walls laid so far, compared by the coordinates DB_In
            // returns, so each call costs about Length times the row size.
            for (j = 0; j < list_automaking.Count; j++)
            {
                BUILDING_OBJ _do = list_automaking[j];
                b = _do.DB_In();

                if ((b.x == t.x) && (b.y == t.y))
                {
                    first_pass = true;
                    k++;
                    break;
                }
            }

            if (first_pass)
            {
                continue;
            }


            if (!autowall_ck_emptyplace(t.x, t.y))
            {
                continue;
            }

            if (buildingNumber[35] <= 0)
            {
                break;
            }


            // colide_detected is set only when a wall is laid in this call. The shrink step below
            // runs only when it stays false, which stops a call that grows the row from also
            // trimming it.
            colide_detected = true;
            buildingNumber[35]--;
            // The index returned here is used for both the typed reference (bobj) and the
            // MasterArray entry, so both refer to the same wall object.
            l = get_Mobj_Index_nouse(35);
            bobj = (BUILDING_OBJ)gd.MasterArray[l];
            list_automaking.Add(bobj);
            bobj.tr.gameObject.SetActive(true);

            bobj.DB_Out(t.x, t.y);
            bobj.danimation.SetColor(0);
            gd.MasterArray[l].useInMap = 1;
            // The wall level is read from limit_wall at the row given by MasterArray[0].lev minus
            // one, column 1, so that level must be at least 1 for the row index to be valid.
            gd.MasterArray[l].SetLev(limit_wall[(gd.MasterArray[0].lev - 1), 1]);

        }



        // Shrink step: walls beyond the k that still lie inside the new Length are removed from
        // the tail of the list. For example, with 5 walls laid and a drag back to Length 3 where
        // all 3 cells match, k = 3, so the last 2 walls are removed and the stock goes up by 2.
        if (!colide_detected)
        {
            i = list_automaking.Count - k;

            if (i > 0)
            {
                while (i > 0)
                {
                    i--;
                    j = list_automaking.Count - 1;
                    // The in-map flag set when the wall was laid is cleared before the object
                    // disappears and is dropped from the row.
                    list_automaking[j].useInMap = 0;
                    list_automaking[j].disappear();
                    list_automaking.RemoveAt(j);
                    buildingNumber[35]++;
                }
            }

        }




        // With stock left only the count on the building bar is updated; at zero, or when walls
        // come back to a bar that had dropped them, the whole bar is rebuilt with SetDbar.
        if (buildingNumber[35] > 0 && get_dbarindex_by_b32index(35) >= 0)
        {
            dbarmanager.SetNumber(get_dbarindex_by_b32index(35), buildingNumber[35]);
        }
        else
        {
            SetDbar();
        }
    }

    /// <summary>
    /// Returns the position on the building bar of the entry whose inx equals the given type, or -1
    /// when that type is not listed. autoMakeWALL uses the -1 case to rebuild the whole bar.
    /// </summary>
    int get_dbarindex_by_b32index(int b32_index)
    {
        for (int i = 0; i < gd.list_dedit_subject_buildings.Count; i++)
        {
            if (gd.list_dedit_subject_buildings[i].inx == b32_index)
            {
                return i;
            }
        }


        return -1;
    }
    /// <summary>
    /// Refreshes the selected-unit panel from entry inx_dbar of the active list, the castle list
    /// when selected_castle_dbar is set and the troop list otherwise. An empty list shows dashes,
    /// the empty icon and no mode toggle. A non-empty list needs inx_dbar to be a valid index into
    /// it.
    /// </summary>
    void renovate_selected_img()
    {
        List<dbar_subjects> list;

        if (selected_castle_dbar)
        {
            list = gd.list_ready_subject_units_castle;
        }
        else
        {
            list = gd.list_ready_subject_units;
        }


        if (list.Count < 1)
        {
            tx_unit_level.text = "-";
            tx_unit_number.text = "-";
            unit_seletcion_img.GetComponent<Renderer>().material.mainTextureOffset = none_for_dbar;
            gw_mode.gameObject.SetActive(false);
        }
        else
        {
            dbar_subjects dsb = list[inx_dbar];
            tx_unit_level.text = "" + dsb.Level;
            tx_unit_number.text = "X " + dsb.Number;
            unit_seletcion_img.GetComponent<Renderer>().material.mainTextureOffset
                = dbarmanager.GetIconoffset_units(dsb.inx);

            // Only entry type 35 shows the gw_mode toggle, and SetGWbutton sets its face from the
            // current gd.GW_earth_mode.
            if (dsb.inx == 35)
            {
                gw_mode.gameObject.SetActive(true);
                SetGWbutton();
            }
            else
            {
                gw_mode.gameObject.SetActive(false);
            }
        }

    }
    /// <summary>
    /// On = true makes the troop board active and On = false makes the castle board active. The
    /// active board's scroll camera clears to a solid colour and the other clears depth only. In
    /// challenge offense mode the unit page is redrawn, because which icons are blanked depends on
    /// selected_castle_dbar.
    /// </summary>
    void OnTroopScreen(bool On)
    {
        selected_castle_dbar = !On;

        if (On)
        {
            sv.scCamera.clearFlags = CameraClearFlags.SolidColor;
            cou.scCamera.clearFlags = CameraClearFlags.Depth;
        }
        else
        {
            sv.scCamera.clearFlags = CameraClearFlags.Depth;
            cou.scCamera.clearFlags = CameraClearFlags.SolidColor;
        }

        if (displayMode == DISPLAYMODE.CHALLENGE_OFFENSE)
        {
            offensemode_screen();
        }
    }
    /// <summary>
    /// Maps slot i on the current unit page to a general unit index. Page 0 gives 0..9, page 1
    /// gives 10..18, page 2 gives 23..28, page 3 gives 29..32 and page 4 gives 33..35. A slot past
    /// the page size returns -1; for example, page 2 slot 3 gives 26, while page 3 slot 5 gives -1.
    /// </summary>
    int GetUnitIndex(int i)
    {
        int t_index = -1;

        switch (unit_screen_index)
        {

            case 0://0-9
                t_index = i;
                break;

            case 1://10-22
                if (i >= 9)
                {
                    return -1;
                }
                t_index = i + 10;
                break;

            case 2://23-28
                if (i >= 6)
                {
                    return -1;
                }
                t_index = i + 23;
                break;

            case 3://29-32
                if (i >= 4)
                {
                    return -1;
                }
                t_index = i + 29;
                break;

            case 4://33-35
                // Page 4 has 3 slots, starting at unit 33.
                if (i >= 3)
                {
                    return -1;
                }
                t_index = i + 33;
                break;
        }


        // In challenge offense mode on the troop board, a unit whose allowed level is 0 returns
        // -1, so settingbyscreen1 refuses to add it. The castle board and the other modes apply no
        // such limit.
        if (displayMode == DISPLAYMODE.CHALLENGE_OFFENSE)
        {
            if (!selected_castle_dbar)//not on the building data base board
            {
                if (challenger_unit_level_condition[ms.mb.get_list_indexbyGINX(t_index)] == 0)
                {
                    return -1;
                }

                return t_index;
            }
            else
            {
                return t_index;
            }
        }
        else
        {
            return t_index;
        }
    }

    void SetGWbutton()
    {
        // Picks one of two cells of the button's texture atlas by shifting the texture offset
        // according to gd.GW_earth_mode.
        if (gd.GW_earth_mode)
        {
            gw_mode.material.mainTextureOffset = new Vector2(0.25f, 0.75f);
        }
        else
        {
            gw_mode.material.mainTextureOffset = new Vector2(0f, 0.75f);
        }
    }
    /// <summary>
    /// Decodes the condition bytes of the current mission list into the unit and spell caps and the
    /// per-unit level limits. Bytes 0 and 1 hold the unit cap, byte 2 the spell cap, byte 3 the
    /// castle tier and byte 4 the number of unit and level pairs that follow from byte 5.
    /// </summary>
    void setting_challenger_unit_condition()
    {

        int i;
        byte[] TEMP_ARRAY;


        TEMP_ARRAY = ms.lists[ms.current_using_list_index].condition;
        int u_maxnumber = 0;
        int sp_maxnumber = 0;
        int castle_maxtroop = 0;
        int change_uints_index = 0;



        // The unit cap is big-endian over two bytes; for example, bytes 0x01 and 0x2C give 1 × 256
        // + 44 = 300.
        u_maxnumber = TEMP_ARRAY[0];
        u_maxnumber <<= 8;
        u_maxnumber += TEMP_ARRAY[1];

        sp_maxnumber = TEMP_ARRAY[2];
        castle_maxtroop = TEMP_ARRAY[3];
        change_uints_index = TEMP_ARRAY[4];

        gd.number_max_unit = u_maxnumber;
        gd.number_max_spell = sp_maxnumber;

        // Tiers 0 to 7 set the castle unit cap and castle spell cap from this table. Any other
        // tier value leaves both castle caps as they were.
        switch (castle_maxtroop)
        {
            case 0:
                gd.number_max_unit_castle = 0;
                gd.number_max_spell_castle = 0;
                break;

            case 1:
                gd.number_max_unit_castle = 10;
                gd.number_max_spell_castle = 0;
                break;

            case 2:
                gd.number_max_unit_castle = 15;
                gd.number_max_spell_castle = 0;
                break;

            case 3:
                gd.number_max_unit_castle = 20;
                gd.number_max_spell_castle = 0;
                break;

            case 4:
                gd.number_max_unit_castle = 25;
                gd.number_max_spell_castle = 1;
                break;

            case 5:
                gd.number_max_unit_castle = 30;
                gd.number_max_spell_castle = 1;
                break;

            case 6:
                gd.number_max_unit_castle = 35;
                gd.number_max_spell_castle = 1;
                break;

            case 7:
                gd.number_max_unit_castle = 35;
                gd.number_max_spell_castle = 2;
                break;
        }


        int j;
        int pair_byte, unit_list_index;

        int ea;


        ea = change_uints_index;


        // Every limit is cleared first, so a unit missing from the pairs ends with limit 0, which
        // GetUnitIndex and offensemode_screen treat as not allowed.
        for (i = 0; i < challenger_unit_level_condition.Length; i++)
        {
            challenger_unit_level_condition[i] = 0;
        }

        for (i = 0; i < ea; i++)
        {
            // pair_byte is 2i + 5, so pair 0 sits at bytes 5 and 6 and pair 1 at bytes 7 and 8.
            // Each pair gives a general unit index and then a level.
            pair_byte = i * 1 + i + 5;
            unit_list_index = ms.mb.get_list_indexbyGINX(TEMP_ARRAY[pair_byte]);

            // The level is clamped to the unit's maximum; for example, a requested level 9 for a
            // unit whose maximum is 7 is stored as 7.
            if (TEMP_ARRAY[pair_byte + 1] > unitmamager.unit_max_level[unit_list_index])
            {
                challenger_unit_level_condition[unit_list_index] = unitmamager.unit_max_level[unit_list_index];
            }
            else
            {
                challenger_unit_level_condition[unit_list_index] = TEMP_ARRAY[pair_byte + 1];
            }
        }
    }

    /// <summary>
    /// Paints the ten icon slots for the current page. Slots past the page size get the empty icon,
    /// and in challenge offense mode on the troop board a unit whose limit is 0 also gets the empty
    /// icon. Pages 0 and 1 read the limit at the unit index itself, while pages 2 to 4 read it at
    /// the unit index minus 4.
    /// </summary>
    void offensemode_screen()
    {
        switch (unit_screen_index)
        {
            case 0:
                for (int i = 0; i < 10; i++)
                {
                    if (displayMode == DISPLAYMODE.CHALLENGE_OFFENSE && !selected_castle_dbar)
                    {

                        if (challenger_unit_level_condition[i] == 0)
                        {
                            unitset[i].material.mainTextureOffset = none_for_dbar;
                        }
                        else
                        {

                            unitset[i].material.mainTextureOffset = dbarmanager.GetIconoffset_units(i);
                        }
                    }
                    else
                    {

                        unitset[i].material.mainTextureOffset = dbarmanager.GetIconoffset_units(i);
                    }
                }
                break;
            case 1:
                for (int i = 0; i < 9; i++)
                {

                    int ii = i + 10;

                    if (displayMode == DISPLAYMODE.CHALLENGE_OFFENSE && !selected_castle_dbar)
                    {

                        if (challenger_unit_level_condition[ii] == 0)
                        {
                            unitset[i].material.mainTextureOffset = none_for_dbar;
                        }
                        else
                        {

                            unitset[i].material.mainTextureOffset = dbarmanager.GetIconoffset_units(ii);
                        }

                    }
                    else
                    {
                        unitset[i].material.mainTextureOffset = dbarmanager.GetIconoffset_units(ii);
                    }

                   
                }
                // Page 1 holds only nine units, so the tenth slot is blanked.
                unitset[9].material.mainTextureOffset = none_for_dbar;
                break;

            case 2:
               
                for (int i = 0; i < 6; i++)
                {
                    int ii = i + 23;

                    if (displayMode == DISPLAYMODE.CHALLENGE_OFFENSE && !selected_castle_dbar)
                    {

                        if (challenger_unit_level_condition[ii - 4] == 0)
                        {
                            unitset[i].material.mainTextureOffset = none_for_dbar;
                        }
                        else
                        {
                            unitset[i].material.mainTextureOffset = dbarmanager.GetIconoffset_units(ii);
                        }

                    }
                    else
                    {
                        unitset[i].material.mainTextureOffset = dbarmanager.GetIconoffset_units(ii);
                    }

                   
                }
                for (int i = 6; i < 10; i++)
                {
                    unitset[i].material.mainTextureOffset = none_for_dbar;
                }
                break;
            case 3:
                
                for (int i = 0; i < 4; i++)
                {

                    int ii = i + 29;

                    if (displayMode == DISPLAYMODE.CHALLENGE_OFFENSE && !selected_castle_dbar)
                    {

                        if (challenger_unit_level_condition[ii - 4] == 0)
                        {
                            unitset[i].material.mainTextureOffset = none_for_dbar;
                        }
                        else
                        {
                            unitset[i].material.mainTextureOffset = dbarmanager.GetIconoffset_units(ii);
                        }

                    }
                    else
                    {
                        unitset[i].material.mainTextureOffset = dbarmanager.GetIconoffset_units(ii);
                    }

                    
                }
                for (int i = 4; i < 10; i++)
                {
                    unitset[i].material.mainTextureOffset = none_for_dbar;
                }
                break;

            case 4:
                
                for (int i = 0; i < 3; i++)
                {

                    int ii = i + 33;

                    if (displayMode == DISPLAYMODE.CHALLENGE_OFFENSE && !selected_castle_dbar)
                    {

                        if (challenger_unit_level_condition[ii - 4] == 0)
                        {
                            unitset[i].material.mainTextureOffset = none_for_dbar;
                        }
                        else
                        {
                            unitset[i].material.mainTextureOffset = dbarmanager.GetIconoffset_units(ii);
                        }

                    }
                    else
                    {
                        unitset[i].material.mainTextureOffset = dbarmanager.GetIconoffset_units(ii);
                    }

                    
                }
                for (int i = 3; i < 10; i++)
                {
                    unitset[i].material.mainTextureOffset = none_for_dbar;
                }
                break;
        }
    }

    void offensemode_touchevent()
    {
        if (Input.touchCount > 0)
        {
            //모든 터치가 index 0인 상황입니다 왼쪽 오른쪽 다 터치count가 0입니다.
            //그래서 아래처럼 그냥 터치한 포지션이 왼쪽이나 오른쪽을 포함하는지만 알면 됩니다.

            tochedV2 = (Input.GetTouch(0).position);

            // gd.screen2 is checked only inside gd.screen1. A new touch there switches to the
            // castle board, if it is not already active, and selects its first entry, or clears
            // the selection when that list is empty.
            if (gd.screen1.Contains(tochedV2))
            {

                if (gd.screen2.Contains(tochedV2))
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        if (!selected_castle_dbar)
                        {
                            OnTroopScreen(false);


                            if (gd.list_ready_subject_units_castle.Count < 1)
                            {
                                dbarmanager.relese_none_selected();
                            }
                            else
                            {
                                dbarmanager.selectObj_castle(0);
                            }

                            inx_dbar = 0;
                            renovate_selected_img();
                        }
                    }
                }
                else
                {
                    // Began runs the tapped button once, stores its name in continue_str and sets
                    // a 0.3 s hold delay. The Stationary branch below then repeats the same button
                    // every 0.1 s while the finger stays on it, so holding num_up fires at the
                    // tap, then at about 0.3 s, 0.4 s, 0.5 s and so on.
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        ray = offensemode_cam.ScreenPointToRay(tochedV2);
                        cc_touched_time = Time.time + 0.3f;

                        if (Physics.Raycast(ray, out hit, 50))
                        {
                            continue_str = hit.transform.name;

                            switch (continue_str)
                            {
                                case "challenge":

                                    // Both flags are set before the mode change, so that
                                    // ChangeDisplayMode already sees a challenge attack.
                                    during_challenge = true;
                                    gd.challenge_attack = true;
                                    ChangeDisplayMode(DISPLAYMODE.ATTACK);

                                    break;

                                case "exit2":

                                    audioMNG.Set_sound(SOUNDINX.CLICK);

                                    // From challenge offense mode, exit returns to the mission
                                    // board: it disables the main camera, reactivates the mission
                                    // object and turns off both scroll views. From any other mode
                                    // it returns to READY.
                                    if (displayMode == DISPLAYMODE.CHALLENGE_OFFENSE)
                                    {
                                        mainCam.enabled = false;
                                        ChangeDisplayMode(DISPLAYMODE.MISSION);
                                        ms.gameObject.SetActive(true);
                                        ms.usethis = true;
                                        ms.action_ani = mission.ms_state.board;
                                        sv.Off(); cou.Off();
                                    }
                                    else
                                    {
                                        ChangeDisplayMode(DISPLAYMODE.READY);
                                    }
                                    break;

                                case "left":

                                    audioMNG.Set_sound(SOUNDINX.CLICK);
                                    // The page index wraps within 0..4, so left on page 0 goes to
                                    // page 4.
                                    unit_screen_index--;

                                    if (unit_screen_index < 0)
                                    {
                                        unit_screen_index = 4;
                                    }

                                    offensemode_screen();

                                    break;

                                case "right":
                                    audioMNG.Set_sound(SOUNDINX.CLICK);
                                    unit_screen_index++;

                                    if (unit_screen_index > 4)
                                    {
                                        unit_screen_index = 0;
                                    }

                                    offensemode_screen();

                                    break;

                                case "level_up":
                                    setLeveltext(true);
                                    break;

                                case "level_down":
                                    setLeveltext(false);
                                    break;

                                case "num_up":
                                    setLevelnumber(true);
                                    break;

                                case "num_down":
                                    setLevelnumber(false);
                                    break;

                                case "u_delete":
                                    delete_dbarobject();
                                    break;

                                // Each of u1 to u10 stores its slot number in inx_u before the
                                // add, because settingbyscreen1 reads the slot from that field.
                                case "u1":
                                    inx_u = 0;
                                    settingbyscreen1();
                                    break;

                                case "u2":
                                    inx_u = 1;
                                    settingbyscreen1();
                                    break;

                                case "u3":
                                    inx_u = 2;
                                    settingbyscreen1();
                                    break;

                                case "u4":
                                    inx_u = 3;
                                    settingbyscreen1();
                                    break;

                                case "u5":
                                    inx_u = 4;
                                    settingbyscreen1();
                                    break;

                                case "u6":
                                    inx_u = 5;
                                    settingbyscreen1();
                                    break;

                                case "u7":
                                    inx_u = 6;
                                    settingbyscreen1();
                                    break;

                                case "u8":
                                    inx_u = 7;
                                    settingbyscreen1();
                                    break;

                                case "u9":
                                    inx_u = 8;
                                    settingbyscreen1();
                                    break;

                                case "u10":
                                    inx_u = 9;
                                    settingbyscreen1();
                                    break;

                                case "gwmode":
                                    audioMNG.Set_sound(SOUNDINX.CLICK);
                                    gd.GW_earth_mode = !gd.GW_earth_mode;
                                    SetGWbutton();
                                    break;
                            }
                        }
                    }
                    else if (Input.GetTouch(0).phase == TouchPhase.Stationary)
                    {
                        // The hold repeat covers paging, level, count and slot buttons only.
                        // challenge, exit2, u_delete and gwmode fire once per press.
                        if (cc_touched_time < Time.time)
                        {
                            cc_touched_time = Time.time + 0.1f;
                            ray = offensemode_cam.ScreenPointToRay(tochedV2);

                            if (Physics.Raycast(ray, out hit, 50))
                            {
                                // The repeat runs only while the ray still hits the object pressed
                                // at Began, so sliding onto another button does nothing.
                                if (continue_str == hit.transform.name)
                                {
                                    switch (continue_str)
                                    {
                                        case "left":

                                            unit_screen_index--;

                                            if (unit_screen_index < 0)
                                            {
                                                unit_screen_index = 4;
                                            }

                                            offensemode_screen();

                                            break;

                                        case "right":
                                            unit_screen_index++;

                                            if (unit_screen_index > 4)
                                            {
                                                unit_screen_index = 0;
                                            }

                                            offensemode_screen();

                                            break;

                                        case "level_up":
                                            setLeveltext(true);
                                            break;

                                        case "level_down":
                                            setLeveltext(false);
                                            break;

                                        case "num_up":
                                            setLevelnumber(true);
                                            break;

                                        case "num_down":
                                            setLevelnumber(false);
                                            break;

                                        case "u1":
                                            inx_u = 0;
                                            settingbyscreen1();
                                            break;

                                        case "u2":
                                            inx_u = 1;
                                            settingbyscreen1();
                                            break;

                                        case "u3":
                                            inx_u = 2;
                                            settingbyscreen1();
                                            break;

                                        case "u4":
                                            inx_u = 3;
                                            settingbyscreen1();
                                            break;

                                        case "u5":
                                            inx_u = 4;
                                            settingbyscreen1();
                                            break;

                                        case "u6":
                                            inx_u = 5;
                                            settingbyscreen1();
                                            break;

                                        case "u7":
                                            inx_u = 6;
                                            settingbyscreen1();
                                            break;

                                        case "u8":
                                            inx_u = 7;
                                            settingbyscreen1();
                                            break;

                                        case "u9":
                                            inx_u = 8;
                                            settingbyscreen1();
                                            break;

                                        case "u10":
                                            inx_u = 9;
                                            settingbyscreen1();
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                /////////////////////////////
                //두번째 else
                /////////////////////////////

                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    // A new touch outside gd.screen1 switches back to the troop board, if it is
                    // not already active, with the same reset of the selection to the first entry.
                    if (selected_castle_dbar)
                    {
                        OnTroopScreen(true);

                        if (gd.list_ready_subject_units.Count < 1)
                        {
                            dbarmanager.relese_none_selected();
                        }
                        else
                        {
                            dbarmanager.selectObj(0);
                        }

                        inx_dbar = 0;
                        renovate_selected_img();
                    }
                }
            }
        }
    }

    ///////////////////////
    void reset_dbarobject()
    {
        // Empties both ready lists and rebuilds both bars from them, the castle bar first and then
        // the troop bar.
        gd.list_ready_subject_units_castle.Clear();
        gd.list_ready_subject_units.Clear();


        dbarmanager.SetList(gd.list_ready_subject_units_castle, false, true);
        dbarmanager.SetList(gd.list_ready_subject_units, false, false);
    }

    /// <summary>
    /// Removes the selected entry from the active list and frees its housing. The amount freed is
    /// the per-item housing times the entry's Number; for example, 3 items with housing 5 free 15.
    /// Afterwards the first remaining entry is selected, or inx_dbar becomes -1 when the list is
    /// empty, which renovate_selected_img shows as dashes.
    /// </summary>
    void delete_dbarobject()
    {
        audioMNG.Set_sound(SOUNDINX.DBAR_DELETE);
        List<dbar_subjects> listdsb;
        if (selected_castle_dbar)
        {
            listdsb = gd.list_ready_subject_units_castle;
        }
        else
        {
            listdsb = gd.list_ready_subject_units;
        }

        if (listdsb.Count < 1)
        {
            return;
        }


        dbar_subjects dsb = listdsb[inx_dbar];
        bool is_troop;
        int house_n;

        // Types up to 18 count against the troop totals and all others against the spell totals.
        // GetHouseNumber returns 0 for types 19 to 22 and 33 and above, so deleting those changes
        // no count.
        if (dsb.inx <= 18)
        {
            is_troop = true;
        }
        else
        {
            is_troop = false;
        }

        house_n = GetHouseNumber(dsb.inx);
        house_n *= dsb.Number;

        if (selected_castle_dbar)
        {
            if (is_troop)
            {
                gd.number_current_unit_castle -= house_n;
            }
            else
            {
                gd.number_current_spell_castle -= house_n;
            }
        }
        else
        {
            if (is_troop)
            {
                gd.number_current_unit -= house_n;
            }
            else
            {
                gd.number_current_spell -= house_n;
            }
        }





        listdsb.RemoveAt(inx_dbar);

        if (listdsb.Count > 0)
        {
            inx_dbar = 0;
            if (selected_castle_dbar)
            {
                dbarmanager.selectObj_castle(inx_dbar);
            }
            else
            {
                dbarmanager.selectObj(inx_dbar);
            }
        }
        else
        {
            inx_dbar = -1;
        }

        renovate_selected_img();
        // The bar is rebuilt from the shortened list, and the scroll view width is reset from the
        // bar's objects, before the info text is redrawn.
        dbarmanager.SetList(listdsb, false, selected_castle_dbar);

        if (selected_castle_dbar)
        {
            cou.SetObjectw(dbarmanager.DOBJ_CASTLE);
            tx_castle_info.text = GetText_TroopAndSpell(true);
        }
        else
        {
            sv.SetObjectw(dbarmanager.DOBJ);
            tx_troop_info.text = GetText_TroopAndSpell(false);
        }
    }

    /// <summary>
    /// Adds or removes one item of the selected entry. Going up, the item's housing is added only
    /// if the cap still holds; going down, an entry never drops below 1, so the last item is
    /// removed only by deleting the entry. For example, with 18 of 20 used and housing 3, 21 is
    /// over the cap and the tap is ignored. Types 19 to 22 and 33 and above change nothing except
    /// the info text.
    /// </summary>
    void setLevelnumber(bool up)
    {
        audioMNG.Set_sound(SOUNDINX.CLICK);
        List<dbar_display_objs> dbo;
        List<dbar_subjects> dsb;


        if (selected_castle_dbar)
        {
            dsb = gd.list_ready_subject_units_castle;
            dbo = dbarmanager.dbarObjs_castle;
        }
        else
        {
            dsb = gd.list_ready_subject_units;
            dbo = dbarmanager.dbarObjs;
        }

        if (dsb.Count == 0)
        {
            return;
        }


        dbar_subjects tds = dsb[inx_dbar];
        int genindex = tds.inx;
        int temp_number;
        int how_many_house = GetHouseNumber(genindex);

        if (genindex <= 18)
        {
            if (selected_castle_dbar)
            {
                if (up)
                {
                    temp_number = gd.number_current_unit_castle + unitmamager.unit_info_houseNumber[genindex];

                    if (temp_number > gd.number_max_unit_castle)
                    {
                        return;
                    }
                    else
                    {
                        gd.number_current_unit_castle = temp_number;
                    }


                    tds.Number++;
                }
                else
                {
                    if (tds.Number < 2)
                    {
                        return;
                    }
                    temp_number = gd.number_current_unit_castle - unitmamager.unit_info_houseNumber[genindex];
                    gd.number_current_unit_castle = temp_number;

                    tds.Number--;
                }
            }
            else
            {
                if (up)
                {
                    temp_number = gd.number_current_unit + unitmamager.unit_info_houseNumber[genindex];

                    if (temp_number > gd.number_max_unit)
                    {
                        return;
                    }
                    else
                    {
                        gd.number_current_unit = temp_number;
                    }


                    tds.Number++;
                }
                else
                {
                    if (tds.Number < 2)
                    {
                        return;
                    }
                    temp_number = gd.number_current_unit - unitmamager.unit_info_houseNumber[genindex];
                    gd.number_current_unit = temp_number;

                    tds.Number--;
                }
            }



            // dbar_subjects is a struct, as crateDbar shows by filling one without new, so the
            // changed copy must be written back into the list or the change is lost.
            dsb[inx_dbar] = tds;
            dbo[inx_dbar].SetNumber(tds.Number);
            tx_unit_number.text = "X " + tds.Number;
        }
        else if ((genindex >= 23) && (genindex <= 32))//spell
        {
            int how_may_house_per;

            // Spell housing: types 29 to 32 take 1, type 28 takes 4 and types 23 to 27 take 2, the
            // same values GetHouseNumber returns.
            if (genindex >= 29)
            {
                how_may_house_per = 1;
            }
            else if (genindex == 28)
            {
                how_may_house_per = 4;
            }
            else
            {
                how_may_house_per = 2;
            }

            if (selected_castle_dbar)
            {
                if (up)
                {
                    temp_number = gd.number_current_spell_castle + how_may_house_per;

                    if (temp_number > gd.number_max_spell_castle)
                    {
                        return;
                    }
                    else
                    {
                        gd.number_current_spell_castle = temp_number;
                    }


                    tds.Number++;
                }
                else
                {
                    if (tds.Number < 2)
                    {
                        return;
                    }
                    temp_number = gd.number_current_spell_castle - how_may_house_per;
                    gd.number_current_spell_castle = temp_number;

                    tds.Number--;
                }
            }
            else
            {
                if (up)
                {
                    temp_number = gd.number_current_spell + how_may_house_per;

                    if (temp_number > gd.number_max_spell)
                    {
                        return;
                    }
                    else
                    {
                        gd.number_current_spell = temp_number;
                    }


                    tds.Number++;
                }
                else
                {
                    if (tds.Number < 2)
                    {
                        return;
                    }
                    temp_number = gd.number_current_spell - how_may_house_per;
                    gd.number_current_spell = temp_number;

                    tds.Number--;
                }
            }



            dsb[inx_dbar] = tds;
            dbo[inx_dbar].SetNumber(tds.Number);
            tx_unit_number.text = "X " + tds.Number;
        }

        if (selected_castle_dbar)
        {
            tx_castle_info.text = GetText_TroopAndSpell(true);
        }
        else
        {
            tx_troop_info.text = GetText_TroopAndSpell(false);
        }
    }

    /// <summary>
    /// Steps the selected entry's level by one. In challenge offense mode on the troop board the
    /// mission limit applies first; the unit manager then decides whether the new level is allowed.
    /// On success the stored entry, the bar label and the panel are all updated; a refused step up
    /// shows a limit message, while a refused step down is silent.
    /// </summary>
    void setLeveltext(bool up)
    {
        audioMNG.Set_sound(SOUNDINX.CLICK);
        List<dbar_display_objs> dbo;
        List<dbar_subjects> dsb;


        if (selected_castle_dbar)
        {
            dsb = gd.list_ready_subject_units_castle;
            dbo = dbarmanager.dbarObjs_castle;
        }
        else
        {
            dsb = gd.list_ready_subject_units;
            dbo = dbarmanager.dbarObjs;
        }

        if (dsb.Count == 0)
        {
            return;
        }



        // tds is a copy of the struct, so the level change takes effect only through the
        // write-back below.
        dbar_subjects tds = dsb[inx_dbar];


        int set_level = 0;

        if (up)
        {
            set_level = tds.Level + 1;
        }
        else
        {
            set_level = tds.Level - 1;
        }



        if (displayMode == DISPLAYMODE.CHALLENGE_OFFENSE && !selected_castle_dbar)//춧전설정일때 레벨 변경조절
        {
            int pm_list_index = ms.mb.get_list_indexbyGINX(tds.inx);
            int pmax_Lvel = challenger_unit_level_condition[pm_list_index];
            // For example, with limit 5 and level 5, a step up to 6 is refused with a message,
            // while a step down to 4 passes this check.
            if (pmax_Lvel < set_level)
            {
                if (up)
                {
                    MSG.SetMSG(ms.msup.unitname[pm_list_index] + " limit level " + tds.Level);
                }
                return;
            }
        }




        if (unitmamager.possible_level_update((GEN_INX)tds.inx, set_level))//true
        {
            tds.Level = set_level;
            dsb[inx_dbar] = tds;
            dbo[inx_dbar].TM_level.text = "" + set_level;
            tx_unit_level.text = "" + set_level;
        }
        else
        {
            if (up)
            {
                MSG.SetMSG(ms.msup.unitname[ms.mb.get_list_indexbyGINX(tds.inx)] + " limit level " + tds.Level);
            }
        }
    }

    //////////////////////////////
    ////// safe code 
    ////// 듀얼보기모드에선 유닛 선택 스크린먼저 클릭하고 진행을 해야한다.
    //////////////////////////////
    public int GetHouseNumber(int ginx)
    {
        // Housing per item: troops 0 to 18 come from the unit table, spells 23 to 32 use fixed
        // sizes, and every other type returns 0, so adding or removing such a type never changes a
        // count.
        if (ginx <= 18)
        {
            return unitmamager.unit_info_houseNumber[ginx];
        }
        else if ((ginx >= 23) && (ginx <= 32))
        {
            if (ginx >= 29)
            {
                return 1;
            }
            else if (ginx == 28)
            {
                return 4;
            }
            else
            {
                return 2;
            }
        }

        return 0;
    }

    /// <summary>
    /// Adds one unit for the tapped slot to the active list. The cap is checked and the housing is
    /// reserved in the gd counts before the list is touched, so a failed cap check leaves
    /// everything unchanged. The list then either gets a new sorted entry or has the existing
    /// entry's Number raised by one.
    /// </summary>
    void settingbyscreen1()
    {
        audioMNG.Set_sound(SOUNDINX.SCREN1_SELECT);
        int ginx = GetUnitIndex(inx_u);

        if (ginx == -1)
        {
            return;
        }

        int increase_number;
        int temp_number = 0;
        List<dbar_subjects> lbdsb;
        bool isSpell = false;
        int inb_dbar_index;


        increase_number = GetHouseNumber(ginx);

        // Only types 23 to 32 count as spells here. Types 33 and above take the unit branch with
        // housing 0, so they pass any unit cap.
        if ((ginx >= 23) && (ginx <= 32))
        {
            isSpell = true;
        }





        if (selected_castle_dbar)//성스캔
        {
            // The castle board never takes types 33 and above.
            if (ginx >= 33)
            {
                return;
            }


            if (isSpell)
            {
                temp_number = gd.number_current_spell_castle + increase_number;

                if (temp_number > gd.number_max_spell_castle)
                {
                    return;
                }
                else
                {
                    gd.number_current_spell_castle = temp_number;
                }
            }
            else
            {
                temp_number = gd.number_current_unit_castle + increase_number;

                if (temp_number > gd.number_max_unit_castle)//성 군대수 제한
                {
                    return;
                }
                else
                {
                    gd.number_current_unit_castle = temp_number;
                }
            }


            lbdsb = gd.list_ready_subject_units_castle;
        }
        else//도감스캔
        {
            if (isSpell)
            {
                temp_number = gd.number_current_spell + increase_number;

                if (temp_number > gd.number_max_spell)
                {
                    return;
                }
                else
                {
                    gd.number_current_spell = temp_number;
                }
            }
            else
            {
                temp_number = gd.number_current_unit + increase_number;

                if (temp_number > gd.number_max_unit)
                {
                    return;
                }
                else
                {
                    gd.number_current_unit = temp_number;
                }
            }

            lbdsb = gd.list_ready_subject_units;
        }



        // Both branches create a missing entry through crateDbar; only a non-empty list is
        // searched for an existing entry of the same type.
        if (lbdsb.Count > 0)//무언가있으면
        {
            inb_dbar_index = find_obj(ginx);

            if (inb_dbar_index == -1)//못찾음
            {
                inb_dbar_index = crateDbar(ginx);//생성해서 이인덱스줌
                inx_dbar = inb_dbar_index;//로직을 위한 인덱스설정 sel정할때 사용함 밑에 rsimgrenovate()
            }
            else
            {
                // A type 33 or above that is already listed is not raised. Its housing is 0, so
                // returning here after the reservation leaves the counts unchanged, and the troop
                // board keeps at most one item of each such type.
                if (ginx >= 33)
                {
                    return;
                }


                //찾았음 이미 만들어진상태니 숫자만 조절해줘야됨
                inx_dbar = inb_dbar_index;
                dbar_subjects dsb = lbdsb[inx_dbar];
                dsb.Number++;
                lbdsb[inx_dbar] = dsb;

                if (selected_castle_dbar)//성스캔
                {
                    dbarmanager.selectObj_castle(inb_dbar_index);
                    dbarmanager.SetNumber_castle(inb_dbar_index, dsb.Number);
                }
                else
                {
                    dbarmanager.selectObj(inb_dbar_index);
                    dbarmanager.SetNumber(inb_dbar_index, dsb.Number);
                }
            }

            renovate_selected_img();
        }
        else//비어있으면 바로만들기 정렬을위하
        {
            inx_dbar = crateDbar(ginx);
            renovate_selected_img();
        }


        if (selected_castle_dbar)
        {
            tx_castle_info.text = GetText_TroopAndSpell(true);
        }
        else
        {
            tx_troop_info.text = GetText_TroopAndSpell(false);
        }
    }
    /// <summary>
    /// Returns the position of the first entry with the given type in the active list, or -1 when
    /// that type is not listed.
    /// </summary>
    int find_obj(int ginx)
    {
        List<dbar_subjects> dsb;

        if (selected_castle_dbar)
        {
            dsb = gd.list_ready_subject_units_castle;
        }
        else
        {
            dsb = gd.list_ready_subject_units;
        }


        for (int i = 0; i < dsb.Count; i++)
        {
            if (dsb[i].inx == ginx)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Creates an entry with Number 1 and inserts it so that the list stays sorted by type in
    /// ascending order, then rebuilds the bar, resets the scroll width and selects the new entry.
    /// For example, types [3, 10, 25] with 12 inserted give position 2 and the list [3, 10, 12,
    /// 25]. Housing counts are left to the caller, and the return value is the insert position.
    /// </summary>
    int crateDbar(int genindex)
    {
        List<dbar_subjects> dsb;

        if (selected_castle_dbar)
        {
            dsb = gd.list_ready_subject_units_castle;
        }
        else
        {
            dsb = gd.list_ready_subject_units;
        }


        dbar_subjects da;
        da.inx = genindex;
        da.Number = 1;
        da.Level = 0;

        // In challenge offense mode on the troop board the new entry starts at the mission's level
        // limit; everywhere else it starts at the unit's maximum level.
        if (displayMode == DISPLAYMODE.CHALLENGE_OFFENSE && !selected_castle_dbar)
        {

            da.Level = challenger_unit_level_condition[ms.mb.get_list_indexbyGINX(da.inx)];
        }
        else
        {

            da.Level = unitmamager.getMaxLevel((GEN_INX)da.inx);
        }

        int index_for_sorting = dsb.Count;

        for (int i = 0; i < dsb.Count; i++)
        {
            if (dsb[i].inx > genindex)
            {
                index_for_sorting = i;
                break;
            }
        }

        dsb.Insert(index_for_sorting, da);




        if (selected_castle_dbar)
        {
            dbarmanager.SetList(dsb, false, true);
            cou.SetObjectw(dbarmanager.DOBJ_CASTLE);
            dbarmanager.selectObj_castle(index_for_sorting);
        }
        else
        {
            dbarmanager.SetList(dsb, false, false);
            sv.SetObjectw(dbarmanager.DOBJ);
            dbarmanager.selectObj(index_for_sorting);
        }


        return index_for_sorting;
    }

    /// <summary>
    /// Handles touches in ready mode. With the option view open, a new touch first raycasts the
    /// menu camera for tagged buttons; then one finger pans or selects and more than one finger
    /// zooms. With the view closed, only touches inside gd.screen1 but outside gd.screen2 reach the
    /// map.
    /// </summary>
    void readymode_touchevent()
    {
        if (Input.touchCount > 0)
        {

            tochedV2 = (Input.GetTouch(0).position);

            if (view)//점프기능이 없어 불편해서 넣음 옵션창으로 고정
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    // tslip and sdistance are reset at the start of every touch, before any button
                    // is checked.
                    tslip = false;
                    sdistance = Vector3.zero;

                    ray = menu_view_cam.ScreenPointToRay(tochedV2);
                    if (Physics.Raycast(ray, out hit, 50))
                    {
                        switch (hit.transform.tag)
                        {
                            // Closing the view returns at once, so this touch is not also handled
                            // as a map move.
                            case "view":

                                audioMNG.Set_sound(SOUNDINX.CLICK);
                                buildinginfo(false);
                                view = false;
                                view_option();

                                return;

                            case "royal"://royalmode

                                audioMNG.Set_sound(SOUNDINX.CLICK);
                                // The defence objects are set before LoadScene, and royalmode is
                                // set after it; Unity's LoadScene finishes loading on a later
                                // frame, so the lines after it still run.
                                SetDefenseObj();
                                SceneManager.LoadScene(1);
                                royalmode = true;

                                break;
                            case "coc":
                                audioMNG.Set_sound(SOUNDINX.CLICK);
                                coc.SetActive(false);
                                royal.SetActive(false);
                                Obutton.SetActive(true);

                                // The current thread is attached to the Java VM before the static
                                // Java call through AndroidJNI.
                                AndroidJNI.AttachCurrentThread();
                                jc.CallStatic("initadmob");
                                break;
                        }
                    }
                }


                if (Input.touchCount == 1)
                {
                    if ((Input.GetTouch(0).phase == TouchPhase.Stationary) || (Input.GetTouch(0).phase == TouchPhase.Began))
                    {
                        // The world point is stored only on Began or Stationary frames, so while
                        // the finger moves it keeps the point from the last still frame.
                        before_touched = mainCam.ScreenToWorldPoint(tochedV2);
                    }

                    MoveOrSelected();
                }
                else
                {
                    Extension();
                }
            }
            else
            {
                if (gd.screen1.Contains(tochedV2))
                {
                    if (Input.touchCount == 1)
                    {
                        // In ready mode a touch inside gd.screen2 does nothing.
                        if (gd.screen2.Contains(tochedV2))
                        {
                        }
                        else
                        {
                            if ((Input.GetTouch(0).phase == TouchPhase.Stationary) || (Input.GetTouch(0).phase == TouchPhase.Began))
                            {
                                before_touched = mainCam.ScreenToWorldPoint(tochedV2);
                            }

                            // A touch on the menu closes the building info instead of moving the
                            // map or selecting on it.
                            if (ckmenuTouch())
                            {
                                buildinginfo(false);
                            }
                            else
                            {
                                MoveOrSelected();
                            }
                        }
                    }
                    else
                    {
                        Extension();
                    }
                }
            }
        }
    }

    //////////////////////
    //done
    //////////////////////
    public void check_optionsky()
    {
        // Builds the sky option panel the first time it is shown, guarded by made_option_sky, and
        // hides the ground panel, so that at most one of the two panels is shown at once.
        if (show_option_sky)
        {
            if (!made_option_sky)
            {
                optionsky();
                made_option_sky = true;
            }

            if (show_option_ground)
            {
                show_option_ground = false;
                Option_ground.gameObject.SetActive(false);
            }

            Option_sky.gameObject.SetActive(true);
        }
        else
        {
            Option_sky.gameObject.SetActive(false);
        }
    }

    public void check_optionground()
    {
        // Mirror of check_optionsky: builds the ground panel once and hides the sky panel when the
        // ground panel is shown.
        if (show_option_ground)
        {
            if (!made_option_ground)
            {
                optionground();
                made_option_ground = true;
            }

            if (show_option_sky)
            {
                show_option_sky = false;
                Option_sky.gameObject.SetActive(false);
            }

            Option_ground.gameObject.SetActive(true);
        }
        else
        {
            Option_ground.gameObject.SetActive(false);
        }
    }

    public void sub_Set_LM(OBJs building)
    {
        // Takes a level marker from GetTMESH, places it 2 units high and offset by -0.7 on x and z
        // from the building, writes the building's level on it and then parents it to the
        // building. Unity keeps the world position when the parent is set, so the offset holds and
        // the marker follows the building afterwards.
        levmark lm = GetTMESH();
        tempv3_possible = building.tr.position;
        tempv3_possible.y = 2;
        tempv3_possible.x -= 0.7f;
        tempv3_possible.z -= 0.7f;

        lm.tr.position = tempv3_possible;
        lm.SetText("" + building.lev);
        lm.transform.parent = building.tr;
    }
}
