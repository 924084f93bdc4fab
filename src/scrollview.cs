/*
 * Scrolls a row or column of objects inside one camera's viewport. Start converts the viewport
 * into pixels and world units to find the visible length and where the first item goes, so it must
 * run before SetObjectw. SetObjectw lays the objects out, measures the content, and decides
 * whether scrolling is allowed and how far it may overshoot. While On is active, Update follows
 * the first touch: a tap on a tagged object is reported through the iscrollview interface, and a
 * drag moves the parent. After release, a fling decays and springs back inside the bounds.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using LitJson;
using UnityEngine.UI;

public class scrollview : MonoBehaviour
{
	/// <summary>
	/// public 
	/// </summary>
	public float FirstEnd_gab, Middle_gab, Obj_size;

	public Camera scCamera;
	public Transform parentTr;

	public string objTAG;

	public float interplolateSpeed;

	public bool Horizontal;
	//
	/// private
	/// 
	string touched_obj_name;

	float zInterval;
	float viewsize;
	int action_ani;
	/// <summary>
	/// touchedstate only ever holds STOP or MOVABLE; tslip_inx holds the motion phase during and
	/// after a drag.
	/// </summary>
	enum t_state
		
	{
			STOP = 0,
			MOVABLE,
			slip_horizontal,
			slip_back_left,
			slip_back_right,
			slip_end,
			slip_vertical,
			slip_back_up,
			slip_back_down,
			ckeck_toslip_horizontal
	}

	t_state touchedstate;

	float targety;
	bool usethis;

	bool touched;


	Ray ray;
	RaycastHit hit;
	Vector3 pV3;

	Vector3 cV3;
	Vector3 tempv3;

	Vector3 preScale;
	Vector3 efScalse;

	Vector3 startPosition;

	Rect limitedRect;

	int number;

	float tempf;
	float totalsize, limitdown, limitup;

	float gtime;

	/// <summary>
	/// Set in Start: the centre of the first item on the scroll axis, and the step from one item to
	/// the next.
	/// </summary>
	float startpoint, interval;

	float dtime , lasttime;

	/// <summary>
	/// sdistance is the fling speed in units per second; ddistance is the parent's move in the last
	/// drag frame.
	/// </summary>
	float sdistance, ddistance;

	float Anti0;

	iscrollview isc;

	// ckeck_touched_object
	bool tslip;
	t_state tslip_inx;

	Vector2 deltaCheck;

	/// <summary>
	/// Set in Start to 20% of screen width; the horizontal spring-back moves by this much per
	/// second.
	/// </summary>
	float limitline_backing_speed;

	Vector3 current_touched, before_touched;
	float tf;

	public void SetInterface(iscrollview _isc)
	{
		isc = _isc;
	}

	public void SetObjectw( List<GameObject> objs ) {
		tempv3 = parentTr.localPosition;
		if (Horizontal) {
			tempv3.x = 0;
		}
		parentTr.localPosition = tempv3;
		// Items are placed in world space from startPosition and only then parented. Each is
		// renamed to its index, so a tap is reported by that name.
		tempv3 = startPosition;
		for (int a = 0; a < objs.Count; a++) {
			if (Horizontal) {
				tempv3.x = startpoint + a * interval;
			} else {
				tempv3.y = startpoint - a * interval;
			}
			objs [a].transform.position = tempv3;
			objs [a].transform.parent = parentTr;
			objs [a].name = "" + a;
		}
		// Example: FirstEnd_gab 1, Obj_size 2, Middle_gab 0.5 and five objects give 2 + 10 + 2 =
		// 14.
		totalsize = FirstEnd_gab*2 + Obj_size * objs.Count +  (objs.Count - 1) * Middle_gab;

		// Anti0 is the viewport length minus the content length. If the content fits (Anti0 >= 0),
		// scrolling stays off; viewsize 10 with totalsize 14 gives -4.
		Anti0 = viewsize - totalsize;

		if (Anti0 >= 0) {
			touchedstate = t_state.STOP;
		} else {
			touchedstate = t_state.MOVABLE;

			// Horizontal: the parent's x runs from 0 down to Anti0, with 20% overshoot allowed on
			// each side; viewsize 10 and Anti0 -4 give limitup 2 and limitdown -6. Vertical: Anti0
			// is made positive because items run downward, so y runs from 0 up to Anti0, within -2
			// and Anti0 + 2.
			if (Horizontal) {
				limitup = viewsize * 0.2f;
				limitdown = Anti0 - viewsize * 0.2f;
			} else {
				Anti0 *= -1;
				limitup = Anti0+viewsize * 0.2f;
				limitdown = viewsize * 0.2f * -1;
			}
		}
	}

	/// <summary>
	/// Turns the camera on and returns the offset on the scroll axis to the start.
	/// </summary>
	public void On()
	{
		usethis = true;
		scCamera.enabled = true;
		tempv3 = parentTr.localPosition;
		if (Horizontal) {
			tempv3.x = 0;
			parentTr.localPosition = tempv3;
		} else {
			tempv3.y = 0;
			parentTr.localPosition = tempv3;
		}
	}

	public void Off()
	{
		usethis = false;
		scCamera.enabled = false;
	}

	void Start()
	{
		zInterval = parentTr.position.z;
		// scCamera.rect is in viewport fractions; scaling by screen size gives the pixel rect used
		// for touch hit tests and ScreenToWorldPoint.
		limitedRect = scCamera.rect;
		limitedRect.x *= s_data.GD.GM.screen_width;
		limitedRect.y *= s_data.GD.GM.screen_height;
		limitedRect.width *= s_data.GD.GM.screen_width;
		limitedRect.height *= s_data.GD.GM.screen_height;

		// world rect size

		if (Horizontal) {
			// Depth 10 is the distance from the camera used for the conversion. The rect's world
			// width becomes viewsize and its left edge the start x; start y sits midway between
			// the top and bottom edges.
			tempv3.x = limitedRect.xMax;
			tempv3.y = 0;
			tempv3.z = 10;

			tempv3 = scCamera.ScreenToWorldPoint (tempv3);
			tempf = tempv3.x;

			tempv3.x = limitedRect.x;
			tempv3 = scCamera.ScreenToWorldPoint (tempv3);
			startPosition.x = tempv3.x;
			startPosition.z = tempv3.z;

			viewsize = tempf - tempv3.x;
			tempv3.x = 0;
			tempv3.y = limitedRect.yMax;
			tempv3.z = 10;

			tempv3 = scCamera.ScreenToWorldPoint (tempv3);
			tempf = tempv3.y;

			tempv3.y = limitedRect.y;
			tempv3 = scCamera.ScreenToWorldPoint (tempv3);

			tempv3.y += (tempf - tempv3.y) * 0.5f;

			startPosition.y = tempv3.y;
		} else {
			// Vertical mirror: x is centred, viewsize comes from the world height, and start y is
			// the top edge.
			tempv3.x = limitedRect.xMax;
			tempv3.y = 0;
			tempv3.z = 10;

			tempv3 = scCamera.ScreenToWorldPoint (tempv3);
			tempf = tempv3.x;

			tempv3.x = limitedRect.x;
			tempv3 = scCamera.ScreenToWorldPoint (tempv3);
			tempf = (tempf - tempv3.x) * 0.5f;
			startPosition.x =  tempv3.x +tempf;

			tempv3.x = 0;
			tempv3.y = limitedRect.yMax;
			tempv3.z = 10;

			tempv3 = scCamera.ScreenToWorldPoint (tempv3);
			tempf = tempv3.y;

			tempv3.y = limitedRect.y;
			tempv3 = scCamera.ScreenToWorldPoint (tempv3);

			viewsize = tempf - tempv3.y;

			startPosition.y = tempf;
			startPosition.z = tempv3.z;

		}



		limitline_backing_speed = s_data.GD.GM.screen_width * 0.2f;

		interval = Obj_size +  Middle_gab;

		if (Horizontal) {
			// Example: startPosition.x -5, FirstEnd_gab 1 and Obj_size 2 put the first item's
			// centre at -3.
			startpoint = FirstEnd_gab + startPosition.x + Obj_size * 0.5f;
		} else {
			startpoint = startPosition.y - FirstEnd_gab - Obj_size * 0.5f;
		}
	}

	void Update()
	{
		if (!usethis)
			return;

		#region touched 

		// Only the first touch counts, and only inside the pixel rect. Any other frame runs the
		// queued post-drag motion instead.
		if (Input.touchCount > 0 && limitedRect.Contains (Input.GetTouch (0).position)) {
			if (Input.GetTouch (0).phase == TouchPhase.Began) {
				
				before_touched = scCamera.ScreenToWorldPoint (Input.GetTouch (0).position);

				if (touchedstate == t_state.MOVABLE) {
					// A touch that starts while a fling or spring-back is still running returns
					// before the raycast, so it cannot select an object.
					if (tslip)
						return;
					tslip = false;
					tslip_inx = t_state.slip_horizontal;
				}


				touched = false;
				ray = scCamera.ScreenPointToRay (Input.GetTouch (0).position);
				// Any hit within 10 units triggers OnBegan, but only a hit with objTAG marks a
				// possible tap.
				if (Physics.Raycast (ray, out hit, 10f)) {
					if (hit.transform.tag == objTAG) {
						touched = true;
					}
					isc.OnBegan (hit);
					touched_obj_name = hit.transform.name;
				}
			} else if (Input.GetTouch (0).phase == TouchPhase.Ended) {
				// A tap is reported only if no drag cleared touched and the release ray hits an
				// object with the same name as at the start.
				if (touched) {
					ray = scCamera.ScreenPointToRay (Input.GetTouch (0).position);
					if (Physics.Raycast (ray, out hit, 10f)) {

						if (touched_obj_name == hit.transform.name) {
							isc.OnTouchedObj (touched_obj_name);
						}
					}
				} else if (touchedstate == t_state.MOVABLE) {
					// Fling speed is the last frame's move over that frame's time, times 0.75; 0.1
					// units in 0.02 s gives 3.75 per second.
					sdistance = ddistance / dtime * 0.75f;
				}
			} else if (Input.GetTouch (0).phase == TouchPhase.Stationary) {
				if(tslip){
					tslip_inx = t_state.ckeck_toslip_horizontal;
				}					
			}else if(Input.GetTouch (0).phase == TouchPhase.Moved){
				isc.OnMoved ();
				if(touchedstate == t_state.MOVABLE) {
					deltaCheck = Input.GetTouch (0).deltaPosition;
					// A move of more than 1 pixel on the scroll axis counts as a drag. It cancels
					// the tap and shifts the parent by the world delta since the last frame,
					// clamped to limitup and limitdown.
					if (Mathf.Abs (Horizontal ? deltaCheck.x : deltaCheck.y) > 1f) {
						touched = false;
						if (Horizontal) {
							tslip = true;
							current_touched = scCamera.ScreenToWorldPoint (Input.GetTouch (0).position);
							tempv3 = current_touched - before_touched;
							before_touched = current_touched;
							ddistance = tempv3.x;
							tempv3.z = 0;
							tempv3.y = 0;
							tempv3 += parentTr.localPosition;

							// Reaching a limit queues a spring-back, so a release there returns
							// the list to range instead of flinging.
							if (tempv3.x > limitup) {
								tempv3.x = limitup;
								tslip_inx = t_state.slip_back_left;
							} else if (tempv3.x < limitdown) {
								tempv3.x = limitdown;
								tslip_inx = t_state.slip_back_right;
							} else {
								tslip_inx = t_state.slip_horizontal;
							}
							parentTr.localPosition = tempv3;
							dtime = Time.deltaTime;
						} else {
							tslip = true;
							tslip_inx = t_state.slip_vertical;
							current_touched = scCamera.ScreenToWorldPoint (Input.GetTouch (0).position);
							tempv3 = current_touched - before_touched;
							before_touched = current_touched;
							ddistance = tempv3.y;
							tempv3.z = 0;
							tempv3.x = 0;
							tempv3 += parentTr.localPosition;

							if (tempv3.y > limitup) {
								tempv3.y = limitup;
							}
							if (tempv3.y < limitdown) {
								tempv3.y = limitdown;
							}
							parentTr.localPosition = tempv3;
							dtime = Time.deltaTime;
						}
					}else if(tslip){
						tslip_inx = t_state.ckeck_toslip_horizontal;
					}
				}
			}
		} else {
			// With no touch in the rect, the queued phase runs one step per frame until slip_end
			// clears tslip.
			if(touchedstate == t_state.MOVABLE) {
				if(tslip)
				{				
					switch(tslip_inx)
					{
					case t_state.ckeck_toslip_horizontal:
						// A vertical list settles without a fling through slip_vertical's own checks.
						if(!Horizontal)
						{
							sdistance = 0;
							tslip_inx = t_state.slip_vertical;
							break;
						}
						// Horizontal settle: past 0 or Anti0 it springs back; otherwise it stops
						// where it is.
						if(parentTr.localPosition.x > 0)
						{
							tslip_inx = t_state.slip_back_left;
						}else
							if(parentTr.localPosition.x < Anti0)
						{
							tslip_inx = t_state.slip_back_right;
						}else{
							tslip_inx = t_state.slip_end;
						}
						break;
					case t_state.slip_horizontal:						
						tempv3 = parentTr.localPosition;			
						// The fling moves by sdistance per second and loses five times its value
						// per second, about 10% per frame at 0.02 s. Once its speed is under 1 it
						// settles, and crossing an overshoot limit springs back at once.
						tempv3.x += Time.deltaTime * sdistance;
						parentTr.localPosition = tempv3;

						sdistance -= Time.deltaTime * sdistance * 5;
						if(Mathf.Abs(sdistance) < 1)
						{
							if(parentTr.localPosition.x > 0)
							{
								tslip_inx = t_state.slip_back_left;
							}else
								if(parentTr.localPosition.x < Anti0)
							{
								tslip_inx = t_state.slip_back_right;
							}else{
								tslip_inx = t_state.slip_end;
							}
						}
						if(parentTr.localPosition.x > limitup)
						{
							tslip_inx = t_state.slip_back_left;
						}
						else if(parentTr.localPosition.x < limitdown)
						{
							tslip_inx = t_state.slip_back_right;
						}
						break;
					case t_state.slip_back_left:
						tempv3 = parentTr.localPosition;
						// Moves back at a constant speed and snaps to exactly 0 once it passes it.
						tempv3.x -= Time.deltaTime*limitline_backing_speed;
						parentTr.localPosition = tempv3;

						if(tempv3.x < 0)
						{
							tempv3.x = 0;
							parentTr.localPosition = tempv3;
							tslip_inx = t_state.slip_end;
						}
						break;
					case t_state.slip_back_right:
						tempv3 = parentTr.localPosition;
						tempv3.x += Time.deltaTime*limitline_backing_speed;
						parentTr.localPosition = tempv3;
						// Snaps to Anti0, the far end of the range, once the return passes it.
						if(tempv3.x > Anti0)
						{
							tempv3.x = Anti0;
							parentTr.localPosition = tempv3;
							tslip_inx = t_state.slip_end;
						}
						break;
					case t_state.slip_end:
						// Clearing tslip lets new touches raycast and select again.
						tslip = false;
						break;
						
					case t_state.slip_vertical:						
						tempv3 = parentTr.localPosition;			
						tempv3.y += Time.deltaTime * sdistance;
						parentTr.localPosition = tempv3;

						sdistance -= Time.deltaTime * sdistance*5;
						if(Mathf.Abs(sdistance) < 1)
						{
							// The sign of the speed seeds the direction, because both spring-back
							// states subtract it: -1 raises y back toward 0, and +1 lowers it
							// toward Anti0.
							if(parentTr.localPosition.y < 0)
							{
								sdistance = -1;
								tslip_inx = t_state.slip_back_up;
							}else
								if(parentTr.localPosition.y > Anti0)
							{
								sdistance = 1;
								tslip_inx = t_state.slip_back_down;
							}else{
								tslip_inx = t_state.slip_end;
							}
						}
						if(parentTr.localPosition.y < limitdown)
						{
							tslip_inx = t_state.slip_back_up;
						}
						if(parentTr.localPosition.y > limitup)
						{
							tslip_inx = t_state.slip_back_down;
						}
						break;
					case t_state.slip_back_up:
						tempv3 = parentTr.localPosition;
						tempv3.y -= Time.deltaTime*sdistance;
						// The spring-back speeds up by five times its value per second, then snaps
						// to 0 once crossed.
						sdistance += Time.deltaTime * sdistance * 5;
						parentTr.localPosition = tempv3;

						if(tempv3.y > 0)
						{
							tempv3.y = 0;
							parentTr.localPosition = tempv3;
							tslip_inx = t_state.slip_end;
						}
						break;
					case t_state.slip_back_down:
						tempv3 = parentTr.localPosition;
						tempv3.y -= Time.deltaTime*sdistance;
						sdistance += Time.deltaTime * sdistance*5;
						parentTr.localPosition = tempv3;
						// Snaps to Anti0 once the return passes it, then ends.
						if(tempv3.y < Anti0)
						{
							tempv3.y = Anti0;
							parentTr.localPosition = tempv3;
							tslip_inx = t_state.slip_end;
						}
						break;
					}
				}
			}
		}
		#endregion
	}
}
