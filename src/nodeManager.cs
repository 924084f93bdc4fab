/*
 * Hands out astar_node objects from one growing list, reusing nodes whose useThis is false; a
 * stack of free nodes is refilled by scanning the list only when it runs empty, and a new node is
 * made only when the scan finds none free.
 */
using System.Collections.Generic;

/// <summary>
/// Pool of astar_node shared by every unit's search. A node is free again once its useThis is
/// cleared.
/// </summary>
public class nodeManager
{
    List<astar_node> nodes = new List<astar_node>();
    Stack<astar_node> free = new Stack<astar_node>();

    public astar_node GetNode(int x, int y)
    {
        astar_node node = null;
        while (node == null)
        {
            if (free.Count == 0)
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    if (!nodes[i].useThis) free.Push(nodes[i]);
                }
                if (free.Count == 0)
                {
                    node = new astar_node();
                    nodes.Add(node);
                    // The break skips the pop, so the new node goes straight to the reset below.
                    break;
                }
            }
            node = free.Pop();
            // A node still marked in use is dropped, and the loop pops again or rescans.
            if (node.useThis) node = null;
        }
        node.pos_x = x;
        node.pos_y = y;
        node.F = 0;
        node.G = 0;
        node.H = 0;
        node.node_parent = null;
        node.node_state = NODE_STATE.OPEN;
        node.traceDirection = WALLDIRECT.ROOT;
        // Marks the node taken until its user clears useThis.
        node.useThis = true;
        return node;
    }
}
