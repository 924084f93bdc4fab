/*
 * Runs a paged list of up to ten shared maps in Unity's immediate-mode GUI and sends the player
 * into viewing, challenging or replaying one of them. The board drawn in OnGUI shows rows filled
 * from a JSON map list. Clicking a row gets two byte packs, either from the row's cache or by HTTP
 * through the shared WWWHelper. OnHttpRequest stores each pack under current_using_list_index and
 * counts it in ready_done. Update watches the wait states until both packs are in, or until
 * waittime passes. The map pack is decoded by pack_preview into the defense layout that GM
 * receives.
 */
using UnityEngine;
using System;

using System.Collections.Generic;

using LitJson;

public class mission : MonoBehaviour
{
    /// <summary>
    /// Screen state that selects what OnGUI draws and what Update polls for; number_edit has no
    /// branch in either, so that state shows nothing.
    /// </summary>
    public enum ms_state
    {
        board, hall, wait_to_challenger,wait_to_map,wait_replay, number_edit
    }

    /// <summary>
    /// Number of rows in the last map-list response, before it is capped at lists.Length; the
    /// "&gt;" button uses it to detect the last page.
    /// </summary>
    private int exist_map_count_in_lists;
   

    /// <summary>
    /// Counts the packs ready for the current action: one for the condition or clip, one for the
    /// map. A value of 2 means the wait can end.
    /// </summary>
    private int ready_done;
 
    /// <summary>
    /// Row of lists that incoming downloads are stored into and that pack_preview labels, so it
    /// must be set before any request for that row is sent.
    /// </summary>
    public int current_using_list_index;

    /// <summary>
    /// Ten rows that back the board; sub_ongui_board loops over exactly ten entries, so the array
    /// length set in init must stay at least 10.
    /// </summary>
    public missionmaps[] lists;

    public GUISkin guisk;

    public mission_board mb;

    public gm GM;


    /*for camera*/
    public Camera missioncam;

    public Texture icon;
    public mission_upload msup;
    /// <summary>
    /// Class-level counter reused by the loops in OnHttpRequest and sub_ongui_board; inside the
    /// board loop it holds the row being drawn.
    /// </summary>
    int i;
    /*for div*/
    public ms_state action_ani;

    private string[] kor;

    private string[] eng;

    /// <summary>
    /// Points at either eng or kor; indexes 0–6 are the column headers and 7–8 are the challenge
    /// and complete labels.
    /// </summary>
    private string[] using_language;
    /// <summary>
    /// Column widths as fractions of screen width (0.1, 0.2, 0.3, 0.5, 0.13, 0.05, 0.07), computed
    /// once in init.
    /// </summary>
    public float m_witdh_1;

    public float m_witdh_2;

    public float m_witdh_3;

    public float m_witdh_5;

    public float m_witdh_13;

    public float m_witdh_05;

    public float m_witdh_07;
    /*gui rect*/
    Rect windowrect;
    // The window rect
    Rect windowrect_conditions;
    /// <summary>
    /// Pool handed out by getmmobj; entries are reused when their usethis flag is false.
    /// </summary>
    private List<missionmaps> list_mmobj;

    private WWWHelper webhelper;

    /// <summary>
    /// Master switch for this component: while false, OnGUI and Update return at once.
    /// </summary>
    public bool usethis;

    /// <summary>
    /// One decoded entry per map object, refilled in place by pack_preview and passed to
    /// GM.sub_SetDefenseObj.
    /// </summary>
    private Info_update[] ius;
    private addtion_Info current_info;
    /// <summary>
    /// Clan castle unit list decoded from the tail of a map pack; the same list instance is handed
    /// to GM.gd, and it is cleared and refilled on each decode.
    /// </summary>
    private List<dbar_subjects> list_db_sub;

    private string findnumber;

    /// <summary>
    /// Time.time value after which a wait state gives up and closes the mission screen.
    /// </summary>
    private float waittime;

    /// <summary>
    /// Text in the Find box; after each list load it is set to the first row's number.
    /// </summary>
    private string nameinx = string.Empty;

