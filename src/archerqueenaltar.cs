/*
 * Altar building with a fixed 250 hit points at every level; dcount adds one to the shared
 * destroyed-building count.
 */
using UnityEngine;

public class archerqueenaltar : node3_2
{
    public archerqueenaltar()
    {
        this.buildinginit("archerqueenaltar");
    }

    public override void dcount()
    {
        s_data.GD.destroyed_building_count++;
    }

    public override void SetLev( int _lev )
    {
        lev = _lev;
        danimation.level.text = "Level " + lev;
        this.SetHp(250);
    }
}
