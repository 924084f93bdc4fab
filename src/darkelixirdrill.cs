/*
 * Dark elixir drill building in resource detect mode; SetLev stores and shows the level and sets
 * hit points, and dcount adds one to the destroyed-building count.
 */
using UnityEngine;

public class darkelixirdrill : node3_2
{
    public darkelixirdrill()
    {
        this.buildinginit("darkelixirdrill");
        this.detect_mode = DETECT_MODE.RESOURCE;
    }
    public override void dcount()
    {
        s_data.GD.destroyed_building_count++;
    }
    public override void SetLev( int _lev )
    {
        lev = _lev;
        danimation.level.text = "Level " + lev;
        // Hit points rise by 60 per level to 980 at level 4, then by 80 and 100; levels outside 1
        // to 6 leave them unchanged.
        switch( _lev )
        {
            case 1:
                SetHp(800);
                break;
            case 2:
                SetHp(860);
                break;
            case 3:
                SetHp(920);
                break;
            case 4:
                SetHp(980);
                break;
            case 5:
                SetHp(1060);
                break;
            case 6:
                SetHp(1160);
                break;
        }
    }
}
