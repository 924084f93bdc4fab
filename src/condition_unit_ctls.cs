/*
 * Draws one unit slot whose background tile, level badge colours, unit icon and level text are
 * each set by their own method; Awake fills the atlas offsets that SetBgColor reads, so it has to
 * run first.
 */
using UnityEngine;

public class condition_unit_ctls : MonoBehaviour {

    public TextMesh maxlevel;
    public Renderer bg;
    public Renderer unit;
    public Renderer bg_level;
    public GEN_INX ginx;
    public int current_Level;

    private Vector2 black;
    private Vector2 blue;
    private Vector2 yellow;

    private float icon_gab = 0.125f;

    void Awake()
    {
        // Background tiles sit in the atlas row at y 0.875: black in column 0, yellow at 0.125,
        // blue at 0.25.
        black = new Vector2(0, 0.875f);
        blue = new Vector2(0.25f, 0.875f);
        yellow = new Vector2(0.125f, 0.875f);
    }

    /// <summary>
    /// Unselected states use the black or blue tile and selected states use the yellow tile. Badge
    /// and text take opposite tones: white text on a black badge, black text on white or yellow.
    /// Values not listed change nothing.
    /// </summary>
    public void SetBgColor(condition_State_Color inx)
    {
        switch (inx)
        {
            case condition_State_Color.NOT_USEING:
                bg.material.mainTextureOffset = black;
                bg_level.material.color = Color.white;
                maxlevel.color = Color.black;
                break;
            case condition_State_Color.NORMAL_LEVEL:
                bg.material.mainTextureOffset = blue;
                bg_level.material.color = Color.black;
                maxlevel.color = Color.white;
                break;
            case condition_State_Color.MAX_LEVEL:
                bg.material.mainTextureOffset = blue;
                bg_level.material.color = Color.yellow;
                maxlevel.color = Color.black;
                break;
            case condition_State_Color.SELECTED_MAX_LEVEL:
                bg.material.mainTextureOffset = yellow;
                bg_level.material.color = Color.yellow;
                maxlevel.color = Color.black;
                break;
            case condition_State_Color.SELECTED_NORMAL_LEVEL:
                bg.material.mainTextureOffset = yellow;
                bg_level.material.color = Color.black;
                maxlevel.color = Color.white;
                break;
            case condition_State_Color.SELECTED_NOT_USEING:
                bg.material.mainTextureOffset = yellow;
                bg_level.material.color = Color.white;
                maxlevel.color = Color.black;
                break;
        }
    }

    public void setUnit()
    {
        // The icon atlas has eight cells of 0.125 per row; for example ginx 11 gives column 3, row
        // 1, offset (0.375, 0.125).
        unit.material.mainTextureOffset = new Vector2((((int)ginx) % 8) * icon_gab,(((int)ginx) / 8) * icon_gab);
    }
    public void setLevel(int level)
    {
        current_Level = level;
        // A level of 0 is shown as a dash.
        if (level == 0)
        {
            maxlevel.text = "-";
        }
        else
        {
            maxlevel.text = level + string.Empty;
        }
    }
}
