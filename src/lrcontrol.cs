using UnityEngine;

/// <summary>
/// The lightning beam of a hidden tesla or the warden altar: shown briefly toward the target.
/// </summary>
public class lrcontrol : MonoBehaviour
{
    public LineRenderer lr;
    float hidetime;

    public void attack(Vector3 v)
    {
        lr.SetPosition(1, v);
        lr.enabled = true;
        hidetime = Time.time + 0.2f;
    }

    public void visible(bool b)
    {
        lr.enabled = b;
    }

    void Update()
    {
        if (lr.enabled && hidetime < Time.time)
        {
            lr.enabled = false;
        }
    }
}
