/*
 * Health bar for a unit: SetHPLine stretches the line renderer to a share of linerenderer_value
 * and shows it, and Update hides it three seconds after the last call unless the unit is a king,
 * whose bar stays visible.
 */
using UnityEngine;

public class u_animation : MonoBehaviour {
	
	public Transform body_anchor;
	public Transform effect_pos;
	public Renderer body_renderer;
	public LineRenderer linerenderer;
	public Renderer linerendererbg;
	public float linerenderer_value;

	float tf;
	float linetime;
	Vector3 tv2;

	bool usethis;
	public TextMesh tx;
	public Vector3 preScale;
	public bool king;
	public UNIT_ACT_STATE umode;
	public int Uid;

	public void SetText(string str)
	{
		tx.text=str;

	}
	
	void Awake () {
		preScale=body_anchor.localScale;
	}
	
	// Use this for initialization
	void Start () {
		reset();
	}
	public void reset()
	{
		SetHPLine(100f);
		if(king)return;
		visiableHPLine(false);		
		usethis=false;
	}
	
	
	// Update is called once per frame
	void Update () {
		if(!usethis)return;

		if(linetime<Time.time){
			usethis=false;
			visiableHPLine(false);
		}
	}
	public void visiableHPLine(bool On)
	{
		
		linerenderer.enabled=On;
		linerendererbg.enabled=On;

		if(tx!=null)tx.GetComponent<Renderer>().enabled=On;
		
	}
	
	public void SetHPLine(float percent)
	{
		linetime=Time.time+3;
		// With linerenderer_value 2 and percent 50, the end point sits at x 1.
		tf=(linerenderer_value/100f)*percent;
		
		tv2.x=tf;
		visiableHPLine(true);
		linerenderer.SetPosition(1,tv2);
		if(king)return;
		usethis=true;
		
	}
	

}
