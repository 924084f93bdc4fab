/*
 * Plays a timed bomb effect at a given position and then destroys itself. init stores the position
 * and power. Update steps action_ani through a 1 s wait and a 0.5 s wait, then the blast (particle
 * bursts, splashdamage with range 2.5, sound), a 0.5 s circle display and a final 3 s wait before
 * Destroy.
 */
using UnityEngine;




public class bt_deffect : MonoBehaviour {





	public ParticleEmitter[] efs;





	private float lasstime;



	private int action_ani;



	public Renderer bombrenderer;



	public Renderer mcircle;



	private float power;

	private Vector3 trpos;

	private Transform tr;



	// Use this for initialization

	void Start () {

		action_ani = 1;

		// The emitters start off and burst only through Emit at the blast stage.
		for(int a = 0 ; a < efs.Length ; a++) efs[a].emit = false;

		tr = transform;



	}







	/// <summary>
	/// Must be called before the first Update, because stage 1 moves the object to trpos.
	/// </summary>
	public void init(Vector3 pos , float _power){

		power = _power;

		trpos = pos;

	}

	

	// Update is called once per frame

	void Update () {

		switch(action_ani){



		case 1 :

			tr.position = trpos;

			lasstime = Time.time + 1f;

			action_ani = 2;



			break;



		case 2 :



			if(lasstime < Time.time){

				action_ani = 3;

				lasstime = Time.time + 0.5f;



			}





			break;





		case 3 :



			if(lasstime < Time.time){

				for(int a = 0 ; a < efs.Length ; a++) efs[a].Emit();

				bombrenderer.enabled = false;

				mcircle.enabled = true;

				lasstime = Time.time + 0.5f;



				s_data.GD.splashdamage(power , trpos , 2.5f , UNIT_MODE.DEFENSE , false);

				audiomanager.audioMNG.Set_sound(SOUNDINX.U_EF_bomb2);

				action_ani = 4;

			}



			break;





		case 4 :



			if(lasstime < Time.time){

				mcircle.enabled = false;

				lasstime = Time.time + 3f;

				action_ani = 5;

			}



			break;





		case 5 :

			if(lasstime < Time.time) Destroy(gameObject);

			break;

		}

	}

}
