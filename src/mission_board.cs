/*
 * Builds and colours the 32 unit tiles that show or edit attack conditions. init spawns the tiles
 * in a grid. SetCondition decodes a byte condition pack onto them. For editing, init_for_upload
 * must run first, because it loads the per-tile max levels that SetLev_unit and the selection
 * colouring compare against. set_unit_selection then keeps exactly one tile in its selected
 * colour.
 */
using UnityEngine;
using System.Collections.Generic;

public class mission_board : MonoBehaviour {

	public Transform s1;

	public List<condition_unit_ctls> board_objs;

	public TextMesh text;
	/// <summary>
	/// This is a reference to the unit manager's max-level array, indexed by tile list index, and
	/// it stays null until init_for_upload runs.
	/// </summary>
	int [] max;
	public gm GM;
	/// <summary>
	/// Starts at 0, so the first selection deselects tile 0.
	/// </summary>
	int pre_selection_inx;

	public byte[] current_cd_pack;
	public int current_having_nameindex;

	public void set_condition_text(int troop,int sp, int c_level) {
		text.text = "Troop :"+troop+"  Spell :"+sp+"  Castle Lev :"+c_level;
	}
	// 주의.. 보드안에 있는  인덱스가 아님.
	public int get_list_indexbyGINX(int ginx) {
		// Converts a pack unit index to a tile list index: 0..18 stay the same and 19..35 drop by
		// 4, so 24 maps to 20.
		if(ginx<=18) return ginx;
		if(ginx<=35) return ginx-4;
		return -1;
	}
	public int get_ginx_by_list_index(int i) {
		// This is the inverse of the mapping above: tile 20 becomes unit index 24.
		if(i<=18) return i;
		if(i<=35) return i+4;
		return -1;
	}

	public void SetCondition(byte[] conditions) 
	{
		int troop=0;
		int sp=0;
		int c_level=0;
		int ucount=0;
		
		// Troop is stored big-endian in the first two bytes, so bytes 0 and 240 decode to 240.
		troop = conditions[0];
		troop <<=8;
		troop+= conditions[1];
		
		sp = conditions[2];
		c_level = conditions[3];

		// Each unit entry takes two bytes, an index and a level, starting at offset 5.
		ucount = conditions[4];
		set_condition_text (troop, sp, c_level);

		// Every tile is cleared to unused at level 0 first, so units missing from the pack stay
		// unused.
		for(int i=0;i<32;i++)
		{
			// ui 색깔변경
			board_objs[i].SetBgColor(condition_State_Color.NOT_USEING);
			board_objs[i].setLevel(0);
		}
		// 나머지 보드들에도 색깔 알아서 설정
		int offset;
		int inx;
		for(int i=0;i<ucount;i++)
		{
			offset=(i*2)+5;
			inx = get_list_indexbyGINX(conditions[offset]);

			// A unit at or above its max level gets the max colour, and a lower level gets the
			// normal colour.
			if(GM.unitmamager.unit_max_level[inx] <= conditions[offset+1])
			{
				board_objs[inx].SetBgColor(condition_State_Color.MAX_LEVEL);
			}else {
				board_objs[inx].SetBgColor(condition_State_Color.NORMAL_LEVEL);
			}
			board_objs[inx].setLevel(conditions[offset+1]);
		}
	}

	public void init() {
		board_objs = new List<condition_unit_ctls>();
		GameObject tempobj;
		condition_unit_ctls obtemp;
		Vector3 tv3;
		for(int ca=0;ca<32;ca++)
		{
			tempobj = (GameObject) Instantiate ( Resources.Load("condition_unit",typeof(GameObject)) ) ;
			obtemp = tempobj.GetComponent<condition_unit_ctls>();
			// Setting the name renames the tile's GameObject, and mission_upload reads the index
			// back from it with int.Parse on touch.
			obtemp.name= ""+ca;
			obtemp.ginx =  (GEN_INX) get_ginx_by_list_index(ca);
			board_objs.Add( obtemp);

			tempobj.transform.parent=s1;
			tv3 = Vector3.zero;

			// Five columns per row; tile 7 lands at column 2, row 1, giving x 1.5 and z -1.15.
			tv3.x  =  (ca%5 ) * 0.75f ;
			tv3.z  =  (ca/5 ) * -1.15f ;

			tempobj.transform.localPosition = tv3;

			obtemp.setUnit();

		}
	}