    /// <summary>
    /// Must run before the board is shown, with GM, guisk and msup already assigned. It allocates
    /// the buffers, scales fonts and layout to the screen, and subscribes to HTTP responses.
    /// </summary>
    public void init()
    {
        ius = new Info_update[gmdata.allobjectNumber];
        current_info = new addtion_Info();
        list_db_sub = new List<dbar_subjects>();

        // Rows made here keep C# defaults (nameindex 0, null title) until reset runs, which
        // OnMission(true) does before the first list request.
        lists = new missionmaps[10];
        for (int i = 0; i < lists.Length; i++)
        {
            lists[i] = new missionmaps();
        }

        eng = new string[9] {"No.","Title","Hall","Best","Challenger","Replay","State","Challenge","Complete"  };
        kor = new string[9] { "No.", "제목", "홀", "Best", "도전자", "리플레이", "상태", "도전", "완료" };
        using_language = eng;



        int resizeVal;

        // Scale factor against an 800-pixel-wide layout; for example, width 1280 gives 1.6, so the
        // board font is floor(16*1.6)=25 and the upload font is floor(20*1.6)=32.
        float bi = (float)GM.screen_width / 800f;

        resizeVal = Mathf.FloorToInt(16.0f * bi);
        guisk.button.fontSize = resizeVal;
        guisk.label.fontSize = resizeVal;
        guisk.box.fontSize = resizeVal;

        m_witdh_1 = GM.screen_width * 0.1f;
        m_witdh_2 = GM.screen_width * 0.2f;
        m_witdh_3 = GM.screen_width * 0.3f;
        m_witdh_5 = GM.screen_width * 0.5f;
        m_witdh_13 = GM.screen_width * 0.13f;
        m_witdh_05 = GM.screen_width * 0.05f;
        m_witdh_07 = GM.screen_width * 0.07f;

        resizeVal = Mathf.FloorToInt(20.0f * bi);
        msup.guisk.button.fontSize = resizeVal;
        msup.guisk.label.fontSize = resizeVal;
        msup.guisk.box.fontSize = resizeVal;
        msup.guisk.textField.fontSize = resizeVal;

        msup.m_witdh_1 = m_witdh_1;
        msup.m_witdh_2 = m_witdh_2;
        msup.m_witdh_3 = m_witdh_3;
        msup.m_witdh_5 = m_witdh_5;



        // The upload window is placed 0.6 of the screen width from the right edge and is 0.55
        // wide, so it ends 0.05 short of that edge.
        msup.windowrect = new Rect(((float)GM.screen_width- GM.screen_width * 0.6f), GM.screen_height * 0.2f, GM.screen_width * 0.55f, GM.screen_height * 0.7f);
        windowrect = new Rect(m_witdh_05, GM.screen_height * 0.2f, GM.screen_width * 0.9f, GM.screen_height * 0.75f);
        // Shorter window used for the loading and hall panels, at the same position as the board
        // window.
        windowrect_conditions = new Rect(m_witdh_05, GM.screen_height * 0.2f, GM.screen_width * 0.9f, GM.screen_height * 0.3f);

        webhelper = WWWHelper.Instance;
        msup.webhelper = webhelper;

        // Both this component and msup listen to the one shared helper, so each receives every
        // response and must ignore request ids it does not own.
        webhelper.OnHttpRequest += new WWWHelper.HttpRequestDelegate(OnHttpRequest);
        webhelper.OnHttpRequest += new WWWHelper.HttpRequestDelegate(msup.OnHttpRequest);
    }

    public void setkor()
    {
        using_language = kor;
    }

    /// <summary>
    /// Returns the first pooled entry whose usethis is false and marks it used. When every entry is
    /// in use, it appends a new marked entry, so the pool only grows.
    /// </summary>
    private missionmaps getmmobj()
    {
        for(int i=0;i<list_mmobj.Count;i++)
        {
            if (!list_mmobj[i].usethis)
            {
                list_mmobj[i].usethis = true;
                return list_mmobj[i];
            }
        }

        missionmaps mm = new missionmaps();
        mm.usethis = true;
        list_mmobj.Add(mm);
        return mm;
    }

    /*show from replay*/
    public void OnMissionRE()
    {
        usethis = true;
        action_ani = ms_state.board;
    }

