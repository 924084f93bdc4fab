/*
 * Elixir storage building in resource detect mode; SetLev stores and shows the level and sets hit
 * points from a per-level table, and dcount adds one to the shared destroyed-building count.
 */
using UnityEngine;

public class elixirstoragy : node3_2
{
    public elixirstoragy()
    {
        this.buildinginit("elixirstoragy");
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
        // Hit points are 200 × (level + 1) up to level 7, so level 3 gives 800; then 100 more per
        // level to 1900, then 2100 and 2500. Levels outside 1 to 12 leave hit points unchanged.
        switch( _lev )
        {
            case 1:
                SetHp(400);
                break;
            case 2:
                SetHp(600);
                break;
            case 3:
                SetHp(800);
                break;
            case 4:
                SetHp(1000);
                break;
            case 5:
                SetHp(1200);
                break;
            case 6:
                SetHp(1400);
                break;
            case 7:
                SetHp(1600);
                break;
            case 8:
                SetHp(1700);
                break;
            case 9:
                SetHp(1800);
                break;
            case 10:
                SetHp(1900);
                break;
            case 11:
                SetHp(2100);
                break;
            case 12:
                SetHp(2500);
                break;
        }
    }
}
