/*
 * Packs a set of building flags and two wall-direction values into one int, and unpacks them
 * again. GetDB writes each flag as a single bit at bit 28, 24, 22, 20, 18, 16, 4, 2 or 0. It
 * writes each WALLDIRECT into a four-bit field at bits 12–15 and 8–11. SetDataFromDB reads the
 * same positions back, and copyfrom duplicates every field from another instance.
 */
using UnityEngine;

public class addtion_Info {
	public bool xbow1_ground;
	public bool xbow2_ground;
	public bool xbow3_ground;
	public bool xbow4_ground;
	public WALLDIRECT sw1;
	public WALLDIRECT sw2;
	public bool st1_ground;
	public bool st2_ground;
	public bool st3_ground;
	public bool inferno1_single;
	public bool inferno2_single;
	
	public addtion_Info()
	{
		
	}
	
	public void copyfrom(addtion_Info src)
	{
		xbow1_ground = src.xbow1_ground;
		xbow2_ground = src.xbow2_ground;
		xbow3_ground = src.xbow3_ground;
		xbow4_ground = src.xbow4_ground;
		
		sw1 = src.sw1;
		sw2 = src.sw2;
		
		st1_ground = src.st1_ground;
		st2_ground = src.st2_ground;
		st3_ground = src.st3_ground;
		
		inferno1_single = src.inferno1_single;
		inferno2_single = src.inferno2_single;
	}
	
	/// <summary>
	/// Each contribution is shifted to its position and added. The positions never overlap, so the
	/// addition acts like a bitwise OR as long as each WALLDIRECT value fits in four bits.
	/// </summary>
	public int GetDB()
	{
		int n = 0;
		int p = 0;
		
		if(inferno1_single)	p = 1;
		else	p = 0;
		
		p <<= 28;
		n += p;
		
		if(inferno2_single)	p = 1;
		else	p = 0;
		
		p <<= 24;
		n += p;
		
		if(xbow1_ground)	p = 1;
		else	p= 0;
		p <<= 22;
		n += p;
		
		if(xbow2_ground)	p = 1;
		else	p= 0;
		p <<= 20;
		n += p;
		
		if(xbow3_ground)	p = 1;
		else	p= 0;
		p <<= 18;
		n += p;
		
		if(xbow4_ground)	p = 1;
		else	p= 0;
		p <<= 16;
		n += p;
		
		p = (int)sw1;
		p <<= 12;
		n += p;
		
		p = (int)sw2;
		p <<= 8;
		n += p;
		
		if(st1_ground)	p = 1;
		else	p= 0;
		p <<= 4;
		n += p;
		
		if(st2_ground)	p = 1;
		else	p= 0;
		p <<= 2;
		n += p;
		
		if(st3_ground)	p = 1;
		else	p= 0;
		n += p;
		
		return n;
	}
	
	/// <summary>
	/// Each field is isolated with a mask and a shift. The xbow flags share nibbles, so bit 2 of a
	/// nibble gives the first flag and bit 0 gives the second.
	/// </summary>
	public void SetDataFromDB(int pack)
	{
		uint z = (uint)(0xF0000000 & pack);
		z >>= 28;
		if(z>0)inferno1_single = true;
		else inferno1_single=false;
		
		z = (uint)(0x0F000000 & pack);
		z >>= 24;
		if(z>0)inferno2_single = true;
		else inferno2_single=false;
		
		z = (uint)(0x00F00000 & pack);
		z >>= 20;
		// Example: pack 272629761 has bits 28, 22 and 0 set. This nibble is 4, so 4>>2 sets xbow1,
		// and 4&1 is 0, so xbow2 stays false.
		if((z>>2)>0)xbow1_ground = true;
		else xbow1_ground=false;
		
		z &= 0x000001;
		if(z>0)xbow2_ground = true;
		else xbow2_ground=false;
		
		z = (uint)(0x000F0000 & pack);
		z >>= 16;
		if((z>>2)>0)xbow3_ground = true;
		else xbow3_ground=false;
		
		z &= 0x000001;
		if(z>0)xbow4_ground = true;
		else xbow4_ground=false;
		
		z = (uint)(0x0000F000 & pack);
		z >>= 12;
		sw1 = (WALLDIRECT)((int)z);
		
		z = (uint)(0x00000F00 & pack);
		z >>= 8;
		sw2 = (WALLDIRECT)((int)z);

		z = (uint)(0x000000F0 & pack);
		z >>= 4;
		if(z>0)st1_ground = true;
		else st1_ground=false;
		
		z = (uint)(0x0000000F & pack);
		z >>= 2;
		if(z>0)st2_ground = true;
		else st2_ground=false;
		
		z = (uint)(0x00000001 & pack);
		if(z>0)st3_ground = true;
		else st3_ground=false;
		
	}
}
