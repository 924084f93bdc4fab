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

    void SetDefenseObj()
    {
        throw new System.NotImplementedException();
    }

    void SetDefenseObj(int nameinx)
    {
        throw new System.NotImplementedException();
    }

    public void sub_SetDefenseObj(Info_update[] ius, addtion_Info addi)
    {
        throw new System.NotImplementedException();
    }

    public void OnBegan(RaycastHit hit)
    {
        throw new System.NotImplementedException();
    }

    public void OnTouchedObj(string name)
    {
        throw new System.NotImplementedException();
    }

    public void OnMoved()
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

    levmark GetTMESH()
    {
        throw new System.NotImplementedException();
    }

    void reset_stage(bool b)
    {
        throw new System.NotImplementedException();
    }
}
