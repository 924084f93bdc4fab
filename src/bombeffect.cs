/*
 * Plays a group of particle emitters as a single effect. init turns off continuous emission and
 * parks the object far away. Each start method then moves the object and fires a one-shot burst
 * from every emitter. The overload that takes a unit type instead bursts one emitter chosen by
 * that type, and sets the emitter's texture offset in quarter steps to select one cell of its
 * texture.
 */
using UnityEngine;
using LitJson;

public class bombeffect : MonoBehaviour {

	public Transform tr;
	int ti;
	public ParticleEmitter[] efs;
	int keep_inx;

	unit target;
	bool keepon;

	public void init()
	{		
		ti = 0;
		while (ti < efs.Length) {
			efs [ti].emit = false;
			Texture mainTex = efs [ti].GetComponent<Renderer>().material.mainTexture;
			ti++;
		}
		tr = transform;		
		// The object stays parked at height 5000 until a start method moves it.
		tr.position = new Vector3 (0, 5000, 0);
	}
	void efstart()
	{
		ti = 0;
		while (ti < efs.Length) {
			efs [ti].Emit ();
			ti++;
		}
	}
	public void effect_start_direction(Transform trpos)
	{
		// Parenting makes the effect follow trpos after the burst, and the identity local rotation
		// aligns it with trpos.
		tr.parent = trpos;
		tr.position = trpos.position;
		tr.localRotation = Quaternion.identity;
		efstart ();
	}
	public void effect_start_target(Vector3 pos)
	{
		// The height is forced to 1.5 whatever y the caller passes.
		pos.y = 1.5f;
		tr.position = pos;
		efstart ();
	}
	public void effect_start(Vector3 pos)
	{		
		tr.position = pos;
		efstart ();
	}

	public void effect_start(Vector3 pos , GEN_INX ginx)
	{
		Vector2 fv2 = Vector2.zero;
		int index = 0;
		// Each listed type maps to an emitter index from 0 to 11 and an offset. An unlisted type
		// keeps index 0 and a zero offset.
		switch (ginx) {
		case GEN_INX.BABARIAN:
			fv2.y = 0.75f;
			fv2.x = 0.00f;
			index = 0;
			break;
		case GEN_INX.ARCHER:
			fv2.y = 0.75f;
			fv2.x = 0.25f;
			index = 1;
			break;
		case GEN_INX.WIZARD:
			fv2.y = 0.75f;
			fv2.x = 0.5f;
			index = 2;
			break;
		case GEN_INX.SKELETON:
			fv2.y = 0.75f;
			fv2.x = 0.75f;
			index = 3;
			break;
		case GEN_INX.GIANT:
			fv2.x = 0.00f;
			fv2.y = 0.5f;
			index = 4;
			break;
		case GEN_INX.GOBLIN:
			fv2.x = 0.25f;
			fv2.y = 0.5f;
			index = 5;
			break;
		case GEN_INX.GOLEMITE:
			fv2.x = 0.5f;
			fv2.y = 0.5f;
			index = 6;
			break;
		case GEN_INX.WITCH:
			fv2.x = 0.75f;
			fv2.y = 0.5f;
			index = 7;
			break;
		case GEN_INX.WALLBREAKER:
			fv2.x = 0.25f;
			fv2.y = 0.25f;
			index = 8;
			break;
		case GEN_INX.HOGRIDER:
			fv2.x = 0f;
			fv2.y = 0.25f;
			index = 9;
			break;
		case GEN_INX.VALKYRIE:
			fv2.x = 0.5f;
			fv2.y = 0.25f;
			index = 10;
			break;
		case GEN_INX.BOWLER:
			fv2.y = 0.25f;
			fv2.x = 0.75f;
			index = 11;
			break;
		};
		tr.position = pos;
		efs [index].GetComponent<Renderer>().material.mainTextureOffset = fv2;
		efs [index].Emit ();
	}

	// Update is called once per frame
	void Update () {
		if (!keepon)
			return;

		switch (keep_inx) {
		case 1:
			break;
		}
	}
}
