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

    /// <summary>
    /// Takes every level label off its building and back to the pool.
    /// </summary>
    public void levelReleaseAll()
    {
        for (int i = 0; i < list_levmark.Count; i++)
        {
            list_levmark[i].transform.parent = null;
            list_levmark[i].gameObject.SetActive(false);
        }
    }

    public void resetOptions()
    {
        throw new System.NotImplementedException();
    }
}
