/*
 * Handles the visual state of one building: a select pop, info labels and selection circle, a
 * timed HP line, ground tint, freeze tint, turret aim and a short earthquake shake. Awake records
 * the colours that SetColor(0) and OnFreezing(false) restore. Update runs the pop shrink on every
 * frame. For buildings that are not traps, it also runs the shake and hides the HP line three
 * seconds after SetHPLine.
 */
using UnityEngine;

public class d_animation : MonoBehaviour
{
    public Renderer[] circleLine;


    public Transform buildingbody;
    public Transform anchor;
    public Transform anchor2;
    public Renderer linerendererbg;
    public LineRenderer linerenderer;
    public Renderer grassrenderer;
    public TextMesh name;
    public TextMesh level;
    public TextMesh addtion;
    public Vector3 base_scale;

    private Vector3 tv2;
    private float tf;
    private float linetime;
    private bool hp_usethis;
    private bool clickanim;
    private int action_ani;

    public bool nonhp;
    public bool noncircle;
    
    public Color prColor;
    private Color bodyColor, anchorColor;
    public bool iswall;
	public bool istrap;
    private float earthquake_time;
    private float earthquake_flick;
    private float edtime;
    private float efrom;
    private float eto;
    private bool earthquake;
    private float einx;

	public audiomanager audioMNG;

    void Awake()
    {
        if (iswall)
        {
            // Starting end point of the HP line; SetHPLine rewrites it on every call.
            tv2 = new Vector3(1, 0, 0);
        }
        else
        {
            tv2 = new Vector3(3, 0.25f, 0);
        }
        // The ground's original colour is kept so SetColor(0) can restore it, and the body's and
        // anchor's so unfreezing can.
        prColor = this.grassrenderer.GetComponent<Renderer>().material.color;
        if (buildingbody != null) bodyColor = buildingbody.GetComponent<Renderer>().material.color;
        if (anchor != null) anchorColor = anchor.GetComponent<Renderer>().material.color;
    }

    /// <summary>
    /// Starts a two-second shake; Update swings the body's local x between +0.15 and -0.15,
    /// reversing direction every 0.1 s.
    /// </summary>
    public void OnEarthQuake()
    {
        earthquake = true;
        earthquake_time = Time.time + 2f;
        edtime = 0;
        einx = 8;
        efrom = 0.15f;
        eto = -0.15f;
    }

    private void relaseEarthQuake()
    {
        earthquake = false;
    }

    public void SetColor(int inx)
    {
        switch (inx)
        {
            case 0:
                grassrenderer.material.color = prColor;
                break;
            case 1:
                grassrenderer.material.color = Color.red;
                break;
            case 2:
                grassrenderer.material.color = Color.green;
                break;
        }
    }

    public void OnFreezing(bool On)
    {
        if (On)
        {
            if (buildingbody != null)
            {
                buildingbody.GetComponent<Renderer>().material.color = Color.blue;
            }

            if (anchor != null)
            {
                anchor.GetComponent<Renderer>().material.color = Color.blue;
            }

        }
        else
        {
            if (buildingbody != null)
            {
                buildingbody.GetComponent<Renderer>().material.color = bodyColor;
            }

            if (anchor != null)
            {
                anchor.GetComponent<Renderer>().material.color = anchorColor;
            }
        }
    }

    public void OnCircleLine(bool On)
    {
        for (int i = 0; i < circleLine.Length; i++)
        {
            circleLine[i].enabled = On;
        }
       

    }

    public void SetFireDirection(WALLDIRECT wd)
    {
        // Each WALLDIRECT step turns the anchor 45 degrees about y; a value of 2 gives 90 degrees.
        anchor.localEulerAngles = new Vector3(0, (int)wd * 45, 0);
    }

    public void dedicated_cannon_twomode(Vector3 looking_pos)
    {
        // The look point is brought to the turret's own height so the turret turns only about the
        // vertical axis.
        looking_pos.y = anchor2.transform.position.y;
        anchor2.LookAt(looking_pos);
    }

    public void SetFireDirection(Vector3 looking_pos)
    {
        looking_pos.y = anchor.transform.position.y;
        anchor.LookAt(looking_pos);
    }

