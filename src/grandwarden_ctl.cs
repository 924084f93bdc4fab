using UnityEngine;

/// <summary>
/// The grand warden's attack beam, drawn briefly from the warden to the point it hits.
/// </summary>
public class grandwarden_ctl : lrcontrol
{
    public void attack2(Vector3 v)
    {
        lr.SetPosition(0, transform.position);
        attack(v);
    }
}
