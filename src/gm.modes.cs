using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// gm's start, the home screen and the switch between the game's modes.
/// </summary>
public partial class gm : MonoBehaviour, iscrollview
{
    /// <summary>
    /// One row per building group (the index into building_round_inx): the first MasterArray
    /// index, how many objects the group has, the town-hall level that brings it, and its highest
    /// level. Group 0 is the town hall and group 35 the walls.
    /// </summary>
    static readonly int[,] building_groups = new int[,]
    {
        {   0,   1,  1, 11 }, // 0 townhall
        {   1,   4,  3, 10 }, // 1 mortar
        {   5,   5,  5, 10 }, // 2 wizardtower
        {  10,   7,  1, 15 }, // 3 cannon
        {  17,   8,  2, 15 }, // 4 archertower
        {  25,   4,  4,  9 }, // 5 airdefense
        {  29,   4,  7,  9 }, // 6 hiddentesla
        {  33,   2,  6,  6 }, // 7 airsweeper
        {  35,   2,  8,  5 }, // 8 bombtower
        {  37,   1, 11,  2 }, // 9 eagleartillery
        {  38,   6,  3,  6 }, // 10 bomb
        {  44,   5,  6,  4 }, // 11 giantbomb
        {  49,   5,  5,  4 }, // 12 airbomb
        {  54,   5,  7,  3 }, // 13 seekingairmine
        {  59,   5,  4,  5 }, // 14 springtrap
        {  64,   1,  3,  9 }, // 15 laboratory
        {  65,   1,  5,  5 }, // 16 spellfactory
        {  66,   1,  8,  4 }, // 17 darkspellfactory
        {  67,   1,  7,  6 }, // 18 darkelixirstoragy
        {  68,   1,  9, 45 }, // 19 archerqueenaltar
        {  69,   2,  7,  7 }, // 20 darkbarracks
        {  71,   5,  1,  1 }, // 21 buildershut
        {  76,   4,  9,  5 }, // 22 xbow
        {  80,   2, 10,  5 }, // 23 infernotower
        {  82,   3,  8,  3 }, // 24 skeletontrap
        {  85,   5,  1, 12 }, // 25 goldstoragy
        {  90,   1,  3,  7 }, // 26 clancastle
        {  91,   1,  7, 45 }, // 27 babarkingaltar
        {  92,   1, 11, 20 }, // 28 grandwardenalter
        {  93,   7,  1, 12 }, // 29 goldmine
        { 100,   7,  1, 12 }, // 30 elixircollector
        { 107,   3,  7,  6 }, // 31 darkelixirdrill
        { 110,   4,  1,  8 }, // 32 armycamp
        { 114,   4,  1, 12 }, // 33 barracks
        { 118,   4,  1, 12 }, // 34 elixirstoragy
        { 122, 300,  1, 12 }, // 35 wall
    };

    OBJs new_master_obj(int group)
    {
        switch (group)
        {
            case 0: return new townhall();
            case 1: return new mortar();
            case 2: return new wizardtower();
            case 3: return new cannon();
            case 4: return new archertower();
            case 5: return new airdefense();
            case 6: return new hiddentesla();
            case 7: return new airsweeper();
            case 8: return new bombtower();
            case 9: return new eagleartillery();
            case 10: return new bomb();
            case 11: return new giantbomb();
            case 12: return new airbomb();
            case 13: return new seekingairmine();
            case 14: return new springtrap();
            case 15: return new laboratory();
            case 16: return new spellfactory();
            case 17: return new darkspellfactory();
            case 18: return new darkelixirstoragy();
            case 19: return new archerqueenaltar();
            case 20: return new darkbarracks();
            case 21: return new buildershut();
            case 22: return new xbow();
            case 23: return new infernotower();
            case 24: return new skeletontrap(unitmamager);
            case 25: return new goldstoragy();
            case 26: return new clancastle(unitmamager);
            case 27: return new babarkingaltar();
            case 28: return new grandwardenalter();
            case 29: return new goldmine();
            case 30: return new elixircollector();
            case 31: return new darkelixirdrill();
            case 32: return new armycamp();
            case 33: return new barracks();
            case 34: return new elixirstoragy();
            default: return new wall();
        }
    }

    /// <summary>
    /// Share of a group at town-hall level lev: none before the level that brings it, then growing
    /// evenly up to all of it at level 11.
    /// </summary>
    static int by_hall(int all, int from, int lev)
    {
        if (lev < from) return 0;
        return Mathf.Max(1, Mathf.RoundToInt((float)all * (lev - from + 1) / (12 - from)));
    }

