using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The match controller of the royal scene: both players' units and towers, the room master's
/// side and the score.
/// </summary>
public class royalnew : MonoBehaviour
{
    public static royalnew royalgm;

    public connect conn;
    public connect_server master_server;
    public TextMesh p2name;
    public GameObject readymode_panel;

    public List<unit> p1 = new List<unit>();
    public List<unit> p2 = new List<unit>();
    public int p1building_score;
    public int p2building_score;
    public float transpos_x;
    public float transpos_z;
    public int action_ani;
    public bool sync_waiting;

    public unit RPC_GenUnit(GEN_INX ginx, Vector3 pos, byte master, short uid)
    {
        throw new System.NotImplementedException();
    }

    public OBJs getOBJbyID(short id)
    {
        throw new System.NotImplementedException();
    }

    public void royal_splashdamage(float power, Vector3 pos, float round, bool p1, bool sky)
    {
        throw new System.NotImplementedException();
    }

    public void changemode(int m)
    {
        throw new System.NotImplementedException();
    }

    public void set_user_count(short c)
    {
        throw new System.NotImplementedException();
    }

    public void setuid(byte b)
    {
        throw new System.NotImplementedException();
    }

    public void On_Wait_for_delay(bool b)
    {
        throw new System.NotImplementedException();
    }

    public void judgement(byte b)
    {
        throw new System.NotImplementedException();
    }

    public void quitgame()
    {
        throw new System.NotImplementedException();
    }
}
