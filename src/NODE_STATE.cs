/// <summary>
/// Type of astar_node.node_state; OPEN is 0, a new node's default.
/// </summary>
public enum NODE_STATE
{
    OPEN,
    CLOSED,
    PATH
}
