using UnityEngine;

/// <summary>
/// gm's replay: watching a recorded battle again.
/// </summary>
public partial class gm : MonoBehaviour, iscrollview
{
    void replay_mode(DISPLAYMODE from)
    {
        throw new System.NotImplementedException();
    }
}
