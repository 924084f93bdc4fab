/*
 * Flies a mortar shell from a start point to a target point and applies splash damage where it
 * lands. Fire_Mortar arms it at state 20. Update then aims it and moves it in a straight line at
 * 3.6 units per second, pulsing its scale along a sine. At the target it calls bomb, which damages
 * only in attack mode but still plays the blast and hides the shell.
 */
using UnityEngine;

public class d_arrow : MonoBehaviour
{

	private Transform tr;
	
    public bool usethis;
    private int action_ani;
    private Vector3 start_pos;
	private Vector3 middle_pos;
    private Vector3 target_pos;
    private float arrow_time;
    public Renderer renderer;
    private Vector2 offsetv2;
	
	
	private float gtime;
	private float sintime;
	private float pk;
	private bezier bz;
    private Vector3 tv3;
	private Vector3 tvv3;
	private float power;

    public audiomanager audioMNG;
    void Start()
    {
        tr = transform;
		tv3 = tr.localScale;
        disappear();
    }
	
	private void bomb()
	{
		
		if(s_data.GD.GM.displayMode==DISPLAYMODE.ATTACK)
		{
			s_data.GD.splash_mortar(power,target_pos, 1.5f);
		}
		s_data.GD.bomb.effect_start(tr.position);

		disappear();
        audioMNG.Set_sound(SOUNDINX.EF_bomb);
	}
	
    private void disappear()
	{
		usethis = false;
        renderer.enabled = false;
	}
	

    void Update()
    {
        if(!usethis){return;}
        switch (action_ani)
        {
            case 20:
                tr.position = start_pos;
                renderer.enabled = true;
                tr.LookAt(target_pos);
				action_ani=21;
				arrow_time=Vector3.Distance(start_pos,target_pos);
				arrow_time/=3.6f;
				// gtime is in degrees per second so that the sine covers 180 degrees over the
				// flight. A distance of 7.2 gives 2 s and 90 degrees per second, and the largest
				// scale comes at the midpoint: x and z both equal the original x plus 0.5.
				gtime=180/arrow_time;
				pk=0;
                break;
				
			case 21:
			    pk+=Time.deltaTime;
			    tr.position=Vector3.Lerp(start_pos,target_pos,pk/arrow_time);
			    sintime=Mathf.Sin((gtime*pk)*Mathf.PI/180);
		        tvv3.x=tv3.x+(sintime)*0.5f;
				tvv3.y=1f;
				tvv3.z=tv3.x+(sintime)*0.5f;
			    tr.localScale=tvv3;
				if(Vector3.Distance(tr.position,target_pos)<0.1f)
				{
					action_ani+=1;
				}
				break;
			case 22:
				tr.localScale=tv3;
				action_ani=0;
				pk = 0;
				this.bomb();
				break;
        }

    }
	
    public void Fire_Mortar(Vector3 spos, Vector3 tpos, float _power)
    {
		usethis = true;
		power=_power;
		action_ani = 20;
        spos.y = 0.55f;
        tpos.y = 0.55f;
        target_pos = tpos;
        start_pos = spos;

		middle_pos=(target_pos+start_pos)*0.5f;
	}
	

}
