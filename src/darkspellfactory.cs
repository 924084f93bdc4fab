/*
 * Dark spell factory building: SetLev stores and shows the level and sets hit points, and dcount
 * bumps the destroyed-building count.
 */
using UnityEngine;

public class darkspellfactory : node3_2
{
    public darkspellfactory()
    {
        this.buildinginit("darkspellfactory");
    }
    public override void dcount()
    {
        s_data.GD.destroyed_building_count++;
    }
    public override void SetLev( int _lev )
    {
        lev = _lev;
        danimation.level.text = "Level " + lev;
        // Hit points are 540 + 60 × level for levels 1 to 4, so level 3 gives 720.
        switch( _lev )
        {
            case 1:
                SetHp(600);
                break;
            case 2:
                SetHp(660);
                break;
            case 3:
                SetHp(720);
                break;
            case 4:
                SetHp(780);
                break;
        }
    }
}
