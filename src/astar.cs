/// <summary>
/// Finds grid paths for one unit with A*-style searches over cells 0 to MAX_XY on each axis. A
/// straight step costs 10 and a diagonal step 14. A step across living walls adds 160, or 130 when
/// either wall is damaged. SetEnvironment must run first: it takes the wall, building, spell and
/// node grids from s_data.GD and binds the unit own, whose target, wall target and flags the
/// searches read and write. Each search expands nodes through openlist and closedlist. extractNode
/// then copies the parent chain into pathNode, ordered goal first and next step last, marks those
/// nodes PATH, records the first wall crossed and releases the lists. The searches differ in their
/// stop test (goal reached, attack range reached, poison left, free cell found). When looplimited
/// is hit, each falls back to a best open node or a direct DetectPath.
/// </summary>
public class astar
{

    /// <summary>
    /// Spell objects scanned by DetectPath_poison; only entries whose ginx is POISON_S are tested,
    /// and each of those counts as a circle of radius 4 around its transform position.
    /// </summary>
    public  System.Collections.Generic.List<spell>  spells;
    /// <summary>
    /// Wall per grid cell, null where there is none, indexed [x, y]. A straight step is a wall
    /// crossing only when both cells of the pair IsWallCrash picks hold living walls; a diagonal
    /// step tests one cell.
    /// </summary>
    public  wall[,] ckwalls;
    public  System.Collections.Generic.List<building> buildings;
    /// <summary>
    /// Building occupying each cell, or null. A living building blocks its cell in the neighbour
    /// tests, except for the current target and entries ck_hiddentesla reports true for.
    /// </summary>
    public  OBJs[,] ck_building =null;
    /// <summary>
    /// Units that subCheckDisatance and the Get_Nearest_Target methods consider as targets;
    /// SetEnvironment does not assign it, so it has to be set before those methods read it.
    /// </summary>
    public  System.Collections.Generic.List<unit> enemylist;
    public nodeManager nodeMNG;

    /// <summary>
    /// Marker helper used only to show search nodes in the scene, each labelled with its F value;
    /// resetPM clears the previous markers.
    /// </summary>
    public checkManage cm = new checkManage();

    /// <summary>
    /// Frontier of the running search; IsInOpenlist and FindNode scan it linearly, so each
    /// expansion costs time in proportion to its length.
    /// </summary>
    private System.Collections.Generic.List<astar_node> openlist = new System.Collections.Generic.List<astar_node>();
    /// <summary>
    /// Nodes already expanded; every neighbour test scans it to refuse a revisit, and releaseList
    /// empties it after each search.
    /// </summary>
    private System.Collections.Generic.List<astar_node> closedlist = new System.Collections.Generic.List<astar_node>();
    /// <summary>
    /// Result path: index 0 is the goal end and the last element is the first step from the start,
    /// so consumers take nodes from the back.
    /// </summary>
    public System.Collections.Generic.List<astar_node> pathNode = new System.Collections.Generic.List<astar_node>();

    /// <summary>
    /// Each search loop runs its counter from 1 while it is below this value, so at most 299
    /// expansions happen; a counter equal to looplimited afterwards means the loop ran out rather
    /// than breaking.
    /// </summary>
    private int looplimited = 300;
    private int start_pos_x;
    private int start_pos_y;
    private int end_pos_x;
    private int end_pos_y;
    private earth own;
    private float radious;
    /// <summary>
    /// Largest valid cell index; neighbour tests treat 0 to 44 as inside the grid, while CkCrash
    /// and CkCrash2 only accept 0 to 43.
    /// </summary>
    private int MAX_XY = 44;

    /// <summary>
    /// Extra step cost for crossing intact walls; wallvalue_weak replaces it when either wall of
    /// the pair has lost HP, so damaged walls are preferred, e.g. an upward crossing costs 10 + 160
    /// = 170 intact or 10 + 130 = 140 damaged.
    /// </summary>
    private int wallvalue = 160;
    private int wallvalue_weak = 130;


    /// <summary>
    /// Goal cell of the latest DetectPath; PossibleNode_width_all_royal always lets this cell
    /// through, even when a building or the closed list would refuse it.
    /// </summary>
    public int royal_target_x;
    public int royal_target_y;

    /// <summary>
    /// Shows every open node at its cell with its F value, after clearing earlier markers.
    /// </summary>
    void Debug_checknodeVisible()
    {
        cm.resetPM();
        for (int i=0;i<openlist.Count;i++)
        {
            cm.GetObjectforPM(new UnityEngine.Vector3(openlist[i].pos_x, 1.0f, openlist[i].pos_y), "" + openlist[i].F);
        }

    }

    /// <summary>
    /// Same display as Debug_checknodeVisible for any node list passed in.
    /// </summary>
    void Debug_List(System.Collections.Generic.List<astar_node> laster)
    {
        cm.resetPM();
        for (int i = 0; i < laster.Count; i++)
        {
            cm.GetObjectforPM(new UnityEngine.Vector3(laster[i].pos_x, 1.0f, laster[i].pos_y), "" + laster[i].F);
        }
    }

    /// <summary>
    /// Rebuilds pathNode from packed (x, y) byte pairs, keeping the array's order, so the pair
    /// meant as the next step must come last; an odd trailing byte is ignored by the integer
    /// division.
    /// </summary>
    public void setPathnode(byte[] nodes)
    {
        pathNode.Clear();

        int count = nodes.Length / 2;

        for(int j=0;j<count;j++)
        {
            int k = j * 2;
            pathNode.Add(nodeMNG.GetNode(nodes[k], nodes[k + 1]));
        }
    }

    /// <summary>
    /// Must run before any search: it binds the shared grids from s_data.GD and the routed unit.
    /// Every search method dereferences own and these grids without null checks.
    /// </summary>
    public void SetEnvironment(earth _own,float _radious)
	{
        ckwalls = s_data.GD.ck_wall;
        buildings = s_data.GD.list_building;
        nodeMNG = s_data.GD.nodeMNG;
        spells = s_data.GD.spellobjs;
        ck_building = s_data.GD.ck_building;
        own = _own;
        radious = _radious;
	}
                  
    /// <summary>
    /// Sets own.target to the nearest living building whose detect mode equals dmode, using
    /// Get_Nearest_Target_With_DetectMode, and reports whether one was found.
    /// </summary>
    public bool Detect_dmode(int sx,int sz, DETECT_MODE dmode)
    {

        own.target = Get_Nearest_Target_With_DetectMode(sx, sz, dmode);

        if (own.target == null)
            return false;
        return true;
    }

    /// <summary>
    /// True when the cell and its three lower-left neighbours all hold a wall object, e.g. (5,7)
    /// needs walls at (5,7), (4,6), (4,7) and (5,6). Alive state is not checked. Cells on the grid
    /// edge or beyond it (outside 1 to 42) always return false.
    /// </summary>
    public bool Isblockup(int x, int y)
    {
        if (x <= 0 || x >= 43 || y <= 0 || y >= 43)
            return false;

        if (ckwalls[x,y] == null)
            return false;

        if (ckwalls[x-1,y-1] == null)
            return false;

        if (ckwalls[x-1,y] == null)
            return false;

        if (ckwalls[x,y-1] == null)
            return false;

        return true;
    }


    public astar_node Get_GenPosition(UnityEngine.Vector3 startPos)
    {
      
        // The lists must be cleared first and on every return, because this search never calls
        // extractNode, which is what normally clears them.
        releaseList();

        // World x and z are rounded to the nearest cell; the grid's y index is the world z axis.
        start_pos_x = UnityEngine.Mathf.RoundToInt(startPos.x);
        start_pos_y = UnityEngine.Mathf.RoundToInt(startPos.z);

        bool onbuilding = false;
        // The bounds test keeps the ck_building lookup inside the array; a start outside the grid
        // is treated as not on a building.
        if (start_pos_x >= 0 && start_pos_y >= 0 && start_pos_x <= MAX_XY && start_pos_y <= MAX_XY && ck_building[start_pos_x, start_pos_y] != null)
        {
            onbuilding = true;
            UnityEngine.Debug.Log("1case");

        }
        astar_node current_node = null;

        astar_node start_node = nodeMNG.GetNode(start_pos_x, start_pos_y);

        start_node.node_parent = null;
        start_node.G = 0;

        current_node = start_node;

        // Up to 149 uniform-cost expansions (F = G, no walls priced) run outward from the start,
        // so the first qualifying cell popped is one of the cheapest to reach.
        for (int i = 1; i < 150; i++)
        {
            SetNode_poison(current_node);
            current_node = FindNode_poison();
            
            // A start on a building accepts the first cell with no building; otherwise it accepts
            // the first cell not enclosed by walls as defined by Isblockup.
            if(onbuilding)
            {
                if(ck_building[current_node.pos_x,current_node.pos_y]==null)
                {
                    releaseList();
                    return current_node;
                }
            }
            else
            {
                if (!Isblockup(current_node.pos_x, current_node.pos_y))
                {
                    releaseList();
                    return current_node;
                }
            }

            


            closedlist.Add(current_node);
            current_node.node_state = NODE_STATE.CLOSED;
        }
      
        releaseList();
        return null;
    }

