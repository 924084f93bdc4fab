using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Debug markers of a path search: one "checked" object with a text per cell shown.
/// </summary>
public class checkManage
{
    List<GameObject> pm = new List<GameObject>();

    public void GetObjectforPM(Vector3 pos, string text)
    {
        GameObject go = (GameObject)Object.Instantiate(Resources.Load("checked", typeof(GameObject)));
        go.transform.position = pos;
        TextMesh tm = go.GetComponent<TextMesh>();
        if (tm != null) tm.text = text;
        pm.Add(go);
    }

    public void resetPM()
    {
        for (int i = 0; i < pm.Count; i++)
        {
            Object.Destroy(pm[i]);
        }
        pm.Clear();
    }
}
