using UnityEngine;

/// <summary>
/// gm's start, the home screen and the switch between the game's modes.
/// </summary>
public partial class gm : MonoBehaviour, iscrollview
{
    public void ChangeDisplayMode(DISPLAYMODE m)
    {
        throw new System.NotImplementedException();
    }

    void view_option()
    {
        throw new System.NotImplementedException();
    }

    bool ckmenuTouch()
    {
        throw new System.NotImplementedException();
    }

    void MoveOrSelected()
    {
        throw new System.NotImplementedException();
    }

    void OnlyMoveEvent()
    {
        throw new System.NotImplementedException();
    }
}
