/*
 * A crossbow defense on cannon with two modes: ground-only with range 14, and air and ground with
 * range 11. It fires every 0.128 s from a growing pool of bullets, where GetBullet reuses any
 * bullet not in flight and makes a new one when all are busy. SetAttack_Mode_Earth sets the range,
 * the anchor's shape, the range ring and its label together. SelectedBuilding redraws the ring for
 * the current mode, and GetTarget skips sky units while in ground-only mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class xbow : cannon
{
    float attack_range_both;
    /// <summary>
    /// Ground-only range, which is larger than the air-and-ground range.
    /// </summary>
    float attack_rage_earth;
    public bool attack_mode_earth;
    Renderer anchorRenderer;
    List<bullet_archer> bullets;

    /// <summary>
    /// Ring scale is twice the range: 28 for the ground range of 14, 22 for the combined range of
    /// 11.
    /// </summary>
    Vector3 far;
    Vector3 near;
    Vector3 scales;
    public xbow()
    {
    }

    public override void dcount()
    {
        s_data.GD.destroyed_building_count++;
    }
    public override void binit()
    {
        far = new Vector3(28, 1, 28);
        near = new Vector3(22, 1, 22);
        scales = new Vector3(1, 1, 1);
        attack_range_both = 11;
        attack_rage_earth = 14;
        // Starts in ground-only mode with the longer range.
        attack_mode_earth = true;
        attack_range = attack_rage_earth;
        attack_speed = 0.128f;
        buildinginit("xbow");
        detect_mode = DETECT_MODE.DEFENSE;

        bullets = new List<bullet_archer>();
        GameObject tt = (GameObject)GameObject.Instantiate(Resources.Load("bullet_xbow", typeof(GameObject)));
        bullet = tt.GetComponent<bullet_archer>();
        bullets.Add(bullet);

        bullet_mv_speed = 28.0f;
        offenseunit = s_data.GD.offense_army;

        anchorRenderer = danimation.anchor.GetComponent<Renderer>();
        attack_ani_position = danimation.anchor.localPosition;
        attackDtime = 0.05f;
    }

    bullet_archer GetBullet()
    {
        // Bullets still in flight are passed over, so the pool only grows when every bullet is
        // busy at once.
        for (int i = 0; i < bullets.Count; i++)
        {
            if (bullets[i].usethis == false)
            {
                return bullets[i];
            }
        }
        GameObject tt = (GameObject)GameObject.Instantiate(Resources.Load("bullet_xbow", typeof(GameObject)));
        bullet_archer nb= tt.GetComponent<bullet_archer>();
        // A new bullet takes the current power at creation, so bullets added between SetLev calls
        // still match it.
        nb.init(power, bullet_mv_speed);
        bullets.Add(nb);
        return nb;
    }
    public override void attack()
    {
        audioMNG.Set_sound(SOUNDINX.A_archer);
        GetBullet().Fire(tr.position, target);
    }

    public override void SelectedBuilding()
    {
        danimation.select_animation();
        // Redraws the ring for the current mode, since the selection display may have changed it.
        if (attack_mode_earth)
        {
            danimation.circleLine[0].transform.localScale = far;

        }
        else
        {
            danimation.circleLine[0].transform.localScale = near;
        }
        base.SelectedBuilding();
    }

    public void SetAttack_Mode_Earth(bool On)
    {
        attack_mode_earth = On;
        if (attack_mode_earth)
        {
            attack_range = attack_rage_earth;
            scales.z = 1;
            danimation.anchor.localScale = scales;

            danimation.circleLine[0].transform.localScale = far;
            danimation.addtion.text = "Ground";
        }
        else
        {
            attack_range = attack_range_both;
            // The anchor is squashed to 0.6 along z in air-and-ground mode and restored to 1 in
            // ground mode.
            scales.z = 0.6f;
            danimation.anchor.localScale = scales;

            danimation.circleLine[0].transform.localScale = near;
            danimation.addtion.text = "Air & Ground";
        }
    }
    public override void SetLev(int _lev)
    {
        lev = _lev;

        danimation.level.text = "Level " + lev;
        // Levels outside 1 to 5 keep the earlier HP and power, but the pool is still re-inited
        // with them.
        switch (_lev)
        {
            case 1:
                SetHp(1500); power = 6.4f;
                break;
            case 2:
                SetHp(1900);power = 8.98f;
                break;
            case 3:
                SetHp(2300);power = 11.52f;
                break;
            case 4:
                SetHp(2700);power = 12.8f;
                break;
            case 5:
                SetHp(3100);power = 14.08f;
                break;
        }
        // Every bullet in the pool, the first and those GetBullet added, takes the new power.
        for (int i = 0; i < bullets.Count; i++) bullets[i].init(power, bullet_mv_speed);
        // Resets to searching so the next update picks a target with the new stats.
        action_ani = 0;
    }
    public override void GetTarget()
    {
        disck = 1000;
        target = null;

        for (int i = 0; i < offenseunit.Count; i++)
        {
            // In ground-only mode, sky units are skipped. Dead units are always skipped.
            if (attack_mode_earth)
                if (offenseunit[i].skyunit)
                {
                    continue;
                }
            if (offenseunit[i].alive == false)
            {
                continue;
            }
            tempf = offenseunit[i].GetDistance(tr.position);
            // Strict comparison keeps the earlier unit on ties; 1000 at the start stands for no
            // target yet.
            if (tempf <= attack_range && disck > tempf)
            {
                disck = tempf;
                target = offenseunit[i];
            }
        }
    }
}
