/*
 * Pools unit and spell objects per type so callers reuse instances instead of allocating new ones,
 * and looks up per-type level caps. GetUnit and GetSpell switch on a GEN_INX value to pick one
 * list. They ask sub_getunit or sub_getspell for a free entry, and construct and append a new one
 * only when none is free. Units count as free once they have flagged ready_for_regen and their
 * regentime has passed; spells count as free while usethis is false. getMaxLevel and
 * possible_level_update share the unit_max_level table and its index mapping.
 */
using UnityEngine;

public class UnitManager
{

	public int[] unit_info_houseNumber = {1,1,5,1, 2,5,4,14, 20,25, 10,5,2, 5,8,30, 12, 30, 6};

	/// <summary>
	/// Level caps, 32 entries (indices 0 to 31), read only through the mapping in getMaxLevel and
	/// possible_level_update: index (int)ginx for values up to BOWLER, (int)ginx-4 above it. A
	/// mapped index outside 0 to 31 throws IndexOutOfRangeException.
	/// </summary>
	public int[] unit_max_level = {7,7,8,7,
								   7,7,8,5,
								   6,6,5, 5,7,7,
								   5,6, 3,4,3,7,
								   7,5,3,6,5, 5,4,4,
								   4, 45,45, 20};


	/// <summary>
	/// One pool per unit type; each list keeps every instance created for that type, busy or free,
	/// and nothing here removes entries.
	/// </summary>
	System.Collections.Generic.List<unit> list_bowler     ;
	System.Collections.Generic.List<unit> list_babarian   ;
	System.Collections.Generic.List<unit> list_archer     ;
	System.Collections.Generic.List<unit> list_giant      ;
	System.Collections.Generic.List<unit> list_goblin     ;
	System.Collections.Generic.List<unit> list_wallbreaker;
	System.Collections.Generic.List<unit> list_ballon     ;
	System.Collections.Generic.List<unit> list_wizard     ;
	System.Collections.Generic.List<unit> list_healer     ;
	System.Collections.Generic.List<unit> list_dragon     ;
	System.Collections.Generic.List<unit> list_pekka      ;
	System.Collections.Generic.List<unit> list_minion     ;
	System.Collections.Generic.List<unit> list_hogrider   ;
	System.Collections.Generic.List<unit> list_valkyrie   ;
	System.Collections.Generic.List<unit> list_golem      ;
	System.Collections.Generic.List<unit> list_golemite   ;
	System.Collections.Generic.List<unit> list_witch      ;
	System.Collections.Generic.List<unit> list_lavahound  ;    
	System.Collections.Generic.List<unit> list_lavapup    ;      
	System.Collections.Generic.List<unit> list_babarianking;
	System.Collections.Generic.List<unit> list_grandwarden ;
	System.Collections.Generic.List<unit> list_miner ;
	System.Collections.Generic.List<unit> list_babydragon ;

	System.Collections.Generic.List<unit> list_archerqueen ;
	System.Collections.Generic.List<unit> list_skeleton ;
	System.Collections.Generic.List<unit> list_skeleton_sky ;

	/// <summary>
	/// Spell pools, one per spell type, kept the same way as the unit pools but with usethis as the
	/// free flag.
	/// </summary>
	System.Collections.Generic.List<spell> list_rage           ;
	System.Collections.Generic.List<spell> list_lightning      ;
	System.Collections.Generic.List<spell> list_healing        ;
	System.Collections.Generic.List<spell> list_jump           ;
	System.Collections.Generic.List<spell> list_freeze         ;
	System.Collections.Generic.List<spell> list_haste          ;
	System.Collections.Generic.List<spell> list_poison         ;
	System.Collections.Generic.List<spell> list_earthquake     ;
	System.Collections.Generic.List<spell> list_copy           ;
	System.Collections.Generic.List<spell> list_summon         ;
	
