/*
 * Lets the user lay a downloaded background image over the scene and adjust it by touching named
 * objects. OnUse switches the mode, its camera and its guideline objects on or off. While the mode
 * is on, mUpdate must be polled each frame: it raycasts from mainCam and passes the touched
 * object's name to check_touch_event, which moves, scales, flips, fades or toggles the image.
 * loadimage starts a coroutine that fetches the image into the child renderer's material and shows
 * it.
 */
using UnityEngine;

using System.Collections;





public class bgimage : MonoBehaviour {





	public Transform BGtr;

	public Transform BG_child_tr;

	public Renderer BG_child_renderer;

	public Camera mainCam;

	public GameObject guideline_parent;





	private Ray ray;

	private RaycastHit hit;

	private Color alpha_color;

	private Vector3 tv3;



	/// <summary>
	/// Set only by OnUse; while false, mUpdate does nothing and returns false.
	/// </summary>
	private bool usethis = false;

	/// <summary>
	/// Earliest Time.time at which a held touch may repeat an action.
	/// </summary>
	private	float lasttime = 0;

	/// <summary>
	/// Name of the object hit when the current touch began, or null if that raycast missed.
	/// </summary>
	private string touched;





	public void OnUse (bool On){

		usethis = On;

		mainCam.gameObject.SetActive(On);

		guideline_parent.gameObject.SetActive(On);

		// The image object is shown only once a texture exists, but its alpha is reset to fully
		// opaque every time the mode turns on.
		if(On){

			if(BG_child_renderer.material.mainTexture != null) 	BGtr.gameObject.SetActive(true);

			// alpha_color is the working copy that t_up and t_down adjust and write back.
			alpha_color = BG_child_renderer.material.color;

			alpha_color.a = 1f;

			BG_child_renderer.material.color = alpha_color;

		}

	}





	/// <summary>
	/// Returns true only on a frame where an action ran. A tap counts when the ray at release hits
	/// an object with the same name as at touch start. A held touch repeats the action at most
	/// every 0.2 s, and only on objects tagged continue_touch.
	/// </summary>
	public bool mUpdate(){



		if(!usethis) return false;





		if(Input.touchCount > 0) {



			// 터치가 발생하는 시점에 check 

			if(Input.GetTouch(0).phase == TouchPhase.Began) {

				touched = null;

				ray = mainCam.ScreenPointToRay(Input.GetTouch(0).position);

				if (Physics.Raycast(ray, out hit, 50f)) {

					touched = hit.transform.name;

				}

			}



			// 터치가 해지될 때 check. 

			if(Input.GetTouch(0).phase == TouchPhase.Ended) {

				ray = mainCam.ScreenPointToRay(Input.GetTouch(0).position);

				// Names are compared rather than objects, so releasing over another object with
				// the same name also fires.
				if (Physics.Raycast(ray, out hit, 50f) && touched == hit.transform.name) {

					check_touch_event(touched);

					return true;

				}

			}

			else if(Input.GetTouch(0).phase == TouchPhase.Stationary && lasttime < Time.time){

				ray = mainCam.ScreenPointToRay(Input.GetTouch(0).position);

				// On a held touch, a hit on an object without the continue_touch tag returns at
				// once and leaves lasttime unchanged.
				if (Physics.Raycast(ray, out hit, 50f)) {



					// 종료 후 터치 입력 불가 

					if(hit.transform.tag != "continue_touch") return false;



					if(touched == hit.transform.name) {

						lasttime = Time.time + 0.2f;

						check_touch_event(touched);

						return true;

					}

				}

				// Reached only when the raycast misses or the name differs; a repeat that fires sets
				// the same 0.2 s gap before it returns.
				lasttime = Time.time + 0.2f;

			}



		}



		return false;

	}





	public bool isattackmode(){



		if(s_data.GD.GM.displayMode == DISPLAYMODE.ATTACK) return true;

		else return false;

	}







	public void upload(string number){

		s_data.GD.uploading = false;

	}



	public void loadimage(string str){

		StartCoroutine( coDownloadImage(str));

	}



	/// <summary>
	/// On an error, the error text goes to SetMSG and the coroutine stops without touching the
	/// texture.
	/// </summary>
	IEnumerator coDownloadImage(string imageUrl) 

