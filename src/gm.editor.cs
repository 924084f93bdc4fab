using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// gm's war-base editor: laying a stored base, the building bar, placing and moving objects.
/// </summary>
public partial class gm : MonoBehaviour, iscrollview
{
    // the editor's buttons for the selected object
    public Transform up;
    public Transform down;
    public Transform mode;
    public Transform castle;

    /// <summary>
    /// Where the selected object sits relative to the finger while it is dragged.
    /// </summary>
    Vector3 grab;

    /// <summary>
    /// State 1 browses the bases and state 2 edits one; the map takes the touches above the bar
    /// and, while something is dragged out of the bar, the whole drag. State 3 is the background
    /// picture's, state 5 the upload board's.
    /// </summary>
    void defensemode_touchevent()
    {
        switch (defensemode_event_state)
        {
            case 1:
            case 2:
                if (Input.touchCount > 0)
                {
                    tochedV2 = Input.GetTouch(0).position;
                    if (gd.screen1.Contains(tochedV2) || to_dbar)
                    {
                        if (Input.touchCount == 1)
                        {
                            if ((Input.GetTouch(0).phase == TouchPhase.Stationary) || (Input.GetTouch(0).phase == TouchPhase.Began))
                            {
                                before_touched = mainCam.ScreenToWorldPoint(tochedV2);
                            }

                            if (ck_de1_Touch() || ck_de2_Touch())
                            {
                                edit_buttons();
                            }
                            else
                            {
                                MoveOrSelected();
                            }
                        }
                        else
                        {
                            Extension();
                        }
                    }
                }
                break;
            case 3:
                bgimg.mUpdate();
                break;
        }
    }

    /// <summary>
    /// The level and mode buttons of the selected object and the clan-castle troop chooser.
    /// </summary>
    bool ck_de2_Touch()
    {
        switch (touched_button(defensemode_cam))
        {
            case "up":
                level_button(1);
                return true;
            case "down":
                level_button(-1);
                return true;
            case "mode":
                audioMNG.Set_sound(SOUNDINX.CLICK);
                switch_mode();
                return true;
            case "castle":
                audioMNG.Set_sound(SOUNDINX.CLICK);
                setCC(movingIndex);
                cc_page1 = true;
                init_cc_screen();
                defense_unit_screen.gameObject.SetActive(true);
                unitboard.Renovate_clancastle(gd.MasterArray[gd.cc_binx].lev);
                return true;
            case "c1":
            case "c2":
            case "c3":
            case "c4":
            case "c5":
            case "c6":
            case "c7":
            case "c8":
            case "c9":
            case "c10":
                add_cc_unit(int.Parse(hit.transform.name.Substring(1)) - 1);
                return true;
            case "c_page":
                audioMNG.Set_sound(SOUNDINX.CLICK);
                cc_page1 = !cc_page1;
                init_cc_screen();
                return true;
            case "c_del":
                audioMNG.Set_sound(SOUNDINX.DBAR_DELETE);
                List<dbar_subjects> cc = gd.maps_clancastle_unit[gd.current_map_namenumber];
                if (cc.Count > 0)
                {
                    dbar_subjects last = cc[cc.Count - 1];
                    last.Number--;
                    if (last.Number < 1)
                    {
                        cc.RemoveAt(cc.Count - 1);
                    }
                    else
                    {
                        cc[cc.Count - 1] = last;
                    }
                    unitboard.Renovate_clancastle(gd.MasterArray[gd.cc_binx].lev);
                }
                return true;
            case "c_close":
                audioMNG.Set_sound(SOUNDINX.CLICK);
                defense_unit_screen.gameObject.SetActive(false);
                return true;
        }
        return false;
    }