	/// <summary>
	/// Every pool starts empty, so the first request for any type constructs a fresh instance.
	/// </summary>
	public UnitManager()
	{
		list_bowler      = new System.Collections.Generic.List<unit>();
		list_skeleton_sky      = new System.Collections.Generic.List<unit>();
		list_skeleton      = new System.Collections.Generic.List<unit>();
		list_babarian    = new System.Collections.Generic.List<unit>();
		list_archer      = new System.Collections.Generic.List<unit>();
		list_giant       = new System.Collections.Generic.List<unit>();
		list_goblin      = new System.Collections.Generic.List<unit>();
		list_wallbreaker = new System.Collections.Generic.List<unit>();
		list_ballon      = new System.Collections.Generic.List<unit>();
		list_wizard      = new System.Collections.Generic.List<unit>();
		list_healer      = new System.Collections.Generic.List<unit>();
		list_dragon      = new System.Collections.Generic.List<unit>();
		list_pekka       = new System.Collections.Generic.List<unit>();
		list_minion      = new System.Collections.Generic.List<unit>();
		list_hogrider    = new System.Collections.Generic.List<unit>();
		list_valkyrie    = new System.Collections.Generic.List<unit>();
		list_golem       = new System.Collections.Generic.List<unit>();
		list_golemite    = new System.Collections.Generic.List<unit>();
		list_witch       = new System.Collections.Generic.List<unit>();
		list_lavahound   = new System.Collections.Generic.List<unit>();    
		list_lavapup     = new System.Collections.Generic.List<unit>();      
		list_babarianking= new System.Collections.Generic.List<unit>();
		list_archerqueen = new System.Collections.Generic.List<unit>();
		list_grandwarden = new System.Collections.Generic.List<unit>();
		list_miner       = new System.Collections.Generic.List<unit>();
		list_babydragon  = new System.Collections.Generic.List<unit>();

		list_rage       = new System.Collections.Generic.List<spell>();
		list_lightning  = new System.Collections.Generic.List<spell>();
		list_healing    = new System.Collections.Generic.List<spell>();
		list_jump       = new System.Collections.Generic.List<spell>();
		list_freeze     = new System.Collections.Generic.List<spell>();
		list_haste      = new System.Collections.Generic.List<spell>();
		list_poison     = new System.Collections.Generic.List<spell>();
		list_earthquake = new System.Collections.Generic.List<spell>();
		list_copy       = new System.Collections.Generic.List<spell>();
		list_summon     = new System.Collections.Generic.List<spell>();
	}
	
