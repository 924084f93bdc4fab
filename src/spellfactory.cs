/*
 * Spell factory building: SetLev stores and shows the level and sets hit points, and dcount adds
 * one to the shared destroyed-building count.
 */
using UnityEngine;

public class spellfactory : node3_2
{
    public spellfactory()
    {
        this.buildinginit("spellfactory");
    }
    public override void dcount()
    {
        s_data.GD.destroyed_building_count++;
    }
    public override void SetLev( int _lev )
    {
        lev = _lev;
        danimation.level.text = "Level " + lev;
        // Hit points climb by 45, 50, 80 and 120 from 425 at level 1 to 720 at level 5; other
        // levels leave them unchanged.
        switch( _lev )
        {
            case 1:
                SetHp(425);
                break;
            case 2:
                SetHp(470);
                break;
            case 3:
                SetHp(520);
                break;
            case 4:
                SetHp(600);
                break;
            case 5:
                SetHp(720);
                break;
        }
    }
}
