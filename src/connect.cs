/*
 * Runs the game's TCP client. A worker thread connects to s_data.host1ip on kPort. A second thread
 * reads the stream and cuts it into length-prefixed packets in queue. Update on the main thread
 * drives an integer state machine in action_ani that logs in, drains and parses received packets,
 * and batches queued outgoing packets into one socket send per frame. The pk_ builders lay each
 * frame out as a two-byte little-endian total length, a main type byte, a sub type byte, a payload
 * and a final 255 byte, and hand it to wsend instead of the socket. The worker threads mostly
 * change action_ani and close the socket on failure; Update then shows the icon, panels and
 * messages for the new state.
 */
using UnityEngine;
using System.Collections;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Collections.Generic;

public class connect : MonoBehaviour {

	/// <summary>
	/// TCP port that every connection attempt in sub_connect dials.
	/// </summary>
	public const int kPort = 19090;

	public GameObject reconnectPanel;
	public GameObject reconnectquit;

	public royalnew mainroyal;

	/// <summary>
	/// After a failed connect or a read error, connect_part replaces the closed socket so that
	/// reconnect can dial again.
	/// </summary>
	public Socket m_Socket;
	TcpListener tl;
	TcpClient tc;

	/// <summary>
	/// The read_part thread fills queue with whole packets and Update drains it in state 3;
	/// sendqueue carries outgoing packets the other way.
	/// </summary>
	PacketQueue queue;
	PacketQueue sendqueue;

	string iPAdress;



	public bool room_master;
	public connect_server master_server;

    private string anounce;
	object lockObj = new object();
	int ReceivedataLength;
	
	private int r_size;
	private int s_size;
	byte[] Sendbyte;
	/// <summary>
	/// rDate receives one dequeued packet at a time; sendbuff collects several outgoing packets so
	/// Update can send them in one call.
	/// </summary>
	byte[] rDate = new byte[1024];
	byte[] sendbuff = new byte[2048];

    string ReceiveStsBuffring;

    Vector2 scrollPositions;

    List<string> chat;
    Rect mrect;
    public int show_gui_state;

    System.Text.StringBuilder sb;

    GameObject instance;
    public Renderer connectImage;

    string ReceiveString;
    string username;



	/// <summary>
	/// Connection state shared between threads: 0 start, 10 waiting for the connect thread, 1 and 2
	/// a one-second pause before login, 3 running, 5 show the ready panel, 11 connect failed, 13
	/// read error or busy server, 50 to 52 server notices, 12 idle after an error until reconnect.
	/// </summary>
	int action_ani;
	float dtime;
	float ddtime;
	float connect_ani;
	
	public bool imagestart ;

    /// <summary>
    /// Turning the icon on resets the texture offset's y to 0.25 and lets Update step x through the
    /// sheet; turning it off stops the stepping.
    /// </summary>
    public void waitingIcon(bool On)
    {
        if (On)
        {
            scrollPositions.y = 0.25f;
            connectImage.material.mainTextureOffset = scrollPositions;
            imagestart = true;
            connectImage.gameObject.SetActive(true);
        }
        else
        {
            imagestart = false;
            connectImage.gameObject.SetActive(false);
        }
    }

	float reconnecttime;
	
	float wtimes;

	/// <summary>
	/// Creates both queues before client_start starts the threads that use them, hides the
	/// reconnect controls, then begins connecting in the background.
	/// </summary>
	void Start()
	{
        anounce = "Server Maintenance";
        username = "User";
		queue = new PacketQueue();
		sendqueue = new PacketQueue ();

				iPAdress = s_data.host1ip;
				action_ani = 0;
		imagestart = false;
		reconnectquitOnOff (false, 2);


		client_start ();
	}
	
	/// <summary>
	/// State 1 clears messages and retries from state 0 on a new thread, using the socket
	/// connect_part made after the failure. State 2 quits the game. Every state, including any
	/// other value, hides the reconnect controls.
	/// </summary>
	public void reconnect(int state)
	{
        if (state == 1)
        {
            mdebug.msg.clear();
            action_ani = 0;
            System.Threading.Thread m_Thread = new System.Threading.Thread(sub_connect);
            m_Thread.Start();
        }
        else if (state == 2)
        {
            mainroyal.quitgame();
        }
		
		reconnectquitOnOff (false, 2);
	}
    /// <summary>
    /// Sends a BEGIN packet with main type 0, switches mainroyal to mode 4, and hides the waiting
    /// icon if it is showing.
    /// </summary>
    public void rtm()
    {
        sub_pk_simple(0, (byte)byte_main_type.BEGIN);
        mainroyal.changemode(4);
        if (imagestart)
        {
            waitingIcon(false);
        }
    }

	public bool DELAY;
	int count;
	public float sync;

	/// <summary>
	/// State 0 toggles only the quit control; state 2 also hides the reconnect panel. Any other
	/// value changes nothing.
	/// </summary>
	private void reconnectquitOnOff(bool On, int state)
	{
		switch (state) {
		case 0:
			reconnectquit.SetActive(On);
			break;
		case 2:
			reconnectquit.SetActive(On);
			reconnectPanel.SetActive(false);
			break;
		}
	}
	