    /// <summary>
    /// Finds the cheapest cell outside every poison circle, expanding by path cost alone with no
    /// heuristic and no wall cost. extractNode then leaves the route to it in pathNode. The start
    /// cell itself is never tested, only cells popped after it. The method always returns true.
    /// </summary>
    public bool DetectPath_poison(UnityEngine.Vector3 startPos)
    {
        own.target_wall = null;
        own.wallAttack = false;

         // Only the old path is released here; the open and closed lists are assumed empty because
         // every earlier search ended in extractNode or releaseList.
         releasePathnode();

        astar_node current_node = null;

        start_pos_x = UnityEngine.Mathf.RoundToInt(startPos.x);
        start_pos_y = UnityEngine.Mathf.RoundToInt(startPos.z);
        

        

        astar_node start_node = nodeMNG.GetNode(start_pos_x, start_pos_y);
      
        start_node.node_parent = null;
        start_node.G = 0;
        
        current_node = start_node;
        

        int ut;



        for (ut = 1; ut < looplimited; ut++)
        {
                SetNode_poison(current_node);
                current_node = FindNode_poison();

                bool inpoison = false;
                for (int i = 0; i < spells.Count; i++)
                {
                    if (spells[i].ginx == GEN_INX.POISON_S)
                    {
                        // The spell position and the node are compared on the x-z plane: copying
                        // the spell's y into csp removes height from the distance.
                        UnityEngine.Vector3 sp = spells[i].tr.position;
                        UnityEngine.Vector3 csp;
                        csp.x = current_node.pos_x;
                        csp.y = sp.y;
                        csp.z = current_node.pos_y;

                        // Strictly under 4.0 counts as poisoned, so a cell exactly 4 units from
                        // the centre is accepted.
                        if(UnityEngine.Vector3.Distance(sp, csp)< 4.0f)
                        {
                            inpoison = true;
                            break;
                        }
                    }
                }

                if(!inpoison)
                    break;

                closedlist.Add(current_node);
                current_node.node_state = NODE_STATE.CLOSED;
        }

        // When all 299 expansions stayed inside poison, the open node with the largest F, the
        // costliest frontier cell to reach, becomes the goal; with an empty open list the index
        // would stay 0.
        if(looplimited<= ut)
        {
            int max_l = 0;
            int best_index = 0;
            for (int i=0;i< openlist.Count; i++)
            {
                int zt = openlist[i].F;
                if (zt > max_l)
                {
                    best_index = i;
                    max_l = zt;
                }
            }

            extractNode( openlist[best_index] );
            return true;
        }

        extractNode(current_node);
        return true;
        
    }

    /// <summary>
    /// Expands the eight neighbours with flat costs (10 straight, 14 diagonal) and no wall cost,
    /// using Update_width so F equals G; traceDirection records the step only when the neighbour is
    /// new or its cost improved.
    /// </summary>
    void SetNode_poison(astar_node center)
    {
        int cost;
        astar_node update_node1;

        //북향
        if (PossibleNode_width_all(center.pos_x, center.pos_y + 1,false))
        {
            cost = 10;
            
            update_node1 = Update_width(center, center.pos_x, center.pos_y + 1, cost);
            if (update_node1 != null)
                update_node1.traceDirection = WALLDIRECT.UP;
        }

        //북동
        if (PossibleNode_width_all(center.pos_x + 1, center.pos_y + 1,false))
        {
            cost = 14;


            update_node1 = Update_width(center, center.pos_x + 1, center.pos_y + 1, cost);
            if (update_node1 != null)
                update_node1.traceDirection = WALLDIRECT.UPRIGHT;
        }

        //동향
        if (PossibleNode_width_all(center.pos_x + 1, center.pos_y,false))
        {
            cost = 10;


            update_node1 = Update_width(center, center.pos_x + 1, center.pos_y, cost);
            if (update_node1 != null)
                update_node1.traceDirection = WALLDIRECT.RIGHT;
        }

        //남동
        if (PossibleNode_width_all(center.pos_x + 1, center.pos_y - 1,false))
        {
            cost = 14;


            update_node1 = Update_width(center, center.pos_x + 1, center.pos_y - 1, cost);
            if (update_node1 != null)
                update_node1.traceDirection = WALLDIRECT.DOWNRIGHT;
        }

        //남향
        if (PossibleNode_width_all(center.pos_x, center.pos_y - 1,false))
        {
            cost = 10;


            update_node1 = Update_width(center, center.pos_x, center.pos_y-1, cost);
            if (update_node1 != null)
                update_node1.traceDirection = WALLDIRECT.DOWN;
        }

        //남서
        if (PossibleNode_width_all(center.pos_x-1 , center.pos_y - 1,false))
        {
            cost = 14;


            update_node1 = Update_width(center, center.pos_x-1, center.pos_y - 1, cost);
            if (update_node1 != null)
                update_node1.traceDirection = WALLDIRECT.DOWNLEFT;
        }

        //서향
        if (PossibleNode_width_all(center.pos_x-1, center.pos_y,false))
        {
            cost = 10;


            update_node1 = Update_width(center, center.pos_x - 1, center.pos_y, cost);
            if (update_node1 != null)
                update_node1.traceDirection = WALLDIRECT.LEFT;
        }

        //북서
        if (PossibleNode_width_all(center.pos_x - 1, center.pos_y + 1,false))
        {
            cost = 14;


            update_node1 = Update_width(center, center.pos_x-1, center.pos_y + 1, cost);
            if (update_node1 != null)
                update_node1.traceDirection = WALLDIRECT.UPLEFT;
        }
    }

    /// <summary>
    /// A* from startPos toward the rounded targetPos, heuristic GetGHvlues. Without CheckInTB and
    /// with own.target set, it stops at the first popped cell within own.attackAround of the
    /// target. It also stops at the goal cell (H == 0) or when the open list is empty. When the
    /// open list runs dry, extractNode gets null and pathNode stays empty, yet true is still
    /// returned.
    /// </summary>
    public bool DetectPath(UnityEngine.Vector3 startPos, UnityEngine.Vector3 targetPos,bool CheckInTB)
    {
        own.target_wall = null;
        own.wallAttack = false;
        releasePathnode();

        astar_node current_node = null;

        start_pos_x = UnityEngine.Mathf.RoundToInt(startPos.x);
        start_pos_y = UnityEngine.Mathf.RoundToInt(startPos.z);
        end_pos_x = UnityEngine.Mathf.RoundToInt(targetPos.x);
        end_pos_y = UnityEngine.Mathf.RoundToInt(targetPos.z);

        // Must be set before the first SetNode call, because the royal passability test reads it
        // to let the goal cell through.
        royal_target_x = end_pos_x;
        royal_target_y = end_pos_y;


        astar_node start_node = nodeMNG.GetNode(start_pos_x, start_pos_y);

        start_node.node_parent = null;
        start_node.G = 0;
        
        current_node = start_node;

        

        int ut;



        for (ut = 1; ut < looplimited; ut++)
        {
            // CheckInTB decides whether the current target's own cells block the search; see
            // PossibleNode_width_all.
            SetNode(current_node, CheckInTB);
            current_node = FindNode();

            if (!CheckInTB)
            {
                if (own.target != null)
                {
                    float df = own.target.GetDistance(current_node.pos_x, current_node.pos_y);
                    if(df<= own.attackAround)
                    {
                        extractNode(current_node);
                        return true;
                    }
                }
            }



            if (current_node == null)
                break;

            // H is zero only on the goal cell itself, so this is the exact-arrival test.
            if (current_node.H == 0)
                break;

            closedlist.Add(current_node);
            current_node.node_state = NODE_STATE.CLOSED;
        }

       
        // On running out, the open node with the smallest heuristic, the frontier cell nearest the
        // goal, becomes the end; 5000 only has to exceed any H on this grid.
        if (looplimited <= ut)
        {
            int max_l = 5000;
            int best_index = 0;
            int zt;
            for (int i = 0; i < openlist.Count; i++)
            {
                zt = openlist[i].H;
                if (zt < max_l)
                {
                    best_index = i;
                    max_l = zt;
                }
            }

            extractNode(openlist[best_index]);
            return true;
        }
        

        extractNode(current_node);
        return true;
    }

