/*
 * Drives one entry of a unit or building bar: a count label, a center icon, and a background whose
 * color is picked by moving the texture offset along x. The icon's material and scale switch
 * between a unit look and a building look. Effect(true) enlarges the icon once. Update then waits
 * about 0.4 seconds and calls Effect(false), which restores the scale saved for the current unit
 * or building mode.
 */
using UnityEngine;

public class dbar_display_objs : MonoBehaviour {
	public TextMesh TM_number;
	public TextMesh TM_level;
	public Renderer IMG_center;
	public Renderer IMG_bg;
	public Material mUnits;
	public Material mBuildings;

	public Transform tr;
	public float Selected_Effect_Scale;

	int currnet_num;
	Vector2 tv2;
	Vector3 preScale_unit;
	Vector3 preScale_building;
	
	bool usethis;
	bool unitstate;

	int action_ani;
	float lasttime;
	/// <summary>
	/// These are the base scales that Set_material_unit and Effect(false) restore. tv2.y stays
	/// fixed, while the color methods change only tv2.x.
	/// </summary>
	private void Awake()
	{

		preScale_unit.x = 1.75f;
		preScale_unit.y = 1;
		preScale_unit.z = 1.75f;

		preScale_building.x = preScale_building.y = preScale_building.z = 1;
		tv2.y = 0.875f;
		tv2.x = 0;
	}

	public void Set_material_unit(bool On)
	{
		unitstate = On;
		if(On)
		{
			IMG_center.transform.localScale = preScale_unit;
			IMG_center.material = mUnits;
		}
		else
		{
			IMG_center.material = mBuildings;
			IMG_center.transform.localScale = preScale_building;
		}

	}	

	public void SetNone()
	{
		TM_number.text = string.Empty;
	}

	public void SetNumber(int num)
	{
		currnet_num = num;
		TM_number.text = "X "+num.ToString();
	}

	public void Effect(bool On)
	{
		if(On)
		{

			// A repeat call is ignored while a pulse is running, so the scale is not multiplied a
			// second time.
			if(action_ani != 0) return;
			usethis = true;
			IMG_center.transform.localScale =  IMG_center.transform.localScale * Selected_Effect_Scale;
			action_ani=1;
		}
		else
		{
			usethis = false;
			if(unitstate)
			{
				IMG_center.transform.localScale = preScale_unit;
			}
			else
			{
				IMG_center.transform.localScale = preScale_building;
			}
			action_ani=0;			
		}

	}

	public void rebootcolor()
	{
		tv2.x = 0.25f;
		IMG_bg.material.mainTextureOffset = tv2;		
	}

	public void reset_color()
	{
		// A count of 0 shows offset 0, and any other count shows offset 0.25.
		if(currnet_num == 0) tv2.x = 0;
		else tv2.x = 0.25f;
		IMG_bg.material.mainTextureOffset = tv2;		
	}
	public void black()
	{
		tv2.x = 0;
		IMG_bg.material.mainTextureOffset = tv2;
	}

	public void selected()
	{
		tv2.x = 0.125f;
		IMG_bg.material.mainTextureOffset = tv2;	
	}

	void Update () 
	{
		if(!usethis) return;
		switch(action_ani)
		{
		case 1:
			lasttime = Time.time +0.4f;
			action_ani =2;
			break;
		case 2:
			if(lasttime < Time.time) Effect(false);
			break;
		}
	}
}
