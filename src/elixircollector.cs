/*
 * Elixir collector building in resource detect mode; SetLev stores and shows the level and sets
 * hit points from a per-level table, and dcount adds one to the shared destroyed-building count.
 */
using UnityEngine;

public class elixircollector : node3_2
{
    public elixircollector()
    {
        this.buildinginit("elixircollector");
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
        // Hit points are 360 + 40 × level up to level 9, so level 5 gives 560; then 780, 860 and
        // 960. Levels outside 1 to 12 leave hit points unchanged.
        switch( _lev )
        {
            case 1:
                SetHp(400);
                break;
            case 2:
                SetHp(440);
                break;
            case 3:
                SetHp(480);
                break;
            case 4:
                SetHp(520);
                break;
            case 5:
                SetHp(560);
                break;
            case 6:
                SetHp(600);
                break;
            case 7:
                SetHp(640);
                break;
            case 8:
                SetHp(680);
                break;
            case 9:
                SetHp(720);
                break;
            case 10:
                SetHp(780);
                break;
            case 11:
                SetHp(860);
                break;
            case 12:
                SetHp(960);
                break;
        }
    }
}