    /// <summary>
    /// Expands the eight neighbours with A* scoring through UpdateNode. Unless the unit always
    /// jumps, each step adds IsWallCrash's cost, and jumpable walls are not priced (ck_all_wall
    /// false). A negative IsWallCrash code adds nothing.
    /// </summary>
    void SetNode(astar_node center, bool CheckInTB)
    {
        int cost;
        int wcrash = 0;
        astar_node update_node;

        

        if (PossibleNode_width_all(center.pos_x, center.pos_y + 1, CheckInTB))
        {
            cost = 10;
            if (!own.alwaysjump)
            {
                wcrash = IsWallCrash(WALLDIRECT.UP, center.pos_x, center.pos_y, false);
                if (wcrash > 0)
                    cost += wcrash;
            }
            
            update_node = UpdateNode(center, center.pos_x, center.pos_y + 1, cost);
            if (update_node != null)
                update_node.traceDirection = WALLDIRECT.UP;
        }

        if (PossibleNode_width_all(center.pos_x + 1, center.pos_y + 1, CheckInTB))
        {
            cost = 14;
            if (!own.alwaysjump)
            {
                wcrash = IsWallCrash(WALLDIRECT.UPRIGHT, center.pos_x, center.pos_y, false);
                if (wcrash > 0)
                    cost += wcrash;
            }

            update_node = UpdateNode(center, center.pos_x + 1, center.pos_y + 1, cost);
            if (update_node != null)
                update_node.traceDirection = WALLDIRECT.UPRIGHT;
        }

        if (PossibleNode_width_all(center.pos_x + 1, center.pos_y, CheckInTB))
        {
            cost = 10;
            if (!own.alwaysjump)
            {
                wcrash = IsWallCrash(WALLDIRECT.RIGHT, center.pos_x, center.pos_y, false);
                if (wcrash > 0)
                    cost += wcrash;
            }

            update_node = UpdateNode(center, center.pos_x + 1, center.pos_y, cost);
            if (update_node != null)
                update_node.traceDirection = WALLDIRECT.RIGHT;
        }

        if (PossibleNode_width_all(center.pos_x + 1, center.pos_y - 1, CheckInTB))
        {
            cost = 14;
            if (!own.alwaysjump)
            {
                wcrash = IsWallCrash(WALLDIRECT.DOWNRIGHT, center.pos_x, center.pos_y, false);
                if (wcrash > 0)
                    cost += wcrash;
            }

            update_node = UpdateNode(center, center.pos_x + 1, center.pos_y - 1, cost);
            if (update_node != null)
                update_node.traceDirection = WALLDIRECT.DOWNRIGHT;
        }

        if (PossibleNode_width_all(center.pos_x, center.pos_y - 1, CheckInTB))
        {
            cost = 10;
            if (!own.alwaysjump)
            {
                wcrash = IsWallCrash(WALLDIRECT.DOWN, center.pos_x, center.pos_y, false);
                if (wcrash > 0)
                    cost += wcrash;
            }

            update_node = UpdateNode(center, center.pos_x, center.pos_y - 1, cost);
            if (update_node != null)
                update_node.traceDirection = WALLDIRECT.DOWN;
        }

        if (PossibleNode_width_all(center.pos_x - 1, center.pos_y - 1, CheckInTB))
        {
            cost = 14;
            if (!own.alwaysjump)
            {
                wcrash = IsWallCrash(WALLDIRECT.DOWNLEFT, center.pos_x, center.pos_y, false);
                if (wcrash > 0)
                    cost += wcrash;
            }

            update_node = UpdateNode(center, center.pos_x - 1, center.pos_y - 1, cost);
            if (update_node != null)
                update_node.traceDirection = WALLDIRECT.DOWNLEFT;
        }

        if (PossibleNode_width_all(center.pos_x - 1, center.pos_y, CheckInTB))
        {
            cost = 10;
            if (!own.alwaysjump)
            {
                wcrash = IsWallCrash(WALLDIRECT.LEFT, center.pos_x, center.pos_y, false);
                if (wcrash > 0)
                    cost += wcrash;
            }

            update_node = UpdateNode(center, center.pos_x - 1, center.pos_y, cost);
            if (update_node != null)
                update_node.traceDirection = WALLDIRECT.LEFT;
        }

        if (PossibleNode_width_all(center.pos_x - 1, center.pos_y + 1, CheckInTB))
        {
            cost = 14;
            if (!own.alwaysjump)
            {
                wcrash = IsWallCrash(WALLDIRECT.UPLEFT, center.pos_x, center.pos_y, false);
                if (wcrash > 0)
                    cost += wcrash;
            }

            update_node = UpdateNode(center, center.pos_x - 1, center.pos_y + 1, cost);
            if (update_node != null)
                update_node.traceDirection = WALLDIRECT.UPLEFT;
        }
    }

    /// <summary>
    /// Neighbour test for DetectPath and the flat-cost searches; royal units use the royal variant
    /// instead.
    /// </summary>
    bool PossibleNode_width_all(int x, int y, bool CheckInTB)
    {
        if (own != null)
        {
            if (own.royalmode)
                return PossibleNode_width_all_royal(x, y, CheckInTB);
        }

        // Coordinates off the grid are accepted at once, before the closed-list and building
        // checks.
        if (x < 0 || y < 0 || x > MAX_XY || y > MAX_XY)
            return true;

        for (int i = 0; i < closedlist.Count; i++)
        {
            if (closedlist[i].pos_x == x && closedlist[i].pos_y == y)
                return false;
        }

        // A living building blocks the cell unless ck_hiddentesla reports it true. The current
        // target's building is an exception: it blocks only when CheckInTB is set, which lets a
        // route end inside the target when CheckInTB is false.
        OBJs obj = ck_building[x, y];
        if (obj != null)
        {
            if (obj.alive)
            {
                if (own != null && own.target != null && own.target.Equals(obj))
                {
                    if (CheckInTB)
                    {
                        if (!own.GD.ck_hiddentesla(obj.master_Index))
                            return false;
                    }
                }
                else
                {
                    if (!s_data.GD.ck_hiddentesla(obj.master_Index))
                        return false;
                }
            }
        }

        

        return true;
    }



