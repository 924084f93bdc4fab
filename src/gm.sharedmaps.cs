using UnityEngine;

/// <summary>
/// gm's shared-map pieces: checking a server reply and the preview's Ground, Sky and Level options.
/// </summary>
public partial class gm : MonoBehaviour, iscrollview
{
    /// <summary>
    /// A reply is good when it has a body that is not a web server's HTML error page.
    /// </summary>
    public bool isGoodPage(byte[] b)
    {
        if (b == null || b.Length == 0) return false;
        string head = System.Text.Encoding.ASCII.GetString(b, 0, System.Math.Min(b.Length, 32)).TrimStart().ToLower();
        return !head.StartsWith("<!doctype html") && !head.StartsWith("<html");
    }

    void optionground()
    {
        option_rings(Option_ground, false);
    }

    void optionsky()
    {
        option_rings(Option_sky, true);
    }

    /// <summary>
    /// A reach ring under parent for each placed defence that hits air units (sky) or ground units,
    /// scaled like d_animation.circleLine: twice the range across.
    /// </summary>
    void option_rings(Transform parent, bool sky)
    {
        for (int i = 0; i < gd.list_building.Count; i++)
        {
            building b = gd.list_building[i];
            float range = reach(b, sky);
            if (range <= 0) continue;
            Transform ring = ((GameObject)Instantiate(Resources.Load("circle", typeof(GameObject)))).transform;
            ring.parent = parent;
            ring.position = new Vector3(b.tr.position.x, 0.05f, b.tr.position.z);
            ring.localScale = new Vector3(range * 2, 0, range * 2);
        }
    }

    /// <summary>
    /// How far a defence reaches air units (sky) or ground units, 0 when it does not target them:
    /// cannon, mortar and bomb tower skip sky units, air defence and air sweeper take only them, an
    /// x-bow in ground mode skips them; the mortar reaches from 4 out to 11.
    /// </summary>
    float reach(building b, bool sky)
    {
        if (b is airdefense || b is airsweeper) return sky ? b.attack_range : 0;
        if (b is xbow) return sky && ((xbow)b).attack_mode_earth ? 0 : b.attack_range;
        if (b is mortar) return sky ? 0 : 11;
        if (b is archertower) return b.attack_range;
        if (b is cannon || b is bombtower) return sky ? 0 : b.attack_range;
        return b.attack_range;
    }

    /// <summary>
    /// Shows (showlevel) or clears the level label over each placed building.
    /// </summary>
    public void showlevel_option()
    {
        levelReleaseAll();
        if (!showlevel) return;
        for (int i = 0; i < gd.list_building.Count; i++)
        {
            sub_Set_LM(gd.list_building[i]);
        }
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

    /// <summary>
    /// Hides the options and drops the rings, so the next map builds its own.
    /// </summary>
    public void resetOptions()
    {
        show_option_ground = false;
        show_option_sky = false;
        showlevel = false;
        made_option_ground = false;
        made_option_sky = false;
        foreach (Transform parent in new Transform[] { Option_ground, Option_sky })
        {
            parent.gameObject.SetActive(false);
            for (int i = 0; i < parent.childCount; i++)
            {
                Destroy(parent.GetChild(i).gameObject);
            }
        }
    }
}
