/*
 * Fills a board listing the troops stored for the current map, one element per troop entry, and
 * shows the count used against a capacity taken from the castle level. sub_Renovate_clancastle
 * reuses cached elements by index, creates new ones from a Resources prefab when the cache runs
 * out, and hides any cached elements beyond the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class cuntMakingboardctl : MonoBehaviour
{
    public TextMesh texts;

    public Transform unit_parent_info;
    public Transform elements_parent_pos;

    private List<element_ctl> all_board_elements_list=new List<element_ctl>();

    public Transform tr;
    private Vector3 tempv3;

    private List<dbar_subjects> lists;

    void Start()
    {
        tempv3 = Vector3.zero;
    }

    public int GetCapacity(int lev)
    {
        // Capacity is 5 per level plus 5, except level 7, which gives 35 instead of 40; level 3
        // gives 20.
        if (lev == 7)
        {
            return 35;
        }
        
       return ((lev*5)+5);
    }

    public element_ctl GetElement_cunit(int inx)
    {
        if(inx<all_board_elements_list.Count)
        {
            all_board_elements_list[inx].gameObject.SetActive(true);
            return all_board_elements_list[inx];
        }

        GameObject gj;
        element_ctl ec;

        gj = (GameObject)Instantiate(Resources.Load("cunit_unit_board", typeof(GameObject)));
        ec = gj.GetComponent<element_ctl>();
        // A new element is appended at the end, so it sits at index inx only when inx equals the
        // count, as it does when callers ask for indices in order from 0.
        all_board_elements_list.Add(ec);
        return ec;
    }

    public void settext(int tnumber, int total)
    {
        texts.text = "Clan Castle Troops : "+tnumber+"/"+total;
    }

    public void ready()
    {
        unit_parent_info.gameObject.SetActive(false);
    }

	public void simple_view(Vector3 pos)
	{
		tr.position=pos;
		unit_parent_info.gameObject.SetActive(true);
		
	}
	
	public void unitsclear()
	{
		elements_parent_pos.gameObject.SetActive(false);
	}
    
   
	public void sub_Renovate_clancastle(List<dbar_subjects> lists,int castle_lev)
	{
		int total_number=0;
		int gi;
		
		int i;
		element_ctl ec;

        if(lists.Count==0)
        {
            for (i=0;i<all_board_elements_list.Count;i++)
            {
                all_board_elements_list[i].gameObject.SetActive(false);
            }
            settext(0, GetCapacity(castle_lev));
            return;
        }


        if(!elements_parent_pos.gameObject.activeSelf)
        {
            elements_parent_pos.gameObject.SetActive(true);
        }

        for (i=0;i<lists.Count;i++)
        {
            gi=s_data.GD.GM.GetHouseNumber(lists[i].inx);
            // The used count weights each entry by GetHouseNumber of its inx: 3 units worth 2 plus
            // 1 unit worth 5 gives 11.
            total_number+=lists[i].Number*gi;
            ec = GetElement_cunit(i);

	     gi=lists[i].inx;
            ec.SetElement(gi,s_data.GD.GM.dbarmanager.GetIconoffset_units(gi));
            ec.tr.parent = elements_parent_pos;
            ec.tr.localPosition = Vector3.zero;
            ec.tr.localRotation = Quaternion.identity;
            // Elements are spaced 1.4 apart along the parent's local x.
            tempv3.x = i * 1.4f;
            ec.tr.localPosition = tempv3;


            ec.number.text = "X " + lists[i].Number;
            ec.level.text = string.Empty + lists[i].Level;
            ec.usethis = true;
        }

        // i carries on from the entries loop, so only cached elements beyond this list are hidden.
        for (; i < all_board_elements_list.Count; i++)
        {
            all_board_elements_list[i].gameObject.SetActive(false);
        }

        settext(total_number, GetCapacity(castle_lev));
	}
	

	public void Renovate_clancastle(int castlelev)
	{
		sub_Renovate_clancastle(s_data.GD.maps_clancastle_unit[s_data.GD.current_map_namenumber],castlelev);
	}
}
