/*
 * Hands out unit ids from a counter and spawns units on request. cmd_gen takes the next id,
 * creates the unit through mainroyal, and sends a SYN UNIT_GEN frame with that id.
 */
using UnityEngine;
using System.Text;

public class connect_server : MonoBehaviour {

	public connect conn;
	public royalnew mainroyal;

	public short UID;

	object lockObj = new object();

	public void init_master_servesr()
	{
		// The first getuid call after this returns 7.
		UID = 6;
	}
	/// <summary>
	/// Increments under the lock, so concurrent calls get different ids.
	/// </summary>
	public short getuid()
	{
		lock(lockObj)
		{
			UID++;
			return UID;
		}
	}
	
	/// <summary>
	/// Reserves a block: with UID 10 and number 3, it returns 11 and leaves UID at 13, so ids 11 to
	/// 13 belong to the caller.
	/// </summary>
	public short getuid(byte number)
	{
		short tmp;
		lock(lockObj)
		{
			tmp = (short)(UID + 1);
			UID+=number;
		}
		return tmp;
	}

	//게임하다가 즉석으로 호출시
	public void cmd_gen(short ginx,float posx,float posz,byte masterunit)
	{
		short uid = getuid();
		Vector3 pos;
		pos.x = posx;
		pos.y = 0;
		pos.z = posz;
		// Master unit 0 converts received coordinates for the local spawn; 1 converts them only
		// for the outgoing frame.
		if(masterunit ==0)
		{
			pos.x = mainroyal.transpos_x -posx;
			pos.z = mainroyal.transpos_z - posz;
		}
		mainroyal.RPC_GenUnit((GEN_INX)ginx,pos,masterunit,uid);

		int packetLength = 5 + 2 + 8 + 2 + 1;
		byte [] rtbyte = new byte[packetLength];
		
		rtbyte[0] = (byte)packetLength;
		rtbyte[1] = (byte)(packetLength>>8);
		rtbyte[2] = (byte)byte_main_type.SYN;
		rtbyte[3] = (byte)byte_type.UNIT_GEN;

		//gen index
		rtbyte[4] = (byte)ginx;
		rtbyte[5] = (byte)(ginx>>8);

		if(masterunit ==1)
		{
			posx = mainroyal.transpos_x - posx;
			posz = mainroyal.transpos_z - posz;
		}
		byte [] _Sendbyte = System.BitConverter.GetBytes(posx);
		System .Buffer .BlockCopy (_Sendbyte,0,rtbyte,6,4);
		_Sendbyte = System.BitConverter.GetBytes(posz);
		System .Buffer .BlockCopy (_Sendbyte,0,rtbyte,10,4);

		_Sendbyte = System.BitConverter.GetBytes(uid);
		System .Buffer .BlockCopy (_Sendbyte,0,rtbyte,14,2);

		rtbyte[16] = masterunit;

		rtbyte[packetLength-1] = 255;
		// Written straight to conn's socket, bypassing sendqueue, so it can leave before packets
		// still waiting for Update.
		conn.m_Socket.Send(rtbyte,packetLength,System.Net.Sockets.SocketFlags.None);
	}
}
