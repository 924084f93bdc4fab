/*
 * Moves a projectile in a straight line from a start point to a target, driven by the state code
 * in action_ani. Fire and Fireball arm it; Update then places and aims it, flies it by lerp, and
 * on arrival hides it. Only Fire's target takes damage. Fireball also steps the material's texture
 * offset in quarter steps during its first 0.3 seconds of flight.
 */
using UnityEngine;
using LitJson;

public class arrowsc : MonoBehaviour {

	Transform tr;

	public bool usethis;
	int action_ani;
	Vector3 target_pos,start_pos;
	float arrow_time;
	float cktime;

	public Renderer renderer;

	Vector3 offsetv2;

	bool fly;

	OBJs target;

	public float power;

	// Use this for initialization
	void Start () {
		
		tr = transform;
		arrow_time = 2.5f;
		fly = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (!usethis)
			return;

		switch (action_ani) {
		// State 0 places the arrow once and moves to state 1, which has no case, so only the
		// flight block runs after that.
		case 0:
			tr.position = start_pos;
			tr.LookAt (target_pos);
			cktime = 0;
			fly = true;
			action_ani = 1;
			renderer.enabled = true;
			break;
		case 100:
			usethis = false;
			fly = false;
			renderer.enabled = false;
			break;
		case 10:
			tr.position = start_pos;
			renderer.enabled = true;
			tr.LookAt (target_pos);
			action_ani = 11;
			cktime = 0;
			offsetv2.x = 0;
			fly = true;
			break;
		case 11:
			if(cktime > 0.1f)
			{
				offsetv2.x = 0.25f;
				action_ani = 12;
				renderer.material.mainTextureOffset = offsetv2;
			}
			break;
		case 12:
			if(cktime > 0.2f)
			{
				offsetv2.x = 0.5f;
				action_ani = 13;
				renderer.material.mainTextureOffset = offsetv2;
			}
			break;
		case 13:
			if(cktime > 0.3f)
			{
				offsetv2.x = 0.75f;
				action_ani = 14;
				renderer.material.mainTextureOffset = offsetv2;
			}
			break;
		}

		if (fly)
		{
			if (Vector3.Distance (tr.position, target_pos) < 0.1f) {
				action_ani = 100;
				if (target != null) target.damage (power);
			} else {
				cktime += Time.deltaTime;
				// With arrow_time 2.5 the lerp factor reaches 1 at cktime 0.4, so a flight lasts
				// about 0.4 seconds. Lerp clamps at target_pos, so the distance check ends the
				// flight on the next frame.
				tr.position = Vector3.Lerp (start_pos, target_pos,arrow_time * cktime);
			}
		}
	}

	public void Fire(Vector3 spos, Vector3 tpos , OBJs _target , float power)
	{
		usethis = true;
		fly = false;
		action_ani = 0;
		target_pos = tpos;
		start_pos = spos;
		target = _target;
		this.power = power;
	}
	public void Fireball(Vector3 spos, Vector3 tpos)
	{
		usethis = true;
		fly = false;
		action_ani = 10;
		target_pos = tpos;
		start_pos = spos;
		// A fireball carries no target: it only shows, and deals no damage on arrival.
		target = null;
		offsetv2.x = 0;
		offsetv2.y = 0.75f;
		renderer.material.mainTextureOffset = offsetv2;
	}
}