    /// <summary>
    /// On true, opens the board, clears every row (cached packs included) and requests the first
    /// page, with nameindex -1. On false, hides this component and tells GM to leave the mission
    /// page.
    /// </summary>
    public void OnMission(bool On)
	{

		if (On){
            usethis = true;
            action_ani = ms_state.board;

            for (int i = 0; i < lists.Length; i++)
            {
                lists[i].reset();
            }

            webhelper.get((int)REQ.MAPLIST, s_data.host1 + "ncoc_maplist.php?&nameindex=-1&key="+s_data.key);
        }
		else{
            usethis = false;

            GM.mission_page(false);
        }
	}


    void OnHttpRequest(int requestid, WWW www)
    {
        // Transport errors: a failed list load closes the screen, and a failed pack load calls
        // close_mb. close_mb acts only in the hall state, so during a wait state the timeout in
        // Update ends the wait.
        if(www.error != null)
        {
            switch((REQ)requestid)
            {
                case REQ.MAPLIST:
                    OnMission(false);
                    break;

                case REQ.MAP_DOWN:
                case REQ.CLIP_DOWN:
                case REQ.CD_DOWN:
                case REQ.CK_CALLENGE_CD:
                case REQ.CK_CALLENGE_MAP:
                    close_mb();
                    break;


                case REQ.DEL:
                    GM.MSG.SetMSG(www.error, 5);
                    break;

            }
            return;
        }
        switch ((REQ)requestid)
        {
            case REQ.DEL:

                GM.MSG.SetMSG(www.text, 5);
                break;



            case REQ.MAPLIST:
                // GM.isGoodPage gates every successful response before its body is used.
                if (!GM.isGoodPage(www.bytes))
                {
                    GM.MSG.SetMSG("Can't Connect to Server", 5);
                    OnMission(false);
                }
                else
                {
                    JsonData jd= JsonMapper.ToObject (www.text);

                    // At most ten rows are used even if the server sends more, but the full count
                    // is kept for paging.
                    int count= Math.Min(jd.Count, lists.Length);

                    exist_map_count_in_lists = jd.Count;
                    // Rows are cleared only when the response has data, so an empty page leaves
                    // the previous rows on the board.
                    if (count > 0) { 


                        for (i = 0; i < lists.Length; i++)
                        {
                            lists[i].reset();
                        }
                    }

                    for (i = 0; i < count; i++)
                    {
                        JsonData row=jd [i];

                        missionmaps mm=lists[i];
                       

                        //p[0] mmname_index
                        mm.nameindex=System.Convert.ToInt32(row [0].ToString()) ;
                        //p[1] name
                        mm.title=System.Convert.ToString(row[1].ToString());
                        //p[2] hall num  0-none
                        mm.hall=(byte)System.Convert.ToInt32(row[2].ToString()) ;

                        //p[3] best_percent 
                        if (row [3] == null) {
                            // A null best value skips the rest of the row, so best_percent,
                            // challenger and replay keep their reset values (0, "-", false).
                            continue;
                        }
                        mm.best_percent=(byte)System.Convert.ToInt32(row[3].ToString()) ;
                        //p[4] changllener_name 
                        mm.changllener=System.Convert.ToString(row[4].ToString());
                        //p[5] replay 0 or 1     null이면 아직 없는거
                        if (row [5] != null) {
                            if (System.Convert.ToInt32 (row [5].ToString()) == 1) {
                                mm.replay = true;
                            } else {
                                mm.replay = false;
                            }
                        }
                    }

                    // Puts the first row's number into the Find box; if no row was filled after a
                    // reset, this gives "-1".
                    nameinx = string.Empty+lists[0].nameindex;

                }
                break;


            case REQ.MAP_DOWN:
                // The map pack must pass the length check before it is cached, so pack_preview and
                // repack_for_retry later read a pack of known size.
                if (!GM.isGoodPage(www.bytes) || !is_valid_pack(www.bytes))
                {
                    GM.MSG.SetMSG("Error-404 No Map File", 5);
                    OnMission(false);
                }
                else
                {
                    //자료 저장
                    lists[current_using_list_index].maps = www.bytes;



                    //맵 처리
                    pack_preview(www.bytes);

                    // Each successful pack adds one; Update or the click handler moves on once the
                    // count reaches 2.
                    ready_done++;
                }

                break;

            case REQ.CD_DOWN:

                if (!GM.isGoodPage(www.bytes))
                {
                    GM.MSG.SetMSG("Error-404 No  CDFile", 5);
                    OnMission(false);
                }
                else
                {
                    //자료 저장
                    lists[current_using_list_index].condition = www.bytes;
                    mb.SetCondition(www.bytes);
                    ready_done++;

                }
                break;


            case REQ.CLIP_DOWN:

                if (!GM.isGoodPage(www.bytes))
                {
                    GM.MSG.SetMSG("Error-404 No  Clipfile",5);
                    OnMission(false);
                }
                else
                {
                    //자료 저장
                    lists[current_using_list_index].clip = www.bytes;
                    GM.rep.Setpack(www.bytes);
                    ready_done++;

                }
                break;
            // Handled like CD_DOWN; the separate id only changes the error text when the response
            // is rejected.
            case REQ.CK_CALLENGE_CD:
                if (!GM.isGoodPage(www.bytes))
                {
                    
                    
                    GM.MSG.SetMSG("Error-404 Can't find CD File",5);
                    OnMission(false);
                }
                else
                {
                    //자료 저장
                    lists[current_using_list_index].condition=www.bytes;

                    mb.SetCondition(www.bytes);
                    ready_done++;
                }

                break;
            // Handled like MAP_DOWN, including the length check.
            case REQ.CK_CALLENGE_MAP:
                if (!GM.isGoodPage(www.bytes) || !is_valid_pack(www.bytes))
                {
                    GM.MSG.SetMSG("Error-404 No Map File",5);
                    OnMission(false);
                }
                else
                {
                    //자료 저장
                    lists[current_using_list_index].maps = www.bytes;


                    //맵 처리
                    pack_preview(www.bytes);
                    ready_done++;
                }

                break;
        }
    }