	/// <summary>
	/// Returns a unit of the requested type, reused from its pool when one is free or newly
	/// constructed and appended otherwise. ginx must match one of the unit cases below; any other
	/// value leaves t null and the assignment after the switch throws NullReferenceException.
	/// </summary>
	public unit GetUnit(GEN_INX ginx)
	{
		unit t=null;
		
		switch(ginx)
		{
		case GEN_INX.BABYDRAGON:
			t = sub_getunit( list_babydragon);
			if (t==null) { t = new babydragon(); list_babydragon.Add(t);}
			break;
		case GEN_INX.MINER:
			t = sub_getunit( list_miner);
			if (t==null) { t = new miner(); list_miner.Add(t);}
			break;
		case GEN_INX.BOWLER:
			t = sub_getunit( list_bowler);
			if (t==null) { t = new bowler(); list_bowler.Add(t);}
			break;
		case GEN_INX.BABARIAN:
			t = sub_getunit (list_babarian );
			if (t==null) { t = new babarian(); list_babarian.Add(t);}
			break;
		case GEN_INX.ARCHER:
			t = sub_getunit ( list_archer);
			if (t==null) { t = new archer(); list_archer.Add(t);}
			break;
		case GEN_INX.GIANT:
			t = sub_getunit ( list_giant );
			if (t==null) { t = new giant(); list_giant.Add(t);}
			break;
		case GEN_INX.GOBLIN:
			t = sub_getunit ( list_goblin);
			if (t==null) { t = new goblin(); list_goblin.Add(t);}
			break;
		case GEN_INX.WALLBREAKER:
			t = sub_getunit ( list_wallbreaker);
			if (t==null) { t = new wallbreaker(); list_wallbreaker.Add(t);}
			break;
		case GEN_INX.BALLON:
			t = sub_getunit ( list_ballon);
			if (t==null) { t = new balloon(); list_ballon.Add(t);}
			break;
		case GEN_INX.WIZARD:
			t = sub_getunit ( list_wizard);
			if (t==null) { t = new wizard(); list_wizard.Add(t);}
			break;
		case GEN_INX.HEALER:
			t = sub_getunit ( list_healer);
			if (t==null) { t = new healer(); list_healer.Add(t);}
			break;
		case GEN_INX.DRAGON:
			t = sub_getunit ( list_dragon);
			if (t==null) { t = new dragon(); list_dragon.Add(t);}
			break;
		case GEN_INX.PEKKA:
			t = sub_getunit ( list_pekka);
			if (t==null) { t = new pekka(); list_pekka.Add(t);}
			break;
		case GEN_INX.MINION:
			t = sub_getunit ( list_minion);
			if (t==null) { t = new minion(); list_minion.Add(t);}
			break;
		case GEN_INX.HOGRIDER:
			t = sub_getunit ( list_hogrider);
			if (t==null) { t = new hogrider(); list_hogrider.Add(t);}
			break;
		case GEN_INX.VALKYRIE:
			t = sub_getunit ( list_valkyrie);
			if (t==null) { t = new valkyrie(); list_valkyrie.Add(t);}
			break;
		case GEN_INX.GOLEM:
			t = sub_getunit ( list_golem);
			// golem, lavahound, babarianking and archerqueen are the only types here constructed
			// with a reference to this manager.
			if (t==null) { t = new golem(this); list_golem.Add(t);}
			break;
		case GEN_INX.WITCH:
			t = sub_getunit ( list_witch);
			if (t==null) { t = new witch(); list_witch.Add(t);}
			break;
		case GEN_INX.LAVAHOUND:
			t = sub_getunit ( list_lavahound);
			if (t==null) { t = new lavahound(this); list_lavahound.Add(t);}
			break;
		case GEN_INX.LAVAPUP:
			t = sub_getunit ( list_lavapup);
			if (t==null) { t = new lavapup(); list_lavapup.Add(t);}
			break;
		case GEN_INX.GOLEMITE:
			t = sub_getunit ( list_golemite);
			if (t==null) { t = new golemite(); list_golemite.Add(t);}
			break;
		case GEN_INX.BABARIANKING:
			t = sub_getunit ( list_babarianking);
			if (t==null) { t = new babarianking(this); list_babarianking.Add(t);}
			break;
		case GEN_INX.GRANDWARDEN:
			t = sub_getunit ( list_grandwarden);
			if (t==null) { t = new grandwarden(); list_grandwarden.Add(t);}
			break;
		case GEN_INX.ARCHERQUEEN:
			t = sub_getunit ( list_archerqueen);
			if (t==null) { t = new archerqueen(this); list_archerqueen.Add(t);}
			break;
		case GEN_INX.SKELETON:
			t = sub_getunit ( list_skeleton);
			if (t==null) { t = new skeleton(); list_skeleton.Add(t);}
			break;
		case GEN_INX.SKELETON_SKY:
			t = sub_getunit ( list_skeleton_sky);
			if (t==null) { t = new skeleton_sky(); list_skeleton_sky.Add(t);}
			break;
		}

		// Reused and new units both pass through this reset. GM is refreshed from s_data.GD.GM,
		// the unit is marked alive and its action state returns to NOTHING, so these three fields
		// carry nothing over from an earlier use.
		t.GM    = s_data.GD.GM;
		t.alive = true;
		t.us    = UNIT_ACT_STATE.NOTHING;
		// SetID runs only in ATTACK display mode; in any other mode the unit is returned without
		// it.
		if (t.GM.displayMode==DISPLAYMODE.ATTACK)
		{
			t.SetID();
		}

		return t;
	}