    /// <summary>
    /// Adds one troop of chooser slot `slot` (page 1: units 0..9, page 2: units 10..18) to the
    /// castle of this base, while the castle's capacity takes its housing.
    /// </summary>
    void add_cc_unit(int slot)
    {
        int ginx = cc_page1 ? slot : slot + 10;
        if (ginx > 18)
        {
            return;
        }
        List<dbar_subjects> cc = gd.maps_clancastle_unit[gd.current_map_namenumber];
        int lev = gd.MasterArray[gd.cc_binx].lev;
        int used = 0;
        int found = -1;
        for (int i = 0; i < cc.Count; i++)
        {
            used += cc[i].Number * GetHouseNumber(cc[i].inx);
            if (cc[i].inx == ginx)
            {
                found = i;
            }
        }
        if (used + GetHouseNumber(ginx) > unitboard.GetCapacity(lev))
        {
            return;
        }
        audioMNG.Set_sound(SOUNDINX.SCREN1_SELECT);
        dbar_subjects d;
        if (found < 0)
        {
            d.inx = ginx;
            d.Level = unitmamager.getMaxLevel((GEN_INX)ginx);
            d.Number = 1;
            cc.Add(d);
        }
        else
        {
            d = cc[found];
            d.Number++;
            cc[found] = d;
        }
        unitboard.Renovate_clancastle(lev);
    }

    /// <summary>
    /// A level change keeps the "twotwo" mode, which SetLev takes from levels above 100.
    /// </summary>
    void level_button(int up)
    {
        OBJs o = gd.MasterArray[movingIndex];
        bool two = is_twotwo(movingIndex) && get_twotwo(o);
        setLevel(up);
        if (two)
        {
            set_twotwo(o, true);
        }
    }

    /// <summary>
    /// The first mortar, cannon and archer tower can fire in the "twotwo" mode.
    /// </summary>
    bool is_twotwo(int inx)
    {
        return inx == building_round_inx[1, 0] || inx == building_round_inx[3, 0] || inx == building_round_inx[4, 0];
    }

    bool get_twotwo(OBJs o)
    {
        return o is mortar ? ((mortar)o).twotwo : ((cannon)o).twotwo;
    }

    void set_twotwo(OBJs o, bool On)
    {
        if (o is mortar) ((mortar)o).setTwoTwo(On);
        else ((cannon)o).setTwoTwo(On);
    }

    bool has_mode(int inx)
    {
        OBJs o = gd.MasterArray[inx];
        return is_twotwo(inx) || o is xbow || o is airsweeper || o is skeletontrap || o is infernotower;
    }

    /// <summary>
    /// The selected building's next mode: twotwo on/off, xbow and skeleton trap ground/air,
    /// inferno single/multi, the air sweeper's next direction.
    /// </summary>
    void switch_mode()
    {
        OBJs o = gd.MasterArray[movingIndex];
        if (is_twotwo(movingIndex))
        {
            set_twotwo(o, !get_twotwo(o));
        }
        else if (o is xbow)
        {
            ((xbow)o).SetAttack_Mode_Earth(!((xbow)o).attack_mode_earth);
        }
        else if (o is skeletontrap)
        {
            ((skeletontrap)o).SetAttack_Mode_Earth(!((skeletontrap)o).earthMode);
        }
        else if (o is infernotower)
        {
            ((infernotower)o).SetSingleMode(!((infernotower)o).singlemode);
        }
        else if (o is airsweeper)
        {
            airsweeper s = (airsweeper)o;
            s.SetAngle((WALLDIRECT)((int)s.sweeper_direction % 8 + 1));
        }
        buildinginfo(true);
    }

    /// <summary>
    /// Shows the editor's buttons for what is selected: "delete", "up" and "down" for anything,
    /// "line" for a wall not yet in a line group, "castle" for the clan castle and "mode" for a
    /// building that has one.
    /// </summary>
    void edit_buttons()
    {
        bool On = defensemode_event_state == 2 && movingbuilding != 0;
        int bn = On ? get_Bnum_Index(movingIndex) : -1;
        delete.gameObject.SetActive(On);
        up.gameObject.SetActive(On);
        down.gameObject.SetActive(On);
        line.gameObject.SetActive(bn == 35 && !group_continue);
        castle.gameObject.SetActive(bn == 26);
        mode.gameObject.SetActive(On && has_mode(movingIndex));
    }

