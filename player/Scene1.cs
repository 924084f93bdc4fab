// The host does Unity's part: this builds scene 1, the royal (realtime two-player) scene that the
// tag "royal" loads (SceneManager.LoadScene(1)), with what its scripts' inspector fields point to:
// connect (the match server's client), connect_server (the room master's ids and deployments),
// royalnew (the match) and the msg board, audiomanager and gm the units read. The prefabs
// registered for scene 0 stay registered.
//
// Layout: royalCam looks straight down on the field, the 45x45 grid (x,z 0..44), which fills the
// screen's height (1280x720: x 288..992 px); the own half is the lower part (grid z up to 18, screen
// y up to about 300 px). The panels' buttons lie under royal_ui_cam, in a far-away region as in
// scene 0; the unit buttons stand left of the field, the match's labels right of it.
using UnityEngine;

namespace Player
{
    public static class Scene1
    {
        public const float PanelsX = 20000f;

        public static void Build()
        {
            GameObject sound = Make.Obj("audiomanager");
            audiomanager a = sound.AddComponent<audiomanager>();
            string[] names = System.Enum.GetNames(typeof(SOUNDINX));
            a.clips = new AudioClip[names.Length];
            for (int i = 0; i < names.Length; i++) a.clips[i] = new AudioClip { name = names[i] };
            a.asr = new AudioSource[4];
            for (int i = 0; i < a.asr.Length; i++) a.asr[i] = sound.AddComponent<AudioSource>();

            GameObject msgGo = Make.Obj("msg");
            msgGo.transform.position = new Vector3(Scene0.MessageX, 0f, 0f);
            msg m = msgGo.AddComponent<msg>();
            m.elemlent_Center = Make.Child(msgGo, "elemlent_Center").transform;

            Camera field = Make.DownCamera("royalCam", new Vector3(22f, 30f, 22f), 23f);
            field.clearFlags = CameraClearFlags.Skybox;

            // Scene 1's own gm, disabled: its Awake makes the world data (s_data.GD) the units and
            // towers use; nothing of its screens runs here. Its map camera is the field's.
            GameObject gmGo = Make.Obj("gm");
            gm g = gmGo.AddComponent<gm>();
            g.enabled = false;
            g.mainCam = field;
            g.mainCamTr = field.transform;

            Camera cam = Make.UICamera("royal_ui_cam", PanelsX);

            GameObject ready = Make.OnScreen(cam, "readymode_panel", 640, 360);
            TextMesh usercount = Make.Label(cam, "usercount", 640, 470, "", ready.transform);
            TextMesh myname = Make.Label(cam, "myname", 640, 420, "User", ready.transform);
            Make.Button(cam, "name", 440, 330, parent: ready.transform);
            Make.Button(cam, "find", 640, 330, 180, 90, parent: ready.transform);
            Make.Button(cam, "exit", 840, 330, parent: ready.transform);

            GameObject match = Make.OnScreen(cam, "match_panel", 640, 360);
            TextMesh p2name = Make.Label(cam, "p2name", 640, 690, "", match.transform);
            TextMesh unitName = Make.Label(cam, "unit", 140, 690, "", match.transform);
            string[] units = { "babarian", "archer", "giant", "wizard", "balloon", "minion" };
            for (int i = 0; i < units.Length; i++) Make.Button(cam, units[i], 140, 610 - i * 80, 160, 70, parent: match.transform);
            Make.Button(cam, "leave", 1140, 680, parent: match.transform);
            TextMesh score = Make.Label(cam, "score", 1140, 600, "", match.transform);
            TextMesh time = Make.Label(cam, "time", 1140, 540, "", match.transform);
            GameObject waiting = Make.Label(cam, "waiting", 640, 400, "Waiting for the other player", match.transform).gameObject;

            GameObject result = Make.OnScreen(cam, "result_panel", 640, 360);
            TextMesh resultText = Make.Label(cam, "result", 640, 420, "", result.transform);
            Make.Button(cam, "ok", 640, 320, parent: result.transform);

            GameObject reconnectquit = Make.OnScreen(cam, "reconnectquit", 640, 360);
            Make.Button(cam, "reconnect", 560, 360, 140, 70, parent: reconnectquit.transform);
            Make.Button(cam, "quit", 720, 360, 140, 70, parent: reconnectquit.transform);
            GameObject reconnectPanel = Make.OnScreen(cam, "reconnectPanel", 640, 360);
            Renderer spinner = Make.Picture(cam, "connecting", 640, 200).GetComponent<Renderer>();

            GameObject connGo = Make.Obj("connect");
            connect c = connGo.AddComponent<connect>();
            connect_server cs = connGo.AddComponent<connect_server>();
            GameObject royalGo = Make.Obj("royalnew");
            royalnew r = royalGo.AddComponent<royalnew>();

            c.reconnectPanel = reconnectPanel;
            c.reconnectquit = reconnectquit;
            c.mainroyal = r;
            c.master_server = cs;
            c.connectImage = spinner;
            cs.conn = c;
            cs.mainroyal = r;

            r.conn = c;
            r.master_server = cs;
            r.p2name = p2name;
            r.readymode_panel = ready;
            r.fieldcam = field;
            r.uicam = cam;
            r.MSG = m;
            r.match_panel = match;
            r.result_panel = result;
            r.waiting = waiting;
            r.tx_usercount = usercount;
            r.tx_myname = myname;
            r.tx_unit = unitName;
            r.tx_score = score;
            r.tx_time = time;
            r.tx_result = resultText;
        }
    }
}