	void Update()
	{
        if (imagestart)
        {
            // Unscaled time keeps the icon animating even when Time.timeScale is 0. Every 0.4
            // seconds x steps through 0, 0.25, 0.5 and 0.75, then wraps to 0.
            ddtime += Time.unscaledDeltaTime;
            if (ddtime > 0.4f)
            {
                ddtime = 0;
                scrollPositions.x += 0.25f;
                if (scrollPositions.x >= 1)
                {
                    scrollPositions.x = 0;
                }
                connectImage.material.mainTextureOffset = scrollPositions;
            }
        }
		
		switch(action_ani)
		  {
		 case 0:
			waitingIcon(true);
			// CompareExchange only moves 0 to 10, so a newer state such as 1 or 11 that the
			// connect thread set in the meantime is kept.
			System.Threading.Interlocked.CompareExchange(ref action_ani, 10, 0);
			dtime = 0;
			break;
		 case 10:
			break;
		 case 1:
			// Login waits one second after read_part reports the connection: state 1 stamps the
			// deadline, and state 2 sends pk_login once it passes and moves to 3.
			dtime = Time.time+1f;
			action_ani++;
			break;
		 case 2:
			if(dtime<Time.time)
			{
				action_ani=3;
				pk_login();
			}
			break;
		 case 3:                            //정상 실행시
			// Parses every packet the read thread has queued; the loop ends when Dequeue returns a
			// negative size.
			while((r_size=queue.Dequeue(ref rDate))>=0)
			{
				parsing_pk(rDate,r_size);
			}
			s_size = 0;
			// Concatenates queued packets into sendbuff and stops after a packet once the running
			// total plus that packet's size exceeds 1350. With three 500-byte packets, two are
			// copied (1000 + 500 passes 1350), so 1000 bytes go out this frame and the third
			// waits.
			while((r_size=sendqueue.Dequeue(ref rDate))>=0)
			{
				
				System.Buffer.BlockCopy (rDate,0,sendbuff,s_size, r_size);
				s_size += r_size;
				if(s_size+r_size>1350)
					break;
			}
			if(s_size>0)
				sendtoserver (sendbuff,s_size);
			break;
		 case 5:
			waitingIcon(false);
			// Reached after the server's user-count reply to login; shows the ready panel and
			// returns to normal processing.
			mainroyal.readymode_panel.SetActive(true);
			action_ani=3;
			break;
		 case 11:
			// A failed connect parks the state at 12 with the reconnect and quit controls shown.
			mdebug.msg.SetMSG("Failed to connect to server");
			waitingIcon(false);
			reconnectquitOnOff(true, 2);
			action_ani=12;
			break;
		 case 12:
			break;
		 case 13:
			mdebug.msg.SetMSG("Server Too Busy");
			// A new socket is made here because read_part has closed the old one.
			connect_part();
			waitingIcon(false);
			reconnectquitOnOff(true, 2);
			action_ani=12;
			break;
		case 50:
		    mdebug.msg.SetMSG("Download new version");
		    waitingIcon(false);
		    // Version and maintenance notices turn on only the quit control and leave
		    // reconnectPanel as it is.
		    reconnectquitOnOff(true, 0);
		    action_ani = 12;
		    break;
        case 51:
                mdebug.msg.SetMSG("Server Maintenance");
                waitingIcon(false);
                reconnectquitOnOff(true, 0);
                action_ani = 12;
                break;
        case 52:
		    // anounce holds the text from the server's announcement packet, or the default set in
		    // Start.
		    mdebug.msg.SetMSG(anounce);
		    waitingIcon(false);
		    reconnectquitOnOff(true, 0);
		    action_ani = 12;
		    break;
		}
	}

	/// <summary>
	/// Runs on its own thread because Connect blocks. On success it starts the reader thread; on
	/// SocketException it replaces the socket and sets state 11 so Update reports the failure.
	/// </summary>
	void sub_connect()
	{
        try
        {
          
            IPAddress ipa = IPAddress.Parse(iPAdress);
            IPEndPoint ipe = new IPEndPoint(ipa, kPort);


	      m_Socket.Connect( ipe );
        }
        catch (SocketException)
        {
            m_Socket.Close();
            connect_part();
            action_ani = 11;
            return;
        }

		System.Threading.Thread m_Thread = new System.Threading.Thread(read_part);
		m_Thread.Start();

	}
	void connect_part()
	{
		m_Socket = new Socket( AddressFamily.InterNetwork, SocketType.Stream,ProtocolType.Tcp);
		m_Socket.NoDelay = false;
	}

	/// <summary>
	/// Reassembles packets from the stream: each read is appended after any partial packet left in
	/// packetbuf, every complete packet is copied into queue, and the remainder is shifted to the
	/// front.
	/// </summary>
	void read_part()
	{
		
		bool keep = true;
		int RECEIVE_SIZE;
		byte [] packetbuf = new byte[2048];
		byte [] revbuf = new byte[2048];
		int lastpoint=0;
		int packet_size=0;
		byte [] leng = new byte[2];
		packetbuf[0]=0;
		packetbuf[1]=0;
		object packetbufLock = new object();

		// The connection succeeded; this tells Update to start the login delay.
		action_ani = 1;
		while( keep ) {
			try {
				// Reads at most the free space left in packetbuf, so appended data stays within
				// its 2048 bytes.
				RECEIVE_SIZE = m_Socket.Receive(revbuf, 0, packetbuf.Length - lastpoint, SocketFlags.None);
				// A zero-byte read means the peer closed the connection and is handled like a
				// socket error.
				if(RECEIVE_SIZE == 0) throw new SocketException((int)SocketError.ConnectionReset);

				lock( packetbufLock ) {
					System.Buffer.BlockCopy (revbuf,0,packetbuf,lastpoint, RECEIVE_SIZE);
					lastpoint += RECEIVE_SIZE;
					// Worked case: with 10 bytes buffered and a header of 7, the packet is queued,
					// lastpoint drops to 3, and the loop stops because fewer than 4 bytes remain.
					while(lastpoint>=4)
					{
						System.Buffer.BlockCopy (packetbuf,0,leng,0,2);
						packet_size = System.BitConverter.ToInt16(leng,0);

						// A length under 4 or above the buffer size can never be framed, so the
						// stream is dropped with the same shutdown as a socket error.
						if(packet_size < 4 || packet_size > packetbuf.Length)
						{
							keep = false;
							Debug.Log("error : invalid packet size " + packet_size);
							action_ani = 13;
							mainroyal.action_ani =100;
							m_Socket.Close();
							break;
						}

						// Partial packet: the bytes stay in packetbuf until the next Receive
						// completes it.
						if(lastpoint<packet_size)
							break;

						queue.Enqueue(packetbuf,packet_size);
						lastpoint -= packet_size;
						System.Buffer.BlockCopy (packetbuf,packet_size,packetbuf,0, lastpoint);
					}
				}
			} catch (SocketException err) {
				keep = false;
				Debug.Log("error : "+err);
				action_ani = 13;
				mainroyal.action_ani =100;
				m_Socket.Close();
			}
		}
	}