    void init_tables()
    {
        int groups = building_groups.GetLength(0);
        building_round_inx = new int[groups, 2];
        buildingNumber = new int[groups];
        limit_hall = new byte[11, building_groups[35, 0]];
        limit_wall = new int[11, 2];
        challenger_unit_level_condition = new int[32];

        for (int g = 0; g < groups; g++)
        {
            building_round_inx[g, 0] = building_groups[g, 0];
            building_round_inx[g, 1] = building_groups[g, 0] + building_groups[g, 1] - 1;
        }
        for (int lev = 1; lev <= 11; lev++)
        {
            limit_hall[lev - 1, 0] = (byte)lev;
            for (int g = 1; g < 35; g++)
            {
                int number = by_hall(building_groups[g, 1], building_groups[g, 2], lev);
                int maxlev = by_hall(building_groups[g, 3], building_groups[g, 2], lev);
                for (int a = 0; a < number; a++)
                {
                    limit_hall[lev - 1, building_groups[g, 0] + a] = (byte)maxlev;
                }
            }
            limit_wall[lev - 1, 0] = by_hall(building_groups[35, 1], 1, lev);
            limit_wall[lev - 1, 1] = by_hall(building_groups[35, 3], 1, lev);
        }
    }

    void Awake()
    {
        screen_width = Screen.width;
        screen_height = Screen.height;
        gd = new gmdata();
        gd.GM = this;
        unitmamager = gd.unitmamager;
        dbarmanager = new dbarDisplayManager(this);
        rep = new replaymanager();
        jc = new AndroidJavaClass("com.game.plugin.Bridge");
    }

    void Start()
    {
        init_tables();

        for (int g = 0; g < building_groups.GetLength(0); g++)
        {
            for (int a = building_round_inx[g, 0]; a <= building_round_inx[g, 1]; a++)
            {
                OBJs obj = new_master_obj(g);
                obj.GM = this;
                obj.master_Index = a;
                obj.tr.name = a.ToString();
                ((BUILDING_OBJ)obj).rdef = new replay_defense_element();
                gd.MasterArray[a] = obj;
                obj.tr.gameObject.SetActive(false);
            }
        }

        gd.max_map_namenumber = 10;
        for (int i = 0; i < gd.max_map_namenumber; i++)
        {
            gd.maps.Add(null);
            gd.maps_addtion.Add(null);
            gd.maps_clancastle_unit.Add(new List<dbar_subjects>());
        }

        // The deploy bar runs along the bottom of the screen; the castle bar sits just above it.
        Rect bar = sv.scCamera.rect;
        Rect castlebar = cou.scCamera.rect;
        gd.screen_down_mode = new Rect(0, 0, screen_width, bar.yMax * screen_height);
        gd.screen1 = new Rect(0, gd.screen_down_mode.yMax, screen_width, screen_height - gd.screen_down_mode.yMax);
        gd.screen2 = new Rect(castlebar.x * screen_width, castlebar.y * screen_height,
            castlebar.width * screen_width, castlebar.height * screen_height);

        sv.SetInterface(this);
        cou.SetInterface(this);

        ms.init();
        ms.mb.init();
        msup.init();
        challengeboard.init();
        ms.gameObject.SetActive(false);
        ms.mb.gameObject.SetActive(false);
        msup.gameObject.SetActive(false);
        challengeboard.gameObject.SetActive(false);
        bgimg.OnUse(false);
        bgimg.BGtr.gameObject.SetActive(false);
        unitboard.ready();
        defense_unit_screen.gameObject.SetActive(false);
        quit_confirm_cam.enabled = false;

        currentMapSize = mainCam.orthographicSize;
        currentMinSize = currentMapSize * 0.5f;
        currentMaxSize = currentMapSize * 1.6f;

        reset_attackmode_menu(true);
        replay_bt_use(false);
        sub_d_confirm(false);

        ChangeDisplayMode(DISPLAYMODE.READY);
        view = true;
        view_option();
    }

    /// <summary>
    /// Every mode starts from its own cameras and bars; the mode left is known from displayMode,
    /// which callers may set to a marker (READY_REPLAY, REATTACK) just before.
    /// </summary>
    public void ChangeDisplayMode(DISPLAYMODE m)
    {
        DISPLAYMODE from = displayMode;
        menuCam.enabled = false;
        menu_view_cam.enabled = false;
        defensemode_cam.enabled = false;
        offensemode_cam.enabled = false;
        attackmode_cam.enabled = false;
        sv.Off();
        cou.Off();
        Time.timeScale = 1;
        displayMode = m;
        // Leaving a battle (the results board leaves it by way of ATTACK) stops what is still on
        // the map.
        if (from == DISPLAYMODE.ATTACK)
        {
            reset_stage(false);
        }
        switch (m)
        {
            case DISPLAYMODE.READY:
                ready_mode();
                break;
            case DISPLAYMODE.DEFFENSE:
                defense_mode();
                break;
            case DISPLAYMODE.OFFENSE:
            case DISPLAYMODE.CHALLENGE_OFFENSE:
                offense_mode(from);
                break;
            case DISPLAYMODE.ATTACK:
                attack_mode(from);
                break;
            case DISPLAYMODE.REPLAY:
                replay_mode(from);
                break;
            case DISPLAYMODE.MISSION:
                mission_mode();
                break;
        }
    }

    void ready_mode()
    {
        defensemode_event_state = 0;
        menuCam.enabled = !view;
        menu_view_cam.enabled = view;
        setStage();
    }

