/*
 * Runs a map-browsing page with an IMGUI panel that lists downloaded layouts, grouped either by
 * town hall level 7 to 11 or by a search result. Picking a layout decodes it into building
 * placements, extra flags and clan castle units, and hands them to GM for display. OnUse shows or
 * hides the page camera and resets the browser. OnGUI draws the panel each frame, and mUpdate
 * handles taps on 3D buttons seen by that camera. Each hall_element holds a list of dp_element
 * entries plus a READY/DOWNING state that gates the refresh and more buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class downpage : MonoBehaviour {
	public Camera downpageCamera;
	public gm GM;
	public GUISkin guisk;

	hall_element[] map_list;
	hall_element search_list;
	List <dp_element> all_dpobj;

	List <byte[]> downmaps;
	Ray ray;
	RaycastHit hit;

	TouchScreenKeyboard keyboard;
	bool keyboardON;
	Vector2 scrollPos;
	Vector3 tv3;

	bool usethis;
	float lasttime;
	string touched;

	string url ="http://maps.example/coc_download.php";
	Rect gui_X_Area;

	public int selectednumber;
	public Texture bg;
	int mapnumber;
	string editmode;
	bool state_townhall;
	int lastnum;
	bool drow_done;

	WWWHelper webhelper;
	Info_update[] ius;
	addtion_Info current_info;
	List<dbar_subjects> list_db_sub;

	static Dictionary <string, int> ab;

	/// <summary>
	/// There is one hall_element per hall level from 7 to 11. ius holds one slot per map object and
	/// is refilled by each preview.
	/// </summary>
	private void Awake()
	{
		downmaps = new List<byte[]>();
		ius = new Info_update[gmdata.allobjectNumber];
		current_info = new addtion_Info();
		map_list = new hall_element[5];
		list_db_sub = new List<dbar_subjects>();
		for(int i =0 ;i <map_list.Length; i++)
		{
			map_list[i] = new hall_element();
		}
		all_dpobj = new List<dp_element>();
		search_list = new hall_element();

	}

	private void Start()
	{
		webhelper = WWWHelper.Instance;
		webhelper.OnHttpRequest += OnHttpRequest;
		
	}

	public void set_font_size(Rect trect)
	{
		// Font size scales with screen width against an 800-pixel base. At 1600 pixels wide the
		// factor is 2 and the size is 46.
		float swidth = (float)Screen.width/800;
		guisk.button.fontSize = Mathf.FloorToInt(23*swidth);

		guisk.label.fontSize = guisk.button.fontSize;

		// Touches inside this rectangle do not scroll the list in OnGUI.
		gui_X_Area = trect;
	}

	public void OnUse(bool On)
	{
		usethis = On;
		downpageCamera.gameObject.SetActive(On);
		if(On)
		{
			state_townhall = true;
			// Opening the page always starts on hall 11, in town hall mode, with nothing selected.
			mapnumber = 11;
			selectednumber = -1;
			
		}
	}

	/// <summary>
	/// Previews the first raw byte map stored in downmaps.
	/// </summary>
	private void drow()
	{

		pack_preview(downmaps[0]);		
	}

	private void drow(dp_element dp)
	{
		// Decoding runs only once per selection. The > button clears drow_done, so the next OnGUI
		// pass decodes the newly chosen map.
		if(drow_done) return;
		drow_done = true;

		pack_preview(dp);		

	}

	private void sub_ongui_upside()
	{
      	if(state_townhall)
       	{    
            if(GUILayout.Button ("검색"))
            {
            	state_townhall = false;
            }
            GUILayout.FlexibleSpace();

      		GUILayout.BeginHorizontal();
            if(GUILayout.Button (" << "))
            {
            	GM.audioMNG.Set_sound(SOUNDINX.CLICK);
            	// The arrow buttons keep mapnumber between 7 and 11, which is the range map_list
            	// covers.
            	if(mapnumber> 7)
            		mapnumber --;
            }
            GUILayout.FlexibleSpace();
            GUILayout.Label("hall : "+ mapnumber);
            GUILayout.FlexibleSpace();
            if(GUILayout.Button (" >> "))
            {
            	GM.audioMNG.Set_sound(SOUNDINX.CLICK);
            	if(mapnumber<11)
            		mapnumber ++;
            }
            GUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();

        }
        else
        {
            if(GUILayout.Button ("townhall"))
            {
            	state_townhall = true;
            }
            GUILayout.FlexibleSpace();

			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
            if(GUILayout.Button ("Search"))
            {
            	GM.audioMNG.Set_sound(SOUNDINX.CLICK);
            	keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.NumberPad, 
            	false, true,false,false,"Input Number");            	
            	keyboardON = true;
            }

			// The keyboard is polled on each OnGUI pass. When it is done, its text goes to
			// down_search; cancelling simply stops the polling.
			if(keyboardON)
			{
				if(keyboard.done)
				{
					editmode = keyboard.text;
					down_search(editmode);
					keyboardON = false;
				}
				else if(keyboard.wasCanceled)
					keyboardON = false;
			}
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
        }	
	}

	private void sub_ongui_downside()
	{


        hall_element target;
        if(state_townhall)
        {
     		// The index is the hall level minus 7, so hall 9 uses map_list[2].
     		target = map_list[mapnumber-7];
            if(GUILayout.Button ("refresh"))
            {
            	GM.audioMNG.Set_sound(SOUNDINX.CLICK);
            	// reset clears the in-use flag of each listed entry, then empties the list.
            	target.reset();
            	
            	if(target.curent_state == hall_element.STATES.READY)
            	{
            		target.curent_state =  hall_element.STATES.DOWNING;
	            	down(mapnumber,-1);          		
	            }
	            	
            }	

				
        }
        else
        {
			target = search_list;

            if(GUILayout.Button ("refresh"))
            {
            	GM.audioMNG.Set_sound(SOUNDINX.CLICK);
            	target.reset();
            	if(target.curent_state == hall_element.STATES.READY)
            	{
            		target.curent_state =  hall_element.STATES.DOWNING;
					down("-1");           		
            	}
            }	
        	
        }	

		if(target.Lmaps.Count >0)
		{
			List<dp_element> maps = target.Lmaps;

			// The number of the last listed entry becomes the cursor passed to the next "more"
			// request; -1 is used when the list is empty.
			lastnum = maps[maps.Count-1].pack_nameinx;
			for(int i = 0; i < maps.Count; i ++)
			{
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				GUILayout.Label(" ------------- ");
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				GUILayout.Label("No."+maps[i].pack_nameinx);
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();

			
				GUILayout.BeginHorizontal();
		
				GUILayout.FlexibleSpace();
				

				if(selectednumber == maps[i].pack_nameinx)
				{
					GUILayout.Label("selected");
					drow (maps[i]);
				}					
				else
				{
					GUILayout.FlexibleSpace();
					if(GUILayout.Button (">", GUILayout.Width(Screen.width*0.1f)))
					{
						GM.audioMNG.Set_sound(SOUNDINX.CLICK);
						selectednumber = maps[i].pack_nameinx;
						drow_done = false;
					}
				}
				
		
				GUILayout.EndHorizontal();
			}
		}
		else
		{
			lastnum = -1;
		}
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// The && short-circuits, so the more button is drawn only while the target is READY.
		if((target.curent_state == hall_element.STATES.READY)&&
		GUILayout.Button ("more", GUILayout.Width(Screen.width*0.2f)))
        {
        	GM.audioMNG.Set_sound(SOUNDINX.CLICK);
        	target.curent_state =  hall_element.STATES.DOWNING;
        	if(state_townhall)
        	{
        		down(mapnumber,lastnum);

        	}
        	else
        	{
        		down(string.Empty+lastnum);
        	}
        }
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

	}
	
	public void OnGUI()
	{
		if(!usethis) return;

		if(Input.touchCount >0)
		{
			// Drags that start outside the button area scroll the list by the touch delta.
			if(!gui_X_Area.Contains(Input.GetTouch(0).position))
				scrollPos+= Input.GetTouch(0).deltaPosition;
		}



		GUI.skin = guisk;

		GUILayout.BeginArea (new Rect(0, Screen.height*0.15f, Screen.width*0.3f, Screen.height*0.85f)); 
		
		sub_ongui_upside();

		scrollPos = GUILayout.BeginScrollView(scrollPos, true,true ,GUIStyle.none,GUIStyle.none, 
		GUILayout.Width(Screen.width*0.3f) ,  GUILayout.Height(Screen.height*0.63f));										
		
		sub_ongui_downside();

		GUILayout.EndScrollView();
		GUILayout.FlexibleSpace();
		GUILayout.EndArea();	

	}
	
	public bool mUpdate()
	{
		if(!usethis) return false;
		
		if(Input.touchCount > 0)
		{
			// A tap counts only if the touch begins and ends on objects with the same name within
			// 50 units. Returning true tells the caller that the touch was used.
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				touched = null;
				ray = downpageCamera.ScreenPointToRay(Input.GetTouch(0).position);
				if(Physics.Raycast(ray ,out hit, 50))
				{
					touched = hit.transform.name;
				}
			}
			if(Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				ray = downpageCamera.ScreenPointToRay(Input.GetTouch(0).position);
				if(Physics.Raycast(ray ,out hit, 50))
				{
					if(touched == hit.transform.name)
					{
						check_touch_event(touched);
						return true;
					}	

				}

			}		
			
		}
		
		return false;
		
	}
	
	private void check_touch_event(string doing)
	{
		switch(doing)
		{
		case "dp_save":
			GM.audioMNG.Set_sound(SOUNDINX.CLICK);
		
			// Replaces the clan castle unit list stored for the current map with the units decoded
			// by the last preview.
			List<dbar_subjects> subs = s_data.GD.maps_clancastle_unit[s_data.GD.current_map_namenumber];
			subs.Clear();
			for(int i = 0; i < list_db_sub.Count ; i++)
				subs.Add(list_db_sub[i]);
			
			Debug.Log("CALL?????????????????WAHT??????????????????????");

			break;
		case "dp_exit":
			GM.audioMNG.Set_sound(SOUNDINX.CLICK);
			GM.buildinginfo(false);
			GM.setStage();

			break;
		}
	}
	
	private void down_replaydown()//replay_download
	{
	}

	private void down_search(string number)
	{
		search_list.Lmaps.Clear();
	}

	private void down(int hall, int number)
	{

	}

	private void down(string number)
	{

	}

	private void OnHttpRequest(int requestid, WWW www)
	{
		switch(requestid)
		{		
		case (int)REQ.CLIP_DOWN:
			break;
		case (int)REQ.DEL:
			break;
		}
	}

	private void pack_preview(byte[] pack)
	{
		int j;

// map
		j = 0;
		// The raw layout is four bytes per object (level, x, y, on-map flag), then a 4-byte
		// addition int read by BitConverter in machine byte order. After that come one unit-count
		// byte and that many 4-byte dbar_subjects ints. With N objects, the addition starts at 4N,
		// the count at 4N+4 and the first unit at 4N+5.
		for(int i =0 ; i < gmdata.allobjectNumber; i++)
		{
			ius[i].index = i;
			ius[i].lev = pack[j];
			j++;
			ius[i].x = pack[j];
			j++;
			ius[i].y = pack[j];
			j++;
			ius[i].onInMap= pack[j];
			j++;
		}

// addition
		current_info.SetDataFromDB(System.BitConverter.ToInt32(pack,j));
		j+=4;
		GM.sub_SetDefenseObj(ius, current_info);


		int unitcount = pack[j];
		j++;
		// With a count of zero, the previous unit list and the clan castle display are left
		// unchanged.
		if(unitcount>0)
		{
			list_db_sub.Clear();
			for(int i = 0 ; i < unitcount; i ++)
			{
				dbar_subjects ms = new dbar_subjects();
				ms.SetDataFromDB(System.BitConverter.ToInt32(pack,j));
				j+=4;
				list_db_sub.Add(ms);
			}
			GM.unitboard.sub_Renovate_clancastle(list_db_sub,ius[s_data.GD.cc_binx].lev);
		}

	}

	private void pack_preview(dp_element dp)
	{
		int db;
		int[] pack = dp.pack_map;
		
		// map
		for(int i =0 ; i < gmdata.allobjectNumber; i++)
		{
			db = pack[i];
			ius[i].index = i;
			// Each int packs level, x, y and on-map flag in descending byte order. Each one is
			// isolated with GM's mask and shifted down.
			ius[i].lev = (byte)((db & GM.MASK_INFO_LEV) >> 24);
			
			ius[i].x = (byte)((db & GM.MASK_INFO_X) >> 16);
			
			ius[i].y = (byte)((db & GM.MASK_INFO_Y) >> 8);

			ius[i].onInMap = (byte)((db & GM.MASK_INFO_ON));

			

		}
		
		// addition

		current_info.SetDataFromDB(dp.addtion);
		GM.sub_SetDefenseObj(ius, current_info);

		// Clan units are rebuilt only when the clan castle object is placed on the map.
		if(ius[s_data.GD.cc_binx].onInMap != 0)
		{
			list_db_sub.Clear();
			for(int i = 0 ; i < dp.pack_clanunits.Length; i ++)
			{
				dbar_subjects ms = new dbar_subjects();
				ms.SetDataFromDB(dp.pack_clanunits[i]);
				list_db_sub.Add(ms);
			}
			GM.unitboard.sub_Renovate_clancastle(list_db_sub, ius[s_data.GD.cc_binx].lev);
		}

	}
	/// <summary>
	/// Returns the first pooled element that is not in use, reset and marked as in use. If none is
	/// idle, a new reset element is made instead.
	/// </summary>
	private dp_element get_dp_obj()
	{
		for(int i =0 ; i < all_dpobj.Count ; i++)
		{
			if(!all_dpobj[i].usethis)
			{
				all_dpobj[i].reset();
				return all_dpobj[i];
			}
		}
		dp_element tdpelem = new dp_element();
		tdpelem.reset();
		return tdpelem;
	}

}

class hall_element
{
	public List <dp_element> Lmaps;
	
	public STATES curent_state;

	public hall_element()
	{  	
		Lmaps = new List<dp_element>();
	}

	public enum STATES
	{
		READY,
		DOWNING,
		DOWNING_REFRESH				
	}

	/// <summary>
	/// Clearing usethis is what lets get_dp_obj hand a pooled element out again.
	/// </summary>
	public void reset()
	{
		for(int i =0 ; i < Lmaps.Count;i++)
		{
			Lmaps[i].off();
		}
		Lmaps.Clear();
	}
}

class dp_element
{
	public bool usethis;
	public int pack_nameinx;
	public int addtion;
	public int[] pack_map;
	public int[] pack_clanunits;

	public dp_element()
	{
		// pack_map is fixed at 395 ints. reset clears all of them and drops the clan unit array.
		pack_map = new int[395];
	}
	public void off()
	{
		usethis= false;
	}

	public void reset()
	{
		usethis = true;
		pack_nameinx = 0;
		addtion = 0;
		for(int i = 0; i < 395; i++)
			pack_map[i] = 0;
		pack_clanunits = null;
	}
}