	/// <summary>
	/// Creates the socket, then connects on a worker thread so the main thread is not blocked.
	/// </summary>
	public void client_start()
	{
		connect_part ();
		System.Threading.Thread m_Thread = new System.Threading.Thread(sub_connect);
		m_Thread.Start();
	}
	
	void OnApplicationQuit()
	{
		if (m_Socket == null)
			return;
		
		m_Socket.Close();
	}

	/// <summary>
	/// Stores the new name, then sends it as an INFO request in the same layout as login.
	/// </summary>
	public void changename(string _name)
	{
		username = _name;
		pk_changename((byte)byte_main_type.REQ,(byte)byte_type.INFO);
	}
	/// <summary>
	/// Only queues the bytes; Update sends them in state 3, so packets queued earlier wait until
	/// that state is reached.
	/// </summary>
	public void wsend(byte [] buf,int length)
	{
		sendqueue.Enqueue (buf, length);
	}
	/// <summary>
	/// Sends nothing while the socket is not bound.
	/// </summary>
	public void sendtoserver(byte [] buf,int length)
	{
		if(m_Socket.IsBound)
		m_Socket.Send(buf,length,System.Net.Sockets.SocketFlags.None);
	}

	/// <summary>
	/// Seven-byte frame: length, c1, c2, uid low byte first, then 255. It is used for
	/// acknowledgements and for the stop and dead notices.
	/// </summary>
	private void sub_pk_simple_withuid(byte c1,byte c2,short uid)
	{
		lock(lockObj)
		{
			int packetLength = 7;
			byte [] rtbyte = new byte[packetLength];
			rtbyte[0] = (byte)packetLength;
			rtbyte[1] = (byte)(packetLength>>8);
			rtbyte[2] = c1;
			rtbyte[3] = c2;
			rtbyte[4] = (byte)uid;
			rtbyte[5] = (byte)(uid>>8);
			rtbyte[6] = 255;
			wsend(rtbyte,packetLength);
		}
	}
	/// <summary>
	/// Smallest frame, five bytes: length 5, c1, c2, 255.
	/// </summary>
	public void sub_pk_simple(byte c1,byte c2)
	{
		lock(lockObj)
		{
			int packetLength = 5;
			byte [] rtbyte = new byte[packetLength];
			rtbyte[0] = (byte)packetLength;
			rtbyte[1] = (byte)(packetLength>>8);
			rtbyte[2] = c1;
			rtbyte[3] = c2;
			rtbyte[4] = 255;
			wsend(rtbyte,packetLength);
		}
	}

	/// <summary>
	/// Layout: length, c1, c2, one byte holding the name's UTF-8 byte count, the name,
	/// s_data.mor_version_key, 255. The default name User gives 4 name bytes and an 11-byte frame.
	/// The lock keeps the shared Sendbyte field stable while it is copied.
	/// </summary>
	private void pk_changename(byte c1,byte c2)
	{
		lock(lockObj)
		{
			int packetLength;
			int size = Encoding.UTF8.GetByteCount( username.ToString() );
			Sendbyte = System.Text.Encoding.UTF8.GetBytes( username.ToString() );

			packetLength = 5 + size + 2;
			byte [] rtbyte = new byte[packetLength];
			
			System.Buffer.BlockCopy(Sendbyte,0,rtbyte,5, size);
			rtbyte[0] = (byte)packetLength;
			rtbyte[1] = (byte)(packetLength>>8);
			rtbyte[2] = c1;
			rtbyte[3] = c2;
			rtbyte[4] = (byte)size;
			rtbyte[packetLength-2] = s_data.mor_version_key;
			rtbyte[packetLength-1] = 255;
			wsend(rtbyte,packetLength);
		}
	}

	/// <summary>
	/// Login is the name packet with sub type 0; the server's reply with main 0 and sub 0 carries
	/// the user count and moves Update to state 5.
	/// </summary>
	public void pk_login()
	{
		pk_changename((byte)byte_main_type.REQ,0);
	}

	/// <summary>
	/// Shows the waiting icon while a LOBBY request is pending; the ready-complete packet or rtm
	/// hides it again.
	/// </summary>
	public void pk_gowait()
	{
		waitingIcon(true);
		sub_pk_simple((byte)byte_main_type.REQ,(byte)byte_type.LOBBY);
	}

	public void pk_release_room()
	{
		sub_pk_simple((byte)byte_main_type.REQ,(byte)byte_type.ROOM);
	}
	
