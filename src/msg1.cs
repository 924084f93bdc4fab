/*
 * A single floating message that appears at a centre point and fades as its lifetime counts down.
 */
using UnityEngine;

public class msg1 : MonoBehaviour {
	public TextMesh text;
	public Renderer tx_renderer;

	public bool usethis = false;
	float lasttime;
	int action_ani=0;

	public Transform tr;
	Vector3 center;
	Vector3 tv3;

	public Color preColor;

	public void init(Vector3 centerposition) {
		center = centerposition;
	}

	// 위로 올라감..
	public void countPosition() {
		tv3 = tr.position;
		tv3.y+=1.0f;
		tr.position = tv3;
	}

	public void Message(string str, int ti)
	{
		text.text = str;
		action_ani =1;
		tx_renderer.enabled = true;
		tr.position = center;
		// The lifetime counts frames, not seconds: Update takes 0.025 per frame, so 2 lasts about
		// 80 frames.
		lasttime = ti;
		preColor.a = 1.0f;
		usethis = true;
	}

	public void releaseMSG() {
		usethis=false;
		tx_renderer.enabled = false;
	}

	void Update() {
		if(!usethis) return;
		if(lasttime <=0.0f) {
			releaseMSG();
			return;
		}
		lasttime-=0.025f;
		// Alpha follows the remaining lifetime, so the text fades and is released once the
		// lifetime reaches zero.
		preColor.a = lasttime *.75f;
		tx_renderer.material.color = preColor;

	}
}
