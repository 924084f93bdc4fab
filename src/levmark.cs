using UnityEngine;

/// <summary>
/// A floating level label shown over a building.
/// </summary>
public class levmark : MonoBehaviour
{
    public TextMesh text;
    public Transform tr;

    public void SetText(string s)
    {
        text.text = s;
    }
}