	/// <summary>
	/// Six-byte frame with c2state at offset 4.
	/// </summary>
	public void pk_gameover(byte c2state)
	{
		
		int packetLength = 6;
		byte [] rtbyte = new byte[packetLength];
		rtbyte[0] = (byte)packetLength;
		rtbyte[1] = (byte)(packetLength>>8);
		rtbyte[2] = (byte)byte_main_type.REQ;
		rtbyte[3] = (byte)byte_type.GAMEOVER;
		rtbyte[4] = c2state;
		rtbyte[5] = 255;
		wsend(rtbyte,packetLength);
	}

	/// <summary>
	/// 15-byte GAME frame: ginx at offsets 4 and 5, and the raw x and z floats at 6 and 10. The
	/// position is not subtracted from transpos here; connect_server.cmd_gen does that when a GAME
	/// UNIT_GEN packet is parsed.
	/// </summary>
	public void pk_generate(int Ginx, Vector3 pos)
	{
		lock(lockObj)
		{
			int packetLength = 7+2+6;
			byte [] rtbyte = new byte[packetLength];
			rtbyte[packetLength-1] = 255;
			rtbyte[0] = (byte)packetLength;
			rtbyte[1] = (byte)(packetLength>>8);
			rtbyte[2] = (byte)byte_main_type.GAME;
			rtbyte[3] = (byte)byte_type.UNIT_GEN;

			//gen index
			rtbyte[4] = (byte)Ginx;
			rtbyte[5] = (byte)(Ginx>>8);
					
			Sendbyte = System.BitConverter.GetBytes(pos.x);
			System .Buffer .BlockCopy (Sendbyte,0,rtbyte,6,4);
			Sendbyte = System.BitConverter.GetBytes(pos.z);
			System .Buffer .BlockCopy (Sendbyte,0,rtbyte,10,4);

			wsend(rtbyte,packetLength);
		}
	}

	/// <summary>
	/// Nine bytes: tower uid at offset 4 and target uid at 6, both low byte first.
	/// </summary>
	public void pk_archertower_attack_start(short uid, short targetuid)
	{
		int packetLength = 5 + 2 + 2;
		byte [] rtbyte = new byte[packetLength];
		
		rtbyte[0] = (byte)packetLength;
		rtbyte[1] = (byte)(packetLength>>8);
		rtbyte[2] = (byte)byte_main_type.SYN;
		rtbyte[3] = (byte)byte_type.ATTACK_ARCHERTOWER_START;
		
		rtbyte[4] = (byte)uid;
		rtbyte[5] = (byte)(uid>>8);

		rtbyte[6] = (byte)targetuid;
		rtbyte[7] = (byte)(targetuid>>8);

		
		rtbyte[packetLength-1] = 255;
		wsend(rtbyte,packetLength);
	}


	public void pk_archertower_attack_stop(short uid)
	{
		sub_pk_simple_withuid((byte)byte_main_type.SYN,(byte)byte_type.ATTACK_ARCHERTOWER_STOP,uid);
	}


	/// <summary>
	/// Sends the sky unit's id and its current target's id, so skyunit.target must be set before
	/// the call.
	/// </summary>
	public void pk_move_sky(unit skyunit)
	{
		lock(lockObj)
		{
			int packetLength = 5 + 2 + 2;
			byte [] rtbyte = new byte[packetLength];
			
			rtbyte[0] = (byte)packetLength;
			rtbyte[1] = (byte)(packetLength>>8);
			rtbyte[2] = (byte)byte_main_type.SYN;
			rtbyte[3] = (byte)byte_type.SKY_MOVE;

			short targetid = skyunit.target.royalid;
			
			rtbyte[4] = (byte)skyunit.royalid;
			rtbyte[5] = (byte)(skyunit.royalid>>8);
			
			rtbyte[6] = (byte)targetid;
			rtbyte[7] = (byte)(targetid>>8);
			
			rtbyte[packetLength-1] = 255;
			wsend(rtbyte,packetLength);
		}
	}

	/// <summary>
	/// Frame length is 9 plus 2 per path node, so 3 nodes give 15 bytes. Each node is two bytes:
	/// transpos minus the node's grid x and y, keeping only the low byte of each difference.
	/// </summary>
	public void pk_move_earth(earth earthunit)
	{
		lock(lockObj)
		{
			List<astar_node> data = earthunit.mystar.pathNode;
			int packetLength = 5 + 2 + 1 + data.Count * 2 + 1;
			byte [] rtbyte = new byte[packetLength];
			rtbyte[packetLength-1] = 255;
			rtbyte[0] = (byte)packetLength;
			rtbyte[1] = (byte)(packetLength>>8);
			rtbyte[2] = (byte)byte_main_type.SYN;
			rtbyte[3] = (byte)byte_type.EATH_MOVE;

			rtbyte[4] = (byte)earthunit.royalid;
			rtbyte[5] = (byte)(earthunit.royalid>>8);
			
			// With more than 125 nodes, an error message is shown and nothing is sent.
			if(data.Count >125)
			{
				mdebug.msg.SetMSG("Error XXX - node count " +data.Count);
				return;
			}

			rtbyte[6] = (byte)data.Count;


			int index=7;
			for(int i=0;i<data.Count;i++)
			{
				rtbyte [index] = (byte)(mainroyal.transpos_x - data [i].pos_x);
				index++;
				rtbyte [index] = (byte)(mainroyal.transpos_z - data [i].pos_y);
				index++;
			}
			
			wsend(rtbyte,packetLength);
		}


	}

