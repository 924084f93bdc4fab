/// <summary>
/// A grid cell in a path search; nodes are pooled by nodeManager and handed back with releaseNode.
/// </summary>
public class astar_node
{
    public int F;
    public int G;
    public int H;
    public astar_node node_parent;
    public NODE_STATE node_state;
    public int pos_x;
    public int pos_y;
    public WALLDIRECT traceDirection;
    public bool useThis;

    public void releaseNode()
    {
        useThis = false;
        node_parent = null;
    }
}
