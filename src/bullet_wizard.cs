/*
 * Moves one projectile from a launch point to a target and then applies splash damage or healing
 * there. One of the init methods sets power, speed, splash radius, side and which army list is
 * affected. Fireball, Fireball_minidragon, healing or Fireball_replay then launches the shot by
 * setting usethis and an action_ani state. Update aims and shows the shot, steps its sprite
 * frames, and moves it forward. Once elapsed time times speed reaches the start-to-target
 * distance, it calls attack() and hides the shot. Replay shots follow the same path to a fixed
 * point but never call attack().
 */
using UnityEngine;
using System.Collections.Generic;

public class bullet_wizard : MonoBehaviour
{
	private Transform tr;
    /// <summary>
    /// Set while a shot is live; Update does nothing while it is false, and disappear clears it.
    /// </summary>
    public   bool usethis;
    /// <summary>
    /// State of the Update switch: 0 and 10 launch, 11 to 13 step the sprite frames, 100 hides;
    /// other values leave the flight running with no extra work.
    /// </summary>
    private int action_ani;
    private Vector3 start_pos;
    private Vector3 target_pos;
    private float cktime;
    public Renderer renderer;
    private bool fly;
	private OBJs target;
	private float power;
	private float movespped;
	private float splash_round;
	/// <summary>
	/// Units that attack() hits or heals: the opposing army after init, the projectile's own army
	/// after init_set_heal.
	/// </summary>
	private List<unit> enemies;
	private UNIT_MODE umode;
    private Vector2 offsetv2;
	private gm GM;
    private bool replaying;
    private bool heal;
	public bool royalmode;
    private bool royal_p1;
    private Vector3 bpos;
	private bool bombtower=false;
	private float td;
	/// <summary>
	/// Applies the hit on arrival; outside attack display mode it returns at once, so shots landing
	/// in other modes do nothing.
	/// </summary>
	public void attack()
	{
		if(GM.displayMode!=DISPLAYMODE.ATTACK){return;}

		if(bombtower)
		{
			s_data.GD.bombtoweref.effect_start(tr.position);
			audiomanager.audioMNG.Set_sound(SOUNDINX.EF_bomb);
		}

		if(royalmode)
		{
			// Royal hits use the target's nearest damage point from the projectile's x and z, at
			// the projectile's own height, and pass bombtower on to the royal splash.
			bpos=target.GetNearDPosition(tr.position.x,tr.position.z);
			bpos.y=tr.position.y;
            if(bombtower)
            {
                royalnew.royalgm.royal_splashdamage(power,bpos,splash_round,royal_p1,true);
            }
            else
            {
                royalnew.royalgm.royal_splashdamage(power,bpos,splash_round,royal_p1,false);
            }
		}
		else
		{
			if(heal)
			{
			    // Healing reaches every ground unit of the listed army within splash_round of the
			    // projectile, then returns so none of the damage code runs.
			    for(int i=0; i<enemies.Count;i++)
                {
                    if(!enemies[i].skyunit)
                    {
                        if(enemies[i].GetDistance(tr.position)<=splash_round)
                        {
                           enemies[i].Healing(power);
                        }
                    }
                }
                return;
			}


			bpos=Vector3.zero;

			if(umode==UNIT_MODE.OFFENSE)
			{
                // Moving targets get the shared splash at their position, filtered by the target's
                // sky flag. Buildings take direct damage plus splash around their nearest point,
                // and that splash hits only live ground units.
                if(target.movingObject)
                {
                    s_data.GD.splashdamage(power, target.tr.position, splash_round,umode, target.skyunit);
                }
                else
                {
				    bpos=target.GetNearDPosition(tr.position.x,tr.position.z);
				    target.damage(power);
                
				    for(int i=0; i<enemies.Count;i++)
				    {
					    if(!enemies[i].alive){continue;}
                        if(enemies[i].skyunit){continue;}
					    if(enemies[i].GetDistance(bpos)<=splash_round)
					    {
						    enemies[i].damage(power);
					    }
				    }
                }
			}
			else
			{
				bpos=target.tr.position;

				// Defence-side shots splash from the target's position and only hit units on the
				// same layer, sky or ground, as the target.
				for(int i=0; i<enemies.Count;i++)
				{
                    if(target.skyunit)
                    {
                        if(!enemies[i].skyunit){continue;}
                    }
                    else
                    {
                        if(enemies[i].skyunit){continue;}
                    }
					if(enemies[i].GetDistance(bpos)<=splash_round)
					{
						enemies[i].damage(power);
					}
				}
			}


		}
	}
    private void Start()
    {
		bombtower=false;
        tr = transform;
        fly = false;
        disappear();
		GM=s_data.GD.GM;
    }