	/// <summary>
	/// Same 17-byte ATTACK_START layout as pk_attack_start: attacker at offset 4, target at 6, then
	/// x and z as floats after each is subtracted from transpos.
	/// </summary>
	public void pk_attack_sp_valkyrie(short attackid,float x,float z,short targetid)
	{

		int packetLength = 5 + 2 + 2 + 8;
		byte [] rtbyte = new byte[packetLength];
		
		rtbyte[0] = (byte)packetLength;
		rtbyte[1] = (byte)(packetLength>>8);
		rtbyte[2] = (byte)byte_main_type.SYN;
		rtbyte[3] = (byte)byte_type.ATTACK_START;
		
		rtbyte[4] = (byte)attackid;
		rtbyte[5] = (byte)(attackid>>8);

		rtbyte[6] = (byte)targetid;
		rtbyte[7] = (byte)(targetid>>8);

		x = mainroyal.transpos_x -x;
		z = mainroyal.transpos_z - z;
		System .Buffer .BlockCopy (System.BitConverter.GetBytes(x),0,rtbyte,8,4);
		System .Buffer .BlockCopy (System.BitConverter.GetBytes(z),0,rtbyte,12,4);
		
		rtbyte[packetLength-1] = 255;
		wsend(rtbyte,packetLength);
	}

	public void pk_usercount()
	{
		sub_pk_simple ((byte)byte_main_type.REQ, (byte)byte_type.USER_COUNT);
	}


	/// <summary>
	/// Positions go out as transpos minus the value: with transpos_x 10 and x 3, the packet carries
	/// 7. The receiver uses the floats as given.
	/// </summary>
	public void pk_attack_start(short attackid,float x,float z,short targetuid)
	{
		int packetLength = 5 + 2 + 2 + 8;
		byte [] rtbyte = new byte[packetLength];
		
		rtbyte[0] = (byte)packetLength;
		rtbyte[1] = (byte)(packetLength>>8);
		rtbyte[2] = (byte)byte_main_type.SYN;
		rtbyte[3] = (byte)byte_type.ATTACK_START;
		
		rtbyte[4] = (byte)attackid;
		rtbyte[5] = (byte)(attackid>>8);
		
		rtbyte[6] = (byte)targetuid;
		rtbyte[7] = (byte)(targetuid>>8);

		x = mainroyal.transpos_x -x;
		z = mainroyal.transpos_z - z;
		System .Buffer .BlockCopy (System.BitConverter.GetBytes(x),0,rtbyte,8,4);
		System .Buffer .BlockCopy (System.BitConverter.GetBytes(z),0,rtbyte,12,4);

		rtbyte[packetLength-1] = 255;
		wsend(rtbyte,packetLength);
	}

	/// <summary>
	/// 24 bytes: first uid at offset 4, master byte at 6, then exactly two x,z float pairs from
	/// list[0] and list[1]. The receiver assigns uid_start and uid_start + 1.
	/// </summary>
	public void pk_summon_golemite(Vector3[] list,byte master_unit,short uid_start)
	{
		int packetLength = 5 + 2 + 1 + 16;
		byte [] rtbyte = new byte[packetLength];
		
		rtbyte[packetLength-1] = 255;
		rtbyte[0] = (byte)packetLength;
		rtbyte[1] = (byte)(packetLength>>8);
		rtbyte[2] = (byte)byte_main_type.SYN;
		rtbyte[3] = (byte)byte_type.SUMMON_GOLEMITE;
		
		rtbyte[4] = (byte)uid_start;
		rtbyte[5] = (byte)(uid_start>>8);

		rtbyte[6]=master_unit;
		
		float x, z;
		int index = 7;
		for(int i=0;i<2;i++)
		{
			x =mainroyal.transpos_x -  list[i].x;
			z =mainroyal.transpos_z - list[i].z;
			System .Buffer .BlockCopy (System.BitConverter.GetBytes(x),0,rtbyte,index,4);
			index += 4;
			System .Buffer .BlockCopy (System.BitConverter.GetBytes(z),0,rtbyte,index,4);
			index += 4;
		}

		
		wsend(rtbyte,packetLength);
	}
	/// <summary>
	/// 104 bytes: twelve x,z pairs from offset 4 to 99, with each tr2position entry's y used as z,
	/// then uid_start at 100, p1 at 102 and 255 at 103. tr2position must hold at least 12 entries.
	/// </summary>
	public void pk_summon_skeletons(Vector3 targetpos, Vector2 [] tr2position,byte p1,short uid_start)
	{
		int packetLength = 5 + 96 + 3;
		byte [] rtbyte = new byte[packetLength];

		
		
		rtbyte[packetLength-1] = 255;
		rtbyte[0] = (byte)packetLength;
		rtbyte[1] = (byte)(packetLength>>8);
		rtbyte[2] = (byte)byte_main_type.SYN;
		rtbyte[3] = (byte)byte_type.SUMMON_SKELETONS;
		
		int index = 4;
		
		float x, z;
		for(int i=0;i<12;i++)
		{
			x= mainroyal.transpos_x - tr2position[i].x;
			z= mainroyal.transpos_z - tr2position[i].y;
			System .Buffer .BlockCopy (System.BitConverter.GetBytes(x),0,rtbyte,index,4);
			index += 4;
			System .Buffer .BlockCopy (System.BitConverter.GetBytes(z),0,rtbyte,index,4);
			index += 4;
		}
		rtbyte[index]=(byte)uid_start;
		index++;
		rtbyte[index]=(byte)(uid_start>>8);
		index++;
		rtbyte[index]=p1;

		wsend(rtbyte,packetLength);
	}
	/// <summary>
	/// Length is 17 plus 8 per pup, so 3 pups give 41 bytes: center at offsets 4 and 8, count at
	/// 12, pup positions from 13, master byte at 37, uid at 38 and 39, and 255 at 40.
	/// </summary>
	public void pk_summon_lavapup(Vector3 center,byte number,Vector3 [] list,byte master_unit,short uid_start)
	{

		int packetLength = 5 + 8 + 1 + 1 + 2 + number * 8;
		byte [] rtbyte = new byte[packetLength];
		
		rtbyte[packetLength-1] = 255;
		rtbyte[0] = (byte)packetLength;
		rtbyte[1] = (byte)(packetLength>>8);
		rtbyte[2] = (byte)byte_main_type.SYN;
		rtbyte[3] = (byte)byte_type.SUMMON_LAVAPUPS;

		float x = mainroyal.transpos_x - center.x;
		float z = mainroyal.transpos_z - center.z;
		System .Buffer .BlockCopy (System.BitConverter.GetBytes(x),0,rtbyte,4,4);
		System .Buffer .BlockCopy (System.BitConverter.GetBytes(z),0,rtbyte,8,4);


		rtbyte[12] = number;


		
		
		int index = 13;
		for(int i=0;i<number;i++)
		{
			x =mainroyal.transpos_x - list[i].x;
			z =mainroyal.transpos_z - list[i].z;
			System .Buffer .BlockCopy (System.BitConverter.GetBytes(x),0,rtbyte,index,4);
			index += 4;
			System .Buffer .BlockCopy (System.BitConverter.GetBytes(z),0,rtbyte,index,4);
			index += 4;
		}

		
		rtbyte[index]=master_unit;
		index++;
		rtbyte[index]=(byte)uid_start;
		index++;
		rtbyte[index]=(byte)(uid_start>>8);
		wsend(rtbyte,packetLength);
	}