    /// <summary>
    /// Same rules as PossibleNode_width_all, plus the goal cell in royal_target_x/royal_target_y is
    /// always accepted, ahead of the closed-list check.
    /// </summary>
    bool PossibleNode_width_all_royal(int x, int y, bool CheckInTB)
    {
        if (x < 0 || y < 0 || x > MAX_XY || y > MAX_XY)
            return true;

        if (x == royal_target_x && y == royal_target_y)
            return true;

        for (int i = 0; i < closedlist.Count; i++)
        {
            if (closedlist[i].pos_x == x && closedlist[i].pos_y == y)
                return false;
        }

        OBJs obj = ck_building[x, y];

        if (obj != null)
        {
            if (obj.alive)
            {
                if (own != null && own.target != null && own.target.Equals(obj))
                {
                    if (CheckInTB)
                    {
                        if (!own.GD.ck_hiddentesla(obj.master_Index))
                            return false;
                    }
                }
                else
                {
                    if (!s_data.GD.ck_hiddentesla(obj.master_Index))
                        return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Picks its own target while it searches. Non-royal units expand by path cost through
    /// SetNode_width, where buildings do not block. At each popped cell they ask
    /// subCheckDisatance_demand for the nearest living building of mode dm, and stop once it is
    /// within own.attackAround. Royal units and exhausted searches instead pick the nearest such
    /// building directly and call DetectPath toward it; no building found returns false.
    /// </summary>
    public bool Detectw_width_demand(int sx, int sz,DETECT_MODE dm)
    {
      

        own.target_wall = null;
        own.wallAttack = false;
        releasePathnode();

        astar_node current_node = null;

        start_pos_x = sx;
        start_pos_y = sz;
        

        astar_node start_node = nodeMNG.GetNode(start_pos_x, start_pos_y);

        start_node.node_parent = null;
        start_node.G = 0;
        
        current_node = start_node;

        int ut;
        // The royal branch discards the start node prepared above and delegates entirely, so royal
        // units never run the wall-priced expansion below.
        if (own.royalmode)
        {
            releaseList();

            own.target = Get_Nearest_Target_With_DetectMode(sx, sz, dm);
            if (own.target == null)
            {
                releaseList();
                return false;
            }
            return DetectPath(own.tr.position, own.target.tr.position, false);
        }

        for (ut=1;ut<looplimited;ut++)
        {
            SetNode_width(current_node);
            current_node = FindNode();
            

            // Distance is measured from the popped cell, so the path ends at the first
            // cheapest-to-reach cell from which some qualifying building is in attack range.
            discheck di = subCheckDisatance_demand(current_node, dm);
            if (di.target != null && di.distance <= own.attackAround)
            {
                own.target = di.target;
                extractNode(current_node);
                return true;
            }


            closedlist.Add(current_node);
            current_node.node_state = NODE_STATE.CLOSED;
        }

        // DetectPath starts from the unit's current transform position, not from (sx, sz).
        if (looplimited <= ut)
        {
            UnityEngine.Debug.Log("looplimited");
            releaseList();
            own.target = Get_Nearest_Target_With_DetectMode(sx, sz, dm);
            if (own.target == null)
            {
                releaseList();
                return false;
            }
            return DetectPath(own.tr.position, own.target.tr.position, false);
        }

        extractNode(current_node);
        return true;
           
    }


    /// <summary>
    /// Same scheme as Detectw_width_demand without the detect-mode filter. Candidates come from
    /// subCheckDisatance, so enemy units are targets too, and the fallback uses Get_Nearest_Target.
    /// Royal units go through the same expansion here instead of being delegated.
    /// </summary>
    public bool Detectw_width(int sx,int sz)
    {
       

        own.target_wall = null;
        own.wallAttack = false;

        releasePathnode();

        astar_node current_node = null;

        start_pos_x = sx;
        start_pos_y = sz;
        

        astar_node start_node = nodeMNG.GetNode(start_pos_x, start_pos_y);

        start_node.node_parent = null;
        start_node.G = 0;
        
        current_node = start_node;


        int ut;

        for (ut = 1; ut < looplimited; ut++)
        {
            SetNode_width(current_node);
            current_node = FindNode();

            

            discheck di = subCheckDisatance(current_node);
            if(di.target!=null && di.distance<= own.attackAround)
            {
                own.target = di.target;
                extractNode(current_node);
                
                return true;
            }


            closedlist.Add(current_node);
            current_node.node_state = NODE_STATE.CLOSED;
        }

        if(looplimited<= ut)
        {
            releaseList();
            own.target = Get_Nearest_Target(sx, sz);
            if (own.target == null)
            {
                releaseList();
                return false;
            }
            return DetectPath(own.tr.position, own.target.tr.position, false);
    
        }

        extractNode(current_node);
        return true;
        
        
    }

    /// <summary>
    /// Returns the nearest living target to the node: buildings first, then enemy units. Buildings
    /// are skipped when they share own.royal_p1 in royal mode or are hidden per ck_hiddentesla
    /// otherwise. Sky units are skipped when own.Donotattacksky() is true. With no candidate,
    /// target is null and distance stays 1000.
    /// </summary>
    discheck subCheckDisatance(astar_node node)
    {
        float dis;
        float dis_val = 1000.0f;
        discheck d;
        d.distance = dis_val;
        d.target = null;

        
        for(int i=0;i<buildings.Count;i++)
        {
            if (!buildings[i].alive)
                continue;

            if(own.royalmode)
            {
                if (own.royal_p1 == buildings[i].royal_p1)
                    continue;
            }
            else
            {
                if (own.GD.ck_hiddentesla(buildings[i].master_Index))
                    continue;
            }
            

            dis = buildings[i].GetDistance(node.pos_x, node.pos_y);
            // The strict comparison keeps the first of equally distant candidates, and a building
            // keeps priority over a unit at exactly the same distance.
            if (dis_val > dis)
            {
                dis_val = dis;
                d.distance = dis_val;
                d.target = buildings[i];
            }
        }

        for (int i = 0; i < enemylist.Count; i++)
        {
            if (!enemylist[i].alive)
                continue;

            if(own.Donotattacksky())
            {
                if (enemylist[i].skyunit)
                    continue;
            }


            dis = enemylist[i].GetDistance(node.pos_x, node.pos_y);
            if (dis_val > dis)
            {
                dis_val = dis;
                d.distance = dis_val;
                d.target = enemylist[i];
            }
        }

        return d;
    }

    /// <summary>
    /// Building-only version of subCheckDisatance restricted to detect_mode == dm; units are never
    /// returned.
    /// </summary>
    discheck subCheckDisatance_demand(astar_node node,DETECT_MODE dm)
    {
        float dis;
        float dis_val = 1000.0f;
        discheck d;
        d.distance = dis_val;
        d.target = null;

        for (int i = 0; i < buildings.Count; i++)
        {
            if (!buildings[i].alive)
                continue;

            if (buildings[i].detect_mode != dm)
                continue;

            if (own.royalmode)
            {
                if (own.royal_p1 == buildings[i].royal_p1)
                    continue;
            }
            else
            {
                if (own.GD.ck_hiddentesla(buildings[i].master_Index))
                    continue;
            }


            dis = buildings[i].GetDistance(node.pos_x, node.pos_y);
            if (dis_val > dis)
            {
                dis_val = dis;
                d.distance = dis_val;
                d.target = buildings[i];
            }
        }

        
        return d;
    }


    /// <summary>
    /// Opens or relaxes a neighbour for the no-heuristic searches: F is set equal to G, so FindNode
    /// orders purely by accumulated cost. It returns the node when it was added or improved and
    /// null otherwise, and callers only update traceDirection on non-null.
    /// </summary>
    astar_node Update_width(astar_node node, int go_x, int go_y, int gvalue)
    {
        astar_node go_node = null;
        go_node = IsInOpenlist(go_x, go_y);

        if (go_node == null)
        {
            go_node = nodeMNG.GetNode(go_x, go_y);

            go_node.node_parent = node;
            go_node.G = node.G+gvalue;
            go_node.F = go_node.G;
            go_node.node_state = NODE_STATE.OPEN;
            openlist.Add(go_node);
        }
        else
        {
            // A node already open is re-parented only for a strictly cheaper G; equal costs keep
            // the first parent found.
            if (node.G + gvalue < go_node.G)
            {
                go_node.G = node.G + gvalue;
                go_node.F = go_node.G;
                go_node.node_parent = node;
            }
            else
                return null;
        }

        return go_node;
    }

    /// <summary>
    /// A* version of Update_width. H is computed once, when the node first enters the open list,
    /// toward end_pos_x/end_pos_y; a later relaxation keeps that H and only lowers G and F.
    /// </summary>
    astar_node UpdateNode(astar_node node, int go_x, int go_y, int gvalue)
    {
        astar_node go_node = null;
        go_node = IsInOpenlist(go_x, go_y);

        if (go_node == null)
        {
            go_node = nodeMNG.GetNode(go_x, go_y);

            go_node.node_parent = node;
            go_node.G = node.G + gvalue;
            // Example: a neighbour at (3,4) with goal (7,6) gets H = GetGHvlues(3,4,7,6) = 2
            // straight x 10 + 2 diagonal x 14 = 48.
            go_node.H = GetGHvlues(go_x, go_y, end_pos_x, end_pos_y);
            go_node.F = go_node.G + go_node.H;
            go_node.node_state = NODE_STATE.OPEN;
            openlist.Add(go_node);

        }
        else
        {
            if (node.G + gvalue < go_node.G)
            {
                go_node.G = node.G + gvalue;
                go_node.F = go_node.G + go_node.H;
                go_node.node_parent = node;
            }
            else
                return null;
        }

        return go_node;
    }

    /// <summary>
    /// Neighbour expansion for Detectw_width and Detectw_width_demand: closed cells are the only
    /// obstacle (PossibleNode_width), wall crossings are priced unless own.alwaysjump, and scoring
    /// uses Update_width so F = G.
    /// </summary>
    void SetNode_width(astar_node center)
    {
        int cost;
        astar_node update_node;

        int wall_val = 0;

        if (PossibleNode_width(center.pos_x, center.pos_y + 1))
        {
            cost = 10;
            if (!own.alwaysjump)
            {
                if(own.royalmode)
                    wall_val = IsWallCrash(WALLDIRECT.UP, center.pos_x, center.pos_y, true);
                else
                    wall_val = IsWallCrash(WALLDIRECT.UP, center.pos_x, center.pos_y,false);
                

                if (wall_val > 0)
                    cost += wall_val;
            }
              


            update_node = Update_width(center, center.pos_x, center.pos_y + 1, cost);
            if (update_node != null)
                update_node.traceDirection = WALLDIRECT.UP;
        }

        if (PossibleNode_width(center.pos_x + 1, center.pos_y + 1))
        {
            cost = 14;
            if(!own.alwaysjump)
            {
                wall_val = IsWallCrash(WALLDIRECT.UPRIGHT, center.pos_x, center.pos_y, false);
                if (wall_val > 0)
                    cost += wall_val;
            }

            update_node = Update_width(center, center.pos_x + 1, center.pos_y + 1, cost);
            if (update_node != null)
                update_node.traceDirection = WALLDIRECT.UPRIGHT;
        }

        if (PossibleNode_width(center.pos_x + 1, center.pos_y))
        {
            cost = 10;
            if (!own.alwaysjump)
            {
                wall_val = IsWallCrash(WALLDIRECT.RIGHT, center.pos_x, center.pos_y, false);
                if (wall_val > 0)
                    cost += wall_val;
            }

            update_node = Update_width(center, center.pos_x + 1, center.pos_y, cost);
            if (update_node != null)
                update_node.traceDirection = WALLDIRECT.RIGHT;
        }

        if (PossibleNode_width(center.pos_x + 1, center.pos_y - 1))
        {
            cost = 14;

            if (!own.alwaysjump)
            {
                wall_val = IsWallCrash(WALLDIRECT.DOWNRIGHT, center.pos_x, center.pos_y, false);
                if (wall_val > 0)
                    cost += wall_val;
            }

            update_node = Update_width(center, center.pos_x + 1, center.pos_y - 1, cost);
            if (update_node != null)
                update_node.traceDirection = WALLDIRECT.DOWNRIGHT;
        }

        if (PossibleNode_width(center.pos_x, center.pos_y - 1))
        {
            cost = 10;

            if (!own.alwaysjump)
            {
                wall_val = IsWallCrash(WALLDIRECT.DOWN, center.pos_x, center.pos_y, false);
                if (wall_val > 0)
                    cost += wall_val;
            }

            update_node = Update_width(center, center.pos_x, center.pos_y - 1, cost);
            if (update_node != null)
                update_node.traceDirection = WALLDIRECT.DOWN;
        }

        if (PossibleNode_width(center.pos_x - 1, center.pos_y - 1))
        {
            cost = 14;

            if (!own.alwaysjump)
            {
                wall_val = IsWallCrash(WALLDIRECT.DOWNLEFT, center.pos_x, center.pos_y, false);
                if (wall_val > 0)
                    cost += wall_val;
            }

            update_node = Update_width(center, center.pos_x - 1, center.pos_y - 1, cost);
            if (update_node != null)
                update_node.traceDirection = WALLDIRECT.DOWNLEFT;
        }

        if (PossibleNode_width(center.pos_x - 1, center.pos_y))
        {
            cost = 10;
            if (!own.alwaysjump)
            {
                wall_val = IsWallCrash(WALLDIRECT.LEFT, center.pos_x, center.pos_y, false);
                if (wall_val > 0)
                    cost += wall_val;
            }

            update_node = Update_width(center, center.pos_x - 1, center.pos_y, cost);
            if (update_node != null)
                update_node.traceDirection = WALLDIRECT.LEFT;
        }

        if (PossibleNode_width(center.pos_x - 1, center.pos_y + 1))
        {
            cost = 14;

            if (!own.alwaysjump)
            {
                wall_val = IsWallCrash(WALLDIRECT.UPLEFT, center.pos_x, center.pos_y, false);
                if (wall_val > 0)
                    cost += wall_val;
            }

            update_node = Update_width(center, center.pos_x - 1, center.pos_y + 1, cost);
            if (update_node != null)
                update_node.traceDirection = WALLDIRECT.UPLEFT;
        }
    }
   
    /// <summary>
    /// Only the closed list is checked; buildings and grid bounds are not, so these searches can
    /// pass through buildings.
    /// </summary>
    bool PossibleNode_width(int x, int y)
    {


        for (int i = 0; i < closedlist.Count; i++)
        {
            if (closedlist[i].pos_x == x && closedlist[i].pos_y == y)
                return false;
        }

        return true;
    }

	// ------------ attack wall
	public bool DetectWall()
	{
        // Plans a route toward the cell of own.target nearest the unit, always pricing wall
        // crossings (own.alwaysjump is ignored). It then cuts pathNode back so it ends at the cell
        // before the first wall crossed, with that wall set as own.target_wall. Returns false with
        // an empty path when the expansion cap is hit. own.target must be set.
        releaseList();
        releasePathnode();
        cm.resetPM();

        astar_node current_node = null;

        start_pos_x = UnityEngine.Mathf.RoundToInt(own.tr.position.x);
        start_pos_y = UnityEngine.Mathf.RoundToInt(own.tr.position.z);
        
        // The goal is the target's near cell as returned by getNearNode_int for the start, and the
        // search stops when the popped node's H reaches 0 at that cell.
        INTVector2 nextp = own.target.getNearNode_int(start_pos_x, start_pos_y);
        end_pos_x = nextp.x;
        end_pos_y = nextp.y;

        astar_node start_node = nodeMNG.GetNode(start_pos_x, start_pos_y);

        start_node.node_parent = null;
        start_node.traceDirection = WALLDIRECT.ROOT;
        start_node.G = 0;

        current_node = start_node;

        int ut;
        for (ut = 1; ut < looplimited; ut++)
        {
            SetNode_ForFindingWall(current_node);
            current_node = FindNode();

            if (current_node.H == 0)
                break;

            closedlist.Add(current_node);
            current_node.node_state = NODE_STATE.CLOSED;
            // Marks each expanded cell in the scene with a "checked" object of cm, which the next
            // call clears.
            cm.GetObjectforPM(new UnityEngine.Vector3(current_node.pos_x, 1, current_node.pos_y), "" + current_node.F);

        }

        // On exhaustion the remaining open cells are also marked in the scene before the lists are
        // released.
        if (looplimited <= ut)
        {
            for (int i = 0; i < openlist.Count; i++)
            {
                cm.GetObjectforPM(new UnityEngine.Vector3(openlist[i].pos_x, 1, openlist[i].pos_y), "" + openlist[i].F);
            }



            releaseList();
            return false;
        }

        extractNode(current_node);

        

        OBJs catk;

        // Scans in travel order (from the back) for the first step between consecutive path nodes
        // that crosses non-jumpable walls; afterwards n is the index of the cell the crossing
        // starts from, or 0 if none is found.
        int n = pathNode.Count - 1;
        for(;n>0 ;n--)
        {
            if (IsWallCrash(pathNode[n - 1].traceDirection, pathNode[n].pos_x, pathNode[n].pos_y, false) > 0)
            {
                catk = GetWallNearestTarget(pathNode[n - 1].traceDirection, pathNode[n].pos_x, pathNode[n].pos_y);
                own.target_wall = (wall)catk;
                own.wallAttack = true;
                
                break;
            }
        }

        // Drops the n goal-side nodes so the walk stops before the wall, e.g. with 5 nodes and a
        // crossing found at n = 3, three are removed and only the former entries 3 and 4 remain.
        // These nodes leave pathNode without releaseNode being called on them.
        for (; n > 0; n--)
        {
            pathNode.RemoveAt(0);
        }

        return true;
		
	}



    /// <summary>
    /// Nearest living building with the given detect mode, filtered by royal side or ck_hiddentesla
    /// like subCheckDisatance. Only OFFENSE units search, so any other mode returns null. The
    /// starting bound of 100 means buildings 100 or more away are never returned.
    /// </summary>
    public OBJs Get_Nearest_Target_With_DetectMode(float x, float z,DETECT_MODE dmode)
    {
        float max = 100.0f;
        float distance;

        OBJs com = null;

    

        UnityEngine.Vector3 targetpos = UnityEngine.Vector3.zero;
        targetpos.x = x;
        targetpos.z = z;

        int i = 0;
        if (own.umode == UNIT_MODE.OFFENSE)
        {

            for (i = 0; i < buildings.Count; i++)
            {
                if (!buildings[i].alive)
                    continue;

                if (dmode != buildings[i].detect_mode)
                    continue;

                if(own.royalmode)
                {
                    if (own.royal_p1 == buildings[i].royal_p1)
                        continue;
                }
                else
                {
                    if (own.GD.ck_hiddentesla(buildings[i].master_Index))
                        continue;
                }
               
                distance = buildings[i].GetDistance(x, z);          

                if(distance < max)
                {
                    max = distance;
                    com = buildings[i];
                }
            }
        }


        return com;

    }
    /// <summary>
    /// Nearest target for royal units, bound 1000. OFFENSE units check buildings of the other royal
    /// side, then enemy units; other modes check enemy units only.
    /// </summary>
    public OBJs Get_Nearest_Target_royal(float x, float z)
    {
        float max = 1000.0f;
        float distance;

        OBJs com = null;

        UnityEngine.Vector3 targetpos = UnityEngine.Vector3.zero;
        targetpos.x = x;
        targetpos.z = z;

        int i = 0;
        if (own.umode == UNIT_MODE.OFFENSE)
        {
            

            for (i = 0; i < buildings.Count; i++)
            {
                if (!buildings[i].alive)
                    continue;
               

                if (own.royal_p1 == buildings[i].royal_p1)
                    continue;


                distance = buildings[i].GetDistance(x, z);

                if (distance < max)
                {
                    // A building replaces the current choice only when more than 1.0 nearer.
                    // Example: buildings at 20 then 19.5 keep the first; one at 18 would replace
                    // it.
                    if (UnityEngine.Mathf.Abs(distance - max) > 1.0f)
                    {
                        max = distance;
                        com = buildings[i];
                    }
                }

                
            }

                // Enemy units use a plain nearer test against the building distance already found,
                // so a unit at 19.5 still beats a building at 20.
                for (i = 0; i < enemylist.Count; i++)
                {
                    if (!enemylist[i].alive)
                        continue;

                if (own.Donotattacksky())
                {
                    if (enemylist[i].skyunit)
                        continue;
                }

                    distance = enemylist[i].GetDistance(x, z);

                    if (distance < max)
                    {
                        max = distance;
                        com = enemylist[i];
                    }
                }

         
        }
        else
        {
            for (i = 0; i < enemylist.Count; i++)
            {
                if (!enemylist[i].alive)
                    continue;

                if (own.Donotattacksky())
                {
                    if (enemylist[i].skyunit)
                        continue;
                }


                distance = enemylist[i].GetDistance(x, z);

                if (distance < max)
                {
                    max = distance;
                    com = enemylist[i];
                }
            }
        }
        
        return com;
    }

    /// <summary>
    /// Nearest target without a detect-mode filter. OFFENSE units consider buildings, filtered as
    /// in subCheckDisatance, then enemy units, which win only when strictly nearer. Other modes
    /// consider units only; sky units are skipped when own.Donotattacksky() is true.
    /// </summary>
    public OBJs Get_Nearest_Target(float x, float z)
    {
        float max = 1000.0f;
        float distance;

        OBJs com = null;

        UnityEngine.Vector3 targetpos = UnityEngine.Vector3.zero;
        targetpos.x = x;
        targetpos.z = z;

        int i = 0;
        if (own.umode == UNIT_MODE.OFFENSE)
        {
            for (i = 0; i < buildings.Count; i++)
            {
                if (!buildings[i].alive)
                    continue;

                if(own.royalmode)
                {
                    if (own.royal_p1 == buildings[i].royal_p1)
                        continue;
                }
                else
                {
                    if (own.GD.ck_hiddentesla(buildings[i].master_Index))
                        continue;
                }
               

                distance = buildings[i].GetDistance(x, z);

              
                if (distance < max)
                {
                    max = distance;
                    com = buildings[i];
                }
            }

            for (i = 0; i < enemylist.Count; i++)
            {
                if (!enemylist[i].alive)
                    continue;

                if (own.Donotattacksky())
                {
                    if (enemylist[i].skyunit)
                        continue;
                }


                distance = enemylist[i].GetDistance(x, z);

                if (distance < max)
                {
                    max = distance;
                    com = enemylist[i];
                }
            }
        }
        else
        {
            for (i = 0; i < enemylist.Count; i++)
            {
                if (!enemylist[i].alive)
                    continue;

                if (own.Donotattacksky())
                {
                    if (enemylist[i].skyunit)
                        continue;
                }

                distance = enemylist[i].GetDistance(x, z);

                if (distance < max)
                {
                    max = distance;
                    com = enemylist[i];
                }
            }
        }

        return com;
    }


    wall getwall(int x, int y)
    {
        return ckwalls[x, y];
    }

    /// <summary>
    /// Picks which wall to attack for a step in direction wd from the given cell. A diagonal step
    /// has a single wall cell. A straight step has the same pair CkCrash tests: a jumpable wall is
    /// preferred, otherwise the one nearer own.target. When neither is jumpable and there is no
    /// target, b is returned.
    /// </summary>
    OBJs GetWallNearestTarget(WALLDIRECT wd, int center_x, int center_y)
    {
        int a1 = 0, a2 = 0, b1 = 0, b2 = 0;
        switch (wd)
        {
            case WALLDIRECT.UP:
                a1 = center_x;
                a2 = center_y;
                b1 = center_x - 1;
                b2 = center_y;
                break;
            case WALLDIRECT.DOWN:
                a1 = center_x - 1;
                a2 = center_y - 1;
                b1 = center_x;
                b2 = center_y - 1;
                break;
            case WALLDIRECT.LEFT:
                a1 = center_x - 1;
                a2 = center_y;
                b1 = center_x - 1;
                b2 = center_y - 1;
                break;
            case WALLDIRECT.RIGHT:
                a1 = center_x;
                a2 = center_y;
                b1 = center_x;
                b2 = center_y - 1;
                break;
            case WALLDIRECT.UPLEFT:
                return getwall(center_x - 1, center_y);
            case WALLDIRECT.UPRIGHT:
                return getwall(center_x, center_y);
            case WALLDIRECT.DOWNLEFT:
                return getwall(center_x - 1, center_y - 1);
            case WALLDIRECT.DOWNRIGHT:
                return getwall(center_x, center_y - 1);
        }
        OBJs a = getwall(a1, a2);
        OBJs b = getwall(b1, b2);



        if (own.GD.ckJumpwall((wall)a))
            return a;

        if (own.GD.ckJumpwall((wall)b))
            return b;




        // a wins only when strictly nearer the target; equal distances fall through to b.
        if (own.target != null)
        {
            if (own.target.GetDistance(a1, a2) < own.target.GetDistance(b1, b2))
            {
                return getwall(a1, a2);
            }
        }

        return getwall(b1, b2);
    }

    /// <summary>
    /// Cost of a straight step between two wall cells, both of which must lie in 0 to 43. Negative
    /// codes mean no crossing: -2 or -3 for off-grid, -4 or -5 for missing or dead walls, -6 or -7
    /// for a jumpable wall when ck_all_wall is false. Callers only test for a value above zero.
    /// </summary>
    int CkCrash(int x1,int y1, int x2,int y2, bool ck_all_wall)
    {
        if (x1 < 0 || x1 >= MAX_XY || y1 < 0 || y1 >= MAX_XY)
            return -2;

        if (x2 < 0 || x2 >= MAX_XY || y2 < 0 || y2 >= MAX_XY)
            return -3;

        if (ckwalls[x1,y1]==null || !ckwalls[x1,y1].alive)
            return -4;

        if (ckwalls[x2,y2]==null || !ckwalls[x2,y2].alive)
            return -5;

        if (!ck_all_wall)
        {
      
            if (own.GD.ckJumpwall(ckwalls[x1, y1]))
                return - 6;
        }

        if (!ck_all_wall)
        {
            
            if (own.GD.ckJumpwall(ckwalls[x2, y2]))
                return -7;
        }

        // Either wall below its maxHP yields the weak cost; the second wall's HP is read only when
        // the first is at full HP.
        if (ckwalls[x1,y1].currentHP<ckwalls[x1,y1].maxHP)
        {
            return wallvalue_weak;
        }
        else
        {
            if (ckwalls[x2, y2].currentHP < ckwalls[x2, y2].maxHP)
            {
                return wallvalue_weak;
            }
        }

        return wallvalue;
    }

    /// <summary>
    /// Cost of a diagonal step past one wall cell, -1 when there is no crossing. The same range,
    /// alive and jumpable tests apply as in CkCrash, plus a master_Index below
    /// s_data.GD.start_wall_index counts as no wall.
    /// </summary>
    int CkCrash2(int x, int y, bool ck_all_wall)
    {
        if (x < 0 || x >= MAX_XY || y < 0 || y >= MAX_XY)
            return -1;

        if (ckwalls[x,y]==null)
            return -1;

        if (ckwalls[x, y].master_Index < s_data.GD.start_wall_index)
            return -1;

        if (!ckwalls[x, y].alive)
            return -1;

        if (! ck_all_wall)
        {
            
            if (own.GD.ckJumpwall(ckwalls[x, y]))
                return - 1;
        }

        if(ckwalls[x, y].currentHP < ckwalls[x, y].maxHP)
        {
            return wallvalue_weak;
        }

        return wallvalue;
    }

    /// <summary>
    /// Random spawn point around (cx, cy) within number cells. It first finds how far the row
    /// extends each way before a living building or a wall crossing (all walls count), then picks a
    /// float x in that span. It rounds that x and repeats along the column for y. With number 0 or
    /// less neither loop runs, and the result is (0, 0).
    /// </summary>
    public UnityEngine.Vector2 Get_Summon_Position(int cx,int cy,int number)
    {
        float l = 0.0f;
        float r = 0.0f;
        float d = 0.0f;
        float u = 0.0f;

        bool maxflag = false;
        bool minflag = false;


        UnityEngine.Vector2 loc=new UnityEngine.Vector2();

        // Example: number 3, cx 10, building at (12, cy): i = 0 finds (11, cy) free, so r = 11. At
        // i = 1 (12, cy) is occupied, so r stays 11 and the right side stops; the left side
        // continues until blocked or i reaches 2.
        for (int i=0;i<number;i++)
        {
            if(!maxflag)
            {
                if(crashbuliding(cx+(i+1), cy) || IsWallCrash(WALLDIRECT.RIGHT,cx+i,cy, true)>0)
                {
                    r = cx + i;
                    maxflag = true;
                }
                else
                {
                    r = cx + (i + 1);
                }
            }

            if(!minflag)
            {
                if (crashbuliding(cx - (i + 1), cy) || IsWallCrash(WALLDIRECT.LEFT, cx-i, cy, true) > 0)
                {
                    l = cx - i;
                    minflag = true;
                }
                else
                {
                    l = cx - (i + 1);
                }
            }

            if (minflag && maxflag)
                break;
        }

        // The float Range form includes both ends, so l or r themselves can be chosen; the column
        // scan then runs from the rounded x.
        loc.x = UnityEngine.Random.Range(l, r);
        cx = UnityEngine.Mathf.RoundToInt(loc.x);

        maxflag = false;
        minflag = false;
        for (int i = 0; i < number; i++)
        {
            if (!maxflag)
            {
                if(crashbuliding(cx, cy + (i + 1)) || IsWallCrash(WALLDIRECT.UP,cx,cy+i, true) > 0)
                {
                    u = cy + i;
                    maxflag = true;
                }
                else
                {
                    u = cy + (i + 1);
                }
            }

            if (!minflag)
            {
                if (crashbuliding(cx, cy - (i + 1)) || IsWallCrash(WALLDIRECT.DOWN,cx,cy-i, true) > 0)
                {
                    d = cy - i;
                    minflag = true;
                }
                else
                {
                    d = cy - (i + 1);
                }
            }

            if (minflag && maxflag)
                break;
        }

        loc.y = UnityEngine.Random.Range(d, u);


        return loc;
    }

    /// <summary>
    /// Same as the overload above with a fixed reach of two cells in each direction.
    /// </summary>
    public UnityEngine.Vector2 Get_Summon_Position(int cx, int cy)
    {
        float l,r,d,u;

        if (crashbuliding(cx + 1, cy) || IsWallCrash(WALLDIRECT.RIGHT, cx, cy, true) > 0 )
        {
            r = cx ;

        }
        else
        {
            if (crashbuliding(cx + 2, cy) || IsWallCrash(WALLDIRECT.RIGHT, cx+1, cy, true) > 0)
            {
                r = cx+1;
            }
            else
            {
                r = cx + 2;
            }
        }

        if (crashbuliding(cx - 1, cy) || IsWallCrash(WALLDIRECT.LEFT, cx, cy, true) > 0)
        {
            l = cx ;
        }
        else
            if (crashbuliding(cx - 2, cy) || IsWallCrash(WALLDIRECT.LEFT, cx-1, cy, true) > 0)
        {
            l = cx-1;
        }
        else
        {
            l = cx - (2);
        }
        


        UnityEngine.Vector2 loc = new UnityEngine.Vector2();

        loc.x = UnityEngine.Random.Range(l, r);
        cx = UnityEngine.Mathf.RoundToInt(loc.x);

        if (crashbuliding(cx, cy + 1) || IsWallCrash(WALLDIRECT.UP, cx, cy, true) > 0 )
        {
            u = cy ;
        }
        else
        if (crashbuliding(cx, cy + 2) || IsWallCrash(WALLDIRECT.UP, cx, cy + 1, true) > 0)
        {
            u = cy + 1;
        }
        else
            u = cy + (2);


        if (crashbuliding(cx, cy - 1) || IsWallCrash(WALLDIRECT.DOWN, cx, cy, true) > 0)
        {
            d = cy;
        }
        else
        if (crashbuliding(cx, cy - 2) || IsWallCrash(WALLDIRECT.DOWN, cx, cy-1, true) > 0)
        {
            d = cy - 1;
        }
        else
            d = cy - 2;


        loc.y = UnityEngine.Random.Range(d, u);


        return loc;
    }


    /// <summary>
    /// True only for an in-grid cell holding a living building; off-grid and dead buildings count
    /// as free.
    /// </summary>
    bool crashbuliding(int x,int y)
    {
        if (x < 0 || x > MAX_XY || y < 0 || y > MAX_XY)
            return false;

        OBJs d = ck_building[x,y];
        if (d != null)
        {
            if (d.alive)
                return true;


        }

        return false;
    }

	/// <summary>
	/// Extra cost of stepping from (center_x, center_y) in direction wd, or a value of 0 or less
	/// when no living wall pair (straight) or wall (diagonal) is crossed. Straight steps are
	/// refused with -1 on the edges where the pair would leave the grid. ck_all_wall true counts
	/// jumpable walls too.
	/// </summary>
	public int IsWallCrash ( WALLDIRECT wd, int center_x,int center_y, bool ck_all_wall)
	{
		switch (wd) {
		

                case WALLDIRECT.UP:
                    if (center_x == 0 || center_x == MAX_XY || center_y == MAX_XY)
                        return -1;
                    return CkCrash (center_x - 1, center_y, center_x, center_y,ck_all_wall);

                    

                case WALLDIRECT.DOWN:
                    if (center_x == 0 || center_x == MAX_XY || center_y == 0)
                        return -1;
                    return CkCrash (center_x - 1, center_y - 1, center_x, center_y - 1, ck_all_wall);

               

                case WALLDIRECT.LEFT:
                    if (center_x == 0 || center_y == 0 || center_y == MAX_XY)
                        return -1;
                    return CkCrash (center_x - 1, center_y, center_x - 1, center_y - 1, ck_all_wall);

                    

                case WALLDIRECT.RIGHT:
                    if (center_x == MAX_XY || center_y == 0 || center_y == MAX_XY)
                        return -1;
                    return CkCrash (center_x, center_y, center_x, center_y - 1, ck_all_wall);

                    
                case WALLDIRECT.UPLEFT:
                    return CkCrash2 (center_x - 1, center_y, ck_all_wall);

                case WALLDIRECT.UPRIGHT:
                    return CkCrash2 (center_x, center_y, ck_all_wall);

                case WALLDIRECT.DOWNLEFT:
                    return CkCrash2 (center_x - 1, center_y - 1, ck_all_wall);

                case WALLDIRECT.DOWNRIGHT:
                    return CkCrash2 (center_x, center_y - 1, ck_all_wall);

                default:
                    return -1;
		}
		
	}

    /// <summary>
    /// Wall blocking the step into the next path node, or null when the path is empty or no
    /// crossing is found. It covers the first step from the start cell, which extractNode's wall
    /// scan does not reach.
    /// </summary>
    public OBJs  Isblocked()
    {
            OBJs temp = null;
            if (pathNode.Count > 0)
            {

                temp = sub_Isblocked(pathNode[pathNode.Count - 1]);

            }
            return temp;
    }

    /// <summary>
    /// Steps back one cell against nextnode.traceDirection to find the cell the step began on, e.g.
    /// a step UP into (6,8) began on (6,7). It then tests that step with all walls counted. A
    /// direction outside the eight cases, such as ROOT, reaches IsWallCrash's default and gives no
    /// wall.
    /// </summary>
    OBJs sub_Isblocked(astar_node nextnode)
    {
        int searchx = 0;
        int searchy = 0;

        switch (nextnode.traceDirection)
        {
            case WALLDIRECT.UP:
                searchx = nextnode.pos_x;
                searchy = nextnode.pos_y - 1;
                break;

            case WALLDIRECT.RIGHT:
                searchx = nextnode.pos_x - 1;
                searchy = nextnode.pos_y;
                break;

            case WALLDIRECT.DOWN:
                searchx = nextnode.pos_x;
                searchy = nextnode.pos_y + 1;
                break;

            case WALLDIRECT.LEFT:
                searchx = nextnode.pos_x + 1;
                searchy = nextnode.pos_y;
                break;

            case WALLDIRECT.UPRIGHT:
                searchx = nextnode.pos_x - 1;
                searchy = nextnode.pos_y - 1;
                break;

            case WALLDIRECT.DOWNRIGHT:
                searchx = nextnode.pos_x - 1;
                searchy = nextnode.pos_y + 1;
                break;

            case WALLDIRECT.UPLEFT:
                searchx = nextnode.pos_x + 1;
                searchy = nextnode.pos_y - 1;
                break;

            case WALLDIRECT.DOWNLEFT:
                searchx = nextnode.pos_x + 1;
                searchy = nextnode.pos_y + 1;
                break;
        }

        if (IsWallCrash(nextnode.traceDirection, searchx, searchy, true) > 0)
            return GetWallNearestTarget(nextnode.traceDirection,searchx,searchy);

        return null;
    }

    /// <summary>
    /// Pops the next step (the last element) and returns its cell as a world position with y = 0
    /// and the grid y on z. The list must be non-empty, or indexing at Count - 1 throws. The popped
    /// node gets useThis = false and is no longer reached by releasePathnode.
    /// </summary>
    public UnityEngine.Vector3 decountPathnode()
    {
        UnityEngine.Vector3 pos = UnityEngine.Vector3.zero;

        astar_node node = pathNode[pathNode.Count - 1];
        pathNode.RemoveAt(pathNode.Count - 1);

        pos.x = node.pos_x;
        pos.z = node.pos_y;

        node.useThis = false;

        return pos;
    }

    /// <summary>
    /// Nodes already marked PATH are kept for the current path; releasePathnode and
    /// decountPathnode free them.
    /// </summary>
    void releaseList()
    {
        int i = 0;
        for (i = 0; i < openlist.Count; i++)
        {
            if (openlist[i].node_state != NODE_STATE.PATH)
            {
                openlist[i].releaseNode();
            }
        }
        openlist.Clear();

        for (i = 0; i < closedlist.Count; i++)
        {
            if (closedlist[i].node_state != NODE_STATE.PATH)
            closedlist[i].releaseNode();
        }
        closedlist.Clear();
    }

    public void releasePathnode()
    {
        for (int i = 0; i < pathNode.Count; i++)
        {
            pathNode[i].releaseNode();
        }
        pathNode.Clear();
    }

    /// <summary>
    /// Walks parents from end_node, marking each node PATH and appending it, so pathNode runs goal
    /// first. Then, unless the unit always jumps or is royal, it sets own.target_wall to the first
    /// wall crossed in travel order, counting all walls. Last, it releases the search lists,
    /// sparing PATH nodes.
    /// </summary>
    void extractNode(astar_node end_node)
    {
        astar_node my_Node=end_node;


        while (my_Node != null)
        {
            my_Node.node_state = NODE_STATE.PATH;
            pathNode.Add(my_Node);


            if (my_Node.node_parent == null)
                break;
            my_Node = my_Node.node_parent;
            // The node whose parent is null is the start cell, so it is left out: the path holds
            // only cells still to be walked. A start-only result (end_node being the start) still
            // adds that one node through the earlier break.
            if(my_Node.node_parent==null)
                break;

        }
        
        if (!own.alwaysjump)
        {
            if (!own.royalmode)
            {
                OBJs catk;
                // pathNode[i - 1].traceDirection is the step from pathNode[i] into it, so each
                // iteration tests one step of the route; the loop runs from the start end toward
                // the goal.
                for (int i = pathNode.Count - 1; i > 0; i--)
                {
                    if (IsWallCrash(pathNode[i - 1].traceDirection, pathNode[i].pos_x, pathNode[i].pos_y, true) > 0)
                    {
                        catk = GetWallNearestTarget(pathNode[i - 1].traceDirection, pathNode[i].pos_x, pathNode[i].pos_y);
                        own.target_wall = (wall)catk;
                        own.wallAttack = true;
                        UnityEngine.Debug.Log("wallatckt");
                        break;
                    }
                }
            }
        }

       
        // Releasing here is what leaves openlist and closedlist empty for the next search; nodes
        // now marked PATH survive because releaseList skips them.
        releaseList();
    }


    /// <summary>
    /// Removes and returns the open node with the lowest F, keeping the earliest among equals; null
    /// when the list is empty.
    /// </summary>
    astar_node FindNode_poison()
    {
        if (openlist.Count <= 0)
            return null;


        int i;
        int index = 0;
        astar_node node_low = openlist[0];

        for (i = 1; i < openlist.Count; i++)
        {
            if (node_low.F > openlist[i].F)
            {
                node_low = openlist[i];
                index = i;
            }
        }



        openlist.RemoveAt(index);


        return node_low;
    }

    /// <summary>
    /// Like FindNode_poison, but on equal F a later node with lower H may win, only when
    /// Random.value exceeds 0.5. Ties are therefore broken at random and the same input can yield
    /// different paths.
    /// </summary>
    astar_node FindNode()
    {
        if (openlist.Count <= 0)
            return null;


        int i;
        int index = 0;
        astar_node node_low = openlist[0];

        for (i = 1; i < openlist.Count; i++)
        {
            if (node_low.F > openlist[i].F)
            {
                node_low = openlist[i];
                index = i;
            }
            else if (node_low.F == openlist[i].F)
            {
                if(UnityEngine.Random.value > 0.5f)
                {
                    if(node_low.H > openlist[i].H)
                    {
                        node_low = openlist[i];
                        index = i;
                    }
                    
                }

            }
        }



        openlist.RemoveAt(index);


        return node_low;
    }


	/// <summary>
	/// A* neighbour expansion for DetectWall. PossibleNode decides passability and wall crossings
	/// are always priced; non-jumpable walls only, since ck_all_wall is false.
	/// </summary>
	void  SetNode_ForFindingWall( astar_node center)
	{

		int cost;
		int wcrash=0;
		astar_node update_node;



		if(PossibleNode(center.pos_x,center.pos_y+1))
		{
			cost=10;
			wcrash=IsWallCrash(WALLDIRECT.UP,center.pos_x,center.pos_y, false);
			if(wcrash>0)
				cost+=wcrash;
			
			update_node=UpdateNode(center,center.pos_x,center.pos_y+1,cost);
			if(update_node!=null)
				update_node.traceDirection=WALLDIRECT.UP;
		}

		if(PossibleNode(center.pos_x+1,center.pos_y+1))
		{
			cost=14;
			wcrash=IsWallCrash(WALLDIRECT.UPRIGHT,center.pos_x,center.pos_y, false);
			if(wcrash>0)
				cost+=wcrash;
			
			update_node=UpdateNode(center,center.pos_x+1,center.pos_y+1,cost);
			if(update_node!=null)
				update_node.traceDirection=WALLDIRECT.UPRIGHT;
		}

		if(PossibleNode(center.pos_x+1,center.pos_y))
		{
			cost=10;
			wcrash=IsWallCrash(WALLDIRECT.RIGHT,center.pos_x,center.pos_y, false);
			if(wcrash>0)
				cost+=wcrash;
			
			update_node=UpdateNode(center,center.pos_x+1,center.pos_y,cost);
			if(update_node!=null)
				update_node.traceDirection=WALLDIRECT.RIGHT;
		}

		if(PossibleNode(center.pos_x+1,center.pos_y-1))
		{
			cost=14;
			wcrash=IsWallCrash(WALLDIRECT.DOWNRIGHT,center.pos_x,center.pos_y, false);
			if(wcrash>0)
				cost+=wcrash;
			
			update_node=UpdateNode(center,center.pos_x+1,center.pos_y-1,cost);
			if (update_node != null)
				update_node.traceDirection=WALLDIRECT.DOWNRIGHT;
		}

		if(PossibleNode(center.pos_x,center.pos_y-1))
		{
			cost=10;
			wcrash=IsWallCrash(WALLDIRECT.DOWN,center.pos_x,center.pos_y, false);
			if(wcrash>0)
				cost+=wcrash;
			
			update_node=UpdateNode(center,center.pos_x,center.pos_y-1,cost);
			if(update_node!=null)
				update_node.traceDirection=WALLDIRECT.DOWN;
		}

		if(PossibleNode(center.pos_x-1,center.pos_y-1))
		{
			cost=14;
			wcrash=IsWallCrash(WALLDIRECT.DOWNLEFT,center.pos_x,center.pos_y, false);
			if(wcrash>0)
				cost+=wcrash;
			
			update_node= UpdateNode(center,center.pos_x-1,center.pos_y-1,cost);
			if(update_node!=null)
				update_node.traceDirection=WALLDIRECT.DOWNLEFT;
		}

		if(PossibleNode(center.pos_x-1,center.pos_y))
		{
			cost=10;
			wcrash=IsWallCrash(WALLDIRECT.LEFT,center.pos_x,center.pos_y, false);
			if(wcrash>0)
				cost+=wcrash;
			
			update_node= UpdateNode(center,center.pos_x-1,center.pos_y,cost);
			if(update_node!=null)
				update_node.traceDirection=WALLDIRECT.LEFT;
		}

		if(PossibleNode(center.pos_x-1,center.pos_y+1))
		{
			cost=14;
			wcrash=IsWallCrash(WALLDIRECT.UPLEFT,center.pos_x,center.pos_y, false);
			if(wcrash>0)
				cost+=wcrash;
			
			update_node= UpdateNode(center,center.pos_x-1,center.pos_y+1,cost);
			if (update_node != null)
				update_node.traceDirection=WALLDIRECT.UPLEFT;
		}
	}

	/// <summary>
	/// Passability for DetectWall: a living building blocks unless it is own.target or
	/// ck_hiddentesla reports it true, and closed cells block. own.target must be non-null here,
	/// because Equals is called on it.
	/// </summary>
	bool  PossibleNode( int x, int y)
	{
	
		// Off-grid coordinates skip the building lookup, which keeps ck_building from being
		// indexed out of range, but still go through the closed-list check.
		if (x < 0 || y < 0 || x > MAX_XY || y > MAX_XY)
		{
					
		}
		else
		{
                OBJs obj = ck_building[x,y];
                if (obj != null)
                {
                    if (obj.alive && !own.target.Equals(obj) && !own.GD.ck_hiddentesla(obj.master_Index))
                    {
                        return false;
                    }
                }
		}

		for (int i = 0; i < closedlist.Count; i++)
		{
			if (closedlist[i].pos_x == x && closedlist[i].pos_y == y)
				return false;	
		}

		return true;
	}

	/// <summary>
	/// Linear search of the open list by cell; null means the cell has not been opened in this
	/// search.
	/// </summary>
	astar_node IsInOpenlist(int x, int y)
    {
        for (int i = 0; i < openlist.Count; i++)
        {
            if (openlist[i].pos_x == x && openlist[i].pos_y == y)
                return openlist[i];
        }

        return null;
    }
    /// <summary>
    /// Octile distance in path-cost units: diagonal steps cover the smaller axis difference and
    /// straight steps the rest. Example: (2,3) to (7,5) has dx 5 and dy 2, giving 3 x 10 + 2 x 14 =
    /// 58, and identical cells give 0.
    /// </summary>
    public int GetGHvlues(int sx, int sy, int ex, int ey)
    {
        int x, y;

        if (sx <= ex)
            x = ex - sx;
        else
            x = sx - ex;


        if (sy <= ey)
            y = ey - sy;
        else
            y = sy - ey;

        int straight, diagonal;

        if (x >= y)
        {
            straight = x - y;
            diagonal = y;
        }
        else
        {
            straight = y - x;
            diagonal = x;
        }

        return (straight * 10) + (diagonal * 14);
    }
}