    /// <summary>
    /// An empty base: nothing placed.
    /// </summary>
    void SetDefenseObj()
    {
        clear_environment();
        for (int a = 0; a < gmdata.allobjectNumber; a++)
        {
            gd.MasterArray[a].useInMap = 0;
            gd.MasterArray[a].alive = false;
            gd.MasterArray[a].disappear();
        }
        gd.maps_clancastle_unit[gd.current_map_namenumber].Clear();
        unitboard.Renovate_clancastle(gd.MasterArray[gd.cc_binx].lev);
    }

    void SetDefenseObj(int nameinx)
    {
        sub_SetDefenseObj(gd.maps[nameinx], gd.maps_addtion[nameinx]);
        unitboard.Renovate_clancastle(gd.MasterArray[gd.cc_binx].lev);
    }

    /// <summary>
    /// Lays a stored base onto the MasterArray objects and registers what is placed: buildings in
    /// list_building and ck_building, walls in walls and ck_wall, traps in list_trap.
    /// </summary>
    public void sub_SetDefenseObj(Info_update[] ius, addtion_Info addi)
    {
        clear_environment();
        for (int a = 0; a < gmdata.allobjectNumber; a++)
        {
            OBJs obj = gd.MasterArray[a];
            obj.SetInfo(ius[a]);
            obj.movingObject = false;
            if (obj.useInMap == 0)
            {
                obj.disappear();
                continue;
            }
            obj.tr.gameObject.SetActive(true);
            if (obj is building)
            {
                gd.list_building.Add((building)obj);
                obj.set_wall();
            }
            else if (obj is wall)
            {
                wall w = (wall)obj;
                gd.walls.Add(w);
                gd.ck_wall[w.x, w.y] = w;
            }
            else if (obj is trap)
            {
                gd.list_trap.Add((trap)obj);
            }
        }
        ((mortar)gd.MasterArray[building_round_inx[1, 0]]).setTwoTwo(((mortar)gd.MasterArray[building_round_inx[1, 0]]).twotwo);
        ((cannon)gd.MasterArray[building_round_inx[3, 0]]).setTwoTwo(((cannon)gd.MasterArray[building_round_inx[3, 0]]).twotwo);
        ((archertower)gd.MasterArray[building_round_inx[4, 0]]).setTwoTwo(((archertower)gd.MasterArray[building_round_inx[4, 0]]).twotwo);
        bool[] xbow_ground = { addi.xbow1_ground, addi.xbow2_ground, addi.xbow3_ground, addi.xbow4_ground };
        for (int i = 0; i < xbow_ground.Length; i++)
        {
            ((xbow)gd.MasterArray[gd.xbow_ginx_start + i]).SetAttack_Mode_Earth(xbow_ground[i]);
        }
        ((airsweeper)gd.MasterArray[gd.sw_ginx_start]).SetAngle(addi.sw1);
        ((airsweeper)gd.MasterArray[gd.sw_ginx_start + 1]).SetAngle(addi.sw2);
        bool[] st_ground = { addi.st1_ground, addi.st2_ground, addi.st3_ground };
        for (int i = 0; i < st_ground.Length; i++)
        {
            ((skeletontrap)gd.MasterArray[gd.st_ginx_start + i]).SetAttack_Mode_Earth(st_ground[i]);
        }
        ((infernotower)gd.MasterArray[gd.inf_ginx_start]).SetSingleMode(addi.inferno1_single);
        ((infernotower)gd.MasterArray[gd.inf_ginx_start + 1]).SetSingleMode(addi.inferno2_single);
    }

    void clear_environment()
    {
        gd.list_building.Clear();
        gd.walls.Clear();
        gd.list_trap.Clear();
        gd.gwalls.Clear();
        System.Array.Clear(gd.ck_wall, 0, gd.ck_wall.Length);
        System.Array.Clear(gd.ck_building, 0, gd.ck_building.Length);
    }

