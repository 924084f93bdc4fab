using UnityEngine;

/// <summary>
/// Receives the touches a scrollview takes on its items.
/// </summary>
public interface iscrollview
{
    void OnBegan(RaycastHit hit);
    void OnTouchedObj(string name);
    void OnMoved();
}
