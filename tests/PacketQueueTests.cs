/*
 * Checks that PacketQueue passes packets from a producer thread to this one whole and in order,
 * while Dequeue returns a negative count whenever the queue is empty.
 */
using System.Threading;
using Xunit;

public class PacketQueueTests
{
    [Fact]
    public void PacketsFromTheSocketThreadArriveWholeAndInOrder()
    {
        PacketQueue q = new PacketQueue();
        byte[] buf = new byte[1024];
        Assert.True(q.Dequeue(ref buf) < 0);
        Thread t = new Thread(() =>
        {
            for (int i = 1; i <= 500; i++)
            {
                // Packet i is 1 + i % 7 bytes long, so packet 13 comes back with length 7 and
                // first byte 13.
                byte[] p = new byte[1 + i % 7];
                p[0] = (byte)i;
                q.Enqueue(p, p.Length);
            }
        });
        t.Start();
        int next = 1;
        while (next <= 500)
        {
            int n = q.Dequeue(ref buf);
            if (n < 0) continue;
            Assert.Equal(1 + next % 7, n);
            Assert.Equal((byte)next, buf[0]);
            next++;
        }
        t.Join();
        Assert.True(q.Dequeue(ref buf) < 0);
    }
}
