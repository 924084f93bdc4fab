using UnityEngine;

/// <summary>
/// gm's shared-map pieces: checking a server reply and the preview's Ground, Sky and Level options.
/// </summary>
public partial class gm : MonoBehaviour, iscrollview
{
    public bool isGoodPage(byte[] b)
    {
        throw new System.NotImplementedException();
    }

    void optionground()
    {
        throw new System.NotImplementedException();
    }

    void optionsky()
    {
        throw new System.NotImplementedException();
    }

    public void showlevel_option()
    {
        throw new System.NotImplementedException();
    }

    public void levelReleaseAll()
    {
        throw new System.NotImplementedException();
    }

    public void resetOptions()
    {
        throw new System.NotImplementedException();
    }
}
