/*
 * Shows the result panel after a challenge and lets the player upload the run, watch the replay,
 * retry or quit. init, and optionally setkor, must run before the panel draws, because OnGUI reads
 * its labels from using_language. The replay and retry buttons only record a choice in action_ani;
 * Update acts on it on the next frame by hiding the panel and switching the game's display mode.
 * Upload and quit close through On(false) directly. Server replies arrive through the WWWHelper
 * callback registered in Start.
 */
using UnityEngine;

public class confirm_challenge : MonoBehaviour {

	public GUISkin guisk;

    public bool usethis;

    private int action_ani;

    private string cname;


    public mission ms;

    public gm GM;

    private WWWHelper webhelper;

    private Rect confirm_challenge_rect;

    private string titlestr;

    private string[] using_language;
    private string[] eng;
    private string[] kor;

    public void init()
    {
        // Label order is fixed as title, register, replay, retry and quit, matching the indices
        // OnGUI uses.
        eng = new string[] { "Result", "register", "replay", "retry", "Quit" };
        kor = new string[] { "결과", "올리기", "다시 보기", "다시 시도", "끝내기" };
        using_language = eng;
    }

    public void setkor()
    {
        using_language = kor;
    }

    void Start()
    {
        cname = "Guest";
        webhelper = WWWHelper.Instance;
        // The handler joins the shared helper's event, so it also receives replies to requests
        // sent elsewhere; the switch acts only on the two clip request ids.
        webhelper.OnHttpRequest += this.OnHttpRequest;

        confirm_challenge_rect = new Rect(Screen.width * 0.2f, Screen.height * 0.2f, Screen.width * 0.6f, Screen.height * 0.5f);

        // Fonts scale with screen width against an 800-pixel base: a 1600-wide screen gives a
        // scale of 2 and a size of 46.
        float sca = Screen.width / 800.0f;
        int fsize = Mathf.FloorToInt(23.0f * sca);
        guisk.button.fontSize = fsize;
        guisk.label.fontSize = fsize;
        guisk.box.fontSize = fsize;
        guisk.textField.fontSize = fsize;
    }

    private void OnHttpRequest(int requestid, WWW www)
    {
        switch ((REQ)(requestid))
        {
            // Upload replies are shown as a message; downloaded clip bytes go to the replay.
            case REQ.CLIP_UP: GM.MSG.SetMSG(www.text); break;
            case REQ.CLIP_DOWN: GM.rep.Setpack(www.bytes); break;
        }
    }

    public void cancel()
    {
        usethis = false;
        GM.displayMode = DISPLAYMODE.ATTACK;
    }

    public void On(bool On)
    {
        if (On)
        {
            usethis = true;
            // Clearing action_ani keeps a choice made during an earlier showing from firing again.
            action_ani = 0;
            cname = "Guest";
            GM.displayMode = DISPLAYMODE.INIT;
        }
        else
        {
            GM.during_challenge = false;

            usethis = false;
            // Deactivating the object stops both Update and OnGUI for this panel until it is
            // reactivated.
            this.gameObject.SetActive(false);
            GM.displayMode = DISPLAYMODE.ATTACK;
            GM.ChangeDisplayMode(DISPLAYMODE.READY);
        }
        
    }

    void Update()
    {
        if (usethis == false) { return; }
       
        switch (action_ani)
        {
            case 1:
                usethis = false;
                this.gameObject.SetActive(false);
                GM.displayMode = DISPLAYMODE.READY_REPLAY;
                GM.ChangeDisplayMode(DISPLAYMODE.REPLAY);
                break;
            case 2:
                usethis = false;
                GM.displayMode = DISPLAYMODE.REATTACK;
                GM.ChangeDisplayMode(DISPLAYMODE.ATTACK);
                this.gameObject.SetActive(false);
                break;
        }
    }

    void OnGUI()
    {
        if (usethis)
        {
            GUI.skin = guisk;

            GUILayout.BeginArea(confirm_challenge_rect);
            GUILayout.FlexibleSpace();

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            // The Best box shows the stored best for the current list entry, the same value the
            // register check compares against.
            GUILayout.Box("Best : " + ms.lists[ms.current_using_list_index].best_percent+"%", GUILayout.MinWidth(ms.m_witdh_2), GUILayout.ExpandWidth(false));
            GUILayout.EndHorizontal();

            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Box(using_language[0], GUILayout.MinWidth(ms.m_witdh_3), GUILayout.ExpandWidth(false));
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.FlexibleSpace();

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Box(GM.percent + "%", GUILayout.MinWidth(ms.m_witdh_2), GUILayout.ExpandWidth(false));
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            cname = GUILayout.TextField(cname,8,GUILayout.MinWidth(ms.m_witdh_2), GUILayout.ExpandWidth(false));
            if (GUILayout.Button(using_language[1], GUILayout.MinWidth(ms.m_witdh_05), GUILayout.ExpandWidth(false)))
            {
                GM.audioMNG.Set_sound(SOUNDINX.CLICK);

                // An upload is refused unless this run's percent is strictly above the stored best
                // and is not zero; for example, a best of 60 and a run of 60 is refused.
                if (GM.percent <= ms.lists[ms.current_using_list_index].best_percent || GM.percent==0)
                {
                    GM.MSG.SetMSG("Not Best Score");
                }
                else
                {
                    WWWForm form = new WWWForm();
                    // The form carries the key, the packed replay clip, the name, the percent and
                    // the entry's nameindex; the reply comes back under CLIP_UP in OnHttpRequest.
                    byte[] clippack = GM.rep.clip.getPack();
                    
                    form.AddField("key", s_data.key);
                    form.AddBinaryData("fileUpload", clippack);
                    form.AddField("action", "Upload clip");
                    form.AddField("cname", cname);
                    form.AddField("percent", GM.percent);
                    form.AddField("nameindex", ms.lists[ms.current_using_list_index].nameindex);
                    // The panel closes right away without waiting for the response.
                    webhelper.post((int)REQ.CLIP_UP, s_data.host1+"ncoc_result.php", form);
                    On(false);
                }

            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.FlexibleSpace();

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (GUILayout.Button(using_language[2], GUILayout.MinWidth(ms.m_witdh_2), GUILayout.ExpandWidth(false)))
            {
                GM.audioMNG.Set_sound(SOUNDINX.CLICK);
                // 1 leads to replay mode in Update; 2, set by the retry button below, leads to a
                // fresh attack.
                action_ani = 1;
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.FlexibleSpace();

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (GUILayout.Button(using_language[3], GUILayout.MinWidth(ms.m_witdh_2), GUILayout.ExpandWidth(false)))
            {
                GM.audioMNG.Set_sound(SOUNDINX.CLICK);
                action_ani = 2;
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

           
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (GUILayout.Button(using_language[4], GUILayout.MinWidth(ms.m_witdh_2), GUILayout.ExpandWidth(false)))
            {
                GM.audioMNG.Set_sound(SOUNDINX.CLICK);
                On(false);
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.FlexibleSpace();
            GUILayout.EndArea();
        }
    }
}
