/*
 * Dark barracks building: SetLev stores and shows the level and sets hit points, and dcount adds
 * one to the shared destroyed-building count.
 */
using UnityEngine;

public class darkbarracks : node3_2
{
    public darkbarracks()
    {
        this.buildinginit("darkbarracks");
    }
    public override void dcount()
    {
        s_data.GD.destroyed_building_count++;
    }
    public override void SetLev( int _lev )
    {
        lev = _lev;
        danimation.level.text = "Level " + lev;
        // Hit points are 450 + 50 × level for levels 1 to 7, so level 4 gives 650; other levels
        // leave hit points unchanged.
        switch( _lev )
        {
            case 1:
                SetHp(500);
                break;
            case 2:
                SetHp(550);
                break;
            case 3:
                SetHp(600);
                break;
            case 4:
                SetHp(650);
                break;
            case 5:
                SetHp(700);
                break;
            case 6:
                SetHp(750);
                break;
            case 7:
                SetHp(800);
                break;

        }
    }
}
