/*
 * Runs a delayed aerial strike on offense units. Fire with a unit follows that unit; Fire with a
 * position strikes that point. Both place the marker at height 3. Update moves through three timed
 * stages: a grow phase in which the marker scales from 1 toward 4, a hidden 3.6 s flight, and a
 * 0.75 s fall in which it shrinks back. At the end of the fall it plays the sound and, in ATTACK
 * mode, deals two-ring splash damage.
 */
using UnityEngine;


using System.Collections.Generic;





public class bullet_eagle : MonoBehaviour {





	private Transform tr;





	private bool usethis;







	private List<unit> offenseunit;







	private float lasttime;



	private int action_ani;





	private float inside_power;



	private float outside_power;







	public Renderer mrenderer;



	private Vector3 tv3;



	private Vector3 upscale;



	private Vector3 downscale;



	private Vector3 emptyposition;



	private float dtime;



	private unit target;





	/// <summary>
	/// When true, the strike aims at emptyposition instead of tracking the target. The point-target
	/// Fire sets it from the start.
	/// </summary>
	private bool unitdie;





	private float splash_range_inside;



	private float splash_range_outside;



	private float dis;





	public 	audiomanager 	auiomng;



	private gm GM;





	// Use this for initialization

	void Start () {



		tr = transform;



		mrenderer.enabled = false;



		offenseunit = s_data.GD.offense_army;



		GM = s_data.GD.GM;

	}



	/// <summary>
	/// Must run before Fire, because it sets the scales and ring ranges (inside 1, outside 4) and
	/// hides the marker.
	/// </summary>
	public void init(float ip , float op){



		inside_power = ip;

		outside_power = op;



		Texture tt = mrenderer.material.mainTexture;



		upscale = new Vector3(4f , 0f , 4f);

		downscale = new Vector3(1f , 0f , 1f);





		splash_range_inside = 	1;

		splash_range_outside = 	4;





		disappear();



	}





	public void disappear(){

		usethis = false;

		mrenderer.enabled = false;

		action_ani = 0;

	}









	public void Fire(Vector3 start_pos , OBJs _tg){



		



		usethis = true;





		// A unit target gets a 1 s grow phase and a point target 0.65 s. Lerp clamps at 1, so the
		// first reaches scale 4, while the second stops at 1 + 3 × 0.65 = 2.95.
		lasttime = Time.time + 1f;

		action_ani = 1;



		dtime = 0;



		target = (unit)_tg;





		start_pos.y = 3f;





		tr.position = start_pos;





		unitdie = false;



		mrenderer.enabled = true;





	}









	public void Fire(Vector3 start_pos , Vector3 epos){



		



		usethis = true;



		lasttime = Time.time + 0.65f;



		action_ani = 1;



		dtime = 0;



		target = null;



		start_pos.y = 3f;



		emptyposition = epos;





		tr.position = start_pos;





		unitdie = true;





		mrenderer.enabled = true;



	}













	// Update is called once per frame

	void Update () {



		if(!usethis) return;





		// While the target's hp is not 0, its position is copied each frame. Once hp reaches 0,
		// the last copied position becomes the strike point.
		if(!unitdie){

			if(target.hp == 0) unitdie = true;



			else emptyposition = target.tr.position;



		}









		switch(action_ani){





		// 준비 



		case 1 :





			if(lasttime < Time.time){

				action_ani = 2;

				lasttime = Time.time + 3.6f;



				mrenderer.enabled = false;





			}

			else{

				dtime += Time.deltaTime;



				tr.localScale = Vector3.Lerp(downscale , upscale , dtime);

			}

			break;









		// 비행 



		case 2 :





			if(lasttime < Time.time){

				action_ani = 3;

				lasttime = Time.time + 0.75f;





				dtime = 0f;



				mrenderer.enabled = true;





				if(unitdie)tr.position = emptyposition;

				else tr.position = target.tr.position;



			}



			break;





		// 낙하 



		case 3 :





			if(lasttime < Time.time){

				disappear();



				auiomng.Set_sound(SOUNDINX.B_eagle);







				if(GM.displayMode == DISPLAYMODE.ATTACK){

					for(int a = 0 ; a < offenseunit.Count ; a++){



						dis = offenseunit[a].GetDistance(emptyposition);



						// Units up to distance 1 take inside_power and units up to 4 take
						// outside_power. Each unit is hit by one ring only.
						if(dis <= splash_range_inside){



							// Golems and golemites take three times the damage.
							if(offenseunit[a].master_Index == (int)GEN_INX.GOLEM || offenseunit[a].master_Index == (int)GEN_INX.GOLEMITE) offenseunit[a].damage(inside_power * 3);



							else offenseunit[a].damage(inside_power);



						}

						else if(dis <= splash_range_outside) {

							if(offenseunit[a].master_Index == (int)GEN_INX.GOLEM || offenseunit[a].master_Index == (int)GEN_INX.GOLEMITE) offenseunit[a].damage(outside_power * 3);

							else offenseunit[a].damage(outside_power);

						}

					}

				}



			}









			// dtime was reset on entering the fall, so after 0.75 s the scale is 4 − 3 × 0.75 =
			// 1.75.
			dtime += Time.deltaTime;



			tr.localScale = Vector3.Lerp(upscale, downscale , dtime);





			// The marker stays over the live target at height 3, while emptyposition keeps the
			// target's own position for the damage check.
			if(!unitdie){



				// 타겟이 죽지 않았다면 높이를 3으로 해준다. 

				// 그렇지 않으면 그냥 내버려둔다. 

				tv3 = target.tr.position;

				tv3.y= 3f;

				tr.position = tv3;

			}





			break;



		}



	}

}