    void OnGUI()
	{
		// Nothing is drawn while the component is switched off.
		if(!usethis)
        {
            return; 
        }

        // The skin is assigned on every OnGUI call, so the sizes set in init apply only while this
        // component draws.
        GUI.skin = guisk;

        switch (action_ani)
        {
            case ms_state.board:
                {
                    sub_ongui_board();

                }
                break;

            case ms_state.hall:
                {
                    sub_ongui_hall();

                }
                break;

            case ms_state.wait_to_challenger:
            case ms_state.wait_to_map:
            case ms_state.wait_replay:
                sub_ongui_wait();
                break;

        
        }
	}


    /// <summary>
    /// Undoes go_to_map: hides the mission board object, switches back to the mission camera, turns
    /// off map control and lets GM release levels and reset options. It does nothing outside the
    /// hall state.
    /// </summary>
    public void close_mb()
    {
        if (action_ani == ms_state.hall)
        {
            action_ani = ms_state.board;

            //data reset
            mb.gameObject.SetActive(false);
            missioncam.enabled = true;
            GM.mainCam.enabled = false;
            GM.mission_map_control = false;

            GM.levelReleaseAll();

            GM.resetOptions();
        }
    }

    /// <summary>
    /// Rebuilds the defense layout from the cached map pack of the current row, without a download.
    /// </summary>
    public void repack_for_retry()
    {
        pack_preview(lists[current_using_list_index].maps);
    }

    /// <summary>
    /// Checks that a pack holds 4 bytes per map object, a 4-byte info field, a count byte and 4
    /// bytes per counted unit. For example, 100 objects give head 404; if pack[404] is 3, the pack
    /// needs at least 404+1+12=417 bytes.
    /// </summary>
    private bool is_valid_pack(byte[] pack)
    {
        int head = gmdata.allobjectNumber * 4 + 4;
        if (pack == null || pack.Length < head + 1)
        {
            return false;
        }
        return pack.Length >= head + 1 + pack[head] * 4;
    }