	/// <summary>
	/// 18 bytes: witch id at offset 4, center floats at 6 and 10, p1unit at 14, gen_uid at 15 and
	/// 16. The receiver passes these to RPC_summon.
	/// </summary>
	public void pk_summon_witch(short _royalid,float cx,float cz,byte p1unit,short gen_uid)
	{
		int packetLength = 5 + 2 + 8  + 1 + 2;
		byte [] rtbyte = new byte[packetLength];
		
		rtbyte[packetLength-1] = 255;
		rtbyte[0] = (byte)packetLength;
		rtbyte[1] = (byte)(packetLength>>8);
		rtbyte[2] = (byte)byte_main_type.SYN;
		rtbyte[3] = (byte)byte_type.SUMMON_WITCH;
		
		rtbyte[4] = (byte)_royalid;
		rtbyte[5] = (byte)(_royalid>>8);
		float x = mainroyal.transpos_x - cx;
		float z = mainroyal.transpos_z - cz;
		System .Buffer .BlockCopy (System.BitConverter.GetBytes(x),0,rtbyte,6,4);
		System .Buffer .BlockCopy (System.BitConverter.GetBytes(z),0,rtbyte,10,4);

		rtbyte[14] = p1unit;
		rtbyte[15] = (byte)gen_uid;
		rtbyte[16] = (byte)(gen_uid>>8);
		wsend(rtbyte,packetLength);
	}
	public void pk_die(short uid)
	{
		sub_pk_simple_withuid((byte)byte_main_type.SYN,(byte)byte_type.DEAD,uid);
	}


	/// <summary>
	/// Answers a GAME SYNC2 from the peer. It calls On_Wait_for_delay(false) when
	/// mainroyal.sync_waiting is set, resets sync, and sends one SYNC2 back after half a second.
	/// </summary>
	public void pk_sync_send()
	{
		if(mainroyal.sync_waiting)
			mainroyal.On_Wait_for_delay(false);
		StartCoroutine(WaitAndSendSync());
		sync = 0;

	}

	IEnumerator WaitAndSendSync()
	{
		yield return new WaitForSeconds(0.5f);
		sub_pk_simple((byte)byte_main_type.GAME,(byte)byte_type.SYNC2);
	}