    void defense_mode()
    {
        defensemode_event_state = 1;
        defensemode_cam.enabled = true;
        On_defensemode2_event(false);
        paste.gameObject.SetActive(false);
        setStage();
    }

    void mission_mode()
    {
        ms.missioncam.enabled = true;
        mission_map_control = false;
    }

    /// <summary>
    /// The option view covers the home menu while it is open.
    /// </summary>
    void view_option()
    {
        menuCam.enabled = !view;
        if (!confirming_quit)
        {
            menu_view_cam.enabled = view;
        }
    }

    /// <summary>
    /// The home menu: war bases, choosing an army and the board of shared maps.
    /// </summary>
    bool ckmenuTouch()
    {
        switch (touched_button(menuCam))
        {
            case "defense":
                audioMNG.Set_sound(SOUNDINX.CLICK);
                ChangeDisplayMode(DISPLAYMODE.DEFFENSE);
                return true;
            case "offense":
                audioMNG.Set_sound(SOUNDINX.CLICK);
                ChangeDisplayMode(DISPLAYMODE.OFFENSE);
                return true;
            case "mission":
                audioMNG.Set_sound(SOUNDINX.CLICK);
                mission_page(true);
                return true;
        }
        return false;
    }

    /// <summary>
    /// The name of the button under a touch that began this frame, seen through cam, or null.
    /// </summary>
    string touched_button(Camera cam)
    {
        if (Input.GetTouch(0).phase != TouchPhase.Began)
        {
            return null;
        }
        ray = cam.ScreenPointToRay(tochedV2);
        if (!Physics.Raycast(ray, out hit, 50f))
        {
            return null;
        }
        return hit.transform.name;
    }

    /// <summary>
    /// One finger on the map: a drag pans the camera and a tap selects the placed building under
    /// it; the war-base editor takes the touch while editing.
    /// </summary>
    void MoveOrSelected()
    {
        if (displayMode == DISPLAYMODE.DEFFENSE && defensemode_event_state == 2)
        {
            edit_touch();
            return;
        }
        TouchPhase phase = Input.GetTouch(0).phase;
        if (phase == TouchPhase.Began)
        {
            tslip = false;
            sdistance = Vector3.zero;
            genTiming = 1;
        }
        else if (phase == TouchPhase.Moved)
        {
            if (Vector3.Distance(Vector3.zero, Input.GetTouch(0).deltaPosition) >= 1f)
            {
                genTiming = 0;
                move_camera();
            }
        }
        else if (phase == TouchPhase.Ended)
        {
            if (genTiming == 1)
            {
                select_building();
            }
            else
            {
                fling_camera();
            }
            genTiming = 0;
        }
    }

    /// <summary>
    /// In a replay the map only pans.
    /// </summary>
    void OnlyMoveEvent()
    {
        TouchPhase phase = Input.GetTouch(0).phase;
        if (phase == TouchPhase.Began)
        {
            tslip = false;
            sdistance = Vector3.zero;
        }
        else if (phase == TouchPhase.Moved)
        {
            move_camera();
        }
        else if (phase == TouchPhase.Ended)
        {
            fling_camera();
        }
    }

    /// <summary>
    /// Moves the camera against the finger, within -3..46 on x and z, and remembers the step for
    /// the glide after release.
    /// </summary>
    void move_camera()
    {
        tslip = true;
        lasstime = 0f;
        if (multi_after)
        {
            multi_after = false;
            before_touched = mainCam.ScreenToWorldPoint(tochedV2);
            tempv3 = Vector3.zero;
        }
        else
        {
            tempv3 = mainCam.ScreenToWorldPoint(tochedV2) - before_touched;
            tempv3 *= -1f;
            tempv3.y = 0f;
        }
        single_current = mainCamTr.position + tempv3;
        single_current.x = Mathf.Clamp(single_current.x, -3f, 46f);
        single_current.z = Mathf.Clamp(single_current.z, -3f, 46f);
        mainCamTr.position = single_current;
        dtime = Time.deltaTime;
    }

    void fling_camera()
    {
        if (dtime == 0f)
        {
            dtime = 0.1f;
        }
        sdistance = tempv3 / dtime * 0.75f;
    }

    /// <summary>
    /// Shows the info of the placed building under the finger, or hides the shown one when the
    /// tap lands on open ground.
    /// </summary>
    void select_building()
    {
        ray = mainCam.ScreenPointToRay(tochedV2);
        int inx;
        if (!Physics.Raycast(ray, out hit, 50f) || !int.TryParse(hit.transform.name, out inx)
            || inx < 0 || inx >= gmdata.allobjectNumber || gd.MasterArray[inx].useInMap == 0)
        {
            inx = -1;
        }
        buildinginfo(false);
        if (inx < 0)
        {
            selectedName = null;
            return;
        }
        audioMNG.Set_sound(SOUNDINX.BUILDING_SELECTED);
        selectedName = inx.ToString();
        buildinginfo(true);
    }
}