    /// <summary>
    /// Decodes a map pack into ius, current_info and list_db_sub in the order checked by
    /// is_valid_pack, then hands the result to GM. An invalid pack leaves everything unchanged.
    /// </summary>
    public void pack_preview(byte[] pack)
    {
        if (!is_valid_pack(pack))
        {
            return;
        }

        GM.number_text.text = "No." + lists[current_using_list_index].nameindex;
        

        //info downloaded
        //downloaded map pack

        //byte level, byte x, byte y, byte onInMap
        int ib = 0;

        // Each object takes four consecutive bytes (level, x, y, onInMap), so object k starts at
        // byte 4k.
        for (int i=0; i<gmdata.allobjectNumber;i++) {
            ius [i].index= i;
            ius [i].lev=pack[ib];
            ib++;
            ius [i].x=pack[ib];
            ib++;
            ius [i].y=pack[ib];
            ib++;
            ius[i].onInMap = pack[ib];
            ib++;
        }

        //addtion_Info;
        current_info.SetDataFromDB(BitConverter.ToInt32(pack, ib));
        ib += 4;

        GM.sub_SetDefenseObj(ius, current_info);



        //방어유닛업데이트
        int qualityClanCastleUnitLength = pack[ib];
        ib += 1;
        
        if(qualityClanCastleUnitLength > 0)
        {

            //생성.
            list_db_sub.Clear();
            for (int i = 0; i < qualityClanCastleUnitLength; i++)
            {
                dbar_subjects temp_db;
                temp_db = new dbar_subjects();

                temp_db.SetDataFromDB(BitConverter.ToInt32(pack, ib));
                ib += 4;

                list_db_sub.Add(temp_db);
            }

            
            // The clan castle level is read from the ius entry at the index s_data.GD.cc_binx, so
            // that index must be below gmdata.allobjectNumber.
            GM.unitboard.sub_Renovate_clancastle(list_db_sub, ius[s_data.GD.cc_binx].lev);
            GM.gd.challengemode_clancastle_unit = list_db_sub;

        }
        else
        {
            //창병대를 비우는경우
            list_db_sub.Clear();            
            // With no units in the pack, the cleared list is still sent, so the clan castle is
            // emptied instead of keeping units from the last map.
            GM.unitboard.sub_Renovate_clancastle(list_db_sub, ius[s_data.GD.cc_binx].lev);
            GM.gd.challengemode_clancastle_unit = list_db_sub;
        }
    }




    /// <summary>
    /// Polls the three wait states each frame. Once both packs are ready it moves to the target
    /// scene or the hall view. If waittime passes first, it closes the mission screen and shows a
    /// message.
    /// </summary>
    void Update()
    {

        if(!usethis)
        {
            return;
        }


        switch (action_ani)
        {
            case ms_state.wait_to_challenger:
                if (ready_done >= 2)
                {

                    // Switched off before handing over, so this component stops drawing and
                    // polling during the challenge.
                    usethis = false;

                    //씬만 변경하게둠
                    GM.mission_challenge();


                }
                else if (waittime < Time.time)
                {
                    OnMission(false);

                    GM.MSG.SetMSG("Can't Connect to server");
                }

                break;
            case ms_state.wait_to_map:
                if (ready_done >= 2)
                {
                    //# 맵 컨트롤 들어감 
                    go_to_map();


                }
                else if (waittime < Time.time)
                {
                    OnMission(false);

                    GM.MSG.SetMSG("Can't Connect to server");
                }
              
                break;

            case ms_state.wait_replay:
                if (ready_done >= 2)
                {

                    usethis = false;

                    //씬만 변경하게둠
                    GM.mission_to_replay();


                }
                else if (waittime < Time.time)
                {
                    OnMission(false);

                    GM.MSG.SetMSG("Can't Connect to server");
                }

                break;
        }

        

    }

    /// <summary>
    /// Loading panel; the countdown is truncated toward zero, so 14.7 seconds left shows as 14s.
    /// </summary>
    void sub_ongui_wait()
    {
        GUILayout.BeginArea(windowrect_conditions);

        GUILayout.FlexibleSpace();

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label("Loading...", GUILayout.Width(m_witdh_2));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.FlexibleSpace();

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label("waiting time.." + ( (int)(waittime - Time.time)) + "s", GUILayout.Width(m_witdh_2));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.FlexibleSpace();

        GUILayout.EndArea();
    }