    /// <summary>
    /// A touch on the map while editing a base. A drag that begins on a placed object selects it
    /// and moves it (a line group moves whole); one that begins on the selected wall lays a row of
    /// walls toward the finger; one on open ground pans the map, and a tap there drops the
    /// selection. Something picked on the bar comes out under the finger once it leaves the bar.
    /// </summary>
    void edit_touch()
    {
        TouchPhase phase = Input.GetTouch(0).phase;
        if (to_dbar && movingbuilding != 1)
        {
            if (phase == TouchPhase.Ended)
            {
                to_dbar = false;
            }
            else if (gd.screen1.Contains(tochedV2))
            {
                take_from_bar(inx_dbar, mainCam.ScreenToWorldPoint(tochedV2));
                grab = Vector3.zero;
                movingbuilding = 1;
            }
            return;
        }
        if (phase == TouchPhase.Began)
        {
            tslip = false;
            sdistance = Vector3.zero;
            genTiming = 1;
            int inx = placed_under_finger();
            if (inx < 0)
            {
                return;
            }
            genTiming = 0;
            BUILDING_OBJ b = (BUILDING_OBJ)gd.MasterArray[inx];
            if (inx == movingIndex && movingbuilding == 2 && !group_continue && get_Bnum_Index(inx) == 35)
            {
                INTVector2 c = b.DB_In();
                auto_wall_x = c.x;
                auto_wall_y = c.y;
                autoMakingDirection = -1;
                list_automaking.Clear();
                return;
            }
            if (!(group_continue && list_group.Contains(b)))
            {
                edit_select(inx);
            }
            movingbuilding = 1;
            grab = gd.MasterArray[movingIndex].tr.position - before_touched;
        }
        else if (phase == TouchPhase.Moved)
        {
            if (movingbuilding == 1)
            {
                drag_selection(mainCam.ScreenToWorldPoint(tochedV2) + grab);
            }
            else if (autoMakingDirection != 0)
            {
                auto_row();
            }
            else if (Vector3.Distance(Vector3.zero, Input.GetTouch(0).deltaPosition) >= 1f)
            {
                genTiming = 0;
                move_camera();
            }
        }
        else if (phase == TouchPhase.Ended)
        {
            if (movingbuilding == 1)
            {
                movingbuilding = 2;
                to_dbar = false;
            }
            else if (autoMakingDirection != 0)
            {
                autoMakingDirection = 0;
                for (int i = 0; i < list_automaking.Count; i++)
                {
                    list_automaking[i].movingObject = false;
                }
                if (list_automaking.Count > 0)
                {
                    edit_select(list_automaking[list_automaking.Count - 1].master_Index);
                }
                list_automaking.Clear();
            }
            else if (genTiming == 1)
            {
                edit_release();
            }
            else
            {
                fling_camera();
            }
            genTiming = 0;
        }
    }

    /// <summary>
    /// The placed object under the finger, or -1.
    /// </summary>
    int placed_under_finger()
    {
        ray = mainCam.ScreenPointToRay(tochedV2);
        int inx;
        if (!Physics.Raycast(ray, out hit, 50f) || !int.TryParse(hit.transform.name, out inx)
            || inx < 0 || inx >= gmdata.allobjectNumber || gd.MasterArray[inx].useInMap == 0)
        {
            return -1;
        }
        return inx;
    }

    /// <summary>
    /// Selects a placed object: its info, the move mark and the buttons for it. An object that is
    /// not put down stays red.
    /// </summary>
    void edit_select(int inx)
    {
        edit_release();
        BUILDING_OBJ b = (BUILDING_OBJ)gd.MasterArray[inx];
        movingIndex = inx;
        movingbuilding = 2;
        selectedName = inx.ToString();
        buildinginfo(true);
        if (b.movingObject)
        {
            b.danimation.SetColor(1);
        }
        if (inx == gd.cc_binx)
        {
            unitboard.Renovate_clancastle(b.lev);
        }
        gd.mmark.gameObject.SetActive(true);
        gd.mmark.move(b.tr.position);
        gd.mmark.emm.gameObject.SetActive(get_Bnum_Index(inx) == 35);
        edit_buttons();
    }

