/*
 * A marker placed at a fixed height, with a text label and an icon chosen from a 4×4 texture atlas
 * by offset.
 */
using UnityEngine;

public class movemark : MonoBehaviour {
	public Transform tr;
	public TextMesh tx;

	public Renderer emm;
	Vector2 tv2;
	// Use this for initialization
	void Start () {
		tr = transform;
	}

	public void move(Vector3 pos) {
		// The height is pinned to 2 whatever the caller passes in.
		pos.y =2f;
		tr.position = pos;
	}
	public void setText(string s) {
		tx.text = s;
	}
	public void setEmark(int state) {
		// States 1 to 7 pick atlas cells; any other value reapplies the last offset.
		switch(state)
		{
		case 1 : tv2.x =0.0f; tv2.y = 0.75f; break;
		case 2 : tv2.x =0.25f;tv2.y = 0.75f;break;
		case 3 : tv2.x =0.50f;tv2.y = 0.75f;break;
		case 4 : tv2.x =0.75f;tv2.y = 0.75f;break;
		case 5 : tv2.x =0.0f; tv2.y = 0.50f;break;
		case 6 : tv2.x =0.25f;tv2.y = 0.50f;break;
		case 7: tv2.x =0.25f;tv2.y = 0.25f;break;
		}
		emm.material.mainTextureOffset= tv2;
	}
}
