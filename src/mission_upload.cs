/*
 * Drives the screen where the player sets attack limits on their map and uploads it. OnUse opens
 * or closes the screen, resets troop, spell and castle level to their maxima, and makes
 * mission_board show every tile at its max level. OnGUI draws the IMGUI panel, whose throttled
 * buttons change those values or the selected tile's level through mission_board. Update changes
 * the selected tile on touch. Upload posts gm's map pack and getpack_condition's bytes through
 * WWWHelper, and OnHttpRequest shows the reply and clears the uploading flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class mission_upload : MonoBehaviour {
	RaycastHit hit;
	Ray ray;
	/// <summary>
	/// This is a tile list index, and it also indexes the unit name arrays.
	/// </summary>
	int selectedInx=0;

	public mission_board mb;

	public gm GM;
	bool usethis;

	public Camera mbCamera;

	public GUISkin guisk;
	TouchScreenKeyboard keyboard;

	string titlestr="";
	string seleted_unit_name;

	string c_info;
	int c_lev;
	int troop;
	int sp;

	public WWWHelper webhelper;

	/// <summary>
	/// This is the next time a held button may act again, and one value is shared by all buttons.
	/// </summary>
	float dtitme=0.0f;	

	public void init()
	{
		eng = new string[]{"Offense Conditions " , "Title", "Troop", "Spell" , "Caln Castle", "Upload" };
		// Entries are used by position: heading, title, troop, spell, castle and upload button, in
		// both languages.
		kor = new string[]{"공격자 제한설정 " , "제목", "유닛", "마법 ", "클랜성", "올리기" };
		
		// There are 32 names in tile list order, matching the board's 32 tiles.
		unitname = new string[]{ "Barbarian", "Archer",  "Giant", "Goblin", "Wall Breaker", "Balloon", 
			"Wizard", "Healer", "Dragon", "P.E.K.K.A", "Baby Dragon", "Miner", "Minion", "Hog Rider",
			"Valkyrie", "Golem","Witch","Lava Hound","Bowler",
			"Lightning",    "Healing",        "Rage",       "Jump",       "Freeze",     "Clone", 
			"Poison",         "Earthquake",         "Haste",      "Skeleton", 
			"BarBarian King" ,  "Archer Queen",    "Grand Warden"         }   
			
		;
		
		unitnamekor = new string[]{"바바리안", "아처", "자이언트", "고블린", "해골 돌격병", "해골 비행선", 
			"마법사", "치유사", "드래곤", "P.E.K.K.A", "베이비 드래곤", "광부", "미니언", "호그 라이더",
			"발키리", "골렘","마녀","라바 하운드","볼러",
			"번개마법",    "회복마법",        "분노마법",       "이동마법",       "얼음마법",     "복제마법", 
			"독마법",         "지진마법",         "신속마법",      "해골마법", 
			"바바리안 킹" ,  "아처 퀸",    "그랜드 워든"         }   

		;
		using_lan_name = unitname;
		using_lan = eng;

	}
	public void setkor() {
		using_lan_name = unitnamekor;
		using_lan = kor;
	}

	// 바이트 배열 만들기..
	// short - 유닛 수 - 유닛 index level 로 이루어져있다.
	// 예) 2(short) + 1(마법) + 1(성 레벨)  + 1( unit 총 수 ) + 1( unit index ) +1( unit level )
	public byte[] getpack_condition()
	{
		// Five fixed bytes come first, plus two per tile whose level is non-zero; for example,
		// three restricted tiles give 11 bytes.
		int length=5;

		int offset;

		int usingcount=0;

		List<condition_unit_ctls> tiles = mb.board_objs;
		
		for(int i=0;i<tiles.Count;i++)
		{
			if(tiles[i].current_Level!=0)
			{
				length+=2;
				usingcount+=1;
			}
		}
		byte[] bcon = new byte[length];
		// troop .
		short ss = (short) troop;
		
		// Troop is written high byte first, which is the order mission_board.SetCondition reads
		// back.
		bcon[0] = (byte)(ss>>8);
		bcon[1] = (byte) ss;

		// spell
		bcon[2] = (byte) sp;
		//cast lev
		bcon[3] = (byte)c_lev;

		// unit count
		bcon[4] = (byte)usingcount;

		offset =5;

		for(int i=0;i<tiles.Count;i++){ 
			if(tiles[i].current_Level>0){
				// Tile indexes above 18 gain 4 to become pack unit indexes, so tile 20 is written
				// as 24.
				if(i<=18)
				{
					bcon[offset]= (byte) i;
				}else {
					bcon[offset]= (byte) (i+4);
				}
				offset+=1;
				bcon[offset]= (byte) tiles[i].current_Level;
				offset+=1;
			}
		}
		Debug.Log("offset="+offset+"total="+length);

		// 리턴 ..
		return bcon;
	}

	void set_troop_number(bool up)
	{
		GM.audioMNG.Set_sound (SOUNDINX.CLICK);

		// Troop moves in steps of 5 between 0 and 240, starting from 240 on open.
		if(up)
		{
			// 240 까지.
			if(troop>=240) return;
			troop+=5;
		}else {
			if(troop<=0)  return;
			troop-=5;
		}
		mb.set_condition_text (troop, sp, c_lev);
	}

	void set_sp_number(bool up)
	{
		GM.audioMNG.Set_sound (SOUNDINX.CLICK);
		if(up)
		{
			// The spell count stays within 0..11.
			if(sp>=11) return;
			sp+=1;
		}else {
			if(sp<=0) return;
			sp-=1;
		}
		mb.set_condition_text (troop, sp, c_lev);
	}

	void set_clev_number(bool up)
	{
		GM.audioMNG.Set_sound (SOUNDINX.CLICK);

		if(up)
		{
			// Castle level stays within 0..7, and each change refreshes the hint text.
			if(c_lev>=7) return;
			c_lev+=1;
		}else {
			if(c_lev<=0) return;
			c_lev-=1;
		}
		setC_info();
	}		
	public void OnHttpRequest(int requestid, WWW www )  {
		switch((REQ) requestid)
		{
		// The upload reply clears the uploading flag and shows the server's text as a message.
		case REQ.UPLOAD : {
			s_data.GD.uploading=false;
			GM.MSG.SetMSG(www.text);

		}break;
		}
	}

	/// <summary>
	/// RepeatButton reports true on every GUI pass while it is held, so this lets an action through
	/// at most once per 0.15 seconds.
	/// </summary>
	bool repeat_condition() {
		if(dtitme<Time.time) {
			dtitme =Time.time+0.15f;
			return true;
		}
		return false;
	}

	string[] kor;
	string[] eng;
	string[] using_lan;

	public string[] unitnamekor;
	public string[] unitname;

	string[] using_lan_name;

	public Rect windowrect;

	public float m_witdh_3;
	public float m_witdh_5;
	public float m_witdh_2;
	public float m_witdh_1;

	void OnGUI() {
		// The panel is drawn only between OnUse(true) and OnUse(false).
		if(!usethis) return;

		GUI.skin = guisk;

		GUILayout.BeginArea(windowrect);
		
		GUILayout.BeginHorizontal();
		GUILayout.Label( using_lan[0],  GUILayout.MinWidth(m_witdh_2) , GUILayout.ExpandWidth(false)  ) ;
		GUILayout.FlexibleSpace();
		
		if( GUILayout.Button( "back " ,  GUILayout.MinWidth(m_witdh_1) , GUILayout.ExpandWidth(false))) {
			GM.audioMNG.Set_sound (SOUNDINX.CLICK);
			OnUse(false);
		}
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(using_lan[1], GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false));
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// The title is limited to 17 characters.
		titlestr = GUILayout.TextField(titlestr, 17, GUILayout.MinWidth(m_witdh_3), GUILayout.ExpandWidth(false));
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// This shows the name and current level of the tile last picked in Update.
		GUILayout.Label(using_lan_name[selectedInx], GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false));
		GUILayout.Label("Lev  "+mb.Get_Unit_Level(selectedInx), GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false));
		if(GUILayout.RepeatButton("+", GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false))) {
			if(repeat_condition()){
				GM.audioMNG.Set_sound (SOUNDINX.CLICK);
				mb.SetLev_unit(true, selectedInx);
			}
		}
		if(GUILayout.RepeatButton("-",GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false))) {
			if(repeat_condition()){
				GM.audioMNG.Set_sound (SOUNDINX.CLICK);
				mb.SetLev_unit(false, selectedInx);
			}
		}
		GUILayout.EndHorizontal();
		
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(using_lan[2], GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false));
		GUILayout.Label(""+troop, GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false));
		if(GUILayout.RepeatButton("+",GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false))) {
			if(repeat_condition())
				set_troop_number(true);
		}
		if(GUILayout.RepeatButton("-",GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false))) {
			if(repeat_condition())
				set_troop_number(false);
		}
		
		GUILayout.EndHorizontal();
		
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(using_lan[3], GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false));
		GUILayout.Label(""+sp, GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false));
		if(GUILayout.RepeatButton("+",GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false))) {
			if(repeat_condition())
				set_sp_number(true);
		}
		if(GUILayout.RepeatButton("-",GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false))) {
			if(repeat_condition())
				set_sp_number(false);
		}
		
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(using_lan[4],GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false));
		GUILayout.Label("Lev "+c_lev, GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false));
		if(GUILayout.RepeatButton("+", GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false))) {
			if(repeat_condition())
				set_clev_number(true);
		}
		if(GUILayout.RepeatButton("-",GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false))) {
			if(repeat_condition())
				set_clev_number(false);
		}
		
		GUILayout.EndHorizontal();
		
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(c_info ,GUILayout.MinWidth(m_witdh_1), GUILayout.ExpandWidth(false));
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		
		if( GUILayout.Button( using_lan[5]   ,  GUILayout.MinWidth(m_witdh_2) , GUILayout.ExpandWidth(false))) {
			GM.audioMNG.Set_sound (SOUNDINX.CLICK);
			// While an upload is pending, another press only shows a wait message.
			if(GM.gd.uploading )
			{
				GM.MSG.SetMSG("Uploading.. Please wait",5);
			}else {
				Info_update[] b;
				b= GM.gd.maps[ GM.gd.current_map_namenumber];
				if(b== null){
					GM.MSG.SetMSG("Can't Upload. No Map!!");
				}else if(b[0].lev <= 6 ) {
					GM.MSG.SetMSG("Can't Upload. Townhall Lev 7 or more",5);
				} else {

					int count =0;
					// Only entries with onInMap equal to 1 count, and more than 9 are needed.
					for(int i=0;i<b.Length;i++) {
						if(b[i].onInMap == 1) count++;
					}
					
					if(count>9) {
						Debug.Log("good");
						byte[] bckpack;
						byte[] bcon;
						
						bckpack = GM.getpack_map();
						
						bcon = getpack_condition();
						
						webhelper.post_upload_map(titlestr, bckpack, bcon);

						// Closing the screen clears the flag, so it is set after closing and stays
						// set until the reply arrives.
						OnUse(false);
						GM.gd.uploading=true;
					}else {
						GM.MSG.SetMSG("Can't Upload. Not enough number of building");
					}
				}
			}
		}
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndArea();
	}
	void setC_info() {
		// This sets the hint line for the chosen castle level; levels outside 0..7 keep the
		// previous text.
		switch(c_lev) {
		case 0  : c_info="troop : -   spell : -"; break;
		case 1  : c_info="troop : 10  spell : -"; break;
		case 2  : c_info="troop : 15  spell : -"; break;
		case 3  : c_info="troop : 20  spell : -"; break;
		case 4  : c_info="troop : 25  spell : 1"; break;
		case 5  : c_info="troop : 30  spell : 1"; break;
		case 6  : c_info="troop : 35  spell : 1"; break;
		case 7  : c_info="troop : 35  spell : 2"; break;

		}

		mb.set_condition_text (troop, sp, c_lev);
	}	

	public void OnUse(bool On)
	{
		mb.gameObject.SetActive(On) ;

		if(On)
		{
			titlestr = "Teach me";

			// On open, state 5 is set and the defence camera is hidden; closing restores state 1
			// and shows the camera again.
			GM.defensemode_event_state=5;
			GM.defensemode_cam.gameObject.SetActive(false);
			

			selectedInx=0;
			troop = 240;
			sp = 11 ;
			c_lev = 7;
			setC_info();
			usethis = true;	
			// This must run before set_unit_selection, because the selection colours compare each
			// level with the max array it loads.
			mb.init_for_upload();
			mb.set_unit_selection(selectedInx);
		}else {
			GM.defensemode_event_state=1;
			GM.defensemode_cam.gameObject.SetActive(true);
			// This also deactivates this object, so OnGUI and Update stop until it is activated
			// again.
			this.gameObject.SetActive(false);
			usethis=false;
			s_data.GD.uploading=false;
		}
	}

	void Update() 
	{
		if(!this.usethis) return;

		if(Input.touchCount>0 )
		{		
			// Only the first touch, in the frame it begins, can change the selection, using a ray
			// of up to 50 units from the board camera.
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				ray =mbCamera.ScreenPointToRay(Input.GetTouch(0).position);
				
				if(Physics.Raycast(ray , out hit, 50.0f)  && (hit.transform.tag=="mission"))
				{
					GM.audioMNG.Set_sound(SOUNDINX.DBAR_SELECTED);
					selectedInx = int.Parse(hit.transform.name);
					mb.set_unit_selection (selectedInx);
				}
			}
		}
	}
}
