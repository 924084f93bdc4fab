// The host does Unity's part: this builds scene 0 (the gm scene) as the Unity editor did, with
// every object the scripts' inspector fields point to, named, tagged and wired as the code reads
// them. Each screen has its own method; gm's fields are wired by name at the end (WireGm).
//
// Layout: the screen is 1280x720. mainCam looks straight down on the map (grid x,z 0..45 at y 0).
// Every UI camera also looks straight down, each over its own far-away region of the world
// (x = 1000, 2000, ...), from 10 units above its buttons (the game raycasts 50 units); one pixel is
// 0.01 world units there, so a button's place is given in screen pixels. The two scroll bars look
// along +Z instead (scrollview's math takes world y as screen-vertical), their items 10 units in front.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Player
{
    public sealed class Scene0
    {
        // World x of each screen's region.
        public const float HomeMenuX = 1000f, OptionViewX = 2000f, QuitX = 3000f, AttackX = 4000f,
            DefenseX = 5000f, OffenseX = 6000f, MissionX = 7000f, BoardX = 8000f, BackgroundX = 9000f,
            BarX = 10000f, CastleBarX = 11000f, MessageX = 12000f;

        // The side of a scroll-bar item (dbar_obj_units), in world units.
        public const float BarItemSize = 1.6f;

        // gm's inspector fields, set by WireGm once gm exists (gm is made last, so that the other
        // scripts' Start runs before gm's).
        readonly Dictionary<string, object> gmFields = new Dictionary<string, object>();
        readonly List<Action<gm>> needGm = new List<Action<gm>>();

        // Builds scene 0: prefabs first, then the objects, gm last.
        public static void Build()
        {
            Prefabs.Register();
            new Scene0().BuildAll();
        }

        void BuildAll()
        {
            Sound();
            Messages();
            Map();
            BackgroundEditor();
            ClanCastleBoard();
            HomeMenu();
            OptionView();
            QuitConfirm();
            DefenseScreen();
            OffenseScreen();
            AttackScreen();
            Bars();
            MissionBoard();
            WireGm();
        }

        void Wire(string gmField, object value) => gmFields[gmField] = value;

        // ---- the sound and the popup messages ----

        void Sound()
        {
            GameObject go = Make.Obj("audiomanager");
            audiomanager a = go.AddComponent<audiomanager>();
            string[] names = Enum.GetNames(typeof(SOUNDINX));
            a.clips = new AudioClip[names.Length];
            for (int i = 0; i < names.Length; i++) a.clips[i] = new AudioClip { name = names[i] };
            a.asr = new AudioSource[4];
            for (int i = 0; i < a.asr.Length; i++) a.asr[i] = go.AddComponent<AudioSource>();
            Wire(nameof(gm.audioMNG), a);
        }

        void Messages()
        {
            GameObject go = Make.Obj("msg");
            go.transform.position = new Vector3(MessageX, 0f, 0f);
            msg m = go.AddComponent<msg>();
            m.elemlent_Center = Make.Child(go, "elemlent_Center").transform;
            Wire(nameof(gm.MSG), m);
        }

        // ---- the map (mainCam) ----

        void Map()
        {
            Camera cam = Make.DownCamera("mainCam", new Vector3(22f, 30f, 22f), 14f);
            cam.clearFlags = CameraClearFlags.Skybox;
            Wire(nameof(gm.mainCam), cam);
            Wire(nameof(gm.mainCamTr), cam.transform);

            // The ground: a collider over x,z -5..50 with its top at y 0.
            GameObject ground = Make.Obj("ground");
            ground.transform.position = new Vector3(22.5f, 0f, 22.5f);
            Make.Box(ground, new Vector3(55f, 1f, 55f), new Vector3(0f, -0.5f, 0f));
            ground.AddComponent<Renderer>();

            // Flickers over the map where troops can't be dropped.
            GameObject limit = Make.Obj("TouchLimitMesh");
            limit.transform.position = new Vector3(22.5f, 0.02f, 22.5f);
            limit.AddComponent<Renderer>().enabled = false;
            Wire(nameof(gm.TouchLimitMesh), limit);

            // The shared-map preview's ground / sky range views, filled by gm when first shown.
            Wire(nameof(gm.Option_sky), Make.Obj("Option_sky", null, null, false).transform);
            Wire(nameof(gm.Option_ground), Make.Obj("Option_ground", null, null, false).transform);
        }

        // The background picture laid over the map while editing a base, its guide lines, and the
        // editor's own buttons (bgimg.mainCam).
        void BackgroundEditor()
        {
            GameObject go = Make.Obj("bgimage");
            bgimage b = go.AddComponent<bgimage>();

            GameObject bgtr = Make.Obj("BGtr", null, null, false);
            bgtr.transform.position = new Vector3(22.5f, 0.01f, 22.5f);
            bgtr.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
            bgtr.transform.localScale = new Vector3(45f, 45f, 1f);
            GameObject child = Make.Child(bgtr, "BG_child");
            b.BGtr = bgtr.transform;
            b.BG_child_tr = child.transform;
            b.BG_child_renderer = child.AddComponent<Renderer>();

            GameObject guide = Make.Obj("guideline_parent");
            guide.transform.position = new Vector3(0f, 0.03f, 0f);
            for (int i = 0; i <= 45; i += 5)
            {
                Make.Child(guide, "guide_x" + i, new Vector3(i, 0f, 22.5f)).AddComponent<Renderer>();
                Make.Child(guide, "guide_z" + i, new Vector3(22.5f, 0f, i)).AddComponent<Renderer>();
            }
            b.guideline_parent = guide;

            Camera cam = Make.UICamera("bgimg_cam", BackgroundX);
            b.mainCam = cam;
            Make.Button(cam, "open", 70, 670);
            Make.Button(cam, "guide_line", 190, 670);
            Make.Button(cam, "show_image", 310, 670);
            Make.Button(cam, "BGOFF", 1190, 670);
            // Held, these repeat (bgimage.mUpdate).
            const string repeat = "continue_touch";
            Make.Button(cam, "m_11", 170, 520, tag: repeat);
            Make.Button(cam, "m_7", 70, 430, tag: repeat);
            Make.Button(cam, "m_1", 270, 430, tag: repeat);
            Make.Button(cam, "m_5", 170, 340, tag: repeat);
            Make.Button(cam, "s_horizontal_negative", 1010, 560, tag: repeat);
            Make.Button(cam, "s_horizontal_possitive", 1130, 560, tag: repeat);
            Make.Button(cam, "s_vertical_negative", 1010, 470, tag: repeat);
            Make.Button(cam, "s_vertical_possitive", 1130, 470, tag: repeat);
            Make.Button(cam, "inverse_horizontal", 1010, 380);
            Make.Button(cam, "inverse_vertical", 1130, 380);
            Make.Button(cam, "t_down", 1010, 290, tag: repeat);
            Make.Button(cam, "t_up", 1130, 290, tag: repeat);
            Wire(nameof(gm.bgimg), b);
        }

        // The clan-castle troop board, shown over the clan castle in the map world.
        void ClanCastleBoard()
        {
            GameObject go = Make.Obj("unitboard");
            go.transform.position = new Vector3(22.5f, 3f, 22.5f);
            cuntMakingboardctl c = go.AddComponent<cuntMakingboardctl>();
            c.tr = go.transform;
            GameObject info = Make.Child(go, "unit_parent_info");
            c.unit_parent_info = info.transform;
            c.texts = Make.TextChild(info, "texts");
            c.texts.transform.localPosition = new Vector3(0f, 0f, 1.5f);
            c.elements_parent_pos = Make.Child(info, "elements_parent_pos", new Vector3(-2f, 0f, 0f)).transform;
            Wire(nameof(gm.unitboard), c);
        }

        // ---- the home screen ----

        // menuCam: the home menu (gm.ckmenuTouch, by name).
        void HomeMenu()
        {
            Camera cam = Make.UICamera("menuCam", HomeMenuX);
            Make.Button(cam, "defense", 1190, 660);
            Make.Button(cam, "offense", 1190, 570);
            Make.Button(cam, "mission", 1190, 480);
            Wire(nameof(gm.menuCam), cam);
        }

        // menu_view_cam: the option overlay (gm.readymode_touchevent, by tag): the mode choice
        // "coc" / "royal" and the button that closes the overlay (tag "view").
        void OptionView()
        {
            Camera cam = Make.UICamera("menu_view_cam", OptionViewX);
            GameObject coc = Make.Button(cam, "coc", 520, 400, 200, 100, "coc");
            GameObject royal = Make.Button(cam, "royal", 760, 400, 200, 100, "royal");
            GameObject obutton = Make.Button(cam, "Obutton", 70, 660, tag: "view");
            obutton.SetActive(false);
            Wire(nameof(gm.menu_view_cam), cam);
            Wire(nameof(gm.coc), coc);
            Wire(nameof(gm.royal), royal);
            Wire(nameof(gm.Obutton), obutton);
        }

        // quit_confirm_cam: the quit dialog (gm.Update READY, by name).
        void QuitConfirm()
        {
            Camera cam = Make.UICamera("quit_confirm_cam", QuitX);
            Make.Picture(cam, "quit_bg", 640, 360);
            Make.Button(cam, "quit_yes", 540, 360, 160, 90);
            Make.Button(cam, "quit_no", 740, 360, 160, 90);
            Wire(nameof(gm.quit_confirm_cam), cam);
        }

        // ---- the war-base screen (defensemode_cam, by name) ----

        void DefenseScreen()
        {
            Camera cam = Make.UICamera("defensemode_cam", DefenseX);
            Wire(nameof(gm.defensemode_cam), cam);

            // Browsing the bases (state 1) and editing one (state 2).
            Wire(nameof(gm.copy), Make.Button(cam, "copy", 70, 670).transform);
            Wire(nameof(gm.paste), Make.Button(cam, "paste", 190, 670).transform);
            Wire(nameof(gm.cancel), Make.Button(cam, "cancel", 310, 670).transform);
            Wire(nameof(gm.save), Make.Button(cam, "save", 430, 670).transform);
            Wire(nameof(gm.alldelete), Make.Button(cam, "alldelete", 550, 670).transform);
            Wire(nameof(gm.delete), Make.Button(cam, "delete", 670, 670).transform);
            Wire(nameof(gm.BG), Make.Button(cam, "BG", 790, 670).transform);
            Wire(nameof(gm.line), Make.Button(cam, "line", 910, 670).transform);
            Wire(nameof(gm.upload), Make.Button(cam, "upload", 1030, 670).transform);
            Wire(nameof(gm.exit), Make.Button(cam, "exit", 1190, 670).transform);
            Wire(nameof(gm.edit), Make.Button(cam, "edit", 1190, 580).transform);
            Wire(nameof(gm.left), Make.Button(cam, "left", 70, 420).transform);
            Wire(nameof(gm.right), Make.Button(cam, "right", 1190, 420).transform);
            // The selected object's buttons, shown by gm while a base is edited.
            Wire(nameof(gm.castle), Make.Button(cam, "castle", 70, 580).transform);
            Wire(nameof(gm.up), Make.Button(cam, "up", 1070, 580).transform);
            Wire(nameof(gm.down), Make.Button(cam, "down", 1070, 500).transform);
            Wire(nameof(gm.mode), Make.Button(cam, "mode", 1070, 420).transform);
            foreach (string name in new[] { "castle", "up", "down", "mode" }) ((Transform)gmFields[name]).gameObject.SetActive(false);
            Wire(nameof(gm.tx_mapstate), Make.Label(cam, "tx_mapstate", 640, 600));

            // The delete-all confirmation.
            Wire(nameof(gm.d_bg), Make.Picture(cam, "d_bg", 640, 380).transform);
            Wire(nameof(gm.d_alldelete), Make.Label(cam, "d_alldelete", 640, 440, "Delete all?").transform);
            Wire(nameof(gm.d_yes), Make.Button(cam, "yes", 560, 345, 140, 70).transform);
            Wire(nameof(gm.d_no), Make.Button(cam, "no", 720, 345, 140, 70).transform);

            // The clan-castle troop chooser: ten icons in two rows, other page, remove the last troop, close.
            GameObject panel = Make.OnScreen(cam, "defense_unit_screen", 640, 420, -0.05f);
            Make.Picture(cam, "cc_bg", 640, 420, panel.transform);
            Renderer[] icons = new Renderer[10];
            for (int i = 0; i < 10; i++)
            {
                float px = 400 + (i % 5) * 120, py = i < 5 ? 560 : 460;
                icons[i] = Make.Button(cam, "c" + (i + 1), px, py, 100, 90, parent: panel.transform).GetComponent<Renderer>();
            }
            Make.Button(cam, "c_page", 460, 280, 110, 50, parent: panel.transform);
            Make.Button(cam, "c_del", 640, 280, 110, 50, parent: panel.transform);
            Make.Button(cam, "c_close", 820, 280, 110, 50, parent: panel.transform);
            panel.SetActive(false);
            Wire(nameof(gm.defense_unit_screen), panel.transform);
            Wire(nameof(gm.defense_cc_unit), icons);
        }

        // ---- the army screen (offensemode_cam, by name) ----

        void OffenseScreen()
        {
            Camera cam = Make.UICamera("offensemode_cam", OffenseX);
            Wire(nameof(gm.offensemode_cam), cam);
            Renderer[] units = new Renderer[10];
            for (int i = 0; i < 10; i++)
            {
                float px = 250 + (i % 5) * 120, py = i < 5 ? 560 : 450;
                units[i] = Make.Button(cam, "u" + (i + 1), px, py, 110, 90).GetComponent<Renderer>();
            }
            Wire(nameof(gm.unitset), units);
            Make.Button(cam, "left", 110, 505);
            Make.Button(cam, "right", 850, 505);
            Make.Button(cam, "level_up", 1190, 580);
            Make.Button(cam, "level_down", 1190, 490);
            Make.Button(cam, "num_up", 1190, 400);
            Make.Button(cam, "num_down", 1190, 310);
            Make.Button(cam, "u_delete", 1000, 360);
            Wire(nameof(gm.gw_mode), Make.Button(cam, "gwmode", 110, 330).GetComponent<Renderer>());
            Make.Button(cam, "challenge", 640, 330, 160, 80);
            Make.Button(cam, "exit2", 1190, 670);
            Wire(nameof(gm.unit_seletcion_img), Make.Picture(cam, "unit_seletcion_img", 1000, 570));
            Wire(nameof(gm.tx_unit_level), Make.Label(cam, "tx_unit_level", 1000, 500));
            Wire(nameof(gm.tx_unit_number), Make.Label(cam, "tx_unit_number", 1000, 460));
            Wire(nameof(gm.tx_troop_info), Make.Label(cam, "tx_troop_info", 400, 670));
            Wire(nameof(gm.tx_castle_info), Make.Label(cam, "tx_castle_info", 960, 260));
        }

        // ---- the battle and replay screen (attackmode_cam, by name) ----

        void AttackScreen()
        {
            Camera cam = Make.UICamera("attackmode_cam", AttackX);
            Wire(nameof(gm.attackmode_cam), cam);
            Wire(nameof(gm.playx), Make.Button(cam, "play", 70, 420).GetComponent<Renderer>());
            Wire(nameof(gm.pause), Make.Button(cam, "pause", 70, 320).GetComponent<Renderer>());
            Wire(nameof(gm.endbattle), Make.Button(cam, "back", 1190, 670).transform);
            Wire(nameof(gm.at_bg), Make.Picture(cam, "at_bg", 640, 400).transform);
            Wire(nameof(gm.confirm), Make.Label(cam, "confirm", 640, 470, "End the battle?").transform);
            Wire(nameof(gm.yes), Make.Button(cam, "yes", 540, 370, 160, 80).transform);
            Wire(nameof(gm.no), Make.Button(cam, "no", 740, 370, 160, 80).transform);
            Wire(nameof(gm.playtitle), Make.Label(cam, "playtitle", 640, 690));
            Wire(nameof(gm.playtime), Make.Label(cam, "playtime", 640, 650));
            Wire(nameof(gm.playpercent), Make.Label(cam, "playpercent", 1190, 570));
            Wire(nameof(gm.px_tm), Make.Label(cam, "px_tm", 70, 500));
        }

        // ---- the two scroll bars ----

        // sv: the building / troop / deploy bar along the bottom; cou: the castle-troop bar above
        // its right half. gm takes its touch areas (gd.screen1/screen2) from these two rects.
        void Bars()
        {
            Wire(nameof(gm.sv), Bar("sv", BarX, new Rect(0f, 0f, 1f, 0.18f)));
            Wire(nameof(gm.cou), Bar("cou", CastleBarX, new Rect(0.5f, 0.18f, 0.5f, 0.15f)));
        }

        static scrollview Bar(string name, float regionX, Rect rect)
        {
            GameObject go = Make.Obj(name);
            go.transform.position = new Vector3(regionX, 0f, 0f);
            scrollview s = go.AddComponent<scrollview>();
            // Rotation identity: the camera looks along +Z, world y is screen-vertical.
            GameObject camGo = Make.Child(go, name + "_cam");
            Camera cam = camGo.AddComponent<Camera>();
            cam.rect = rect;
            cam.orthographicSize = 1f;
            cam.clearFlags = CameraClearFlags.Depth;
            s.scCamera = cam;
            s.parentTr = Make.Child(go, name + "_items").transform;
            s.objTAG = "dbar";
            s.Obj_size = BarItemSize;
            s.FirstEnd_gab = 0.3f;
            s.Middle_gab = 0.3f;
            s.interplolateSpeed = 5f;
            s.Horizontal = true;
            return s;
        }

        // ---- the shared maps ----

        // mission (the IMGUI board and its camera), mission_board (the condition tiles, seen by
        // msup.mbCamera, shown over the map while a shared map is previewed), mission_upload and
        // the results board (confirm_challenge, which starts inactive).
        void MissionBoard()
        {
            GameObject msGo = Make.Obj("mission");
            msGo.transform.position = new Vector3(MissionX, 0f, 0f);
            mission ms = msGo.AddComponent<mission>();
            ms.guisk = new GUISkin { name = "mission" };
            ms.icon = new Texture2D(64, 64) { name = "icon" };
            ms.missioncam = Make.UICamera("missioncam", MissionX, msGo.transform);

            GameObject mbGo = Make.Obj("mission_board");
            mbGo.transform.position = new Vector3(BoardX, 0f, 0f);
            mission_board mb = mbGo.AddComponent<mission_board>();
            Camera mbCamera = Make.DownCamera("mbCamera", new Vector3(BoardX, Make.UiHeight, 0f), 5f, mbGo.transform);
            mbCamera.clearFlags = CameraClearFlags.Depth;
            // 32 tiles in rows of 5, 0.75 by 1.15 apart from s1 (mission_board.init): the left of the screen.
            mb.s1 = Make.Child(mbGo, "s1", new Vector3(-7.5f, 0f, 4f)).transform;
            mb.text = Make.TextChild(mbGo, "text");
            mb.text.transform.localPosition = new Vector3(-6f, 0.05f, 4.7f);
            TextMesh number = Make.TextChild(mbGo, "number_text");
            number.transform.localPosition = new Vector3(-6f, 0.05f, -4.6f);
            Wire(nameof(gm.number_text), number);

            GameObject upGo = Make.Obj("mission_upload");
            mission_upload msup = upGo.AddComponent<mission_upload>();
            msup.mb = mb;
            msup.mbCamera = mbCamera;
            msup.guisk = new GUISkin { name = "mission_upload" };

            GameObject ccGo = Make.Obj("confirm_challenge", null, null, false);
            confirm_challenge cc = ccGo.AddComponent<confirm_challenge>();
            cc.guisk = new GUISkin { name = "confirm_challenge" };
            cc.ms = ms;

            ms.mb = mb;
            ms.msup = msup;
            needGm.Add(g => { ms.GM = g; mb.GM = g; msup.GM = g; cc.GM = g; });
            Wire(nameof(gm.ms), ms);
            Wire(nameof(gm.msup), msup);
            Wire(nameof(gm.challengeboard), cc);
        }

        // ---- gm ----

        // gm, made last; its inspector fields are set by name (nameof keeps the names checked).
        void WireGm()
        {
            GameObject go = Make.Obj("gm");
            gm g = go.AddComponent<gm>();
            // The atlas cell the icon slots show when empty (the last cell of the 8x8 icon atlas,
            // which no unit uses).
            g.none_for_dbar = new Vector2(0.875f, 0.875f);
            foreach (KeyValuePair<string, object> kv in gmFields)
            {
                FieldInfo f = typeof(gm).GetField(kv.Key, BindingFlags.Instance | BindingFlags.Public);
                if (f == null) throw new InvalidOperationException("gm has no field " + kv.Key);
                f.SetValue(g, kv.Value);
            }
            foreach (Action<gm> a in needGm) a(g);
        }
    }
}
