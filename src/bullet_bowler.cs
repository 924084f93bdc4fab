/*
 * Drives a ground-level bowling projectile that strikes twice along one line. Firebowl or
 * Firebowl_replay fixes a first impact point and a second point 4.5 units further in the same
 * direction, then sets action_ani to 10. Update places the sprite, animates its texture and moves
 * it. It calls attack for the first point once the travelled distance reaches the
 * start-to-first-point distance, and for the second point once that distance reaches 7. attack
 * then handles royal mode, replay (effect only), READY (nothing) or normal play.
 */
using UnityEngine;


using System.Collections.Generic;





// 보울러 불릿 



public class bullet_bowler : MonoBehaviour {







	private Transform tr;

	public bool usethis = false;



	private int action_ani;







	private Vector3 start_pos;

	private Vector3 targetpos1;

	private Vector3 targetpos2;



	private float t_distance1;

	private float t_distance2;





	private float cktime;



	public Renderer renderer;



	private bool fly;

	private bool bounce;



	private OBJs target;



	public bool royal_p1;







	private float power;



	private float movespped;



	private float splash_round;



	private List<unit> enemies;







	private UNIT_MODE umode;



	private Vector2 offsetv2;







	private gm GM;





	private Vector3 throw_diretion;



	private float td;



	private float dtime;





	/// <summary>
	/// d1 picks the first or the second impact point. In royal mode, damage is applied at the
	/// target's nearest point to the bowl's current position rather than at the chosen point.
	/// </summary>
	public void attack(bool d1){



		Vector3 tv3;



		if(d1) tv3 = targetpos1;

		else tv3 = targetpos2;



		if(GM.royalmode ){



			s_data.GD.bowleffect.effect_start(tv3);



			tv3 = target.GetNearDPosition(tr.position.x , tr.position.z);

			tv3.y = tr.position.y;



			royalnew.royalgm.royal_splashdamage(power , tv3 , splash_round , royal_p1 , false);





			return;



		}



		switch(GM.displayMode){



			case DISPLAYMODE.READY : 



				return;





			case DISPLAYMODE.REPLAY :



				s_data.GD.bowleffect.effect_start(tv3);



				return;





			default : 



				// Offense shots use the shared splashdamage. Defense shots loop over the opposing
				// list themselves, skipping dead and flying units and damaging each one within
				// splash_round of the point.
				if(umode == UNIT_MODE.OFFENSE){





					s_data.GD.splashdamage(power , tv3 , splash_round , umode , false);



					s_data.GD.bowleffect.effect_start(tv3);



				}









				else{

					s_data.GD.bowleffect.effect_start(tv3);

					for(int a = 0 ; a < enemies.Count ; a++){



						if(!enemies[a].alive) continue;



						if(enemies[a].skyunit) continue;



						if(enemies[a].GetDistance(tv3) <= splash_round)enemies[a].damage(power);



					}

				}



				return;



		}

	}



	void Start () {



		tr = transform;



		disappear();





		GM = s_data.GD.GM;



	}



	public void init(float _power , float move_speed , float splashround , UNIT_MODE um){



		umode = um;

		power = _power;

		movespped = move_speed;

		splash_round = splashround;





		// enemies is the opposing army for umode, and only the defense branch of attack reads it.
		if(umode == UNIT_MODE.OFFENSE)enemies = s_data.GD.defense_army;

		else   enemies = s_data.GD.offense_army;



	}





	public void SetPower(float pw){

		power = pw;

	}



	void disappear(){

		usethis = false;

		fly = false;

		renderer.enabled = false;

	}









	public void Firebowl_replay(Vector3 spos , Vector3 dpos){



		usethis = true;

		// The height is fixed at 0.3 so the bowl rolls along the ground. The impact points get the
		// same height, so direction and distances are horizontal.
		spos.y = 0.3f;

		start_pos = spos;

		bounce = false;





		action_ani = 10;







		targetpos1 = dpos;





		targetpos1.y = start_pos.y;

			



		throw_diretion = (targetpos1 - start_pos).normalized;



		targetpos2 = targetpos1 + (throw_diretion * 4.5f);



		targetpos2.y = start_pos.y;



		t_distance1 = Vector3.Distance(start_pos , targetpos1);

		t_distance2 = 7f;





		offsetv2.x = 0f;

		offsetv2.y = 0.25f;

		// Offset y 0.25 selects the sprite row. Update then steps x through the frames.
		renderer.material.mainTextureOffset = offsetv2;







	}



	public void Firebowl(Vector3 spos , OBJs _tg , bool iswall){



		usethis = true;

		spos.y = 0.3f;

		start_pos = spos;

		bounce = false;



		target = _tg;

		action_ani = 10;







		// Moving targets and walls are aimed at their position. Any other target is cast to
		// building and aimed at its point nearest the thrower.
		if(target.movingObject || iswall )targetpos1 = target.tr.position;



		else {

			building tbd = (building)target;

			targetpos1 = tbd.GetNearDPosition(spos.x , spos.z);

		}



		targetpos1.y = start_pos.y;



		// Example: start (0,0.3,0) and first point (3,0.3,4) give a distance of 5, a direction of
		// (0.6,0,0.8) and a second point of (5.7,0.3,7.6).
		throw_diretion = (targetpos1 - start_pos).normalized;



		targetpos2 = targetpos1 + (throw_diretion * 4.5f);



		targetpos2.y = start_pos.y;



		t_distance1 = Vector3.Distance(start_pos , targetpos1);

		t_distance2 = 7f;



		offsetv2.x = 0f;

		offsetv2.y = 0.25f;

		renderer.material.mainTextureOffset = offsetv2;







	}









	void Update () {





		if(!usethis) return;





		switch(action_ani){



			case 100 :



				disappear();



				break;



			case 10 :

				tr.position = start_pos;

				tr.LookAt(targetpos1);

				renderer.enabled = true;

				action_ani = 11;

				cktime = 0;

				offsetv2.x = 0;

				fly = true;



				break;



			case 11 :



				dtime += Time.deltaTime;

				if(dtime > 0.2f){

					dtime = 0f;

					// Every 0.2 s, x cycles 0, 0.25, 0.5, 0.75 and back to 0.
					offsetv2.x += 0.25f;

					if(offsetv2.x >= 1f) offsetv2.x = 0f;

					renderer.material.mainTextureOffset = offsetv2;

				}



				break;



		}





		if(fly){



			

			cktime += Time.deltaTime;

			tr.Translate(tr.forward * movespped * Time.deltaTime , Space.World);



			if(!bounce){

				// Travel is measured as cktime times speed, not from the actual position, so both
				// hits fire at fixed times after launch.
				if(cktime * movespped >= t_distance1){

					bounce = true;

					attack(true);

					audiomanager.audioMNG.Set_sound(SOUNDINX.knock2);

				}

			}

			else{



				if(cktime * movespped >= t_distance2){



					audiomanager.audioMNG.Set_sound(SOUNDINX.knock2);



					attack(false);



					action_ani = 100;

				}



			}



		}

	}

}
