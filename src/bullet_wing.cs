/*
 * Moves a wing gust in a straight line from the position of str and pushes flying offense units
 * aside. Fire sets the power and direction and arms the gust for 3.5 s. Each Update moves it 4.3
 * units per second and, in ATTACK mode, checks every live flying offense unit that is not already
 * sweeping, calling sweeping on those near the gust's front. The gust hides itself when its time
 * runs out or the mode returns to READY.
 */
using UnityEngine;


using System.Collections.Generic;





// 윙 



public class bullet_wing : MonoBehaviour {







	private float mv_speed;



	private float wing_power;



	private float radius;



	private float dis,ckdis;





	private float lasttime;



	private Vector3 wing_direction,startpos,angledirection;



	private Vector3 tv3_1,tv3_2;





	private bool usethis;

	private List<unit> offenseunits;



	public Transform tr,str;



	private float ckangle;





	private sky skyunit;





	private gm GM;





	private grandwarden gw;



	// Use this for initialization

	void Start () {



	



		mv_speed = 4.3f;



		offenseunits = s_data.GD.offense_army;





		tr = transform;



		release();





		GM = s_data.GD.GM;



	}







	/// <summary>
	/// Must run before Fire, because Fire reads str.position; the detection radius is 2.5.
	/// </summary>
	public void init(Transform _str){

		str = _str;



		radius = 2.5f;









	}



	public void Fire(Vector3 wingdirection , float power){



		wing_power = power;





		wing_direction = wingdirection;

		startpos = str.position;



		startpos.y = 0.7f;



		tr.position = startpos;

		tr.forward = wingdirection;



		tr.GetComponent<Renderer>().enabled = true;





		lasttime = Time.time + 3.5f;



		usethis = true;







	}







	private void release(){



		usethis = false;





		// Besides hiding the renderer, the gust is parked at y 3000.
		tr.position = new Vector3(0 , 3000 , 0);

		tr.GetComponent<Renderer>().enabled = false;





	}







	// Update is called once per frame

	void Update () {





		if(!usethis) return;





		tr.Translate(wing_direction * mv_speed * Time.deltaTime , Space.World);









		if(GM.displayMode == DISPLAYMODE.ATTACK){



			for(int a = 0 ; a < offenseunits.Count ; a++){





				if(!offenseunits[a].alive) continue;





				// Only live flying units that are not already being swept; the grand warden uses
				// the grandwarden type, all others the sky type.
				if(!offenseunits[a].skyunit) continue;







				if(offenseunits[a].master_Index == (int)GEN_INX.GRANDWARDEN) {



					gw = (grandwarden)offenseunits[a];



					if(gw.sweep) continue;





				}



				else {

					skyunit = (sky)offenseunits[a];



					if(skyunit.sweep) continue;



				}







				Debug.Log("here in");



				tv3_1 = tr.position;

				tv3_1.y = offenseunits[a].tr.position.y;





				// The unit's height is copied into the gust position first, so dis is a horizontal
				// distance.
				dis = offenseunits[a].GetDistance(tv3_1);





				Debug.Log("dis"+dis);

				if(dis <= radius){



					Debug.Log("ds<redius in");



					tv3_1 = offenseunits[a].tr.position;

					tv3_1.y = 0.7f;





					tv3_2 = tr.position;

					tv3_2.y = 0.7f;







					angledirection = tv3_1 - tv3_2;



					// sin(angle to the gust's right axis) × dis is the unit's offset along the
					// forward axis. For example, a unit 2 to the side and 0.2 ahead gives about
					// 5.7° and ckdis 0.2, so it is swept.
					ckangle = Vector3.Angle(tr.right , angledirection);





					



					ckdis = Mathf.Sin(0.017453292f * ckangle) * dis;





					Debug.Log("checking.......");

					Debug.Log("ckdis="+ckdis);

					Debug.Log("dis="+dis);



					





					if(ckdis <= 0.3f || dis < 0.5f){



						// The push direction runs from the gust's start point to the unit,
						// flattened to the unit's height of 0.7.
						tv3_2 = startpos;

						tv3_2.y = tv3_1.y;



						if(offenseunits[a].master_Index == (int)GEN_INX.GRANDWARDEN) {



							gw = (grandwarden)offenseunits[a];



								gw.sweeping((tv3_1 - tv3_2).normalized , wing_power);



						}



						else skyunit.sweeping((tv3_1 - tv3_2).normalized , wing_power);





					}

				}



			}

		}





		if(lasttime < Time.time ||  GM.displayMode == DISPLAYMODE.READY ){



			release();







		}



	}

}