    void edit_release()
    {
        if (group_continue)
        {
            for (int a = 0; a < list_group.Count; a++)
            {
                list_group[a].danimation.SetColor(0);
            }
            group = false;
            group_continue = false;
        }
        buildinginfo(false);
        if (selectedName != null && gd.MasterArray[int.Parse(selectedName)].movingObject)
        {
            ((BUILDING_OBJ)gd.MasterArray[int.Parse(selectedName)]).danimation.SetColor(1);
        }
        selectedName = null;
        movingbuilding = 0;
        gd.mmark.gameObject.SetActive(false);
        edit_buttons();
    }

    /// <summary>
    /// Moves the selection (or its line group) so that the selected object's centre comes under
    /// `pos`, cell by cell within the grid; a place where a footprint meets another placed object
    /// is refused and the selection stays where it was. A move puts the objects down (DB_Out).
    /// </summary>
    void drag_selection(Vector3 pos)
    {
        BUILDING_OBJ b = (BUILDING_OBJ)gd.MasterArray[movingIndex];
        List<BUILDING_OBJ> objs = group_continue ? list_group : new List<BUILDING_OBJ> { b };
        int box = b.getboxLength();
        INTVector2 from = b.DB_In();
        int dx = grid_corner(pos.x, box) - from.x;
        int dy = grid_corner(pos.z, box) - from.y;
        if (dx == 0 && dy == 0)
        {
            return;
        }
        int i;
        for (i = 0; i < objs.Count; i++)
        {
            INTVector2 c = objs[i].DB_In();
            if (c.x + dx < 0 || c.y + dy < 0 || c.x + dx + objs[i].getboxLength() > 44 || c.y + dy + objs[i].getboxLength() > 44)
            {
                return;
            }
        }
        move_by(objs, dx, dy);
        for (i = 0; i < objs.Count; i++)
        {
            if (!place_free(objs[i], objs))
            {
                move_by(objs, -dx, -dy);
                if (b.movingObject)
                {
                    b.snap_moving();
                }
                return;
            }
        }
        for (i = 0; i < objs.Count; i++)
        {
            objs[i].movingObject = false;
            objs[i].danimation.SetColor(2);
        }
        gd.mmark.move(b.tr.position);
    }

    /// <summary>
    /// The grid corner (x or y) of an object `box` cells wide whose centre is nearest `p`, within
    /// the 44 cells of the grid.
    /// </summary>
    int grid_corner(float p, int box)
    {
        return Mathf.RoundToInt(Mathf.Clamp(p - box * 0.5f, 0, 44 - box));
    }

    void move_by(List<BUILDING_OBJ> objs, int dx, int dy)
    {
        for (int i = 0; i < objs.Count; i++)
        {
            INTVector2 c = objs[i].DB_In();
            objs[i].DB_Out(c.x + dx, c.y + dy);
            if (objs[i] is building)
            {
                ((building)objs[i]).SetMM();
            }
        }
    }

