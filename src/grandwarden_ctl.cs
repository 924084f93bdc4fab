using UnityEngine;

/// <summary>
/// The grand warden's attack beam, drawn briefly from the warden to the point it hits.
/// </summary>
public class grandwarden_ctl : MonoBehaviour
{
    public LineRenderer lr;
    float hidetime;

    public void attack2(Vector3 v)
    {
        lr.SetPosition(0, transform.position);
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