	public void init_set_heal(float _power, float move_speed, float splashround, UNIT_MODE um)
    {
        heal=true;
        umode = um;
        power=_power;
        movespped = move_speed;
        splash_round = splashround;


        if (umode == UNIT_MODE.OFFENSE)
        {
            enemies = s_data.GD.offense_army;
        }
        else
        {
            enemies = s_data.GD.defense_army;
        }

    }
	/// <summary>
	/// Points the shot at the opposing army and clears royalmode; the other init variants call this
	/// first and then set their own flags, because this call would overwrite royalmode.
	/// </summary>
	public void init(float _power, float move_speed, float splashround, UNIT_MODE um)
	{
		umode = um;
        power=_power;
		movespped = move_speed;
		splash_round = splashround;

        

		if (umode == UNIT_MODE.OFFENSE)
		{
			enemies = s_data.GD.defense_army;
		}
		else
		{
			enemies = s_data.GD.offense_army;
		}

		royalmode=false;
	}

	public void initbombtower(float _power, float move_speed, float splashround, UNIT_MODE um)
	{
		init(_power,move_speed,splashround,um);
		bombtower=true;
	}	

	public void init(float _power, float move_speed, float splashround, UNIT_MODE um, bool _royal_p1)
    {
		init(_power,move_speed,splashround,um);

       royal_p1=_royal_p1;
       royalmode=true;
    }

	public void SetPower(float pw)
	{
		power=pw;
	}

    public void set_mv_speed(float sp)
    {
        movespped = sp;
    }

    private void disappear()
    {
        usethis = false;
        fly = false;
        renderer.enabled = false;
    }

    /// <summary>
    /// Replay shots fly to a fixed point with no target object, and Update never calls attack() for
    /// them, so they only show the flight.
    /// </summary>
    public void Fireball_replay(Vector3 spos, Vector3 dpos)
    {
        usethis = true;
        fly = false;
        target_pos = dpos;
        action_ani = 10;
        spos.y = 0.3f;
        start_pos = spos;
        offsetv2.x = 0;
        offsetv2.y = 0.75f;
        renderer.material.mainTextureOffset = offsetv2;

        replaying = true;
    }

    public void Fireball_minidragon(Vector3 spos, OBJs _tg)
    {
        Fireball(spos, _tg);
        offsetv2.y = 0.5f;
        renderer.material.mainTextureOffset = offsetv2;
    }

	public void Fireball(Vector3 spos,OBJs _tg)
	{
		usethis = true;
        replaying = false;
        fly = false;
        target = _tg;
		action_ani=10;
		spos.y=0.3f;
		start_pos=spos;
		offsetv2.x=0;
		if(bombtower)
		{
			offsetv2.y=0.25f;
		}
		else
		{
			offsetv2.y=0.75f;
		}

		renderer.material.mainTextureOffset=offsetv2;
	}

    public void healing(Vector3 spos, OBJs _tg)
    {
        Fireball(spos, _tg);
        // State 0 launches without the frame steps of state 10, so a heal shot keeps the first
        // frame of its row.
        action_ani = 0;
    }

    void Update()
    {
        if(!usethis){return;}

        if(fly)
        {
            cktime += Time.deltaTime;
            if(replaying)
            {
                // Arrival compares time times speed with the distance from start to the target's
                // current position, while the heading stays as aimed at launch. For example, a
                // distance of 6 at speed 12 counts as arrived 0.5 s after launch.
                td=Vector3.Distance(start_pos, target_pos);
            }
            else
            {
                td = Vector3.Distance(start_pos, target.tr.position);
            }


            if (td <= cktime* movespped)
            {
                // Setting 100 here lets the switch below hide the shot in the same frame that
                // attack() runs, so the hit is applied once.
                action_ani = 100;
                if(!replaying)
                {
                    attack();
                }
            }
            else
            {
                tr.Translate(tr.forward * movespped * Time.deltaTime, Space.World);
            }
        }


        switch (action_ani)
        {
            case 0:
                tr.position = start_pos;
                if (replaying)
                {
                    tr.LookAt(target_pos);
                }
                else
                {
                    
                    tr.LookAt(target.tr);
                }
                cktime = 0;
                fly = true;
                action_ani = 1;
                renderer.enabled = true;
            break;
            case 100:
                disappear();
            break;
            // Launch places the shot at its start, shows it, aims it and restarts the clock;
            // states 11 to 13 then move to frames 0.25, 0.5 and 0.75 after 0.1, 0.2 and 0.3 s of
            // flight.
            case 10:
                tr.position = start_pos;
                renderer.enabled = true;
                if (replaying)
                {
                    tr.LookAt(target_pos);
                }
                else
                {
                    tr.LookAt(target.tr);
                }
                action_ani = 11;
                cktime = 0;
                offsetv2.x = 0;
                fly = true;
            break;
            case 11:
                if(cktime>0.1f)
                {
                    offsetv2.x = 0.25f;
                    action_ani = 12;
                    renderer.material.mainTextureOffset = offsetv2;
                }
            break;
            case 12:
                if (cktime > 0.2f)
                {
                    offsetv2.x = 0.5f;
                    action_ani = 13;
                    renderer.material.mainTextureOffset = offsetv2;
                }
            break;
            case 13:
                if (cktime > 0.3f)
                {
                    offsetv2.x = 0.75f;
                    action_ani = 14;
                    renderer.material.mainTextureOffset = offsetv2;
                }
                
            break;
        }
    }

}
