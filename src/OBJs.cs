/*
 * Base type for the game's placed objects. It holds shared state: the replay event list,
 * royal-mode flags, level, alive flag, owning gm, audio manager and transform. It also declares
 * virtual hooks that subclasses override, and the defaults here do nothing or return fixed
 * placeholder values.
 */
using UnityEngine;
using System.Collections.Generic;

public class OBJs 
{

	// 예약 리스트...
	public List<replay_event_element> replay_event;
	public int replay_event_Count;

	public bool royalmode=false;
	public short royalid;

	public float moverestime=0.0f;
	public bool royal_p1;
	public gm GM;
	public audiomanager audioMNG;

	public Transform tr;

	public virtual void attack_cancel() 
	{

	}
	public virtual void attack_wait()
	{

	}

	public int master_Index;

	public int lev;
	public bool limitedActive;

	public virtual void rpc_destroy() {
	}

	public bool alive;

	public virtual void p2update() {

	}
	public virtual void p2attack() {

	}

	public virtual void audioinit() {

	}

	/// <summary>
	/// The default returns a zero INTVector2, so callers get a real node only from an override.
	/// </summary>
	public virtual INTVector2 getNearNode_int(float sx, float sy){
		return new INTVector2();
	}

	public virtual void Freezing(bool On){
	}


	public byte useInMap;
	// 공중 판별자.
	public bool skyunit=false;

	/// <summary>
	/// The two defaults differ: this one returns -1 and the Vector3 overload returns 0.
	/// </summary>
	public virtual float GetDistance(float x, float z) {
		return -1;
	}
	public virtual float GetDistance(Vector3 pos) {
		return 0;
	}

	public virtual void damage(float power) {

	}

	public virtual void SetLev(int _lev){
	}

	public virtual void SetInfo(Info_update info) {
	}

	public virtual void nupdate() {
		
	}

	/// <summary>
	/// This needs tr to be assigned, because it hides the whole GameObject through it.
	/// </summary>
	public virtual void disappear() {
		tr.gameObject.SetActive(false);
	}

	public virtual void replay_update(float checktime){}
	public virtual UnityEngine.Vector3 GetNearDPosition(float x , float z) {
		return UnityEngine.Vector3.zero;
	}

	public UnityEngine.Vector3 tv3 ;
	public bool movingObject = false;
	public virtual int getboxLength() {
		return 0;
	}
	public virtual void set_wall()  {}
	public bool ck_replay_active_end;
	public bool ck_replay_event_end;
	/// <summary>
	/// A replay counts as finished only once both the active part and the event part have set their
	/// flags.
	/// </summary>
	public virtual bool IsEndReplay() {
		return (ck_replay_active_end && ck_replay_event_end);
	}
	/// <summary>
	/// -1 is the default when a subclass has no master id.
	/// </summary>
	public virtual int Get_Master_Id() {
		return -1;
	}

}
