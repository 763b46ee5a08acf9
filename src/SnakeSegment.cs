/*
 * Moves one segment of a grid-based snake a tile at a time and animates it between tiles. The head
 * takes its direction from the parent Snake and writes it into the cell it is leaving, while each
 * tail segment reads the direction stored in its own cell, so every segment retraces the head's
 * path. Advance steps tile coordinates and arena occupancy once per turn. Reposition interpolates
 * the visible position between turns, and Update handles the delayed death swap and gun aiming.
 */
using UnityEngine;

public class SnakeSegment : MonoBehaviour
{
    public bool m_isHead = false;
    public GameObject m_aliveStuff;
    public GameObject m_deadStuff;
    public GameObject m_gun;
    public ParticleSystem m_muzzleFlash;
    public string m_engineAudio = string.Empty;
    public string m_deathAudio = string.Empty;

    private Snake m_parent;
    private float m_deathTimer;
    private int m_tx, m_ty;
    private int m_txPrev, m_tyPrev;
    private int m_skipAdvances = 0;
    private Vector3 m_gunTarget = Vector3.zero;
    private SnakeDir m_dir = SnakeDir.None;
    private Vector3 m_srcFacingDir = Vector3.zero;
    private Vector3 m_targetFacingDir = Vector3.zero;
    private GameObject m_engineAudioObject = null;

    // Init head
    public void Init(Snake parent, SnakeSegment nextSegment, int x, int y, SnakeDir dir)
    {
        m_parent = parent;
        m_tx = m_txPrev = x;
        m_ty = m_tyPrev = y;
        
        // Set world position
        transform.position = GameManager.Instance.m_Arena.
            GetCell(m_tx, m_ty).m_cellCentrePosWS;

        WriteDirToArena(dir);

        // Put initial arena info
        GameManager.Instance.m_Arena.SetOccupiedBy(m_tx, m_ty, gameObject);

        m_srcFacingDir = m_targetFacingDir = DirToVec(dir);

        m_aliveStuff.SetActive(true);
        m_deadStuff.SetActive(false);

        // You can hear the head (engine audio).
        if (m_isHead && AudioController.Instance != null)
        {
            m_engineAudioObject = AudioController.Instance.Play(m_engineAudio, transform);
        }
        else
        {
            m_engineAudioObject = null;
        }
    }

    // Init rest of tail
    public void Init(Snake parent, SnakeSegment nextSegment)
    {
        m_dir = GameManager.Instance.m_Arena.GetCell(m_tx, m_ty).m_snakeDir;
        // The new segment spawns on the same cell as the next segment rather than behind it.
        Init(parent, nextSegment, nextSegment.m_tx, nextSegment.m_ty, m_dir);
        // The segment holds still for one Advance so the next segment moves off first. After that
        // it sits on the cell the next segment left and follows the direction stored there.
        m_skipAdvances = 1;
    }

    void WriteDirToArena(SnakeDir dir)
    {
        // If it was None it means it's the first position so don't wipe out the 
        // direction it's moved so that the first tail has a direction.
        if (dir != SnakeDir.None)
        {
            GameManager.Instance.m_Arena.WriteSnakeDirection(m_tx, m_ty, dir);
        }
    }

