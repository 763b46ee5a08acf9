/*
 * Holds the square grid that units and the snake move on. Each unit square has one ArenaCell,
 * centred at (x + 0.5, 0, y + 0.5) and stored in a flat list at index x × Height + y. Awake builds
 * the cells and marks obstacles by raycasting down onto colliders. The other methods read and
 * write per-cell occupancy, obstacle and snake-direction data, each handling coordinates outside
 * the grid in its own way, and pick free cells for power-ups and enemy spawns by random retries.
 */
using System.Collections.Generic;
using UnityEngine;

public class Arena : MonoBehaviour
{
    /// <summary>
    /// Flat column storage; for Height 40, cell (2, 3) sits at 2 × 40 + 3 = 83.
    /// </summary>
    List<ArenaCell> m_arenaCells;
    /// <summary>
    /// Returned by GetCell for any coordinate outside the grid, and flagged as an obstacle.
    /// </summary>
    ArenaCell m_outOfBoundsCell;
    public int Width = 40;
    public int Height = 40;
    public GameObject ColliderRoot;

    /// <summary>
    /// Width and Height must be final before Awake; the list and every index computation depend on
    /// them.
    /// </summary>
    public void Awake()
    {
        m_arenaCells = new List<ArenaCell>();
        m_outOfBoundsCell = new ArenaCell();
        m_outOfBoundsCell.m_isObstacle = true;

        for(int x = 0; x < Width; ++x)
        {
            for(int y = 0; y < Height; ++y)
            {
                ArenaCell cell = new ArenaCell();
                cell.m_cellCentrePosWS = new Vector3(x + 0.5f, 0.0f, y + 0.5f);
                m_arenaCells.Add(cell);
            }
        }
        InitCollisions();
    }

    /// <summary>
    /// ColliderRoot is switched on only for the scan and off again afterwards, so its colliders
    /// exist only while the rays run.
    /// </summary>
    void InitCollisions()
    {
        if (ColliderRoot != null)
        {
            ColliderRoot.SetActive(true);
        }
        int layerMask = 1 << LayerMask.NameToLayer("Collision");
        for (int x = 0; x < Width; ++x)
        {
            for (int y = 0; y < Height; ++y)
            {
                ArenaCell cell = m_arenaCells[(x * Height) + y];
                // Each ray starts 50 units above the cell centre and reaches 100 units down,
                // covering 50 above to 50 below the ground plane; only colliders on the layer
                // named Collision count.
                Vector3 origin = new Vector3(x + 0.5f, 0.0f, y + 0.5f) + (Vector3.up * 50.0f);
                Ray ray = new Ray(origin, -Vector3.up);
                if(Physics.Raycast(ray, 100f, layerMask))
                {
                    cell.m_isObstacle = true;
                }
            }
        }
        if (ColliderRoot != null)
        {
            ColliderRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Draws a line at every integer boundary, Width + 1 and Height + 1 of them. In play mode
    /// obstacles are grey and occupied cells red, with obstacle taking precedence.
    /// </summary>
    public void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.0f, 0.0f, 1.0f, 0.2f);
        for(int i = 0; i <= Width; ++i)
        {
            Vector3 start = new Vector3(i, 0.0f, 0.0f);
            Vector3 end = new Vector3(i, 0.0f, Height);
            Gizmos.DrawLine(start, end);
        }
        for(int i = 0; i <= Height; ++i)
        {
            Vector3 start = new Vector3(0.0f, 0.0f, i);
            Vector3 end = new Vector3(Width, 0.0f, i);
            Gizmos.DrawLine(start, end);
        }

        if(Application.isPlaying && m_arenaCells != null)
        {
            for(int i = 0;i < m_arenaCells.Count;++i)
            {
                if (m_arenaCells[i].m_isObstacle)
                {
                    Gizmos.color = Color.grey;
                    Gizmos.DrawSphere(m_arenaCells[i].m_cellCentrePosWS, 0.6f);
                }

                else if(m_arenaCells[i].m_occupiedBy != null)
                {
                    Gizmos.color = Color.red;
                    Gizmos.DrawSphere(m_arenaCells[i].m_cellCentrePosWS, 0.6f);
                }
            }
        }
    }

    /// <summary>
    /// Out-of-range coordinates get the shared out-of-bounds cell, so reading outside the grid sees
    /// an obstacle instead of throwing; a write to that cell affects every out-of-range lookup.
    /// </summary>
    public ArenaCell GetCell(int x, int y)
    {
        if(x < 0 || y < 0 || x >= Width || y >= Height)
        {
            return m_outOfBoundsCell;
        }
        return m_arenaCells[(x * Height) + y];
    }

    public void WriteSnakeDirection(int x, int y, SnakeDir dir)
    {
        if( x < 0 || y < 0 || x >= Width || y >= Height)
        {
            return;
        }

        m_arenaCells[(x * Height) + y].m_snakeDir = dir;
    }

