/*
 * Keeps two pools of bar icons, a regular one and a castle one, instantiating objects from the
 * dbar_obj_units resource on demand and reusing them across refreshes. SetList fills a pool from a
 * list of dbar_subjects, records the shown GameObjects in DOBJ or DOBJ_CASTLE and hides leftovers.
 * Selection lives in the single seletectedindex. It holds -1 for none, a regular index as is, and
 * a castle index plus 100, which the release methods decode by testing for 100 or more.
 */
using UnityEngine;


public class dbarDisplayManager
{
	public int seletectedindex;
	
	public System.Collections.Generic.List<GameObject> DOBJ        ;
	public System.Collections.Generic.List<GameObject> DOBJ_CASTLE ;
	
	
	public System.Collections.Generic.List<dbar_display_objs> dbarObjs        ;
	public System.Collections.Generic.List<dbar_display_objs> dbarObjs_castle ;
	float icon_gab ;
	Vector3 tv3;
	gm GM;

	public dbarDisplayManager(gm _gm)
	{
		dbarObjs        = new System.Collections.Generic.List<dbar_display_objs>();
		dbarObjs_castle = new System.Collections.Generic.List<dbar_display_objs>();
		
		DOBJ        = new System.Collections.Generic.List<GameObject>();
		DOBJ_CASTLE = new System.Collections.Generic.List<GameObject>();
		icon_gab=0.125f;
		seletectedindex=-1;
		GM = _gm;
	}
	
	/// <summary>
	/// A newly instantiated object is appended at the end of the pool, so an inx past the pool must
	/// equal Count to line up; SetList's ascending loop keeps this true.
	/// </summary>
	public dbar_display_objs GetDisplayObj(int inx, bool castle)
	{
		dbar_display_objs t;

		if (castle)
		{
			if (dbarObjs_castle.Count>inx)
			{
				t=dbarObjs_castle[inx];
			}
			else
			{
				GameObject g = (GameObject) MonoBehaviour.Instantiate ( Resources.Load("dbar_obj_units", typeof(GameObject) ) );
			
				t = g.GetComponent <dbar_display_objs>();
				
				dbarObjs_castle.Add(t);
			}
		}
		else
		{
			if (dbarObjs.Count>inx)
			{
				t=dbarObjs[inx];
			}
			else
			{
				GameObject g = (GameObject) MonoBehaviour.Instantiate ( Resources.Load("dbar_obj_units", typeof(GameObject) ) );
			
				t = g.GetComponent <dbar_display_objs>();
				
				dbarObjs.Add(t);
			}
		}
		return t;
	}
	
	/// <summary>
	/// Maps an icon index to a texture offset on an 8-column grid with step icon_gab: index 10 is
	/// column 2, row 1, giving (0.25, 0.125).
	/// </summary>
	public Vector2 GetIconoffset_units(int ginx)
	{
		return 	new Vector2 (ginx % 8 * icon_gab, ginx / 8 * icon_gab);
	}
	
	public void SetList(System.Collections.Generic.List<dbar_subjects> list, bool building, bool castle)
	{

		int i;

		System.Collections.Generic.List<GameObject> shown;
		System.Collections.Generic.List<dbar_display_objs> pool;
		if (castle)
		{
			DOBJ_CASTLE.Clear();
			shown = DOBJ_CASTLE;
			pool = dbarObjs_castle;			
		}
		else
		{
			DOBJ.Clear();
			shown = DOBJ;
			pool = dbarObjs;
		}
		

		for(i=0;i<list.Count;++i)
		{
			dbar_display_objs d = GetDisplayObj(i, castle);
			d.gameObject.SetActive(true);
			d.TM_level.text =""+list[i].Level;
			d.SetNumber (list[i].Number);
			
			if (building)
			{
				d.Set_material_unit(false);
			}
			else
			{
				d.Set_material_unit(true);
			}
			
			d.IMG_center.material.mainTextureOffset = GetIconoffset_units(list[i].inx);
			
			shown.Add(d.gameObject);
		}
		
		
		// i still holds list.Count here, so only pool entries past the new list are hidden: a pool
		// of 5 with a list of 3 hides entries 3 and 4.
		for(;i<pool.Count;++i)
		{
			pool[i].gameObject.SetActive(false);
		}
	}
	
	
	
	public 	void RebootColor()
	{
		seletectedindex=-1;

		for (int i=0;i<dbarObjs.Count;++i )
		{
			dbarObjs[i].rebootcolor();
		}
			
		for (int i=0;i<dbarObjs_castle.Count;++i )
		{
			dbarObjs_castle[i].rebootcolor();
		}
	}
	
	public void mv_updown(float dy,int inx)
	{
		tv3 = dbarObjs[inx].tr.position;
		tv3.y+=dy;
		
		dbarObjs[inx].tr.position = 	tv3;
	}
	
	/// <summary>
	/// Unlike releaseselected, this also puts seletectedindex back to -1.
	/// </summary>
	public void relese_none_selected()
	{
		
		if (seletectedindex==-1) return;
		
		if (seletectedindex>=100)
		{
			dbarObjs_castle[seletectedindex-100].reset_color();
		}
		else
		{
			dbarObjs[seletectedindex].reset_color();

		}
		seletectedindex=-1;
	}
	
	void releaseselected(int rinx)
	{
		if (rinx==-1) return;
		
		if (rinx>=100)
		{
			dbarObjs_castle[rinx-100].reset_color();
		}
		else
		{
			dbarObjs[rinx].reset_color();
		}
	}
	
	public void selectObj_castle(int inx)
	{
		dbarObjs_castle[inx].Effect(true);		
		
		// Effect runs before this check, so reselecting the current icon still triggers it.
		if ((inx+100)==seletectedindex) return;
		
		releaseselected(seletectedindex);
		
		dbarObjs_castle[inx].selected();
		seletectedindex = 100+inx;
	}
	
	public void selectObj(int inx)
	{
		dbarObjs[inx].Effect(true);		
		
		if (inx==seletectedindex) return;

		// In DEFFENSE mode the previous highlight is neither cleared nor replaced, yet the new
		// index is still recorded.
		if (GM.displayMode!=DISPLAYMODE.DEFFENSE )
		{
			 releaseselected (seletectedindex);
		
			dbarObjs[inx].selected();
		}
		
		seletectedindex=inx;
	}
	
	public void SetNumber(int inx, int number)
	{
		dbarObjs[inx].SetNumber(number);
	}
	
	public void SetNumber_castle(int inx, int number)
	{
		dbarObjs_castle[inx].SetNumber(number);
	}
	
	public void SetNone(int inx)
	{
		dbarObjs[inx].SetNone();
	}
	
	public void Balck(int inx)
	{
		dbarObjs[inx].black();
	}
}
