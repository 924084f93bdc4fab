/*
 * Holds the state that gm's partial pieces share: scene objects, the cameras and bars each display
 * mode turns on, the lookup tables built in Start, and the touch and camera fields that the
 * one-finger handlers update. Awake fills the managers and the screen size. Start then builds the
 * tables and MasterArray, and each ChangeDisplayMode call records displayMode for the next switch.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// gm's state: the scene objects wired to it, the map tables and the touch, camera and battle
/// state its other pieces share.
/// </summary>
public partial class gm : MonoBehaviour, iscrollview
{
    // data
    public gmdata gd;
    public UnitManager unitmamager;
    public dbarDisplayManager dbarmanager;
    public replaymanager rep;
    public AndroidJavaClass jc;
    /// <summary>
    /// Cached once in Awake; Start uses these to turn the scroll cameras' viewport rects into pixel
    /// rects.
    /// </summary>
    public int screen_width;
    public int screen_height;

    // scene components
    public msg MSG;
    public audiomanager audioMNG;
    public scrollview sv;
    public scrollview cou;
    public mission ms;
    public mission_upload msup;
    public confirm_challenge challengeboard;
    public bgimage bgimg;
    public cuntMakingboardctl unitboard;

    // cameras
    public Camera mainCam;
    public Transform mainCamTr;
    public Camera menuCam;
    public Camera menu_view_cam;
    public Camera quit_confirm_cam;
    public Camera attackmode_cam;
    public Camera defensemode_cam;
    public Camera offensemode_cam;

    // labels
    public TextMesh playtitle;
    public TextMesh playtime;
    public TextMesh playpercent;
    public TextMesh px_tm;
    public TextMesh number_text;
    public TextMesh tx_mapstate;
    public TextMesh tx_unit_level;
    public TextMesh tx_unit_number;
    public TextMesh tx_troop_info;
    public TextMesh tx_castle_info;

    // renderers
    public Renderer pause;
    public Renderer playx;
    public Renderer gw_mode;
    public Renderer[] unitset;
    public Renderer[] defense_cc_unit;

    // objects shown and hidden
    public Transform confirm;
    public Transform yes;
    public Transform no;
    public Transform endbattle;
    public Transform at_bg;
    public Transform left;
    public Transform right;
    public Transform copy;
    public Transform paste;
    public Transform exit;
    public Transform edit;
    public Transform upload;
    public Transform cancel;
    public Transform save;
    public Transform alldelete;
    public Transform delete;
    public Transform BG;
    public Transform line;
    public Transform d_yes;
    public Transform d_no;
    public Transform d_alldelete;
    public Transform d_bg;
    public Transform defense_unit_screen;
    public Transform Option_sky;
    public Transform Option_ground;
    public GameObject unit_seletcion_img;
    public GameObject TouchLimitMesh;
    public GameObject coc;
    public GameObject royal;
    public GameObject Obutton;
    public Vector2 none_for_dbar;

    // tables
    public int[,] building_round_inx;
    public int[] buildingNumber;
    /// <summary>
    /// Row lev-1 holds town-hall level lev: column 0 is the level, and the other columns hold each
    /// object's highest level, or zero while it is locked. For mortars at level 5, the count is
    /// round(4*3/9)=1, so only index 1 opens, at Max(1, round(10*3/9))=3.
    /// </summary>
    public byte[,] limit_hall;
    public int[,] limit_wall;
    public int[] challenger_unit_level_condition;
    /// <summary>
    /// These split an int into four bytes: level in the top byte, then x, then y, and the on flag
    /// in the low byte.
    /// </summary>
    public int MASK_INFO_LEV = unchecked((int)0xFF000000);
    public int MASK_INFO_X = 0x00FF0000;
    public int MASK_INFO_Y = 0x0000FF00;
    public int MASK_INFO_ON = 0x000000FF;

    // state
    public DISPLAYMODE displayMode;
    public bool view;
    public bool confirming_quit;
    public bool during_challenge;
    public bool mission_map_control;
    public bool royalmode;
    public bool show_option_sky;
    public bool show_option_ground;
    public bool made_option_sky;
    public bool made_option_ground;
    public bool showlevel;
    public bool selected_castle_dbar;
    public bool group;
    public bool group_continue;
    public bool dfalg;
    public bool to_dbar;
    public bool leveltouched;
    public bool bgstate;
    public bool cc_page1;
    public bool GAMEOVER;
    public bool GAMEOVERWAIT_CK;
    public bool tslip;
    public bool multigen;
    public bool multimove;
    public bool multi_after;
    public bool touch_limit_flick;
    public bool touch_limit_flick_state;

    public int percent;
    public int running_state;
    public int total_building_count;
    public int playspeed;
    public int unit_screen_index;
    public int inx_u;
    public int inx_dbar;
    public int movingIndex;
    public int movingbuilding;
    /// <summary>
    /// This is 0 in ready and 1 in defense; at 2, MoveOrSelected passes touches to the editor.
    /// </summary>
    public int defensemode_event_state;
    public int selected_copy_index;
    public int autoMakingDirection;
    public int auto_wall_x;
    public int auto_wall_y;
    /// <summary>
    /// Set to 1 when a touch begins and to 0 once the finger moves at least one unit; if it is
    /// still 1 at release, the touch counts as a tap and selects a building.
    /// </summary>
    public int genTiming;
    public int touch_count;

    public float readytime;
    public float runtime;
    public float packtime;
    public float GAMEOVERWAIT;
    public float recordtime_starttime;
    public float cctime;
    public float gtime;
    public float touch_time;
    public float cc_touched_time;
    public float multi_time;
    public float lasstime;
    /// <summary>
    /// Frame time of the last pan; fling_camera uses 0.1 when this is zero so the division stays
    /// finite.
    /// </summary>
    public float dtime;
    public float preDelta;
    public float currentDelta;
    /// <summary>
    /// Starting orthographic size; the min and max are 0.5 and 1.6 times it, so a size of 10 gives
    /// 5 to 16.
    /// </summary>
    public float currentMapSize;
    public float currentMinSize;
    public float currentMaxSize;

    /// <summary>
    /// Glide velocity after release: last step / dtime * 0.75, so a step of 0.2 over 0.02 s gives
    /// 7.5.
    /// </summary>
    public Vector3 sdistance;
    public Vector3 single_current;
    public Vector3 tempv3;
    public Vector3 before_touched;
    public Vector3 tempv3_possible;
    /// <summary>
    /// Screen point of the current touch, used by every raycast and pan here.
    /// </summary>
    public Vector2 tochedV2;
    public Ray ray;
    public RaycastHit hit;

    /// <summary>
    /// MasterArray index of the selected building, as text, or null when nothing is selected.
    /// </summary>
    public string selectedName;
    public string continue_str;

    public List<BUILDING_OBJ> list_group = new List<BUILDING_OBJ>();
    public List<BUILDING_OBJ> list_automaking = new List<BUILDING_OBJ>();
    public BUILDING_OBJ bobj;
    public Info_update temp_info_update;
}