	{

		WWW www = new WWW(imageUrl);

		yield return www;

		if(www.error != null) {

			s_data.GD.GM.MSG.SetMSG(www.error, 5);

			www.Dispose();

			yield break;

		}

		// LoadImageIntoTexture resizes this 2x2 placeholder to the downloaded image's size.
		Texture2D thumbnail = new Texture2D(2, 2);



		www.LoadImageIntoTexture(thumbnail);

		BG_child_renderer.material.mainTexture = thumbnail;

		BGtr.gameObject.SetActive(true);

		

		www.Dispose();

		www = null;

	}







	/// <summary>
	/// The first switch handles actions that work without an image and then returns. Every other
	/// action needs a texture on the child material and is ignored until one is loaded.
	/// </summary>
	void check_touch_event(string doing){

		

		switch(doing){



			// 회의실 진입. 

			case "open" : 

				// The thread is attached to the Java VM before the static Java method is called
				// through jc.
				AndroidJNI.AttachCurrentThread();

				s_data.GD.GM.jc.CallStatic("open");

				



				return;





			// 회의 화면에서 나올 때 

			case "BGOFF" :



				s_data.GD.GM.editBG(false);





				return;

		}





		// 이미지 설정 전에는 불가 

		if(BG_child_renderer.material.mainTexture == null) return;







		switch(doing){



			case "guide_line" : 



				if(guideline_parent.activeSelf) guideline_parent.SetActive(false);

				else guideline_parent.SetActive(true);



				break;









			// 이미지 끄고 켜기. 

			case "show_image" :



				

				if(BGtr.gameObject.activeSelf) BGtr.gameObject.SetActive(false);

				else BGtr.gameObject.SetActive(true);



				break;









			// 기본 filed 안에서 x 좌표 

			case "m_1" : 



				// Each tap moves the image 0.1 in world space. m_1 adds to x and m_7 subtracts
				// from it; m_5 subtracts from z and m_11 adds to it. The image therefore moves in
				// the x–z plane.
				tv3 = BGtr.position;

				tv3.x += 0.1f;

				BGtr.position = tv3;



				break;









			// 기본 filed 안에서 y 좌표. 

			case "m_5" : 



				tv3 = BGtr.position;

				tv3.z -= 0.1f;

				BGtr.position = tv3;



				break;







			case "m_7" : 





				tv3 = BGtr.position;

				tv3.x -= 0.1f;

				BGtr.position = tv3;





				break;





			case "m_11" :





				tv3 = BGtr.position;

				tv3.z += 0.1f;

				BGtr.position = tv3;



				break;





			case "s_horizontal_possitive" : 





				// Size changes act on the parent's local scale in steps of 0.1, which leaves the
				// child's scale free for flipping.
				tv3 = BGtr.localScale;

				tv3.x += 0.1f;

				BGtr.localScale = tv3;



				break;





			case "s_horizontal_negative" : 





				tv3 = BGtr.localScale;

				tv3.x -= 0.1f;

				BGtr.localScale = tv3;



				break;



			case "s_vertical_possitive" : 





				tv3 = BGtr.localScale;

				tv3.y += 0.1f;

				BGtr.localScale = tv3;



				break;





			case "s_vertical_negative" : 





				tv3 = BGtr.localScale;

				tv3.y -= 0.1f;

				BGtr.localScale = tv3;



				break;









			// 이미지 뒷면 반전 

			case "inverse_horizontal" : 



				// Flipping sets the child's axis to exactly -1 or 1, so the flip never changes
				// size.
				tv3 = BG_child_tr.localScale;

				if(tv3.x > 0) tv3.x = -1;

				else tv3.x = 1;



				BG_child_tr.localScale = tv3;



				break;



			case "inverse_vertical" : 





				tv3 = BG_child_tr.localScale;

				if(tv3.y > 0) tv3.y = -1;

				else tv3.y = 1;



				BG_child_tr.localScale = tv3;





				break;





			// 투명도 조절 상단 

			case "t_up" :



				// Alpha changes by 0.1 per tap and stops once it reaches 1 (or 0 for t_down). The
				// color is written back to the material each time.
				if(alpha_color.a >= 1) break;



				alpha_color.a += 0.1f;

				BG_child_renderer.material.color = alpha_color;



				break;





			// 투명도 조절 하단 

			case "t_down" :



				if(alpha_color.a <= 0) break;



				alpha_color.a -= 0.1f;

				BG_child_renderer.material.color = alpha_color;



				break;

		}

	}

}
