/*
 * Altar building with a fixed 250 hit points at every level; dcount adds one to the shared
 * destroyed-building count.
 */
using UnityEngine;

public class babarkingaltar : node3_2
{
    public babarkingaltar()
    {
        this.buildinginit("babarkingaltar");
    }

    public override void dcount()
    {
        s_data.GD.destroyed_building_count++;
    }

    public override void SetLev( int _lev )
    {
        this.SetHp(250);
        lev = _lev;
        danimation.level.text = "Level " + lev;
    }
}
