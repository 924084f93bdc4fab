/*
 * A pooled arrow that flies in a straight line from a start point to a target unit, or to a fixed
 * point when replaying. Fire or Firereplay arms it with action_ani 0. The next Update places and
 * aims it and sets it flying. It disappears once the travelled distance, cktime times movespped,
 * reaches the start-to-target distance. Only non-replay shots at a live target deal damage, and
 * only in ATTACK mode.
 */
using UnityEngine;






public class bullet_archer : MonoBehaviour {





	private Transform tr;

	public bool usethis = false;



	private int action_ani;





	private Vector3 start_pos;

	private Vector3 target_pos;





	private float cktime;



	public Renderer mrenderer;



	private bool fly;



	private OBJs target;



	private float power;



	private float movespped;

	private float td;





	private gm GM;

	private bool nolonger_getpos;

	private bool replaying;

	// Use this for initialization

	void Start () {



		GM = s_data.GD.GM;

		tr = transform;

		fly = false;



		disappear();



	}





	public void init(float _power , float move_speed){

		power = _power;

		movespped = move_speed;

	}





	public void SetPower(float pw){

		power = pw;

	}



	public void disappear(){



		usethis = false;

		fly = false;



			mrenderer.enabled = false;



	}



	public void Firereplay(Vector3 spos , Vector3 dpos){

		replaying = true;

		usethis = true;

		fly = false;

		action_ani = 0;



		start_pos = spos;

		target_pos = dpos;



		nolonger_getpos = true;

	}



	public void Fire(Vector3 spos , OBJs _tg){



		usethis = true;

		replaying = false;

		fly = false;



		target = _tg;



		action_ani = 0;



		start_pos = spos;

		target_pos = target.tr.position;



		nolonger_getpos = false;





	}











	// Update is called once per frame

	void Update () {



		if(!usethis) return;



		// Returning to READY drops any arrow in flight.
		if(GM.displayMode == DISPLAYMODE.READY){

			disappear();

			return;

		}





		if(fly){





			

			// While the target lives, the arrow re-aims and its end point follows the target. Once
			// the target dies, the last end point is kept and the target is cleared, so no damage
			// is dealt.
			if(!nolonger_getpos){



				if(target.alive){

					tr.LookAt(target.tr);

					target_pos = target.tr.position;

				}



				else {

					nolonger_getpos = true;

					target = null;

				}



			}







			tr.Translate(tr.forward * movespped * Time.deltaTime , Space.World);





			cktime += Time.deltaTime;







			// A hit is judged by distance, not by collision. For example, a start-to-target
			// distance of 6 at speed 12 gives a hit after 0.5 s.
			td = Vector3.Distance(start_pos , target_pos);



			if(td  <= cktime * movespped){



				action_ani = 100;





				if(!replaying){

			

					// 대상 타워에 데미지를 준다. 리플레이 타입인 경우는 데미지를 주지 않는다. 

			if(target != null && GM.displayMode == DISPLAYMODE.ATTACK ) target.damage(power);

				}

			}



		}



		switch(action_ani){





		// This case runs after the fly block, so the first frame only places the arrow, and
		// movement starts on the next frame.
		case 0 :





			tr.position = start_pos;

			if(replaying) tr.LookAt(target_pos);

			else if(target != null) tr.LookAt(target.tr);



			cktime = 0;

			fly = true;



			action_ani = 1;

			mrenderer.enabled = true;



			break;





		case 100 :



			disappear();



			break;



		}

	}

}
