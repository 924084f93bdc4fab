using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// The match controller of the royal scene: both players' units and towers, the room master's
/// side and the score.
/// </summary>
public class royalnew : MonoBehaviour
{
    public static royalnew royalgm;

    public connect conn;
    public connect_server master_server;
    public TextMesh p2name;
    public GameObject readymode_panel;

    public Camera fieldcam;
    public Camera uicam;
    public msg MSG;
    public GameObject match_panel;
    public GameObject result_panel;
    public GameObject waiting;
    public TextMesh tx_usercount;
    public TextMesh tx_myname;
    public TextMesh tx_unit;
    public TextMesh tx_score;
    public TextMesh tx_time;
    public TextMesh tx_result;

    public List<unit> p1 = new List<unit>();
    public List<unit> p2 = new List<unit>();
    public int p1building_score;
    public int p2building_score;
    public float transpos_x;
    public float transpos_z;
    /// <summary>
    /// 0 out of a match, 3 playing, 5 waiting for the result, 6 result shown, 100 the connection
    /// broke (set by connect's reader thread).
    /// </summary>
    public int action_ani;
    public bool sync_waiting;

    /// <summary>
    /// Each side's three archer towers: 0..2 are p1's (the room master's, royal ids 1..3), 3..5
    /// p2's (ids 4..6). Units take ids from 7 (connect_server.getuid).
    /// </summary>
    List<archertower> towers = new List<archertower>();
    /// <summary>
    /// The grid corners of a side's towers on its own half; the other side's stand mirrored.
    /// </summary>
    int[,] tower_corner = { { 8, 10 }, { 33, 10 }, { 20, 4 } };
    const int tower_level = 3;
    const float playtime = 120f;
    /// <summary>
    /// Units are put down on one's own half only: grid z up to this line.
    /// </summary>
    const float deploy_line = 18f;
    GEN_INX selected = GEN_INX.BABARIAN;
    float endtime;
    TouchScreenKeyboard keyboard;

    void Awake()
    {
        royalgm = this;
        mdebug.msg = MSG;
        // The field is the 45x45 grid; the other player's coordinates are transpos - pos.
        transpos_x = 44;
        transpos_z = 44;
    }

    void Start()
    {
        // Scene 1's gm only holds the world data the units read. They and the towers deal damage
        // only while it is in ATTACK, and take the royal branches while royalmode is set.
        gm GM = s_data.GD.GM;
        GM.royalmode = true;
        GM.displayMode = DISPLAYMODE.ATTACK;
        for (int i = 0; i < 6; i++)
        {
            archertower t = new archertower();
            t.GM = GM;
            t.royalmode = true;
            t.royal_p1 = i < 3;
            t.royalid = (short)(i + 1);
            t.tr.name = t.royalid.ToString();
            t.tr.gameObject.SetActive(false);
            towers.Add(t);
        }
        readymode_panel.SetActive(false);
        match_panel.SetActive(false);
        result_panel.SetActive(false);
        waiting.SetActive(false);
        tx_unit.text = selected.ToString();
    }

    void Update()
    {
        if (action_ani == 100)
        {
            clear_match();
            readymode_panel.SetActive(false);
            action_ani = 0;
        }
        if (keyboard != null && keyboard.done)
        {
            conn.changename(keyboard.text);
            tx_myname.text = keyboard.text;
            keyboard = null;
        }
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
        {
            Vector2 pos = Input.GetTouch(0).position;
            RaycastHit hit;
            if (Physics.Raycast(uicam.ScreenPointToRay(pos), out hit, 50))
            {
                button(hit.transform.name);
            }
            else if (action_ani == 3)
            {
                deploy(fieldcam.ScreenToWorldPoint(pos));
            }
        }
        if (action_ani == 3)
        {
            play();
        }
    }

