using UnityEngine;
/// <summary>
/// Scrolls the renderer's texture along U at half a unit per second.
/// </summary>
public class testangle : MonoBehaviour {

	public Transform[] a;
	Transform tr;
	Renderer renderer;
	Vector3 dis_degree;
	float x;
	float rad;
	float anglef;
	float dis;
	float offset;

	// Use this for initialization
	void Start () {

		tr=transform;
		Debug.Log("tf="+tr.forward);

		renderer=tr.GetComponent<Renderer>();
	}
	
	// Update is called once per frame
	void Update () {
		// offset grows without bound; the texture wraps only if it is set to repeat.
		offset+=Time.deltaTime*0.5f;
		renderer.material.mainTextureOffset=new Vector2(offset,0);
	}

}
