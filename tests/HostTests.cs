using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

// The host (player/): scene 0 and its wiring, the prefabs, the typed commands.
public class HostTests : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly StringWriter errors = new StringWriter();
    readonly TextWriter oldError = Console.Error;

    public HostTests()
    {
        Host.Out = output;
        Console.SetError(errors);
    }

    public void Dispose()
    {
        Console.SetError(oldError);
        Host.Out = Console.Out;
    }

    void Boot(params string[] args) => Host.Boot(args);

    void NoExceptions() => Assert.DoesNotContain("[exception]", errors.ToString());

    static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.name == name);

    static bool Under(GameObject go, Component parent)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
            if (t == parent.transform) return true;
        return false;
    }

    [Fact]
    public void BootShowsTheModeChoiceAndCocStartsTheAds()
    {
        Boot();
        Assert.Equal(new[] { "coc", "royal" }, Host.VisibleButtons());
        Assert.True(Host.Tap("coc"));
        Assert.Contains("[android] initadmob()", Engine.AndroidCalls);
        Assert.Equal(new[] { "Obutton" }, Host.VisibleButtons());
        Assert.True(Host.Tap("view"));
        Assert.Equal(new[] { "defense", "offense", "mission" }, Host.VisibleButtons());
        NoExceptions();
    }

    [Fact]
    public void EveryGmSceneFieldIsWired()
    {
        Boot();
        gm g = Host.GM;
        Assert.NotNull(g);
        string[] data = { "gd", "unitmamager", "dbarmanager", "rep", "jc", "list_group", "list_automaking", "bobj" };
        foreach (FieldInfo f in typeof(gm).GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (data.Contains(f.Name)) continue;
            bool unity = typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) ||
                         (f.FieldType.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType.GetElementType()));
            if (!unity) continue;
            object v = f.GetValue(g);
            Assert.True(v != null, "gm." + f.Name + " is not wired");
            if (v is Array a)
            {
                Assert.Equal(10, a.Length);
                foreach (object e in a) Assert.NotNull(e);
            }
        }
        Assert.Equal(new Rect(0f, 0f, 1f, 0.18f), g.sv.scCamera.rect);
        Assert.Equal(new Rect(0.5f, 0.18f, 0.5f, 0.15f), g.cou.scCamera.rect);
        Assert.Equal("dbar", g.sv.objTAG);
        Assert.Equal(32, g.ms.mb.s1.childCount);
        Assert.Equal(32, g.audioMNG.clips.Length);
        NoExceptions();
    }

    [Fact]
    public void TheButtonsSitUnderTheCamerasTheCodeRaycasts()
    {
        Boot();
        gm g = Host.GM;
        var screens = new (Component cam, string[] names)[]
        {
            (g.menuCam, new[] { "defense", "offense", "mission" }),
            (g.menu_view_cam, new[] { "coc", "royal", "Obutton" }),
            (g.quit_confirm_cam, new[] { "quit_yes", "quit_no" }),
            (g.attackmode_cam, new[] { "play", "pause", "back", "yes", "no" }),
            (g.defensemode_cam, new[] { "left", "right", "copy", "paste", "exit", "edit", "alldelete", "delete", "cancel",
                "BG", "save", "upload", "line", "yes", "no", "up", "down", "mode", "castle", "c1", "c10", "c_page", "c_del", "c_close" }),
            (g.offensemode_cam, new[] { "challenge", "exit2", "left", "right", "level_up", "level_down", "num_up", "num_down",
                "u_delete", "gwmode", "u1", "u5", "u10" }),
            (g.bgimg.mainCam, new[] { "open", "BGOFF", "guide_line", "show_image", "m_1", "m_5", "m_7", "m_11",
                "s_horizontal_possitive", "s_horizontal_negative", "s_vertical_possitive", "s_vertical_negative",
                "inverse_horizontal", "inverse_vertical", "t_up", "t_down" }),
        };
        foreach (var (cam, names) in screens)
            foreach (string name in names)
            {
                GameObject go = Engine.Objects.FirstOrDefault(o => o.name == name && Under(o, cam));
                Assert.True(go != null, name + " is not under " + cam.name);
                Assert.NotNull(go.GetComponent<BoxCollider>());
                Assert.NotNull(go.GetComponent<Renderer>());
            }
        Assert.Equal("coc", g.coc.tag);
        Assert.Equal("royal", g.royal.tag);
        Assert.Equal("view", g.Obutton.tag);
        Assert.Equal("continue_touch", Find("m_1").tag);
        Assert.Equal("Untagged", Find("open").tag);
        Assert.Equal(g.endbattle, Find("back").transform);
        Assert.Same(g.playx, Find("play").GetComponent<Renderer>());
        Assert.NotNull(Find("ground").GetComponent<BoxCollider>());
    }

    // Screen rectangle of a button's collider as its camera sees it.
    static Rect ScreenRect(Camera cam, GameObject go)
    {
        BoxCollider box = go.GetComponent<BoxCollider>();
        Vector3 c = go.transform.TransformPoint(box.center);
        Vector3 a = cam.WorldToScreenPoint(new Vector3(c.x - box.size.x / 2, c.y, c.z - box.size.z / 2));
        Vector3 b = cam.WorldToScreenPoint(new Vector3(c.x + box.size.x / 2, c.y, c.z + box.size.z / 2));
        return new Rect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Abs(b.x - a.x), Math.Abs(b.y - a.y));
    }

    [Fact]
    public void ButtonsOfOneScreenDoNotOverlapAndLieOnTheScreen()
    {
        Boot();
        gm g = Host.GM;
        foreach (Camera cam in new[] { g.menuCam, g.menu_view_cam, g.quit_confirm_cam, g.attackmode_cam,
                                       g.defensemode_cam, g.offensemode_cam, g.bgimg.mainCam })
        {
            List<GameObject> buttons = Engine.Objects.Where(o => o.GetComponent<BoxCollider>() != null && Under(o, cam)).ToList();
            Assert.NotEmpty(buttons);
            for (int i = 0; i < buttons.Count; i++)
            {
                Rect r = ScreenRect(cam, buttons[i]);
                Assert.True(r.x >= 0 && r.xMax <= 1280 && r.y >= 0 && r.yMax <= 720, buttons[i].name + " is off the screen");
                // Within the game's 50-unit raycast from its camera.
                Assert.InRange(cam.transform.position.y - buttons[i].transform.position.y, 1f, 49f);
                for (int j = i + 1; j < buttons.Count; j++)
                {
                    Rect s = ScreenRect(cam, buttons[j]);
                    bool overlap = r.x < s.xMax && s.x < r.xMax && r.y < s.yMax && s.y < r.yMax;
                    Assert.False(overlap, buttons[i].name + " overlaps " + buttons[j].name + " under " + cam.name);
                }
            }
        }
    }

    [Fact]
    public void EveryPrefabCarriesWhatItsScriptsRead()
    {
        Boot();
        Assert.Contains("levmark", Prefabs.Names);
        Assert.Contains("checked", Prefabs.Names);
        Assert.Contains("effect/bombtower_deffect", Prefabs.Names);
        Assembly game = typeof(gm).Assembly;
        // Fields the game's own code sets after instantiating (bullet_wing.init).
        string[] setByCode = { "bullet_wing.str" };
        List<string> missing = new List<string>();
        foreach (string name in Prefabs.Names)
        {
            GameObject prefab = (GameObject)Resources.Load(name, typeof(GameObject));
            Assert.True(prefab != null, name + " is not registered");
            GameObject copy = (GameObject)UnityEngine.Object.Instantiate(prefab);
            List<Transform> tree = new List<Transform>();
            void Walk(Transform t) { tree.Add(t); for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i)); }
            Walk(copy.transform);
            foreach (Transform t in tree)
                foreach (MonoBehaviour mb in Components(t.gameObject).OfType<MonoBehaviour>().Where(m => m.GetType().Assembly == game))
                    foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    {
                        Type ft = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                        if (!typeof(UnityEngine.Object).IsAssignableFrom(ft)) continue;
                        if (ft.Assembly == game) continue; // audiomanager, gm: set by the code
                        object v = f.GetValue(mb);
                        string field = mb.GetType().Name + "." + f.Name;
                        if (setByCode.Contains(field)) continue;
                        if (v == null) { missing.Add(name + ": " + field); continue; }
                        IEnumerable<object> items = v is Array a ? a.Cast<object>() : new[] { v };
                        Assert.NotEmpty(items);
                        foreach (object item in items)
                        {
                            Assert.NotNull(item);
                            // References inside the copy point into the copy.
                            if (item is Component c) Assert.Contains(c.transform, tree);
                        }
                    }
        }
        Assert.Empty(missing);
        Host.Frames(2);
        NoExceptions();
    }

    internal static IEnumerable<Component> Components(GameObject go)
    {
        FieldInfo f = typeof(GameObject).GetField("components", BindingFlags.Instance | BindingFlags.NonPublic);
        return ((List<Component>)f.GetValue(go)).ToArray();
    }

    [Fact]
    public void BuildingPrefabsCoverTheirFootprint()
    {
        Boot();
        Assert.Equal(3, Prefabs.Footprint("townhall"));
        Assert.Equal(2, Prefabs.Footprint("cannon"));
        Assert.Equal(2, Prefabs.Footprint("armycamp"));
        Assert.Equal(1, Prefabs.Footprint("buildershut"));
        Assert.Equal(2, Prefabs.Footprint("giantbomb"));
        foreach (string name in Prefabs.Buildings.Append("wall"))
        {
            GameObject p = (GameObject)Resources.Load(name, typeof(GameObject));
            BoxCollider box = p.GetComponent<BoxCollider>();
            Assert.NotNull(box);
            Assert.Equal(Prefabs.Footprint(name), box.size.x);
            Assert.Equal(Prefabs.IsTrap(name) ? "Untagged" : "touchlimit", p.tag);
        }
    }

    [Fact]
    public void TheGameBuildsEveryBuildingUnitAndSpellFromThePrefabs()
    {
        Boot();
        gm g = Host.GM;
        for (int a = 0; a < gmdata.allobjectNumber; a++)
        {
            BUILDING_OBJ b = (BUILDING_OBJ)g.gd.MasterArray[a];
            Assert.NotNull(b.danimation);
            b.SetLev(1);
            b.danimation.ShowInfo(true);
            b.danimation.ShowInfo(false);
        }
        foreach (GEN_INX ginx in Enum.GetValues(typeof(GEN_INX)))
        {
            int i = (int)ginx;
            if (i <= 22 || (i >= 33 && i <= 35))
            {
                unit u = g.unitmamager.GetUnit(ginx);
                Assert.True(u != null && u.tr != null && u.uanimation != null, ginx + " was not made");
            }
            else if (i >= 23 && i <= 32)
            {
                Assert.NotNull(g.unitmamager.GetSpell(ginx));
            }
        }
        Host.Frames(3);
        NoExceptions();
    }

    [Fact]
    public void SettingsPointTheServersAtThisMachine()
    {
        Boot();
        Assert.Equal("http://127.0.0.1:8480/", Settings.Read("host1"));
        Assert.Equal("127.0.0.1", Settings.Read("host1ip"));
        Boot("--host", "127.0.0.5", "--map-port", "9001", "--image", "/tmp/x.png");
        Assert.Equal("http://127.0.0.5:9001/", Settings.Read("host1"));
        Assert.Equal("127.0.0.5", Settings.Read("host1ip"));
        Assert.Equal("/tmp/x.png", Host.ImagePath);
        Environment.SetEnvironmentVariable("GAME_HOST", "::1");
        Environment.SetEnvironmentVariable("GAME_MAP_PORT", "8555");
        try
        {
            Boot();
            Assert.Equal("http://[::1]:8555/", Settings.Read("host1"));
            Assert.Equal("::1", Settings.Read("host1ip"));
            Boot("--map-port", "8600");
            Assert.Equal("http://[::1]:8600/", Settings.Read("host1"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_HOST", null);
            Environment.SetEnvironmentVariable("GAME_MAP_PORT", null);
        }
    }

    [Fact]
    public void TypedCommands()
    {
        // A map server that never answers, so the board's list request neither fills nor closes it.
        System.Net.Sockets.TcpListener silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        silent.Start();
        Boot("--map-port", ((System.Net.IPEndPoint)silent.LocalEndpoint).Port.ToString());
        Assert.False(Host.Command("quit"));
        Assert.True(Host.Command("frobnicate"));
        Assert.Contains(Host.Usage, output.ToString());
        Assert.True(Host.Command("tap nothing_here"));
        Assert.Contains("no visible object nothing_here", output.ToString());
        Assert.True(Host.Command("key NoSuchKey"));
        Assert.Contains("unknown key NoSuchKey", output.ToString());
        Assert.True(Host.Command("show"));
        Assert.Contains("[buttons] coc royal", output.ToString());
        int frame = Time.frameCount;
        Assert.True(Host.Command("wait 1"));
        Assert.InRange(Time.frameCount - frame, 33, 34); // 1 s, then 0.1 s to settle
        Assert.True(Host.Command("tap coc"));
        Assert.Contains("[android] initadmob()", Engine.AndroidCalls);
        // The home menu: mission opens the IMGUI board, whose "back" button closes it.
        Assert.True(Host.Command("tap view"));
        Assert.True(Host.Command("tap mission"));
        Assert.Contains("Stratege Board", Engine.GuiText);
        Assert.True(Host.Command("click back"));
        Assert.DoesNotContain("Stratege Board", Engine.GuiText);
        Assert.Equal(new[] { "defense", "offense", "mission" }, Host.VisibleButtons());
        NoExceptions();
        silent.Stop();
    }

    // Draws two buttons whose labels end in a space, as some of the game's do.
    class LabelProbe : MonoBehaviour
    {
        public List<string> clicked = new List<string>();
        void OnGUI()
        {
            if (GUILayout.Button("close ")) clicked.Add("close 0");
            if (GUILayout.Button("close ")) clicked.Add("close 1");
        }
    }

    [Fact]
    public void ClickFindsLabelsEndingInASpaceAndPicksTheNthButton()
    {
        Boot();
        LabelProbe probe = new GameObject("probe").AddComponent<LabelProbe>();
        Host.Frame();
        Host.Command("click close");
        Host.Command("click close #1");
        Assert.Equal(new[] { "close 0", "close 1" }, probe.clicked);
    }

    [Fact]
    public void GameMessagesPrintOncePerShowing()
    {
        Boot();
        gm g = Host.GM;
        g.MSG.SetMSG("hello");
        Host.Frames(5);
        Assert.Equal(new[] { "hello" }, Host.Messages);
        Assert.Contains("[msg] hello", output.ToString());
        Assert.Contains("msg1(Clone): hello", Host.Show());
        g.MSG.SetMSG("hello");
        Host.Frame();
        Assert.Equal(2, Host.Messages.Count);
        Host.Wait(5f);
        Assert.Equal(2, Host.Messages.Count);
        Assert.DoesNotContain("hello", Host.Show());
    }

    [Fact]
    public void DragPansAndPinchZoomsTheMap()
    {
        Boot();
        gm g = Host.GM;
        Vector3 before = g.mainCamTr.position;
        Host.Drag(640, 360, 440, 360);
        Assert.True(g.mainCamTr.position.x > before.x + 1f, "the map did not pan");
        float size = g.mainCam.orthographicSize;
        Host.Pinch();
        Assert.True(g.mainCam.orthographicSize < size, "the map did not zoom in");
        NoExceptions();
    }

    [Fact]
    public void BarItemsLieWithinTheBarCamerasReach()
    {
        Boot();
        gm g = Host.GM;
        Host.Tap("coc");
        Host.Tap("view");
        Assert.True(Host.Tap("offense"));
        Assert.True(Host.Tap("u1"));
        Assert.Contains("Troops 1/240", g.tx_troop_info.text);
        dbar_display_objs item = g.sv.parentTr.GetComponentsInChildrenForTest<dbar_display_objs>().Single();
        Camera cam = g.sv.scCamera;
        Vector3 sp = cam.WorldToScreenPoint(item.transform.position);
        Assert.InRange(sp.x, 0f, 1280f);
        Assert.InRange(sp.y, 0f, 0.18f * 720f);
        // scrollview raycasts 10 units and compares the tag.
        Assert.True(Physics.Raycast(cam.ScreenPointToRay(sp), out RaycastHit hit, 10f));
        Assert.Equal(item.transform, hit.transform);
        Assert.Equal("dbar", hit.transform.tag);
        Assert.Equal("0", hit.transform.name);
        NoExceptions();
    }

    [Fact]
    public void TheUploadCameraSeesTheThirtyTwoConditionTiles()
    {
        Boot();
        gm g = Host.GM;
        Camera cam = g.msup.mbCamera;
        Transform s1 = g.ms.mb.s1;
        g.ms.mb.gameObject.SetActive(true); // as the upload board (mission_upload.OnUse) shows it
        Assert.Equal(32, s1.childCount);
        for (int i = 0; i < s1.childCount; i++)
        {
            Transform tile = s1.GetChild(i);
            Assert.Equal(i.ToString(), tile.name);
            Vector3 sp = cam.WorldToScreenPoint(tile.position);
            Assert.InRange(sp.x, 0f, 0.4f * 1280f); // left of the upload window (40% from the left)
            Assert.InRange(sp.y, 0f, 720f);
            Assert.True(Physics.Raycast(cam.ScreenPointToRay(sp), out RaycastHit hit, 50f));
            Assert.Equal(tile, hit.transform);
            Assert.Equal("mission", hit.transform.tag);
        }
    }

    [Fact]
    public void RoyalLoadsSceneOne()
    {
        Boot();
        Assert.True(Host.Tap("royal"));
        Host.Frames(2);
        Assert.Null(Host.GM);
        NoExceptions();
    }

    [Fact]
    public void EscapeOpensTheQuitDialog()
    {
        Boot();
        Assert.True(Host.Key("Escape"));
        Host.Frames(2);
        Assert.Equal(new[] { "quit_yes", "quit_no" }, Host.VisibleButtons());
        Assert.True(Host.Tap("quit_no"));
        Assert.Equal(new[] { "coc", "royal" }, Host.VisibleButtons());
        NoExceptions();
    }
}

static class TestTransformExtensions
{
    public static List<T> GetComponentsInChildrenForTest<T>(this Transform t)
    {
        List<T> found = new List<T>();
        T own = t.GetComponent<T>();
        if (own != null) found.Add(own);
        for (int i = 0; i < t.childCount; i++) found.AddRange(t.GetChild(i).GetComponentsInChildrenForTest<T>());
        return found;
    }
}
