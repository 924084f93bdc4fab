using UnityEngine;
public class element_ctl : MonoBehaviour {

	public bool usethis;

// index will use at entered unit or level up
	public Renderer unit_image;
	public TextMesh number;
	public TextMesh level;
	public int index;
	public Transform tr;



	public void SetElement(int _index, Vector2 imgoffset)
	{
		index = _index;
		unit_image.material.mainTextureOffset = imgoffset;
	}

}
