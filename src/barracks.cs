/*
 * Barracks building: the constructor registers it by name, SetLev stores the level, shows it on
 * the label and takes hit points from a fixed per-level table, and dcount adds one to the shared
 * destroyed-building count.
 */
using UnityEngine;

public class barracks : node3_2
{
    public barracks()
    {
        this.buildinginit("barracks");
    }
    public override void dcount()
    {
        s_data.GD.destroyed_building_count++;
    }
    public override void SetLev( int _lev )
    {
        lev = _lev;
        danimation.level.text = "Level " + lev;
        // Hit points rise by 40 up to level 4, then by 50, 50, 50, 60, 70, 80, 80 and 90; level 8
        // gives 580. A level outside 1 to 12 matches no case, so SetHp is skipped and hit points
        // keep their earlier value.
        switch( _lev )
        {
            case 1:
                SetHp(250);
                break;
            case 2:
                SetHp(290);
                break;
            case 3:
                SetHp(330);
                break;
            case 4:
                SetHp(370);
                break;
            case 5:
                SetHp(420);
                break;
            case 6:
                SetHp(470);
                break;
            case 7:
                SetHp(520);
                break;
            case 8:
                SetHp(580);
                break;
            case 9:
                SetHp(650);
                break;
            case 10:
                SetHp(730);
                break;
            case 11:
                SetHp(810);
                break;
            case 12:
                SetHp(900);
                break;
        }
    }
}