    public void select_animation()
    {
        if (clickanim) {return;}
        // Pops the body to 1.8 times base scale. Update then shrinks x and z by 0.25 a frame and
        // snaps back to base, with y staying enlarged until the snap; a base x of 1 is restored on
        // the fifth frame.
        buildingbody.localScale = base_scale*1.8f;
        clickanim = true;
    }

    public void SetHPLine(float percent)
    {
        // The line stays for three seconds after the latest call; Update hides it, except on
        // traps.
        linetime = Time.time + 3;
        

        if (iswall)
        {
            tf = 0.01f * percent;
            tv2.x = tf;
        }
        else
        {
            // Non-wall lines grow along x from 0 to 2 as HP rises: 100 percent gives (2, 0.9, 0)
            // and 50 percent gives (1, 0.9, 1). Walls use 0.01 per percent, so a full wall line
            // ends at x 1.
            tf = 0.02f * percent;
            tv2.x = tf;
            tv2.y = 0.9f;
            tv2.z = 2 - tf;
        }
        
        linerenderer.enabled = true;
        linerenderer.SetPosition(1, tv2);
        hp_usethis = true;
        linerendererbg.enabled = true;
    }

    /// <summary>
    /// Showing also plays the select sound and the pop; the HP line and circle are touched only
    /// while nonhp and noncircle are false.
    /// </summary>
    public void ShowInfo(bool On)
    {
        if(On)
        {
			audioMNG.Set_sound(SOUNDINX.BUILDING_SELECTED);

            select_animation();
            name.GetComponent<Renderer>().enabled = true;
            name.color = Color.cyan;
            if (level != null)
            {

                level.GetComponent<Renderer>().enabled = true;
            }
            if (addtion != null)
            {
                addtion.GetComponent<Renderer>().enabled = true;
            }
            if(!nonhp)
            {
                linerenderer.enabled = true;
                linerendererbg.enabled = true;
            }
            if(!noncircle)
            {
                OnCircleLine(true);
            }
        }
        else
        {
            name.GetComponent<Renderer>().enabled = false;
            if (level != null)
            {

                level.GetComponent<Renderer>().enabled = false;
            }
            if (addtion != null)
            {
                addtion.GetComponent<Renderer>().enabled = false;
            }
            if(!nonhp)
            {
                linerenderer.enabled = false;
                linerendererbg.enabled = false;
            }
            if(!noncircle)
            {
                OnCircleLine(false);
            }
        }

    }
    void Update()
    {
        if (clickanim)
        {
            if (buildingbody.localScale.x <= base_scale.x)
            {
                buildingbody.localScale = base_scale;
                clickanim = false;
            }
            else
            {
                buildingbody.localScale += new Vector3(-0.25f,0,-0.25f);
            }
        }

        if(istrap)
        {

        }
        else
        {


            if (earthquake)
            {
                // A local copy of the body position, separate from the field of the same name.
                Vector3 tv2 = buildingbody.localPosition;
                if (earthquake_time < Time.time)
                {
                    relaseEarthQuake();
                    tv2.x = 0;
                    buildingbody.localPosition = tv2;
                }
                else
                {
                    edtime += Time.deltaTime;
                    // einx starts at 8 and drops by 2 at each reversal, so in the first 0.1 s the
                    // lerp factor only reaches 0.8. Once einx reaches 0, the factor clamps to 0
                    // and the body sits at efrom, jumping between the two ends every 0.1 s until
                    // the two seconds are up.
                    tv2.x = Mathf.Lerp(efrom, eto, edtime * einx);
                    if (edtime >= 0.1f)
                    {
                        edtime = 0;
                        einx = einx - 2;
                        efrom = efrom*-1;
                        eto = eto*-1;
                    }
                    buildingbody.localPosition =  tv2;
                }
            }

            if (hp_usethis && linetime < Time.time)
            {
                linerenderer.enabled = false;
                linerendererbg.enabled = false;
                hp_usethis = false;
            }
        }
    }

    void ready_mode_event()
    {
        
    }
}