	/// <summary>
	/// This steps one tile's level between 0 and its max and recolours it with the selected
	/// variants. Example with max 3: level 2 goes up to 3 and turns selected-max. Going down from 3
	/// it becomes 2 and turns selected-normal.
	/// </summary>
	public void SetLev_unit(bool up, int inx) {
		int lev = board_objs[inx].current_Level ;
		if(up) // 올림.
		{
			// 최대이면
			if( max[inx]==lev)
			{
			}else {
				// Raising from 0 gives level 1, which is also the max when max is 1.
				if(lev ==0)
				{
					board_objs[inx].setLevel (1);
					board_objs[inx].SetBgColor (max[inx] == 1 ? condition_State_Color.SELECTED_MAX_LEVEL : condition_State_Color.SELECTED_NORMAL_LEVEL);
				}else {
					board_objs[inx].setLevel (lev+1);
					if(max[inx] == board_objs[inx].current_Level)
					{
						board_objs[inx].SetBgColor (condition_State_Color.SELECTED_MAX_LEVEL);
					}
				}

			}

		}else {
			// 최소이면
			if(lev == 0) 
			{
			}else { // 낮추어줌.
				// Lowering from the max can never reach max again, so the colour is chosen from
				// the old level. It is unused if the old level was 1 and normal otherwise.
				if(max[inx]==lev)
				{
					board_objs[inx].setLevel(lev-1);
					board_objs[inx].SetBgColor (lev == 1 ? condition_State_Color.SELECTED_NOT_USEING : condition_State_Color.SELECTED_NORMAL_LEVEL);
				}else {
					board_objs[inx].setLevel(lev-1);
					// Below the max, lowering changes the colour only when the level reaches 0.
					if(board_objs[inx].current_Level == 0) {
						board_objs[inx].SetBgColor (condition_State_Color.SELECTED_NOT_USEING);
					}
					
				}
					
			}
				
		}
	}

	public void init_for_upload() {
		// Upload starts with every unit allowed at its max level, which means no restriction.
		max= GM.unitmamager.unit_max_level;
		for(int inx=0; inx<32; inx++)
		{
			board_objs[inx].SetBgColor( condition_State_Color.MAX_LEVEL ) ;
			board_objs[inx].setUnit();
			board_objs[inx].setLevel (max[inx]);
		}

	}

	/// <summary>
	/// When release is true the tile gets its plain colour for its level; otherwise it gets the
	/// selected colour for that level.
	/// </summary>
	public void sub_set_unit_selection(int inx, bool release) {
		if(release) {
			if(board_objs[inx].current_Level>=1) {
				if(board_objs[inx].current_Level==max[inx]) {
					board_objs[inx].SetBgColor(condition_State_Color.MAX_LEVEL);
				} else {
					board_objs[inx].SetBgColor(condition_State_Color.NORMAL_LEVEL);
				}
			} else {
				board_objs[inx].SetBgColor(condition_State_Color.NOT_USEING);
			}
		}else {
			if(board_objs[inx].current_Level>=1) {
				if(board_objs[inx].current_Level==max[inx]) {
					board_objs[inx].SetBgColor(condition_State_Color.SELECTED_MAX_LEVEL);
				} else {
					board_objs[inx].SetBgColor(condition_State_Color.SELECTED_NORMAL_LEVEL);
				}
			} else {
				board_objs[inx].SetBgColor(condition_State_Color.SELECTED_NOT_USEING);
			}
		}
	}
	public void set_unit_selection(int inx) {
		// The previous tile is released only when it differs from the new one, so reselecting the
		// same tile just reapplies the selected colour.
		if(pre_selection_inx != inx){
			sub_set_unit_selection(pre_selection_inx, true);
		}
		sub_set_unit_selection(inx, false);
		pre_selection_inx = inx;
	}
	public int Get_Unit_Level(int inx){
		return board_objs[inx].current_Level;
	}
}
