using UnityEngine;

/// <summary>
/// The inferno tower's beams: one beam in single mode, five in multi mode; the single beam grows
/// stronger in three steps, shown on tmtext.
/// </summary>
public class lrcontrol_infe : MonoBehaviour
{
    public LineRenderer[] lrs;
    public TextMesh tmtext;
    public bool single;

    public void init_inferno_mode(bool b)
    {
        single = b;
        visible(false);
    }

    public void SetLine_rate(int r)
    {
        tmtext.text = single ? "x" + r : string.Empty;
    }

    public void visible(bool b)
    {
        for (int i = 0; i < lrs.Length; i++)
        {
            lrs[i].enabled = b;
        }
    }
}
