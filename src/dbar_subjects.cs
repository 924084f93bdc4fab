using UnityEngine;

/*
	0						1						2						3
	X X X X X X X X / X X X X X X X X / X X X X X X X X / X X X X X X X X
	ul--------------------ul-----------------------------------defnum
*/
public struct dbar_subjects
{
	public int inx;
	public int Level;
	public int Number;

	/// <summary>
	/// Layout: inx in the top byte, Level in the next byte, Number in the low 16 bits. For example
	/// inx 2, Level 3, Number 5 give 0x02030005. Values wider than their field carry into the one
	/// above.
	/// </summary>
	public int GETDB()
	{
		int pack;
		int t;
		pack = 0;
		t = inx;
		t <<= 24;
		pack += t;
		t = Level;
		t <<= 16;
		pack += t;
		t = Number;
		pack += t;
		return pack;
	}
	
	public void SetDataFromDB(int pack)
	{
		uint z; 
		// Masking with a uint and shifting as unsigned keeps inx in 0..255 even when the top bit
		// is set.
		z = (uint)(0xff000000 & pack);
		z >>= 24;
		inx =(int)z;

		z = (uint)(0x00ff0000 & pack);
		z >>= 16;
		Level =(int)z;
		
		z = (uint)(0x0000ffff & pack);
		Number =(int)z;
		
	}
};