	/// <summary>
	/// Dispatches on data[2], the main type, then on data[3], the sub type; payloads start at
	/// offset 4. A SYN move or attack from the peer is applied locally and acknowledged with the
	/// same uid under main type GAME, and a received GAME packet starts the action on this side. A
	/// lookup that returns null returns from the whole method.
	/// </summary>
	void parsing_pk(byte [] data,int data_length)
	{
		if (data [2] == 0) 
		{
			switch(data[3])
			{
			case 0:
				short usercount = System.BitConverter.ToInt16(data,4);
				mainroyal.set_user_count(usercount);
				// Reply to login: stores the count and lets Update show the ready panel.
				action_ani=5;
				break;
			case 1:
				short curruser = System.BitConverter.ToInt16(data,4);
				mainroyal.set_user_count(curruser);
				break;
			case 2:
				// Four server counters, read from offsets 4, 6, 8 and 10.
				mdebug.msg.SetMSG("user" + System.BitConverter.ToInt16(data,4) + "\n" + "room"  + System.BitConverter.ToInt16(data,6) + "\n" + "room_empty" + System.BitConverter.ToInt16(data,8) + "\n" + "clnt_empty" +  System.BitConverter.ToInt16(data,10));
				break;
			// Value 1 asks for a new client version and 2 means maintenance; any other value is
			// ignored.
			case 3: //PreVersion
				if(data[4]==1)
				{
					Debug.Log("pre version");
					action_ani = 50;
				}
			    else if (data[4] == 2)
			    {
			        Debug.Log("Maintenance");
			        action_ani = 51;
			    }
			    break;
			case 4:
                // The text length is the byte at offset 4, and the UTF-8 text starts at 5.
                action_ani = 52;
                anounce = Encoding.UTF8.GetString(data, 5, data[4]);
			    break;
			}
		}
		else if(data[2]==1)
		{
			switch(data[3])
			{
			case 0:// ready complete
				// The opponent's name is prefixed by its length at offset 4; the byte right after
				// the name is this client's uid.
				string username1 = System.Text.Encoding.UTF8.GetString(data,5,data[4]);
				int next_command = 5 + data[4];
				mainroyal.p2name.text = username1;
				mainroyal.changemode(2);
				mainroyal.setuid(data[next_command]);
				if(imagestart)
					waitingIcon(false);
				
				break;
			case 1:			
				break;
			case 2:		
				break;
			case 3:
				
				break;
			case 4:
				// Switches the first own unit with that royalid to attack; with no match, nothing
				// happens.
				short setuid = System.BitConverter.ToInt16(data,4);
				for(int i=0;i<mainroyal.p1.Count;i++)
				{
					if(mainroyal.p1[i].royalid == setuid)
					{
						mainroyal.p1[i].ChangeMode(UNIT_ACT_STATE.ATTACK);
						break;
					}
				}
				break;
			case 5:
				break;
			case 21:
				break;
			case 6:
				break;
			case 7:
				short towerstopid = System.BitConverter.ToInt16(data,4);
				OBJs arctowers = mainroyal.getOBJbyID(towerstopid);
				if(arctowers!=null)
				arctowers.attack_cancel();
				break;
			case 8:
				short asattackid = System.BitConverter.ToInt16(data,4);
				OBJs archeratteacker = mainroyal.getOBJbyID(asattackid);
				if(archeratteacker!=null)
				archeratteacker.attack_wait();
				break;
			}
		}
		else if(data[2]==2)
		{
			switch(data[3])
			{
			case 0:
				mdebug.msg.SetMSG(mainroyal.p2name.text + " went out of the game");
				mainroyal.On_Wait_for_delay (false);
				mainroyal.changemode (4);
				break;
			case 1:
				
				string stateName;
				if(data[4]==0)
				{
					stateName = "DRAW";
				}
				else if(data[4]==1)
				{
					stateName = "WIN";
				}
				else
				{
					stateName = "LOST";
				}
				// judgement receives the raw result byte: 0 draw, 1 win, anything else loss.
				mainroyal.judgement(data[4]);
				mainroyal.On_Wait_for_delay(false);
				break;
			}
		}
		else if(data[2]==(byte)byte_main_type.GAME)
		{
			switch(data[3])
			{
			case (byte)byte_type.UNIT_GEN://init
				short ginx = System.BitConverter.ToInt16(data,4);
				float posx = System.BitConverter.ToSingle(data,6);
				float posz = System.BitConverter.ToSingle(data,10);
				// master_server spawns the requested unit, picks its uid, and sends the SYN
				// UNIT_GEN to the peer.
				master_server.cmd_gen(ginx,posx,posz,0);
				break;
			case (byte)byte_type.EATH_MOVE://earth move start
				short uid2 = System.BitConverter.ToInt16(data,4);
				unit earth1 = (unit)mainroyal.getOBJbyID(uid2);
				if(earth1 ==null)
					return;
				earth1.ChangeMode(UNIT_ACT_STATE.MOVE);
				break;
			case (byte)byte_type.ATTACK_START:
				short uid3 = System.BitConverter.ToInt16(data,4);
				unit sky1 = (unit)mainroyal.getOBJbyID(uid3);
				if(sky1 ==null)
					return;
				sky1.ChangeMode(UNIT_ACT_STATE.ATTACK);
				break;
			case (byte)byte_type.ATTACK_ARCHERTOWER_START:
				short archeruid = System.BitConverter.ToInt16(data,4);
				archertower tower = (archertower)mainroyal.getOBJbyID(archeruid);
				if(tower ==null)
					return;
				tower.royal_at_attack_ok();
				break;
			case (byte)byte_type.SYNC2:
				pk_sync_send();
				break;
			}
		}
		else if(data[2]==(byte)byte_main_type.SYN)
		{
			switch(data[3])
			{
			case (byte)byte_type.UNIT_GEN://init
				short ginx = System.BitConverter.ToInt16(data,4);
				float posx = System.BitConverter.ToSingle(data,6);
				float posz = System.BitConverter.ToSingle(data,10);
				short uid = System.BitConverter.ToInt16(data,14);
				// Reproduces the peer's spawn locally, with its uid at offset 14 and its master
				// byte at 16.
				mainroyal.RPC_GenUnit((GEN_INX)ginx,new Vector3(posx,0,posz),data[16],uid);
				break;
			case (byte)byte_type.EATH_MOVE://earth move start
				short uid2 = System.BitConverter.ToInt16(data,4);
				// The acknowledgement goes out before the lookup, so it is sent even when the unit
				// is missing. Then data[6] node pairs are copied from offset 7 for the path.
				sub_pk_simple_withuid((byte)byte_main_type.GAME,(byte)byte_type.EATH_MOVE,uid2);
				byte [] nodedata = new byte[data[6]*2];
				System.Buffer.BlockCopy(data,7,nodedata,0,nodedata.Length);
				earth earth3 = (earth)mainroyal.getOBJbyID(uid2);
				if(earth3 ==null)
					return;
				earth3.mystar.setPathnode(nodedata);
				earth3.ChangeMode(UNIT_ACT_STATE.MOVE);
				break;
			case (byte)byte_type.ATTACK_START:
				short uid3 = System.BitConverter.ToInt16(data,4);
				sub_pk_simple_withuid((byte)byte_main_type.GAME,(byte)byte_type.ATTACK_START,uid3);
				short target = System.BitConverter.ToInt16(data,6);

				Vector3 position = new Vector3(System.BitConverter.ToSingle(data,8),0,System.BitConverter.ToSingle(data,12));
				OBJs targetobj = mainroyal.getOBJbyID(target);
				unit sky3 = (unit)mainroyal.getOBJbyID(uid3);
				if(sky3 ==null)
					return;
				// Keeps the unit's current height; only x and z come from the packet.
				position.y = sky3.tr.position.y;
				sky3.destination_node = position;
				sky3.target = targetobj;
				sky3.ChangeMode(UNIT_ACT_STATE.ATTACK);
				break;
			case (byte)byte_type.DEAD:
				short uid4 = System.BitConverter.ToInt16(data,4);
				OBJs deadobj = mainroyal.getOBJbyID(uid4);
				if(deadobj !=null)
					deadobj.rpc_destroy();
				break;
			case (byte)byte_type.ATTACK_ARCHERTOWER_STOP:

				
				break;
			case (byte)byte_type.SKY_MOVE:
				short uid6 = System.BitConverter.ToInt16(data,4);
				short target6 = System.BitConverter.ToInt16(data,6);
				// The acknowledgement uses the EATH_MOVE sub type, which the GAME branch handles
				// by switching the unit to MOVE.
				sub_pk_simple_withuid((byte)byte_main_type.GAME,(byte)byte_type.EATH_MOVE,uid6);
				
				unit target6unit = (unit)mainroyal.getOBJbyID(uid6);
				if(target6unit ==null)
					return;
				target6unit.target = mainroyal.getOBJbyID(target6);
				target6unit.ChangeMode(UNIT_ACT_STATE.MOVE);
				break;
			case (byte)byte_type.SUMMON_LAVAPUPS:
				float x = System.BitConverter.ToSingle(data,4);
				float z = System.BitConverter.ToSingle(data,8);
				int number = data[12];
				// The master byte and first uid follow the pup positions; for 3 pups they sit at
				// offsets 37 and 38.
				int point = 13 + number * 8;
				byte master_has = data[point];
				point ++;
				short uid7 = System.BitConverter.ToInt16(data,point);


				position.y = 0;
				int index = 13;

				for(int i=0;i<number;i++)
				{
					position.x = System.BitConverter.ToSingle(data,index);

					index += 4;
					position.z = System.BitConverter.ToSingle(data,index);
					index += 4;
					// Each pup spawns at the center with consecutive uids starting at uid7, then
					// receives its own appear position.
					lavapup lvp = (lavapup)royalnew.royalgm.RPC_GenUnit(GEN_INX.LAVAPUP,new Vector3(x,0,z),master_has,(short)(uid7+i));
					lvp.SetappearPosition2(position);
				}
				break;
			case (byte)byte_type.SUMMON_GOLEMITE:
				short uid8 = System.BitConverter.ToInt16(data,4);
				byte master_has8 = data[6];
				position.y = 0;
				int index2 = 7;
				for(int i=0;i<2;i++)
				{
					position.x = System.BitConverter.ToSingle(data,index2);
					index2 += 4;
					position.z = System.BitConverter.ToSingle(data,index2);
					index2 += 4;

					royalnew.royalgm.RPC_GenUnit(GEN_INX.GOLEMITE,position,master_has8,(short)(uid8+i));
				}
				break;
			case (byte)byte_type.SUMMON_WITCH:
				short uid9 = System.BitConverter.ToInt16(data,4);
				witch target9 = (witch)mainroyal.getOBJbyID(uid9);
				if(target9 ==null)
					return;
				position.x = System.BitConverter.ToSingle(data,6);
				position.z = System.BitConverter.ToSingle(data,10);
				target9.RPC_summon(position.x,position.z,data[14],System.BitConverter.ToInt16(data,15));
				break;
			case (byte)byte_type.ATTACK_ARCHERTOWER_START:
				short uid10 = System.BitConverter.ToInt16(data,4);


				
				// Acknowledged before the tower lookup, so the reply is sent even if the tower is
				// missing.
				sub_pk_simple_withuid((byte)byte_main_type.GAME,(byte)byte_type.ATTACK_ARCHERTOWER_START,uid10);
				
				archertower archertarget10 = (archertower)mainroyal.getOBJbyID(uid10);
				if(archertarget10 ==null)
					return;

				short target10 = System.BitConverter.ToInt16(data,6);
				unit target10unit = (unit)mainroyal.getOBJbyID(target10);
				archertarget10.royal_set_target(target10unit);
				archertarget10.Chagmemode(UNIT_ACT_STATE.ATTACK);
				break;
			// Fixed offsets match pk_summon_skeletons: twelve pairs from offset 4, uid at 100,
			// unit byte at 102.
			case (byte)byte_type.SUMMON_SKELETONS:
				//SUMMON_SKELETONS
				short uid11 = System.BitConverter.ToInt16(data,100);

				byte p1unit= data[102];

				position.y = 0;
				int index3 = 4;
				for(int i=0;i<12;i++)
				{
					position.x = System.BitConverter.ToSingle(data,index3);
					index3 += 4;
					position.z = System.BitConverter.ToSingle(data,index3);
					index3 += 4;
					royalnew.royalgm.RPC_GenUnit(GEN_INX.SKELETON,position,p1unit,(short)(uid11+i));
				}
				break;

			}
		}
	}


	public void PK_REQ_MV(byte uid,byte len_xy,byte[] xy)
	{

		
	}
}
