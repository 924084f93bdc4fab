using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// gm's war-base editor: laying a stored base, the building bar, placing and moving objects.
/// </summary>
public partial class gm : MonoBehaviour, iscrollview
{
    void defensemode_touchevent()
    {
        throw new System.NotImplementedException();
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
    }

    void SetDefenseObj(int nameinx)
    {
        sub_SetDefenseObj(gd.maps[nameinx], gd.maps_addtion[nameinx]);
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
    /// A touch on the map while editing a base.
    /// </summary>
    void edit_touch()
    {
        throw new System.NotImplementedException();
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

    void defense_bar_began(RaycastHit hit)
    {
        throw new System.NotImplementedException();
    }

    void defense_bar_touched(int inx)
    {
        throw new System.NotImplementedException();
    }

    void defense_bar_moved()
    {
        throw new System.NotImplementedException();
    }

    bool check_putitdown()
    {
        throw new System.NotImplementedException();
    }

    List<BUILDING_OBJ> chek_line(BUILDING_OBJ b)
    {
        throw new System.NotImplementedException();
    }

    INTVector2 get_automaking_coord(int i)
    {
        throw new System.NotImplementedException();
    }

    bool autowall_ck_emptyplace(int x, int y)
    {
        throw new System.NotImplementedException();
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