    // Called on advance turn.
    public void Advance()
    {
        // When the segment does not move, previous equals current, so Reposition holds it in
        // place.
        m_txPrev = m_tx;
        m_tyPrev = m_ty;

        if (m_skipAdvances > 0)
        {
            m_skipAdvances--;
            return;
        }

        m_dir = SnakeDir.None;

        if (m_isHead)
        {
            m_dir = m_parent.Direction;
            // Writing before leaving marks the cell, and the following segment reads this
            // direction when it arrives.
            WriteDirToArena(m_dir);
        }
        else
        {
            ArenaCell currentCell = GameManager.Instance.m_Arena.GetCell(m_tx, m_ty);
            // The tail follows whatever direction the head stored in this cell when it passed
            // through.
            m_dir = currentCell.m_snakeDir;
        }

        // Occupancy is cleared here and set again after the move, so a None direction simply
        // re-occupies the same cell.
        GameManager.Instance.m_Arena.ClearOccupiedBy(m_tx, m_ty, gameObject);
        
        // Grid y maps to world z, so Up increments m_ty; None leaves the coordinates unchanged.
        if (m_dir == SnakeDir.Right)
        {
            m_tx++;
        }

        if (m_dir == SnakeDir.Left)
        {
            m_tx--;
        }

        if (m_dir == SnakeDir.Up)
        {
            m_ty++;
        }

        if (m_dir == SnakeDir.Down)
        {
            m_ty--;
        }

        if (m_isHead)
        {
            // Only a head that actually moved checks the cell it entered.
            if (m_tx != m_txPrev || m_ty != m_tyPrev)
            {
                ArenaCell moveToCell = GameManager.Instance.m_Arena.GetCell(m_tx, m_ty);
                bool kill = moveToCell.m_isObstacle;

                // A power-up is consumed without killing, but any snake segment, including this
                // snake's own, or an AI kills.
                if (!kill && moveToCell.m_occupiedBy != null)
                {
                    PowerUp powerUp = moveToCell.m_occupiedBy.GetComponent<PowerUp>();

                    if (powerUp != null)
                    {
                        powerUp.Despawn();
                        m_parent.Grow(powerUp.m_growAmount);
                        GameManager.Instance.ModifyHealth(powerUp.m_healAmount);
                    }

                    if (moveToCell.m_occupiedBy.GetComponent<SnakeSegment>() != null)
                    {
                        kill = true;
                    }

                    if (moveToCell.m_occupiedBy.GetComponent<AI>() != null)
                    {
                        kill = true;
                    }
                }

                if (kill)
                {
                    m_parent.Kill();
                }
            }
        }

        // The head claims the cell even after Kill, replacing whatever occupied it.
        GameManager.Instance.m_Arena.SetOccupiedBy(m_tx, m_ty, gameObject);

        if (!m_isHead)
        {
            m_srcFacingDir = m_targetFacingDir;
            SnakeDir dirToNextSegment = GameManager.Instance.m_Arena.GetCell(m_tx, m_ty).m_snakeDir;
            // The segment faces halfway between the move just made and the next move stored in the
            // new cell. Moving Right (1,0,0) then Up (0,0,1) gives (0.707,0,0.707), so corners
            // show a diagonal.
            m_targetFacingDir = (DirToVec(m_dir) + DirToVec(dirToNextSegment)).normalized;
        }
    }

    public void Reposition(float lerp)
    {
        float lerpTx = Mathf.Lerp(m_txPrev, m_tx, lerp);
        float lerpTy = Mathf.Lerp(m_tyPrev, m_ty, lerp);

        // Tile coordinates are offset by half a tile. For example, prev (3,4), current (4,4) and
        // lerp 0.5 give (4.0, 0, 4.5).
        Vector3 currentWorldPos = new Vector3(lerpTx + 0.5f, 0.0f, lerpTy + 0.5f);

        Vector3 lerpedDir = Vector3.Lerp(m_srcFacingDir, m_targetFacingDir, lerp);

        transform.position = currentWorldPos;

        if (m_isHead == false)
        {
            transform.LookAt(currentWorldPos + lerpedDir);
        }
        else
        {
            // The head ignores lerp and turns toward the parent's current direction every frame,
            // closing a Time.deltaTime*12 fraction of the gap, so it responds before the next
            // Advance.
            m_targetFacingDir = DirToVec(m_parent.Direction);
            Vector3 result = Vector3.Lerp(transform.forward, m_targetFacingDir, Time.deltaTime * 12.0f);
            transform.LookAt(currentWorldPos + result);
        }
    }

    void Update()
    {
        if (m_parent.IsAlive == false)
        {
            m_deathTimer -= Time.deltaTime;

            // The activeSelf check makes the visual swap, death sound and engine-audio removal
            // happen only once, after the timer set by SetDeathTimer runs out.
            if (m_deathTimer <= 0.0f && m_deadStuff.activeSelf == false)
            {
                m_aliveStuff.SetActive(false);
                m_deadStuff.SetActive(true);

                AudioController.Instance.Play(m_deathAudio, m_deadStuff.transform);

                if (m_engineAudioObject != null)
                {
                    Object.Destroy(m_engineAudioObject);
                }
            }
        }

        if (m_gun != null)
        {
            Vector3 gunPos = m_gun.transform.position;
            // Set the height to the same as the gun position to stop it looking up/down. It's purely a compass point now.
            m_gunTarget.y = gunPos.y; 
            m_gun.transform.LookAt(m_gunTarget);
        }
    }

    public void SetDeathTimer(float t)
    {
        m_deathTimer = t;
    }

    /// <summary>
    /// Maps grid directions to world XZ unit vectors; None yields zero.
    /// </summary>
    Vector3 DirToVec(SnakeDir dir)
    {
        Vector3 result = Vector3.zero;

        if (dir == SnakeDir.Right)
        {
            result.x = 1.0f;
        }

        if (dir == SnakeDir.Left)
        {
            result.x = -1.0f;
        }

        if (dir == SnakeDir.Up)
        {
            result.z = 1.0f;
        }

        if (dir == SnakeDir.Down)
        {
            result.z = -1.0f;
        }

        return result;
    }

    public void SetGunTarget(Vector3 t)
    {
        m_gunTarget = t;
    }
}