    void button(string name)
    {
        audiomanager.audioMNG.Set_sound(SOUNDINX.CLICK);
        switch (name)
        {
            case "find":
                conn.pk_gowait();
                break;
            case "name":
                keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default,
                    false, false, false, false, "Name");
                break;
            case "exit":
                quitgame();
                break;
            case "reconnect":
                conn.reconnect(1);
                break;
            case "quit":
                conn.reconnect(2);
                break;
            case "leave":
                conn.rtm();
                break;
            case "ok":
                changemode(4);
                break;
            case "babarian": selected = GEN_INX.BABARIAN; break;
            case "archer": selected = GEN_INX.ARCHER; break;
            case "giant": selected = GEN_INX.GIANT; break;
            case "wizard": selected = GEN_INX.WIZARD; break;
            case "balloon": selected = GEN_INX.BALLON; break;
            case "minion": selected = GEN_INX.MINION; break;
        }
        tx_unit.text = selected.ToString();
    }

    /// <summary>
    /// A touch on one's own half puts the chosen unit there: the room master makes it and tells
    /// the other player, the other player asks the master.
    /// </summary>
    void deploy(Vector3 pos)
    {
        if (pos.x < 0 || pos.x > transpos_x || pos.z < 0 || pos.z > deploy_line)
        {
            return;
        }
        if (conn.room_master)
        {
            master_server.cmd_gen((short)selected, pos.x, pos.z, 1);
        }
        else
        {
            conn.pk_generate((int)selected, pos);
        }
    }

    /// <summary>
    /// One frame of the match: the master runs every unit and tower, the other player follows the
    /// master's word (p2update); fallen units leave the lists; the master ends the match when a
    /// side has lost its towers or the time is up.
    /// </summary>
    void play()
    {
        bool master = conn.room_master;
        for (int i = 0; i < p1.Count; i++)
        {
            if (master) p1[i].nupdate(); else p1[i].p2update();
        }
        for (int i = 0; i < p2.Count; i++)
        {
            if (master) p2[i].nupdate(); else p2[i].p2update();
        }
        for (int i = 0; i < towers.Count; i++)
        {
            if (!towers[i].alive) continue;
            if (master) towers[i].nupdate(); else towers[i].p2update();
        }
        remove_dead(p1);
        remove_dead(p2);
        score();
        int mine = master ? p2building_score : p1building_score;
        int theirs = master ? p1building_score : p2building_score;
        float left = endtime - Time.time;
        if (left < 0) left = 0;
        tx_time.text = "" + Mathf.CeilToInt(left);
        if (master && (mine == 3 || theirs == 3 || left <= 0))
        {
            byte state = 0;
            if (mine > theirs) state = 1;
            if (mine < theirs) state = 2;
            conn.pk_gameover(state);
            action_ani = 5;
        }
        // The server's SYNC2 ping-pong resets conn.sync about once a second.
        conn.sync += Time.deltaTime;
        if (!sync_waiting && conn.sync > 3)
        {
            On_Wait_for_delay(true);
        }
    }

    /// <summary>
    /// Each player's score is the number of the other side's towers it has brought down. Only the
    /// master counts a fallen tower (archertower.damage); the other player's fall on its word.
    /// </summary>
    void score()
    {
        bool master = conn.room_master;
        if (!master)
        {
            p1building_score = 0;
            p2building_score = 0;
            for (int i = 0; i < towers.Count; i++)
            {
                if (towers[i].alive) continue;
                if (towers[i].royal_p1) p1building_score++; else p2building_score++;
            }
        }
        int mine = master ? p2building_score : p1building_score;
        int theirs = master ? p1building_score : p2building_score;
        tx_score.text = mine + " : " + theirs;
    }

    void remove_dead(List<unit> l)
    {
        for (int i = l.Count - 1; i >= 0; i--)
        {
            if (!l[i].alive)
            {
                l[i].ready_for_regen = true;
                l.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Units and towers of the last match go; the towers stand again at the next match's setuid.
    /// </summary>
    void clear_match()
    {
        for (int i = 0; i < p1.Count; i++) release(p1[i]);
        for (int i = 0; i < p2.Count; i++) release(p2[i]);
        p1.Clear();
        p2.Clear();
        for (int i = 0; i < towers.Count; i++)
        {
            towers[i].alive = false;
            towers[i].tr.gameObject.SetActive(false);
        }
        match_panel.SetActive(false);
        result_panel.SetActive(false);
    }

    void release(unit u)
    {
        u.alive = false;
        u.disappear();
        u.ready_for_regen = true;
    }

    /// <summary>
    /// Makes a unit of either side: master 1 is the room master's (p1), 0 the other player's (p2).
    /// Both players give it the same royal id; its object is named by the id.
    /// </summary>
    public unit RPC_GenUnit(GEN_INX ginx, Vector3 pos, byte master, short uid)
    {
        gmdata GD = s_data.GD;
        unit u = GD.unitmamager.GetUnit(ginx);
        u.royalmode = true;
        u.royal_p1 = master == 1;
        u.royalid = uid;
        u.tr.name = uid.ToString();
        if (u.royal_p1) p1.Add(u); else p2.Add(u);
        GD.GenUnit(u, GD.unitmamager.unit_max_level[(int)ginx], UNIT_MODE.OFFENSE, pos);
        return u;
    }

    public OBJs getOBJbyID(short id)
    {
        for (int i = 0; i < towers.Count; i++)
        {
            if (towers[i].royalid == id) return towers[i];
        }
        for (int i = 0; i < p1.Count; i++)
        {
            if (p1[i].royalid == id) return p1[i];
        }
        for (int i = 0; i < p2.Count; i++)
        {
            if (p2[i].royalid == id) return p2[i];
        }
        return null;
    }

    /// <summary>
    /// Splash from a unit of side p1 hits the other side's units and towers within round; sky
    /// leaves flying units out.
    /// </summary>
    public void royal_splashdamage(float power, Vector3 pos, float round, bool p1, bool sky)
    {
        List<unit> enemies = p1 ? p2 : this.p1;
        for (int i = 0; i < enemies.Count; i++)
        {
            if (!enemies[i].alive) continue;
            if (sky && enemies[i].skyunit) continue;
            if (enemies[i].GetDistance(pos) <= round) enemies[i].damage(power);
        }
        for (int i = 0; i < towers.Count; i++)
        {
            if (!towers[i].alive || towers[i].royal_p1 == p1) continue;
            if (towers[i].GetDistance(pos) <= round) towers[i].damage(power);
        }
    }

    /// <summary>
    /// 2: a match was found; 4: back to the ready panel (after the result, or when the match was
    /// left by either player).
    /// </summary>
    public void changemode(int m)
    {
        switch (m)
        {
            case 2:
                readymode_panel.SetActive(false);
                result_panel.SetActive(false);
                match_panel.SetActive(true);
                endtime = Time.time + playtime;
                conn.sync = 0;
                action_ani = 3;
                break;
            case 4:
                clear_match();
                On_Wait_for_delay(false);
                readymode_panel.SetActive(true);
                conn.pk_usercount();
                action_ani = 0;
                break;
        }
    }

    public void set_user_count(short c)
    {
        tx_usercount.text = c + " users";
    }

    /// <summary>
    /// The match-start byte: 1 makes this player the room master. Both sides' towers stand anew,
    /// each player's own on the lower half.
    /// </summary>
    public void setuid(byte b)
    {
        conn.room_master = b == 1;
        if (conn.room_master)
        {
            master_server.init_master_servesr();
        }
        p1building_score = 0;
        p2building_score = 0;
        gmdata GD = s_data.GD;
        GD.list_building.Clear();
        System.Array.Clear(GD.ck_building, 0, GD.ck_building.Length);
        for (int i = 0; i < towers.Count; i++)
        {
            archertower t = towers[i];
            Info_update info = new Info_update();
            info.index = 17 + i;
            info.lev = tower_level;
            info.x = (byte)tower_corner[i % 3, 0];
            info.y = (byte)tower_corner[i % 3, 1];
            info.onInMap = 1;
            if (t.royal_p1 != conn.room_master)
            {
                info.x = (byte)(transpos_x - info.x - t.getboxLength());
                info.y = (byte)(transpos_z - info.y - t.getboxLength());
            }
            t.SetInfo(info);
            t.set_royal_offenseunit();
            t.Chagmemode(UNIT_ACT_STATE.DETECT);
            t.tr.gameObject.SetActive(true);
            GD.list_building.Add(t);
            t.set_wall();
        }
    }

    public void On_Wait_for_delay(bool b)
    {
        sync_waiting = b;
        waiting.SetActive(b);
    }

    public void judgement(byte b)
    {
        if (b == 0) tx_result.text = "DRAW";
        else if (b == 1) tx_result.text = "WIN";
        else tx_result.text = "LOST";
        score();
        result_panel.SetActive(true);
        action_ani = 6;
    }

    /// <summary>
    /// Leaves the royal mode: the connection closes and the game goes back to scene 0.
    /// </summary>
    public void quitgame()
    {
        conn.m_Socket.Close();
        SceneManager.LoadScene(0);
    }
}
