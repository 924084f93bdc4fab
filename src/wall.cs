/*
 * Models a one-cell wall segment with its own HP that loads the wall prefab at construction and
 * sits at the centre of its cell. Like building, it records its damage and quake starts into
 * rdef.r_event in ATTACK display mode. SetInfo places it and stores its cell, SetLev sets HP and
 * picks its texture tile, and a destroyed wall passes its position to announce_reDetection.
 */
using UnityEngine;

public class wall : BUILDING_OBJ
{
    public int x;
    public int y;

    public float maxHP = 0f;
    public float currentHP = 0f;
    public Renderer renderer;
    public wall()
    {
        movingObject = false;
        instance = (GameObject)Object.Instantiate(Resources.Load("wall", typeof(GameObject)));
        tr = instance.transform;
        renderer = tr.GetComponent<Renderer>();
        danimation = instance.GetComponent<d_animation>();
        audioMNG = audiomanager.audioMNG;
        danimation.audioMNG = audioMNG;
    }

    /// <summary>
    /// Quakes are not shrunk here: each of the first three adds power_percent of maxHP to what is
    /// left, and from the fourth on earthpower is set to maxHP, so the four ticks remove full HP.
    /// Example: maxHP 1000 and 20 give 200, quarter 50.
    /// </summary>
    public override void OnEarthquake(float power_percent)
    {
        EarthQuake = true;
        earthtime = Time.time + 2f;
        earthquake_count++;
        if (earthquake_count >= 4)
        {
            earthpower = maxHP;
        }
        else
        {
            earthpower = earthpower + (maxHP / 100) * power_percent;
        }

        quater_earthpower = (earthpower / 4);
        edtime = 0f;

        danimation.OnEarthQuake();
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            replay_event_element temp_event = GM.rep.get_eve_element();
            temp_event.occur = GM.getGentime_record();
            temp_event.replaymode = REPLAYMODE.EVENT_SPELL_EARTHQUAKE_START;
            rdef.r_event.Add(temp_event);
        }
    }

    public override void DB_Out(int LeftDown_x, int LeftDown_y)
    {
        tv3.x = LeftDown_x + 0.5f;
        tv3.y = 0f;
        tv3.z = LeftDown_y + 0.5f;
        tr.position = tv3;
    }
    public override INTVector2 DB_In()
    {
        INTVector2 temp;
        temp.x = Mathf.RoundToInt(tr.position.x - 0.5f);
        temp.y = Mathf.RoundToInt(tr.position.z - 0.5f);
        return temp;
    }
    public override void SetInfo(Info_update info)
    {
        master_Index = info.index;

        DB_Out(info.x, info.y);
        x = info.x;
        y = info.y;
        useInMap = info.onInMap;
        if (useInMap > 0)
        {
            alive = true;
        }
        else
        {
            alive = false;
        }
        SetLev(info.lev);
        // Laid for a new battle: the quakes of an earlier one no longer count.
        earthquake_count = 0;
        earthpower = 0f;
    }

    public override void SetLev(int _lev)
    {
        lev = _lev;

        switch (_lev)
        {
            case 1:
                SetHp(300);
                break;
            case 2:
                SetHp(500);
                break;
            case 3:
                SetHp(700);
                break;
            case 4:
                SetHp(900);
                break;
            case 5:
                SetHp(1400);
                break;
            case 6:
                SetHp(2000);
                break;
            case 7:
                SetHp(2500);
                break;
            case 8:
                SetHp(3000);
                break;
            case 9:
                SetHp(4000);
                break;
            case 10:
                SetHp(5500);
                break;
            case 11:
                SetHp(7000);
                break;
            case 12:
                SetHp(8500);
                break;
            default:
                break;

        }
        danimation.level.text = "Level " + lev;

        //0.75 0.50 0.25 0
        Vector2 temp;
        // Picks a tile from a 4 x 4 texture grid, with (lev - 1) / 4 as integer division for the
        // row and (lev - 1) % 4 for the column. Example: lev 6 gives x = 0.25 and y = 0.5.
        temp.y = 0.75f-(lev - 1) / 4 * 0.25f;
        temp.x = ((lev - 1) % 4) * 0.25f;
        danimation.buildingbody.GetComponent<Renderer>().material.mainTextureOffset = temp;
    }
    public void SetHp(float _maxhp)
    {
        maxHP = _maxhp;
        currentHP = _maxhp;
    }
    /// <summary>
    /// The hit is recorded before the death check, so the killing hit is replayed; this override
    /// has no royal-mode branch.
    /// </summary>
    public override void damage(float power)
    {
        if (currentHP == 0)
            return;

        currentHP -= power;
        if (GM.displayMode == DISPLAYMODE.ATTACK)
        {
            replay_event_element temp_event = GM.rep.get_eve_element();
            temp_event.addtion_inform = power;
            temp_event.occur = GM.getGentime_record();
            temp_event.replaymode = REPLAYMODE.EVENT_DAMAGE;
            rdef.r_event.Add(temp_event);
        }

        if (currentHP <= 0)
        {
            currentHP = 0;
            alive = false;
            disappear();
            s_data.GD.announce_reDetection(tr.position);
        }
        danimation.SetHPLine(currentHP / maxHP * 100);
    }
    /// <summary>
    /// Straight 3D distance to the wall's centre, height included, unlike the clamped cell distance
    /// of building.
    /// </summary>
    public override float GetDistance(Vector3 pos)
    {
        return Vector3.Distance(pos, tr.position);
    }
    public override Vector3 GetNearDPosition(float x, float z)
    {
        return tr.position;
    }
}
