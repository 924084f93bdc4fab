/*
 * Dark elixir storage building in resource detect mode; SetLev stores and shows the level and sets
 * hit points, and dcount adds one to the destroyed-building count.
 */
using UnityEngine;

public class darkelixirstoragy : node3_2
{
    public darkelixirstoragy()
    {
        this.buildinginit("darkelixirstoragy");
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
        // Hit points rise by 200 per level to 2600 at level 4, then by 300 each; levels outside 1
        // to 6 leave them unchanged.
        switch( _lev )
        {
            case 1:
                SetHp(2000);
                break;
            case 2:
                SetHp(2200);
                break;
            case 3:
                SetHp(2400);
                break;
            case 4:
                SetHp(2600);
                break;
            case 5:
                SetHp(2900);
                break;
            case 6:
                SetHp(3200);
                break;
        }
    }
}
