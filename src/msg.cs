/*
 * A pool of floating msg1 texts: each new message reuses an idle element or loads a new one, and
 * pushes older visible ones upward.
 */
using UnityEngine;
using System.Collections.Generic;

public class msg : MonoBehaviour {
	List<msg1> textlist;
	public Transform elemlent_Center=null;

	// Use this for initialization
	void Start () {
		textlist = new List<msg1>();
	}

	// element 얻어옴.
	msg1 GetElements() {
		msg1 free = null;
		for(int inx=0;inx<textlist.Count;inx++)
		{
			if(textlist[inx].usethis) {
				textlist[inx].countPosition(); 
			}else if(free == null) {
				free = textlist[inx];
			}
		}
		if(free != null) return free;
		GameObject tempobj;
		msg1 tmsg;
		tempobj = (GameObject) Instantiate ( Resources.Load("msg1",typeof(GameObject)) ) ;
		tmsg = tempobj.GetComponent<msg1>();
		tmsg.init(elemlent_Center.position) ;
		textlist.Add(tmsg);
		return tmsg ;
	}

	// 2초 출력.
	public void SetMSG( string str) {
		msg1 tmsg = GetElements ();

		tmsg.Message (str, 2);
	}

	// 현재 출력중인것 모두 삭제
	public void resetMSG() {
		for(int i=0;i<textlist.Count;i++) {
			textlist[i].releaseMSG();
		}
	}

	public void clear() {
		resetMSG();
	}

	public void SetMSG(string str, int time)
	{
		msg1 tmsg = GetElements ();
		tmsg.Message (str, time);
	}
}