    /// <summary>
    /// Enters map view for the current row: shows the mission board object, switches to GM's main
    /// camera, turns on map control and sets the hall state.
    /// </summary>
    void go_to_map()
    {
        mb.gameObject.SetActive(true);
        missioncam.enabled = false;
        GM.mainCam.enabled = true;
        GM.mission_map_control = true;

        action_ani = ms_state.hall;


        GM.resetOptions();
        
    }

    /// <summary>
    /// Hall panel: "back" returns to the board through close_mb, and each toggle flips a GM display
    /// flag, then calls GM's matching apply method.
    /// </summary>
    void sub_ongui_hall()
    {
        GUILayout.BeginArea(windowrect_conditions);

        GUILayout.BeginHorizontal();
        GUILayout.Label("Offense Conditions ", GUILayout.Width(m_witdh_2));
        if (GUILayout.Button("back ", GUILayout.Width(m_witdh_1)))
        {
            GM.audioMNG.Set_sound(SOUNDINX.CLICK);
            GM.buildinginfo(false);

            close_mb();
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("Ground", GUILayout.Width(m_witdh_1)))
        {
            GM.show_option_ground = !GM.show_option_ground;
            GM.check_optionground();

        }
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("Sky", GUILayout.Width(m_witdh_1)))
        {
            GM.show_option_sky = !GM.show_option_sky;
            GM.check_optionsky();
        }
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("Level", GUILayout.Width(m_witdh_1)))
        {
            GM.showlevel = !GM.showlevel;
            GM.showlevel_option();
        }
        GUILayout.EndHorizontal();


        GUILayout.EndArea();
    }

    /// <summary>
    /// Draws the board: a title row, a header row, ten data rows and a paging bar. The row buttons
    /// start the hall, replay and challenge downloads.
    /// </summary>
    void sub_ongui_board()
    {
        GUILayout.BeginArea(windowrect);
        GUILayout.BeginHorizontal();
        GUILayout.Label(string.Empty, GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false));
        GUILayout.FlexibleSpace();
        GUILayout.Box("Stratege Board", GUILayout.Width(m_witdh_5));
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("back", GUILayout.Width(m_witdh_1)))
        {
            GM.audioMNG.Set_sound(SOUNDINX.CLICK);
            OnMission(false);
        }
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.Box(using_language[0], GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false));
        GUILayout.Box(using_language[1], GUILayout.MinWidth(m_witdh_3), GUILayout.ExpandWidth(false));
        GUILayout.Box(using_language[2], GUILayout.MinWidth(m_witdh_05), GUILayout.ExpandWidth(false));
        GUILayout.Box(using_language[3], GUILayout.MinWidth(m_witdh_07), GUILayout.ExpandWidth(false));
        GUILayout.Box(using_language[4], GUILayout.MinWidth(m_witdh_13), GUILayout.ExpandWidth(false));
        GUILayout.Box(using_language[5], GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false));
        GUILayout.Box(using_language[6], GUILayout.MinWidth(m_witdh_13), GUILayout.ExpandWidth(false));
        GUILayout.EndHorizontal();
        for (i = 0; i < 10; i++)
        {
            GUILayout.BeginHorizontal();

            //0 no
            if (lists[i].nameindex == -1)
            {
                GUILayout.Label("-", GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false));
            }
            else
            {
                GUILayout.Label(string.Empty+lists[i].nameindex, GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false));
            }
            //1 title
            GUILayout.Label(lists[i].title, GUILayout.MinWidth(m_witdh_3), GUILayout.ExpandWidth(false));
            //2 map hall
            if (lists[i].hall == 0)
            {
                GUILayout.Label("-", GUILayout.MinWidth(m_witdh_05), GUILayout.ExpandWidth(false));
            }
            else if (GUILayout.Button(string.Empty + lists[i].hall, GUILayout.MinWidth(m_witdh_05), GUILayout.ExpandWidth(false)))
            {

                GM.audioMNG.Set_sound(SOUNDINX.CLICK);
                
                GM.resetOptions();


                //어레이번호
                current_using_list_index = i;


                // The count restarts before each pack is checked; each cached pack adds one at
                // once, and each missing pack is requested and counted when its response arrives.
                ready_done = 0;

                //condition file
                if (lists[i].condition == null)
                {
                    string reqstr = s_data.host1 + "maps/" + lists[i].hall + "/" + lists[i].nameindex +"CD";
                    webhelper.get((int)REQ.CD_DOWN, reqstr);
                }
                else
                {
                    ready_done++;

                    mb.SetCondition(lists[i].condition);
                }

                //map_infomation
                if (lists[i].maps == null)
                {
                    string reqstr = s_data.host1 + "maps/" + lists[i].hall + "/" + lists[i].nameindex;
                    webhelper.get((int)REQ.MAP_DOWN, reqstr);
                }
                else
                {
                    ready_done++;
                    pack_preview(lists[i].maps);
                }


                // When both packs were cached, map view opens in the same frame; otherwise the
                // board waits up to 15 seconds.
                if (ready_done >= 2)
                {
                    //# 맵 컨트롤 들어감 
                    go_to_map();
                }
                else
                {
                    action_ani = ms_state.wait_to_map;
                    waittime = Time.time + 15; //wait 15s
                }
            }
            //3  best
            if (lists[i].best_percent == 0)
            {
                GUILayout.Label("-", GUILayout.MinWidth(m_witdh_07), GUILayout.ExpandWidth(false));
            }
            else
            {
                GUILayout.Label(lists[i].best_percent + "%", GUILayout.MinWidth(m_witdh_07), GUILayout.ExpandWidth(false));
            }

            //4 challenger

            GUILayout.Label(lists[i].changllener, GUILayout.MinWidth(m_witdh_13), GUILayout.ExpandWidth(false));


            //5 replay
            if (lists[i].replay)
            {


                if (GUILayout.Button(">", GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false)))
                {

                    GM.audioMNG.Set_sound(SOUNDINX.CLICK);

                    // Replay needs the clip and the map pack. Unlike the hall button, there is no
                    // same-frame check, so even with both cached, Update moves on next frame from
                    // wait_replay.
                    ready_done = 0;


                    current_using_list_index = i;


                    //clip file
                    if (lists[i].clip == null)
                    {
                        string reqstr = s_data.host1 + "clips/" + lists[i].nameindex + ".clip";
                        webhelper.get((int)REQ.CLIP_DOWN, reqstr);
                    }
                    else
                    {
                        ready_done++;
                        GM.rep.Setpack(lists[i].clip);
                    }

                    //map_infomation
                    if (lists[i].maps == null)
                    {
                        string reqstr = s_data.host1 + "maps/" + lists[i].hall + "/" + lists[i].nameindex;
                        webhelper.get((int)REQ.MAP_DOWN, reqstr);
                    }
                    else
                    {
                        ready_done++;

                        pack_preview(lists[i].maps);
                    }

                    action_ani=ms_state.wait_replay;
                    waittime = Time.time + 40; //wait 40s
                }

            }
            else
            {
                GUILayout.Label("-", GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false));
            }

            //6 state
            if (lists[i].best_percent == 0)
            {
                if (lists[i].hall >= 7)
                {
                    if (GUILayout.Button(using_language[7], GUILayout.MinWidth(m_witdh_13), GUILayout.ExpandWidth(false)))
                    {
                        Go_challenger(i);

                    }
                }
                else
                {
                    GUILayout.Label("-", GUILayout.MinWidth(m_witdh_13), GUILayout.ExpandWidth(false));
                }
            }
            else if (lists[i].best_percent == 100)
            {
                GUILayout.Label(using_language[8], GUILayout.MinWidth(m_witdh_13), GUILayout.ExpandWidth(false));

            }
            else
            {
                if (GUILayout.Button(using_language[7], GUILayout.MinWidth(m_witdh_13), GUILayout.ExpandWidth(false)))
                {
                    Go_challenger(i);

                }
            }



            GUILayout.EndHorizontal();


        }

        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();

        GUILayout.FlexibleSpace();
        if (GUILayout.Button("<", GUILayout.Width(m_witdh_2)))
		{
            GM.audioMNG.Set_sound(SOUNDINX.CLICK);
            // "<" asks for the page starting ten numbers above the first row; for example, a first
            // row of 50 requests nameindex 60, and ">" would request 40.
            webhelper.get((int)REQ.MAPLIST, s_data.host1 + "ncoc_maplist.php?&nameindex=" + (lists[0].nameindex + 10) +"&key="+s_data.key);


        }
        GUILayout.FlexibleSpace();
        nameinx = GUILayout.TextField(nameinx, GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false));
        if (GUILayout.Button("Find", GUILayout.Width(m_witdh_1)))
        {
            GM.audioMNG.Set_sound(SOUNDINX.CLICK);

            try
            {
                // int.Parse throws FormatException for text such as "abc" or an empty box, and
                // OverflowException for numbers beyond the int range. In either case no request is
                // sent.
                webhelper.get((int)REQ.MAPLIST, s_data.host1 + "ncoc_maplist.php?&nameindex=" + int.Parse(nameinx) +"&key="+s_data.key);
            }
            catch (FormatException)
            {
                GM.MSG.SetMSG("Not Map Number");
            }
            catch (OverflowException)
            {
                GM.MSG.SetMSG("Error Map Number");
            }
        }
        GUILayout.FlexibleSpace();
        if (GUILayout.Button(">", GUILayout.Width(m_witdh_2)))
        {
            GM.audioMNG.Set_sound(SOUNDINX.CLICK);

            // A list response with fewer than ten rows means no older page, so ">" only shows a
            // message.
            if (exist_map_count_in_lists < 10)
            {
                GM.MSG.SetMSG("End Of List");
            }
            else
            {
                webhelper.get((int)REQ.MAPLIST, s_data.host1 + "ncoc_maplist.php?&nameindex=" + (lists[0].nameindex - 10) + "&key=" + s_data.key);
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.EndArea();

        
    }

    /// <summary>
    /// Starts a challenge on row inx: it uses the cached condition and map packs or requests the
    /// missing ones under the challenge ids, then waits up to 40 seconds in wait_to_challenger.
    /// </summary>
    void Go_challenger(int inx)
    {
        GM.audioMNG.Set_sound(SOUNDINX.CLICK);

        current_using_list_index = inx;

        ready_done = 0;



        //condition file
        if (lists[inx].condition == null)
        {

            string reqstr = s_data.host1 + "maps/" + lists[inx].hall + "/" + lists[inx].nameindex + "CD";
            webhelper.get((int)REQ.CK_CALLENGE_CD, reqstr);
        }
        else
        {
            ready_done++;

            mb.SetCondition(lists[inx].condition);
        }

        //map_infomation
        if (lists[inx].maps == null)
        {
            string reqstr = s_data.host1 + "maps/" + lists[inx].hall + "/" + lists[inx].nameindex;
            webhelper.get((int)REQ.CK_CALLENGE_MAP, reqstr);
        }
        else
        {
            ready_done++;
            pack_preview(lists[inx].maps);
        }



        //change state
        action_ani = ms_state.wait_to_challenger;
        waittime = Time.time + 40; //wait 40s

    }
}




/// <summary>
/// One board row: list fields from the JSON response, plus condition, map and clip packs cached
/// after their first download.
/// </summary>
public class missionmaps
{
    public int nameindex;
    public string title;
    public byte hall;
    public byte best_percent;
    public string changllener;
    public bool replay;

    public byte[] condition;
    public byte[] maps;
    public byte[] clip;

    /// <summary>
    /// Marks an entry as taken in the mission pool; reset clears it.
    /// </summary>
    public bool usethis;

    public missionmaps()
    {
        
    }
    public void SetByPack()
    {
    }

    /// <summary>
    /// Puts the row back to its empty state: nameindex -1 (shown as "-"), hall and best 0, and
    /// every cached pack dropped, so the next click downloads again.
    /// </summary>
    public void reset()
    {
        nameindex = -1;
        hall = 0;
        best_percent = 0;
        title = "-";
        changllener = "-";
        replay = false;
        condition=null;
        maps=null;
        clip=null;
        usethis=false;
    }

    


}