    /// <summary>
    /// Whether the object's footprint (a building's SetMM cells, the cell of a wall or trap) meets
    /// no placed object outside `others`.
    /// </summary>
    bool place_free(BUILDING_OBJ b, List<BUILDING_OBJ> others)
    {
        if (b is building)
        {
            building bd = (building)b;
            for (int x = bd.minx; x <= bd.maxx; x++)
            {
                for (int y = bd.miny; y <= bd.maxy; y++)
                {
                    if (occupied(x, y, others))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        INTVector2 c = b.DB_In();
        return !occupied(c.x, c.y, others);
    }

    bool occupied(int x, int y, List<BUILDING_OBJ> others)
    {
        for (int a = 0; a < gmdata.allobjectNumber; a++)
        {
            BUILDING_OBJ o = (BUILDING_OBJ)gd.MasterArray[a];
            if (o.useInMap == 0 || others.Contains(o))
            {
                continue;
            }
            if (o is building)
            {
                if (((building)o).IsCrash(x, y))
                {
                    return true;
                }
            }
            else
            {
                INTVector2 c = o.DB_In();
                if (c.x == x && c.y == y)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Takes the next free object of bar entry `barinx`'s group out of stock and places it with its
    /// centre at `pos`, selected; where that place is taken it is not put down (red, lifted over
    /// what it covers, so that a touch there takes it) until moved to a free place.
    /// </summary>
    void take_from_bar(int barinx, Vector3 pos)
    {
        dbar_subjects ds = gd.list_dedit_subject_buildings[barinx];
        int m = get_Mobj_Index_nouse(ds.inx);
        buildingNumber[ds.inx]--;
        if (buildingNumber[ds.inx] > 0)
        {
            dbarmanager.SetNumber(barinx, buildingNumber[ds.inx]);
        }
        else
        {
            SetDbar();
        }
        BUILDING_OBJ b = (BUILDING_OBJ)gd.MasterArray[m];
        int box = b.getboxLength();
        temp_info_update.index = m;
        temp_info_update.lev = (byte)ds.Level;
        temp_info_update.x = (byte)grid_corner(pos.x, box);
        temp_info_update.y = (byte)grid_corner(pos.z, box);
        temp_info_update.onInMap = 1;
        b.SetInfo(temp_info_update);
        b.tr.gameObject.SetActive(true);
        b.movingObject = !place_free(b, new List<BUILDING_OBJ> { b });
        if (b.movingObject)
        {
            b.snap_moving();
        }
        edit_select(m);
    }

    /// <summary>
    /// The row's direction is taken once the finger has left the wall's cell: up, right, down or
    /// left (1..4), whichever way it went furthest.
    /// </summary>
    void auto_row()
    {
        if (autoMakingDirection == -1)
        {
            Vector3 d = mainCam.ScreenToWorldPoint(tochedV2) - gd.MasterArray[movingIndex].tr.position;
            if (Mathf.Abs(d.x) < 1f && Mathf.Abs(d.z) < 1f)
            {
                return;
            }
            if (Mathf.Abs(d.z) >= Mathf.Abs(d.x))
            {
                autoMakingDirection = d.z > 0 ? 1 : 3;
            }
            else
            {
                autoMakingDirection = d.x > 0 ? 2 : 4;
            }
        }
        autoMakeWALL();
    }

    /// <summary>
    /// A touch began on a bar (sv or cou); only the war-base editor's building bar uses it.
    /// </summary>
    public void OnBegan(RaycastHit hit)
    {
        if (displayMode == DISPLAYMODE.DEFFENSE)
        {
            defense_bar_began(hit);
        }
    }

    /// <summary>
    /// A tap on bar item `name` ("0".."n"): the building bar in the editor, the troop or castle
    /// list on the army screen, the deploy bar in a battle.
    /// </summary>
    public void OnTouchedObj(string name)
    {
        int inx = int.Parse(name);
        switch (displayMode)
        {
            case DISPLAYMODE.DEFFENSE:
                defense_bar_touched(inx);
                break;
            case DISPLAYMODE.OFFENSE:
            case DISPLAYMODE.CHALLENGE_OFFENSE:
                army_bar_touched(inx);
                break;
            case DISPLAYMODE.ATTACK:
                attack_bar_touched(inx);
                break;
        }
    }

    /// <summary>
    /// The finger moves on a bar; in the editor it drags the picked building out onto the map.
    /// </summary>
    public void OnMoved()
    {
        if (displayMode == DISPLAYMODE.DEFFENSE)
        {
            defense_bar_moved();
        }
    }

    /// <summary>
    /// A finger on a bar item picks its group; the object comes out when the finger leaves the bar
    /// (edit_touch) or on a tap (defense_bar_touched).
    /// </summary>
    void defense_bar_began(RaycastHit hit)
    {
        if (hit.transform.tag != sv.objTAG)
        {
            return;
        }
        inx_dbar = int.Parse(hit.transform.name);
        dbarmanager.selectObj(inx_dbar);
        to_dbar = true;
    }

    /// <summary>
    /// A tap on a bar item places the next object of its group in the middle of the view.
    /// </summary>
    void defense_bar_touched(int inx)
    {
        to_dbar = false;
        take_from_bar(inx, mainCamTr.position);
    }

    /// <summary>
    /// Only a finger going up takes the pick out of the bar; one that goes sideways or down
    /// scrolls the bar, and the pick is dropped.
    /// </summary>
    void defense_bar_moved()
    {
        if (Input.GetTouch(0).deltaPosition.y <= 0f)
        {
            to_dbar = false;
        }
    }

    /// <summary>
    /// False while a placed object is not put down.
    /// </summary>
    bool check_putitdown()
    {
        for (int a = 0; a < gmdata.allobjectNumber; a++)
        {
            if (gd.MasterArray[a].useInMap == 1 && gd.MasterArray[a].movingObject)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The unbroken row of placed walls through wall `b`, across or along, whichever is longer.
    /// </summary>
    List<BUILDING_OBJ> chek_line(BUILDING_OBJ b)
    {
        List<BUILDING_OBJ> across = wall_run(b, 1, 0);
        List<BUILDING_OBJ> along = wall_run(b, 0, 1);
        return across.Count >= along.Count ? across : along;
    }

    List<BUILDING_OBJ> wall_run(BUILDING_OBJ b, int dx, int dy)
    {
        List<BUILDING_OBJ> run = new List<BUILDING_OBJ> { b };
        INTVector2 c = b.DB_In();
        for (int s = -1; s <= 1; s += 2)
        {
            for (int i = 1; ; i++)
            {
                BUILDING_OBJ w = wall_at(c.x + s * i * dx, c.y + s * i * dy);
                if (w == null)
                {
                    break;
                }
                run.Add(w);
            }
        }
        return run;
    }

    BUILDING_OBJ wall_at(int x, int y)
    {
        for (int a = building_round_inx[35, 0]; a <= building_round_inx[35, 1]; a++)
        {
            BUILDING_OBJ w = (BUILDING_OBJ)gd.MasterArray[a];
            INTVector2 c = w.DB_In();
            if (w.useInMap == 1 && c.x == x && c.y == y)
            {
                return w;
            }
        }
        return null;
    }

    /// <summary>
    /// The i-th cell of the wall row from auto_wall_x/y in autoMakingDirection.
    /// </summary>
    INTVector2 get_automaking_coord(int i)
    {
        INTVector2 t;
        t.x = auto_wall_x;
        t.y = auto_wall_y;
        switch (autoMakingDirection)
        {
            case 1: t.y += i; break;
            case 2: t.x += i; break;
            case 3: t.y -= i; break;
            case 4: t.x -= i; break;
        }
        return t;
    }

    bool autowall_ck_emptyplace(int x, int y)
    {
        return !occupied(x, y, list_automaking);
    }

    List<levmark> list_levmark = new List<levmark>();

    /// <summary>
    /// A level label from the pool, or a new one.
    /// </summary>
    levmark GetTMESH()
    {
        for (int i = 0; i < list_levmark.Count; i++)
        {
            if (!list_levmark[i].gameObject.activeSelf)
            {
                list_levmark[i].gameObject.SetActive(true);
                return list_levmark[i];
            }
        }
        GameObject go = (GameObject)Instantiate(Resources.Load("levmark", typeof(GameObject)));
        levmark lm = go.GetComponent<levmark>();
        list_levmark.Add(lm);
        return lm;
    }

}
