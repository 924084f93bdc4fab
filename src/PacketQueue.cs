using System;
using System.Collections.Generic;

/// <summary>
/// Thread-safe queue of whole packets between the socket thread and the main loop.
/// </summary>
public class PacketQueue
{
    Queue<byte[]> packets = new Queue<byte[]>();

    public void Enqueue(byte[] buf, int size)
    {
        byte[] p = new byte[size];
        Array.Copy(buf, p, size);
        lock (packets)
        {
            packets.Enqueue(p);
        }
    }

    /// <summary>
    /// Copies the oldest packet into buf and returns its length, or -1 when the queue is empty.
    /// </summary>
    public int Dequeue(ref byte[] buf)
    {
        byte[] p;
        lock (packets)
        {
            if (packets.Count == 0) return -1;
            p = packets.Dequeue();
        }
        Array.Copy(p, buf, Math.Min(p.Length, buf.Length));
        return p.Length;
    }
}