    /// <summary>
    /// Overwrites any existing occupant; out-of-range writes are ignored.
    /// </summary>
    public void SetOccupiedBy(int x, int y, GameObject obj)
    {
        if (x < 0 || y < 0 || x >= Width || y >= Height)
        {
            return;
        }
        m_arenaCells[(x * Height) + y].m_occupiedBy = obj;
    }

    /// <summary>
    /// True for an occupied or obstacle cell. Unlike GetCell, out-of-range coordinates report
    /// false, so callers check bounds themselves, as the pathfinder does.
    /// </summary>
    public bool IsOccupied(int x, int y)
    {
        if (x < 0 || y < 0 || x >= Width || y >= Height)
        {
            return false;
        }
        if(m_arenaCells[(x * Height) + y].m_occupiedBy != null)
        {
            return true;
        }
        if (m_arenaCells[(x * Height) + y].m_isObstacle)
        {
            return true;
        }        
        
        return false;
    }

    /// <summary>
    /// Clears the cell only if obj is its current occupant, so a unit releasing a cell cannot erase
    /// another unit's claim.
    /// </summary>
    public void ClearOccupiedBy(int x, int y, GameObject obj)
    {
        if (x < 0 || y < 0 || x >= Width || y >= Height)
        {
            return;
        }
        if(m_arenaCells[(x * Height) + y].m_occupiedBy == obj)
        {
            m_arenaCells[(x * Height) + y].m_occupiedBy = null;
        }
    }

    /// <summary>
    /// A 40 × 40 arena gives (20, 0, 20).
    /// </summary>
    public Vector3 GetCentrePos()
    {
        Vector3 pos = Vector3.zero;
        pos.x = 0.5f * Width;
        pos.z = 0.5f * Height;
        return pos;
    }

    public void SelectPowerUpLocation(Vector3 nearHere, out int tx, out int ty)
    {
        // The centre cell is the truncated x and z of nearHere; (12.7, 0, 5.2) gives (12, 5).
        int pickX = (int)nearHere.x;
        int pickY = (int)nearHere.z;
        int range = 10;
        int rangeModifier = 0;
        bool cont = false;
        do
        {
            // Integer Random.Range excludes its maximum, so candidates run from pick − 10 to pick
            // + 9 on each axis. The loop repeats until it finds an in-grid cell that is neither
            // obstacle nor occupied, or falls back to cell (1, 1) after 100 tries.
            tx = Random.Range(pickX - range, pickX + range);
            ty = Random.Range(pickY - range, pickY + range);
            cont = tx >= 0 && ty >= 0 && tx < Width && ty < Height;
            if (cont)
            {
                if (m_arenaCells[(tx * Height) + ty].m_isObstacle)
                {
                    cont = false;
                }
                if (m_arenaCells[(tx * Height) + ty].m_occupiedBy != null)
                {
                    cont = false;
                }
            }

            ++rangeModifier;
            if(rangeModifier > 100)
            {
                cont = true;
                tx = ty = 1;
            }
        }
        while(cont == false);

    }

    /// <summary>
    /// Unlike SelectPowerUpLocation, candidates are drawn from the whole grid.
    /// </summary>
    public void SelectEnemySpawnLocation(out int tx, out int ty)
    {
        int rangeModifier = 0;
        bool cont = false;
        Vector3 headPosWS = GameManager.Instance.GetSnakeHeadPosWS();
        do
        {
            tx = Random.Range(0, GameManager.Instance.m_Arena.Width);
            ty = Random.Range(0, GameManager.Instance.m_Arena.Height);
            // A spawn cell must be free, not an obstacle, and have its centre more than 10 units
            // from the snake head. The loop repeats until one is found, or falls back to cell
            // (1, 1) after 100 tries.
            cont = (new Vector3(tx + 0.5f, 0.0f, ty + 0.5f) - headPosWS).magnitude > 10.0f;
            if (m_arenaCells[(tx * Height) + ty].m_isObstacle)
            {
                cont = false;
            }
            if (m_arenaCells[(tx * Height) + ty].m_occupiedBy != null)
            {
                cont = false;
            }

            ++rangeModifier;
            if (rangeModifier > 100)
            {
                cont = true;
                tx = ty = 1;
            }
        }
        while (cont == false);
    }
}

/// <summary>
/// Data for one grid square: the snake direction written by WriteSnakeDirection, the object
/// claiming it, whether the collision scan hit it, and its world-space centre.
/// </summary>
public class ArenaCell
{
    public SnakeDir m_snakeDir;
    public GameObject m_occupiedBy;

    public bool m_isObstacle;

    public Vector3 m_cellCentrePosWS = Vector3.zero;
}
