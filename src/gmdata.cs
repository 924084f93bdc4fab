/*
 * Holds the shared battle state: the wall and building grids, the attacking and defending army
 * lists, the deployment bar lists, the hero stat tables and pools of reusable projectiles and
 * effects. The constructor allocates every collection, instantiates the effect prefabs through
 * init and then registers itself as s_data.GD, which GenUnit reads back. The splash, aggro and
 * re-detection methods scan the army, building and wall lists by distance to a point. The
 * projectile getters reuse a pooled object whose usethis is false before instantiating a new
 * prefab. GM is not set here, so it must be assigned before splashdamage or GenUnit runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class gmdata
{
	public UnitManager unitmamager;
	public bool uploading = false;
	public int selected_dbar_index;
	public int amount_troop_deployed = 0;

	public int clancastle_Ginx = 90;
	public int airdefense_Ginx = 25;
	public int xbow_ginx_start = 76;
	public int sw_ginx_start = 33;
	public int st_ginx_start = 82;
	public int inf_ginx_start = 80;
	public int start_wall_index = 122;
	public int cc_binx = 90;

	public OBJs[] MasterArray;
	public List<Info_update[]> maps = new List<Info_update[]> ();
	public List<addtion_Info> maps_addtion = new List<addtion_Info> ();
	public List<List<dbar_subjects>> maps_clancastle_unit = new List<List<dbar_subjects>> ();
	public List<dbar_subjects> challengemode_clancastle_unit = new List<dbar_subjects> ();
	public Rect screen1;
	public Rect screen2;
	public Rect screen_down_mode;
	public bool challenge_attack=false;

	public List<trap> list_trap;
	public List<building> list_building;
	public List<List<wall>> gwalls;
	public List<wall> walls;
	/// <summary>
	/// Allocated in the constructor as a 44 by 44 wall grid and a 45 by 45 building grid; nothing
	/// in this class checks bounds on them.
	/// </summary>
	public wall[,] ck_wall;	
	public OBJs[,] ck_building;


	public List<unit> offense_army;
	public List<unit> defense_army;

	public int current_map_namenumber,max_map_namenumber;

	public babarianking offense_babarian;

	public archerqueen offense_archerqueen;

	public grandwarden offense_grandwarden;

	public nodeManager nodeMNG;

	public List<arrowsc> list_arrow,list_fireball,list_fireball_witch;

	public List<dbar_subjects> list_dedit_subject_buildings,list_ready_subject_units,list_ready_subject_units_castle,
	list_attack_subject_units,list_attack_subject_units_castle,list_replay_subject_units;

	public List<wb> list_for_wb;

	public bombeffect bowleffect,minereffect,bomb,bombm,bombtoweref,springeffect,targetmark,bullet_dragon,bullet_minion,eftome,balloondie;

	public List<spell> spellobjs;
	public bool offense_cc_unit_expose=false,ACRoyalCloak=false,GW_earth_mode=false;
	public Vector3 cc_unit_spos;

	public int babarianlev;
	public float rage_mv_speed,srage_mv_speed,haste_mv_speed, rage_power,current_destroy_percent,
	poison_down_mv_speed,poison_down_at_speed,poison_power;

	/// <summary>
	/// Filled by init_pattern with 10 rows of 5 offsets, each with y equal to 0, so every offset
	/// lies in the ground plane.
	/// </summary>
	public Vector3[,]pattern;

	public int spellcount;
	public int number_max_unit,number_max_spell,number_max_unit_castle,number_max_spell_castle;
	public int number_current_unit,number_current_spell,number_current_unit_castle,number_current_spell_castle;
	public movemark mmark;
	public gm GM;
	public GameObject flag;
	public int destroyed_building_count;

	/// <summary>
	/// Sets the length of MasterArray, so any master index used with ck_hiddentesla must be below
	/// this count.
	/// </summary>
	public static int allobjectNumber = 422;

	private void init_pattern()
	{
		// Replaces the 10 by 6 array the constructor allocates with a new 10 by 5 array.
		pattern = new Vector3[,]
		{
			{new Vector3(-2.3f,0f,0.75f),new Vector3(1.95f,0f,1.95f),new Vector3(-2.25f,0f,2.25f),new Vector3(1.75f,0f,2.25f),new Vector3(-0.9f,0f,0.4f)},
			{new Vector3(2.1f,0f,-2.6f),new Vector3(-1.1f,0f,-.45f),new Vector3(0.6f,0f,-.3f),new Vector3(-0.95f,0f,-.6f),new Vector3(0.3f,0f,0.3f)},
			{new Vector3(0.95f,0f,2.2f),new Vector3(-0.55f,0f,-2.6f),new Vector3(0.1f,0f,2.1f),new Vector3(0.9f,0f,0.4f),new Vector3(-0.6f,0f,1.45f)},
			{new Vector3(-1.98f,0f,-0.45f),new Vector3(-0.4f,0f,-.85f),new Vector3(-.98f,0f,.8f),new Vector3(1.3f,0f,-1.95f),new Vector3(-.9f,0f,1.05f)},
			{new Vector3(.67f,0f,-2.7f),new Vector3(.95f,0f,.3f),new Vector3(.1f,0f,-1.2f),new Vector3(-1.3f,0f,-1.5f),new Vector3(0.9f,0f,-1.6f)},
			{new Vector3(.2f,0f,-.9f),new Vector3(1f,0f,.75f),new Vector3(-2.6f,0f,-2f),new Vector3(1.25f,0f,1.25f),new Vector3(-2.7f,0f,0.25f)},
			{new Vector3(2.1f,0f,-1.2f),new Vector3(-2f,0f,-1.6f),new Vector3(-.15f,0f,-1.9f),new Vector3(1.9f,0f,-2.2f),new Vector3(1.15f,0f,-0.9f)},
			{new Vector3(-.1f,0f,1.47f),new Vector3(.75f,0f,1.25f),new Vector3(-1.3f,0f,1.35f),new Vector3(.2f,0f,0.25f),new Vector3(1.4f,0f,-0.05f)},
			{new Vector3(-2.75f,0f,-1.6f),new Vector3(1.1f,0f,1.8f),new Vector3(-1.75f,0f,-2.25f),new Vector3(-.2f,0f,0.1f),new Vector3(-1.6f,0f,0.35f)},
			{new Vector3(0.2f,0f,-2.2f),new Vector3(.975f,0f,.3f),new Vector3(.9f,0f,-0.6f),new Vector3(-0.7f,0f,-0.85f),new Vector3(0.28f,0f,-0.9f)}
		};
	}

	/// <summary>
	/// The four Grandwarden tables each hold 20 entries; DPH rises from 90 to 198 and HP from 1000
	/// to 1500.
	/// </summary>
	public float[] Grandwarden_DPH = new float[]{90f,93.6f,97.2f,100.8f,104.4f,108f,113.4f,118.8f,124.2f,129.6f,135f,
		140.4f,147.6f,154.8f,162f,169.2f,176.4f,183.6f,190.8f,198f};

	public int[] Grandwarden_HP = new int[]{1000,1021,1042,1064,1086,1108,1131,1155,1180,1206,1233,1261,1290,1320,1350,
		1380,1410,1440,1470,1500};

	public float[] Grandwarden_HP_increase_percent = new float[]{20f,21.1f,22.2f,23.3f,24.4f,25.6f,26.8f,28.1f,29.5f,31f,
		32.6f,34.3f,36.1f,38f,40f,42f,44f,46f,48f,50f};

	public int[] Grandwarden_HP_Max = new int[]{70,76,82,88,94,101,108,116,125,135,146,158,171,185,200,215,230,245,260,275};

	/// <summary>
	/// Radius used by aggro; a unit must be strictly closer than 3.5 to be affected.
	/// </summary>
	public float aggro_round = 3.5f;

	public gmdata ()
	{
		screen1=new Rect();
		screen2 =new Rect();
		screen_down_mode =new Rect();
		unitmamager = new UnitManager ();

		ck_wall = new wall[44, 44];
		ck_building =new OBJs[45,45];
		pattern = new Vector3[10,6];
		init_pattern ();
		nodeMNG = new nodeManager ();
		list_building = new List<building> ();
		list_trap = new List<trap> ();
		walls = new List<wall> ();
		gwalls = new List<List<wall>> ();
		offense_army = new List<unit> ();
		defense_army = new List<unit> ();
		MasterArray = new OBJs[allobjectNumber];
		maps = new List<Info_update[]> ();//Challenge Map data stored
		maps_addtion = new List<addtion_Info> ();//store grandwarden and clanca's inname and lev for challenge map
		maps_clancastle_unit = new List<List<dbar_subjects>>();
		challengemode_clancastle_unit = new List<dbar_subjects> ();
		list_arrow = new List<arrowsc> ();
		list_fireball = new List<arrowsc> ();
		list_fireball_witch = new List<arrowsc> ();
		list_replay_subject_units = new List<dbar_subjects> ();
		list_attack_subject_units = new List<dbar_subjects> ();
		list_ready_subject_units = new List<dbar_subjects> ();
		list_dedit_subject_buildings = new List<dbar_subjects> ();
		list_for_wb = new List<wb> ();
		list_ready_subject_units_castle = new List<dbar_subjects> ();
		list_attack_subject_units_castle = new List<dbar_subjects> ();
		// init runs after every list above is created and before spellobjs exists, so the effect
		// prefabs must not need spellobjs while they initialise.
		init ();
		spellobjs = new List<spell> ();
		// Registered last, so s_data.GD points at a fully built object; GenUnit depends on this.
		s_data.GD = this;
	}

	public void init() 
	{
		// Each block loads a prefab from Resources, instantiates one copy, takes its bombeffect
		// component and calls init on it. A missing prefab makes Instantiate fail.
		GameObject go = Object.Instantiate(Resources.Load ("effect/bowleffect", typeof(GameObject))) as GameObject;
		this.bowleffect = go.GetComponent<bombeffect>();
		this.bowleffect.init ();

		go = Object.Instantiate(Resources.Load ("effect/minereffect", typeof(GameObject))) as GameObject;
		this.minereffect = go.GetComponent<bombeffect>();
		this.minereffect.init ();

		go = Object.Instantiate(Resources.Load ("effect/bomb", typeof(GameObject))) as GameObject;
		this.bomb = go.GetComponent<bombeffect>();
		this.bomb.init ();

		go = Object.Instantiate(Resources.Load ("effect/bombm", typeof(GameObject))) as GameObject;
		bombm = go.GetComponent<bombeffect>();
		bombm.init ();

		go = Object.Instantiate(Resources.Load ("effect/bombtoweref", typeof(GameObject))) as GameObject;
		bombtoweref = go.GetComponent<bombeffect>();
		bombtoweref.init ();

		go = Object.Instantiate(Resources.Load ("effect/springeffect", typeof(GameObject))) as GameObject;
		springeffect = go.GetComponent<bombeffect>();
		springeffect.init ();

		go = Object.Instantiate(Resources.Load ("targetmark", typeof(GameObject))) as GameObject;
		this.targetmark = go.GetComponent<bombeffect>();
		this.targetmark.init ();

		go = Object.Instantiate(Resources.Load ("bullet_dragon", typeof(GameObject))) as GameObject;
		this.bullet_dragon = go.GetComponent<bombeffect>();
		this.bullet_dragon.init ();

		go = Object.Instantiate(Resources.Load ("effect/ef_tome", typeof(GameObject))) as GameObject;
		this.eftome = go.GetComponent<bombeffect>();
		this.eftome.init ();

		go = Object.Instantiate(Resources.Load ("effect/balloondie", typeof(GameObject))) as GameObject;
		this.balloondie = go.GetComponent<bombeffect>();
		this.balloondie.init ();

		go = Object.Instantiate(Resources.Load ("moveMark", typeof(GameObject))) as GameObject;
		mmark = go.GetComponent<movemark>();
		// The move mark starts hidden.
		mmark.gameObject.SetActive (false);

	}

	/// <summary>
	/// Only master indexes 29 to 32 are cast to hiddentesla. For them, the result is true when
	/// action_ani is 10 or 11. Any other index returns false without reading MasterArray. A slot in
	/// that range that holds a different type makes the cast throw.
	/// </summary>
	public bool ck_hiddentesla(int masterindex)
	{
		switch (masterindex) {
		case 29:
		case 30:
		case 31:
		case 32:
			hiddentesla tg1=(hiddentesla)MasterArray[masterindex];
			if(tg1.action_ani==10 || tg1.action_ani==11)//check it's an attack state
			{
				return true;
			}
			break;
		}
		return false;
	}

	/// <summary>
	/// Matches by x and y coordinates rather than by reference, scanning every group in gwalls. A
	/// wall found at the same cell in any group counts.
	/// </summary>
	public bool ckJumpwall(wall w)
	{
		for (int i = 0; i < gwalls.Count; i++) {
			for (int j = 0; j < gwalls [i].Count; j++) {
				if (w.x == gwalls [i] [j].x && w.y == gwalls [i] [j].y) {
					return true;
				}
			}
		}
		return false;
	}

	public Info_update[] GetInfoData(int index)
	{
		// Returns null only when no maps are stored; otherwise index is not range checked, and an
		// out-of-range index throws.
		if (maps.Count < 1) {
			return null;
		}
		return maps[index];
	}
		



	/// <summary>
	/// In OFFENSE mode the blast hits the defending side. When sky is set, it hits only living air
	/// defenders. Otherwise it hits living buildings, walls and living ground defenders. In any
	/// other mode it hits attackers of the matching air or ground kind. The distance test is
	/// inclusive, so with splash_round 2 a target exactly 2 away is damaged.
	/// </summary>
	public void splashdamage(float power, Vector3 splash_damage_position, float splash_round,UNIT_MODE umode,bool sky)
	{
		if(umode==UNIT_MODE.OFFENSE)
		{ 
			if(sky)//splash_bowler
			{
				for (int i = 0; i < defense_army.Count; i++) {
					if (!defense_army [i].alive) {
						continue;
					}
					if (!defense_army [i].skyunit) {
						continue;
					}
					if (defense_army [i].GetDistance (splash_damage_position) <= splash_round) {
						defense_army [i].damage (power);
					}
				}
			}
			else
			{
				for (int i = 0; i < list_building.Count; i++) {
					if (!list_building [i].alive) {
						continue;
					}
					// Skips hidden teslas whose action_ani is 10 or 11.
					if (ck_hiddentesla(list_building [i].master_Index)) {
						continue;
					}
					if (list_building [i].GetDistance (splash_damage_position) <= splash_round) {
						list_building [i].damage (power);
					}
				}

				// In royal mode walls take no splash damage.
				if (!GM.royalmode) {
					for (int i = 0; i < walls.Count; i++) {	
						if(walls[i].alive==false)continue;
						if (walls [i].GetDistance (splash_damage_position) <= splash_round) {
							walls [i].damage (power);
						}
					}
				}

				for (int i = 0; i < defense_army.Count; i++) {
					if (!defense_army [i].alive) {
						continue;
					}
					if (defense_army [i].skyunit) {
						continue;
					}
					if (defense_army [i].GetDistance (splash_damage_position) <= splash_round) {
						defense_army [i].damage (power);
					}
				}
			}
		}
		else
		{
			// This branch filters by sky flag and distance only.
			for(int i=0;i<offense_army.Count;i++)
			{
				if(sky)
				{
					if(!offense_army[i].skyunit){continue;}
				}
				else
				{
					if (offense_army [i].skyunit) {
						continue;
					}
				}
				if(offense_army[i].GetDistance(splash_damage_position)<=splash_round)
				{
					offense_army[i].damage(power);
				}
			}
		}
	}

	/// <summary>
	/// Only ground attackers within radius, inclusive, are hit. Those whose GetHouseNUmber is 2 or
	/// less also get wave called with the blast position before damage is applied.
	/// </summary>
	public void splash_mortar(float power, Vector3 splash_damage_position,float radius)
	{
		for(int i=0;i<offense_army.Count;i++)
		{
			if(offense_army[i].skyunit)continue;
			if(offense_army[i].GetDistance(splash_damage_position)<=radius)
			{
				if (offense_army [i].GetHouseNUmber() <= 2) {
					offense_army [i].wave (splash_damage_position);
				}
				offense_army[i].damage(power);
			}
		}
	}

	/// <summary>
	/// Fires the first arrow whose usethis is false after reactivating it. If every pooled arrow is
	/// busy, it instantiates a new one, adds it to the pool and fires it, so the pool grows to the
	/// peak number in flight.
	/// </summary>
	public void GetArrow(Vector3 spos,Vector3 targetpos,OBJs target,float power)
	{
		for(int i=0;i<list_arrow.Count;i++)
		{
			if(list_arrow[i].usethis==false)
			{
				list_arrow[i].gameObject.SetActive (true);
				list_arrow [i].Fire (spos, targetpos, target, power);
				return;
			}
		}
		GameObject go = Object.Instantiate(Resources.Load ("arrow", typeof(GameObject))) as GameObject;
		arrowsc arrow = go.GetComponent<arrowsc>();
		list_arrow.Add (arrow);
		arrow.Fire(spos,targetpos,target,power);
	}

	/// <summary>
	/// Same pooling as GetArrow, but Fireball is given only the start and target positions, and a
	/// reused fireball is not reactivated here.
	/// </summary>
	public void Get_Fireball(Vector3 spos,Vector3 targetpos)
	{
		for(int i=0;i<list_fireball.Count;i++)
		{
			if(list_fireball[i].usethis==false)
			{
				list_fireball[i].Fireball(spos,targetpos);
				return;
			}
		}
		GameObject go = Object.Instantiate(Resources.Load ("fireball", typeof(GameObject))) as GameObject;
		arrowsc fireball = go.GetComponent<arrowsc>();
		list_fireball.Add (fireball);
		fireball.Fireball(spos,targetpos);
	}

	/// <summary>
	/// Witch fireballs use a separate pool from list_fireball because they are fired with a target
	/// and power.
	/// </summary>
	public void Get_Fireball_witch(Vector3 spos,Vector3 targetpos,OBJs target,float power)
	{
		for(int i=0;i<list_fireball_witch.Count;i++)
		{
			if(list_fireball_witch[i].usethis==false)
			{
				list_fireball_witch[i].gameObject.SetActive (true);
				list_fireball_witch [i].Fire (spos, targetpos, target, power);
				return;
			}
		}
		// A new witch fireball is fired with Fire and a target, like a reused one.
		GameObject go = Object.Instantiate(Resources.Load ("fireball_witch", typeof(GameObject))) as GameObject;
		arrowsc fireball = go.GetComponent<arrowsc>();
		list_fireball_witch.Add (fireball);
		fireball.Fire(spos,targetpos,target,power);
	}
		

	public bool Exist_ForGeneration()
	{
		// -1 means no bar slot is selected; otherwise the result is true while the selected slot
		// still has units left.
		if (selected_dbar_index == -1) {
			return false;
		}
		return (list_attack_subject_units [selected_dbar_index].Number > 0);
	}

	public GEN_INX GetGINX_for_attackmode()
	{
		// selected_dbar_index must be a valid index, not -1. Exist_ForGeneration is the check for
		// that.
		return (GEN_INX)list_attack_subject_units [selected_dbar_index].inx;
	}

	/// <summary>
	/// Uses the same selected_dbar_index against the building list, so the index must be valid for
	/// that list.
	/// </summary>
	public int GetInx_for_deditmode()
	{
		return list_dedit_subject_buildings [selected_dbar_index].inx;
	}

	public int GetInx_for_offensemode(bool castle,int index)
	{

		if (castle) {
			return list_ready_subject_units_castle [index].inx;
		} else {
			return list_ready_subject_units [index].inx;
		}
	}

	public void decountNumber()
	{
		// Reads the entry, decrements it and writes it back, so the change is stored even if
		// dbar_subjects is a value type. For example, Number 3 becomes 2. There is no lower bound,
		// so calling it on an empty slot goes below zero.
		dbar_subjects tg = list_attack_subject_units [selected_dbar_index];
		tg.Number--;
		list_attack_subject_units [selected_dbar_index] = tg;
	}

	/// <summary>
	/// Only living ground attackers with wallAttack set that are strictly within 15 of pos are told
	/// to ReDetect.
	/// </summary>
	public void announce_reDetection(Vector3 pos)
	{
		for(int i=0;i<offense_army.Count;i++)
		{
			
			if(!offense_army[i].alive)continue;
			if(offense_army[i].wallAttack&&!offense_army[i].skyunit)
			{
				if (offense_army[i].GetDistance (pos) < 15f) {
					offense_army[i].ReDetect();
				}
			}
		}

	}

	public wb GetWb()
	{

		// Marks the returned wb as in use before handing it out. The caller must set usethis back
		// to false to return it to the pool; otherwise a new wb is created and added each time.
		for (int i = 0; i < list_for_wb.Count; i++) {
			if (!list_for_wb [i].usethis) {
				list_for_wb [i].usethis = true;
				return list_for_wb [i];
			}
		}
		wb newwb = new wb ();
		newwb.usethis = true;
		list_for_wb.Add (newwb);
		return newwb;
	}

	/// <summary>
	/// Mode and level are set before StartUnit. In royal mode the unit is put in neither army list,
	/// so the splash, aggro and re-detection scans never see it.
	/// </summary>
	public void GenUnit(unit unitobj,int lev,UNIT_MODE umode,Vector3 genPos)
	{

		unitobj.SetUnitMode (umode);
		unitobj.SetLev (lev);
		if (!s_data.GD.GM.royalmode) {
			if (umode == UNIT_MODE.OFFENSE) {
				offense_army.Add (unitobj);
			} else {
				defense_army.Add (unitobj);
			}
		}
		unitobj.StartUnit (genPos);
	}

	/// <summary>
	/// Uses a wider radius of 25 and skips dead, aggroed and attacking units. Unlike
	/// announce_reDetection, it has no wallAttack or air filter.
	/// </summary>
	public void announce_reDetection_telsa(Vector3 pos)
	{
		for(int i=0;i<offense_army.Count;i++)
		{

			if(!offense_army[i].alive)continue;
			if(offense_army[i].aggro)continue;
			if (offense_army [i].us == UNIT_ACT_STATE.ATTACK)
				continue;
			if (offense_army[i].GetDistance (pos) < 25f) {
				offense_army[i].ReDetect();
			}
		}

	}

	/// <summary>
	/// Each living attacker not yet aggroed that is strictly within aggro_round gets setaggro once.
	/// </summary>
	public void aggro(Vector3 aggroPosition)
	{
		for(int i=0;i<offense_army.Count;i++)
		{
	
			if (!offense_army [i].alive)
				continue;
			if (offense_army [i].aggro)
				continue;
			if (offense_army [i].GetDistance (aggroPosition) < aggro_round) {
				offense_army [i].setaggro ();
			}
		}
	}

	/// <summary>
	/// True when any building reports IsCrash for the grid cell.
	/// </summary>
	bool check_crash(int cx,int cy)
	{
		for (int i = 0; i < list_building.Count; i++) {
			if (list_building [i].IsCrash (cx, cy)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns a point beside centerpos at height 0.2. With reduce_x, the point is offset along x
	/// by 3.5, negative unless reduce_pluse is set, and edge is added to z. Otherwise the roles of
	/// x and z swap. Only the offset axis changes on retries; edge is kept.
	/// </summary>
	public Vector3 getposcoord(Vector3 centerpos,bool reduce_x,float edge,bool reduce_pluse)
	{
		Vector3 rpos= new Vector3();
		if (reduce_x) {
			if (!reduce_pluse) {
				rpos.x = centerpos.x - 3.5f;
			} else {
				rpos.x = centerpos.x + 3.5f;
			}
			rpos.y = 0.2f;
			rpos.z = centerpos.z + edge;
		} else {
			rpos.x = centerpos.x + edge;
			rpos.y = 0.2f;
			if (!reduce_pluse) {
				rpos.z = centerpos.z - 3.5f;
			} else {
				rpos.z = centerpos.z + 3.5f;
			}
		}

		// On a collision it retries at 2.5 and then 1.5. The 1.5 point is returned without a
		// further check. Mathf.RoundToInt rounds halves to even: with centre x 10, reduce_x set,
		// reduce_pluse clear and edge 1, the cells tried are (6,11) and then (8,11), and the 1.5
		// result also rounds to x 8.
		if (check_crash (Mathf.RoundToInt (rpos.x), Mathf.RoundToInt (rpos.z))) {
			if (reduce_x) {
				if (!reduce_pluse) {
					rpos.x = centerpos.x - 2.5f;
				} else {
					rpos.x = centerpos.x + 2.5f;
				}
			} else {
				if (!reduce_pluse) {
					rpos.z = centerpos.z - 2.5f;
				} else {
					rpos.z = centerpos.z + 2.5f;
				}
			}
			if (check_crash (Mathf.RoundToInt (rpos.x), Mathf.RoundToInt (rpos.z))) {
				if (reduce_x) {
					if (!reduce_pluse) {
						rpos.x = centerpos.x - 1.5f;
					} else {
						rpos.x = centerpos.x + 1.5f;
					}
				} else {
					if (!reduce_pluse) {
						rpos.z = centerpos.z - 1.5f;
					} else {
						rpos.z = centerpos.z + 1.5f;
					}
				}
			}
		}
		return rpos;
	}
}