	/// <summary>
	/// Same reuse-or-create pattern as GetUnit, with two differences: no fields are reset on the
	/// returned spell, and a ginx with no matching case returns null instead of throwing. The
	/// returned spell is not marked as in use here, so a second call before usethis is set
	/// elsewhere hands back the same pooled instance.
	/// </summary>
	public spell GetSpell(GEN_INX ginx)
	{
		spell t=null;
		
		switch(ginx)
		{
		case GEN_INX.HEALING_S:
			t = sub_getspell (list_healing);
			if (t==null) { t = new spell_healing();  list_healing.Add(t);}
			break;
		case GEN_INX.RAGE_S:
			t = sub_getspell (list_rage);
			if (t==null) { t = new spell_rage();  list_rage.Add(t);}
			break;
		case GEN_INX.LIGHTENING_S:
			t = sub_getspell ( list_lightning);
			if (t==null) { t = new spell_lightning();  list_lightning.Add(t);}
			break;
		case GEN_INX.JUMP_S:
			t = sub_getspell ( list_jump);
			if (t==null) { t = new spell_jump();  list_jump.Add(t);}
			break;
		case GEN_INX.HASTE_S:
			t = sub_getspell ( list_haste);
			if (t==null) { t = new spell_haste();  list_haste.Add(t);}
			break;
		case GEN_INX.POISON_S:
			t = sub_getspell ( list_poison);
			if (t==null) { t = new spell_poison();  list_poison.Add(t);}
			break;
		case GEN_INX.EARTHQUAKE_S:
			t = sub_getspell ( list_earthquake);
			if (t==null) { t = new spell_earthquake();  list_earthquake.Add(t);}
			break;
		case GEN_INX.FREEZE_S:
			t = sub_getspell ( list_freeze);
			if (t==null) { t = new spell_freeze();  list_freeze.Add(t);}
			break;
		case GEN_INX.COPY_S:
			t = sub_getspell ( list_copy);
			if (t==null) { t = new spell_copy();  list_copy.Add(t);}
			break;
			
		case GEN_INX.SUMMON_S:
			t = sub_getspell ( list_summon);
			if (t==null) { t = new spell_summon();  list_summon.Add(t);}
			break;
		}
		
		
		return t;
	}
	
	/// <summary>
	/// Returns the first spell in list order with usethis false, or null when the list is empty or
	/// every entry is in use.
	/// </summary>
	spell sub_getspell	(System.Collections.Generic.List<spell> t) 
	{
		for(int i=0;i<t.Count;++i)
		{
			if (!t[i].usethis)
			{
				return t[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first unit in list order that has flagged ready_for_regen and whose regentime is
	/// strictly earlier than Time.time; a flagged unit whose regentime is still ahead is skipped.
	/// Returns null for an empty list or when none qualifies.
	/// </summary>
	unit sub_getunit(System.Collections.Generic.List<unit> t)
	{
		for(int i=0;i<t.Count;++i)
		{
			if (t[i].ready_for_regen && t[i].regentime<Time.time)
			{
				// Reactivating the GameObject and clearing ready_for_regen before returning keeps
				// a later call from handing out the same unit again.
				t[i].tr.gameObject.SetActive(true);
				t[i].ready_for_regen=false;

				return t[i];
			}

		}
		return null;
	}


	/// <summary>
	/// An enum value whose int is 20 and lies above BOWLER reads unit_max_level[16]. BOWLER and
	/// every value below it use their own int as the index.
	/// </summary>
	public int getMaxLevel(GEN_INX ginx)
	{
		if (ginx<=GEN_INX.BOWLER)
		{
			return unit_max_level[(int)ginx];
		}
		else
		{
			return unit_max_level[(int)ginx-4];
		}		
	}



	/// <summary>
	/// Valid levels run from 1 up to and including the type's cap: with a cap of 7, lev 0 gives
	/// false, lev 7 true and lev 8 false. The lev&lt;1 check runs first, so a negative level is
	/// rejected before the table is read.
	/// </summary>
	public bool possible_level_update(GEN_INX ginx, int lev)
	{
		if (lev<1) return false;
		if (ginx<=GEN_INX.BOWLER)
		{
			if (lev<=unit_max_level[(int)ginx]) return true;
			else return false;
		}
		else
		{
			if (lev<=unit_max_level[(int)ginx-4]) return true;
			else return false;
		}		
	}
}
