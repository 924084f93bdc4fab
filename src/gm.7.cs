using UnityEngine;

/// <summary>
/// gm's army and battle pieces.
/// </summary>
public partial class gm : MonoBehaviour, iscrollview
{
    string GetText_TroopAndSpell(bool castle)
    {
        throw new System.NotImplementedException();
    }

    public ushort Get_UNIT_ID()
    {
        throw new System.NotImplementedException();
    }
}
