/*
 * Finds a grid path for AI units between two cells, scoring nodes by steps taken plus distance to
 * the end over four orthogonal moves. Search takes nodes from the front of the open list in
 * insertion order, moves each to the closed list and expands its neighbours through FillOpen. It
 * stops as soon as a neighbour is the end cell, and FillPath then walks parent links back through
 * the closed list. Init must run before Search, and neither method clears the lists, so each
 * instance serves one search.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI_Pathfinder
{
    AI_Pathfinder.SCell end;
    AI_Pathfinder.SCell start;
    /// <summary>
    /// Neighbour offsets: indices 0–3 are diagonals and 4–7 are orthogonal; FillOpen reads only
    /// 4–7.
    /// </summary>
    AI_Pathfinder.SCell[] neighbours;
    private List<AI_Pathfinder.Node> open;
    private List<AI_Pathfinder.Node> closed;

    public void Init()
    {
        open = new List<AI_Pathfinder.Node>();
        closed = new List<AI_Pathfinder.Node>();
        neighbours = new SCell[8];
        end = new AI_Pathfinder.SCell();
        start = new AI_Pathfinder.SCell();
        neighbours[0] = new AI_Pathfinder.SCell(-1, -1);
        neighbours[1] = new AI_Pathfinder.SCell(1, -1);
        neighbours[2] = new AI_Pathfinder.SCell(-1, 1);
        neighbours[3] = new AI_Pathfinder.SCell(1, 1);
        neighbours[4] = new AI_Pathfinder.SCell(0, -1);
        neighbours[5] = new AI_Pathfinder.SCell(-1, 0);
        neighbours[6] = new AI_Pathfinder.SCell(0, 1);
        neighbours[7] = new AI_Pathfinder.SCell(1, 0);
    }

    void Update()
    {

    }

    /// <summary>
    /// Squared Euclidean distance to the end cell, used as the distance estimate; for cell (3, 4)
    /// with end (0, 0) it is 9 + 16 = 25.
    /// </summary>
    private int CalculateDistance(AI_Pathfinder.SCell cell)
    {
        int x = (end.m_x - cell.m_x);
        int y = (end.m_y - cell.m_y);
        int dist = (x * x) + (y * y);
        return dist;
    }

    /// <summary>
    /// Bounds test against the arena size only; occupancy is checked separately by the caller.
    /// </summary>
    private bool isValid(AI_Pathfinder.SCell cell)
    {
        bool status = cell.m_x > -1 && cell.m_y > -1 && cell.m_x < GameManager.Instance.m_Arena.Width && cell.m_y < GameManager.Instance.m_Arena.Height;
        return status;
    }

    /// <summary>
    /// Decides whether a new node for this cell with score cost should be skipped. The first closed
    /// or open node at the same cell wins if its cost plus distance is strictly lower. Otherwise
    /// that node is removed and false lets the caller add the new one, so an equal score replaces
    /// it. Closed is searched before open.
    /// </summary>
    private bool DoesCellExist(AI_Pathfinder.SCell cell, int cost)
    {
        for (int i = 0; i < closed.Count; ++i)
        {
            if (closed[i].pos.IsEquivalent(ref cell))
            {
                if ((closed[i].cost + closed[i].dist) < cost)
                {
                    return true;
                }
                closed.RemoveAt(i);
                return false;
            }
        }

        for (int i = 0; i < open.Count; ++i)
        {
            if (open[i].pos.IsEquivalent(ref cell))
            {
                if ((open[i].cost + open[i].dist) < cost)
                {
                    return true;
                }
                open.RemoveAt(i);
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Each orthogonal step costs 1. The end test comes before the bounds and occupancy test, so a
    /// neighbour equal to end finishes the search whatever that cell holds.
    /// </summary>
    private bool FillOpen(AI_Pathfinder.Node node)
    {
        for (int i = 4; i < 8; ++i)
        {
            int cost = 1;
            AI_Pathfinder.SCell cell = node.pos.Addition(ref neighbours[i]);
            if (cell.IsEquivalent(ref end))
            {
                return true;
            }
            else if (isValid(cell) && !GameManager.Instance.m_Arena.IsOccupied(cell.m_x, cell.m_y))
            {
                int totalCost = cost + node.cost;
                int dist = CalculateDistance(cell);
                if (!DoesCellExist(cell, totalCost + dist))
                {
                    AI_Pathfinder.Node a_node = new AI_Pathfinder.Node();
                    a_node.cost = totalCost;
                    a_node.dist = dist;
                    a_node.pos = cell;
                    a_node.parent = node.pos;
                    open.Add(a_node);
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true when the end becomes adjacent to an expanded node, which is then the last entry
    /// in closed, and false when open runs out. The start node's parent (0, 0) is never used,
    /// because FillPath skips closed entries at start.
    /// </summary>
    public bool Search(AI_Pathfinder.SCell startCell, AI_Pathfinder.SCell endCell)
    {
        AI_Pathfinder.Node startNode = new AI_Pathfinder.Node();
        end = endCell;
        start = startCell;
        startNode.cost = 0;
        startNode.pos = start;
        startNode.parent = new AI_Pathfinder.SCell(0, 0);
        startNode.dist = CalculateDistance(start);
        open.Add(startNode);

        while(open.Count > 0)
        {
            AI_Pathfinder.Node node = open[0];
            open.RemoveAt(0);
            closed.Add(node);
            if (FillOpen(node))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds the path start, …, end by prepending. It begins with end and the last closed node,
    /// then scans closed backwards once, taking each node at the current parent's position; this
    /// works because a node is closed before any child it produced. Returns the step count.
    /// Example: start (0, 0) and end (2, 0) leave (1, 0) at cost 1 last in closed, giving (0, 0),
    /// (1, 0), (2, 0) and a return of 2.
    /// </summary>
    public int FillPath(out List<AI_Pathfinder.SCell> path)
    {
        path = new List<AI_Pathfinder.SCell>();
        path.Insert(0, end);

        int lastNodeIndex = closed.Count - 1;
        int cost = 1 + closed[lastNodeIndex].cost;

        path.Insert(0, closed[lastNodeIndex].pos);
        AI_Pathfinder.SCell cell = closed[lastNodeIndex].parent;
        for (int i = lastNodeIndex; i >= 0; --i)
        {
            if (cell.IsEquivalent(ref closed[i].pos) && !start.IsEquivalent(ref closed[i].pos))
            {
                path.Insert(0, closed[i].pos);
                cell = closed[i].parent;
            }
        }
        path.Insert(0, start);
        return cost;
    }

    public struct SCell
    {
        public SCell(int x, int y)
        {
            m_x = x;
            m_y = y;
        }
        public bool IsEquivalent(ref AI_Pathfinder.SCell o)
        {
            return o.m_x == m_x && o.m_y == m_y;
        }
        public AI_Pathfinder.SCell Addition(ref AI_Pathfinder.SCell o)
        {
            return new SCell(o.m_x + m_x, o.m_y + m_y);
        }
        public int m_x;
        public int m_y;
    }

    /// <summary>
    /// cost is steps from the start and dist is the squared distance to the end; IsLessThan
    /// compares their sums.
    /// </summary>
    private class Node
    {
        public Node()
        {

        }
        public bool IsEquivalent(AI_Pathfinder.Node o)
        {
            return pos.IsEquivalent(ref o.pos);
        }
        public bool IsEquivalent(AI_Pathfinder.SCell o)
        {
            return pos.IsEquivalent(ref o);
        }
        public bool IsLessThan(AI_Pathfinder.Node otherNode)
        {
            return (dist + cost) < (otherNode.dist + otherNode.cost);
        }
        public AI_Pathfinder.SCell pos;
        public AI_Pathfinder.SCell parent;
        public int dist;
        public int cost;
    }
}
