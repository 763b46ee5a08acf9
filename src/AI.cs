/*
 * Drives one enemy unit on the arena grid. It drops in from above during a one-second spawn, then
 * walks cell to cell along paths to random destinations, aims and fires at the snake head when it
 * is in range, and dies after enough hits. Init places and arms the unit, and each Update then
 * advances the current step, starts the next one and turns the gun. Cells are claimed in the
 * arena's occupancy map as the unit moves: the cell it leaves and the cell it enters are both held
 * until the step ends, and a path that runs into a claimed cell is rebuilt.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI : MonoBehaviour
{
    /// <summary>
    /// Seconds one cell-to-cell step takes; MoveTowardsTarget divides the elapsed time by it to
    /// interpolate between cell centres.
    /// </summary>
    public float maxTime = 0.5f;
    /// <summary>
    /// World-space distance from gun to snake head inside which the gun tracks and fires.
    /// </summary>
    public float maxDistanceFromSnake = 15.0f;
    public Bullet m_bulletTemplate;
    /// <summary>
    /// Used both as the Slerp speed factor when aiming and as degrees per second of idle spin.
    /// </summary>
    public float turnrate = 25.0f;
    /// <summary>
    /// Seconds between shots while the snake stays in range.
    /// </summary>
    public float maxShootTime = 1.0f;
    public float maxHealth = 10.0f;
    public Transform m_groundGlow;
    public GameObject m_gun;
    private Quaternion m_gunTargetRot;
    private Vector3 vCurrentPosition;
    /// <summary>
    /// The cell the unit stands on, or is leaving during a step.
    /// </summary>
    private AI_Pathfinder.SCell m_currentCell;
    /// <summary>
    /// The cell being stepped into; equal to m_currentCell after ResetPosition and after each
    /// arrival.
    /// </summary>
    private AI_Pathfinder.SCell m_targetCell;
    /// <summary>
    /// Remaining path cells, front first; the cell being entered has already been removed from it.
    /// </summary>
    private List<AI_Pathfinder.SCell> m_targetCellList;
    private bool isMoving;
    /// <summary>
    /// Seconds into the current step, zeroed at each arrival.
    /// </summary>
    private float currentTime;
    private float currentShootTime;
    public float unspawnTimer = 5;
    private float currentHealth;
    public GameObject m_aliveStuff;
    public GameObject m_deadStuff;
    public GameObject m_spawnFXPrefab;
    public string m_weaponAudio = string.Empty;
    public string m_engineAudio = string.Empty;
    public string m_deathAudio = string.Empty;
    public string m_spawnAudio = string.Empty;
    private bool isAlive = true;
    /// <summary>
    /// Counts down from 1 to 0 during the drop-in; movement starts only once it reaches zero. Init
    /// does not reset it.
    /// </summary>
    private float m_spawnTimer = 1.0f;
    public int m_scoreValue = 500;
    private GameObject m_engineAudioObject;
    /// <summary>
    /// Full ground-glow scale, read in Awake so the spawn can grow the glow from zero up to it.
    /// </summary>
    private float m_glowScale = 1.0f;

    private void Awake()        
    {
        m_targetCellList = new List<AI_Pathfinder.SCell>();
        m_gunTargetRot = new Quaternion();
        // Only the x scale is read; the glow is later scaled uniformly from it.
        m_glowScale = m_groundGlow.transform.localScale.x;
    }

    /// <summary>
    /// Editor debug drawing: cyan spheres at the remaining path cells and a red sphere on the
    /// current cell while it is marked occupied.
    /// </summary>
    public void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.0f, 1.0f, 1.0f, 1.0f);
        for(int i = 0; i < m_targetCellList.Count; ++i)
        {
            Gizmos.DrawSphere(GameManager.Instance.m_Arena.GetCell(m_targetCellList[i].m_x, m_targetCellList[i].m_y).m_cellCentrePosWS, 0.1f);
        }
        Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
        if(GameManager.Instance.m_Arena.GetCell(m_currentCell.m_x, m_currentCell.m_y).m_occupiedBy != null)
        {
            Gizmos.DrawSphere(GameManager.Instance.m_Arena.GetCell(m_currentCell.m_x, m_currentCell.m_y).m_cellCentrePosWS, 0.1f);
        }
    }

    void Update()
    {
        if (isAlive)
        {
            if (m_spawnTimer > 0.0f)
            {
                m_spawnTimer = Mathf.Max(0.0f, m_spawnTimer - Time.deltaTime);
                // Height follows the square of the time left, times 15: 15 units at the start,
                // 0.25 × 15 = 3.75 with 0.5 s left, and 0 when the timer ends, while the glow
                // grows linearly from zero to full scale.
                vCurrentPosition.y = m_spawnTimer * m_spawnTimer * 15.0f;
                float glowScale = m_glowScale * (1.0f - m_spawnTimer);
                m_groundGlow.transform.localScale = new Vector3(glowScale, glowScale, glowScale);
            }
            else
            {
                // Movement runs before SetNextTarget so that a step finishing this frame can be
                // followed by the next one in the same frame.
                MoveTowardsTarget(Time.deltaTime);
                SetNextTarget();
            }
            transform.position = vCurrentPosition;
            Vector3 pos = transform.position;
            // The glow is held at a fixed height of 0.5 so it stays on the ground while the body
            // drops.
            pos.y = 0.5f;
            m_groundGlow.position= pos;
            MoveGun(Time.deltaTime);
        }
    }

    public void Init(int x, int y)
    {
        // The cell is claimed before ConstructPath so the search starts from it. The template
        // bullet is hidden so only spawned bullets show, and the direct Update call places the
        // unit near the top of its drop before the first frame.
        ResetPosition(x, y);
        this.gameObject.SetActive(true);
        m_bulletTemplate.gameObject.SetActive(false);
        ConstructPath();
        isAlive = true;
        currentHealth = maxHealth;
        if (m_aliveStuff != null)
        {
            m_aliveStuff.SetActive(true);
        }
        if (m_deadStuff != null)
        {
            m_deadStuff.SetActive(false);
        }
        Update();

        AudioController.Instance.Play(m_spawnAudio, transform);
        if (m_spawnFXPrefab != null)
        {
            GameObject fxObject = GameManager.Instance.Spawn(m_spawnFXPrefab);
            Vector3 pos = transform.position;
            // The spawn effect goes on the ground directly below the unit.
            pos.y = 0.0f;
            fxObject.transform.position = pos;
        }
        if(AudioController.Instance != null)
        {
            // The engine sound instance is kept so SetOnImpact can destroy it on death.
            m_engineAudioObject = AudioController.Instance.Play(m_engineAudio, transform);
        }
    }

    /// <summary>
    /// Puts the unit at rest on cell (x, y): current and target become that cell, it is claimed for
    /// this object, and the position snaps to its centre. Only the new cell is touched in the
    /// occupancy map.
    /// </summary>
    public void ResetPosition(int x, int y)
    {
        m_currentCell = new AI_Pathfinder.SCell(x, y);
        m_targetCell = new AI_Pathfinder.SCell(x, y);
        GameManager.Instance.m_Arena.SetOccupiedBy(m_currentCell.m_x, m_currentCell.m_y, this.gameObject);
        vCurrentPosition = GameManager.Instance.m_Arena.GetCell(x, y).m_cellCentrePosWS;
    }

    /// <summary>
    /// Advances the current step and, once idle, replaces a path that is empty or blocked. With
    /// maxTime 0.5, after 0.25 s the unit is halfway between the two cell centres.
    /// </summary>
    public void MoveTowardsTarget(float fDt)
    {
        if (isMoving)
        {
            currentTime += fDt;
            // On arrival the old cell is released and the target, already claimed by
            // SetNextTarget, becomes the current cell. Because currentTime is zeroed and both ends
            // are then the same cell, the Lerp below lands exactly on the new centre.
            if (currentTime >= maxTime)
            {
                currentTime = 0.0f;
                GameManager.Instance.m_Arena.ClearOccupiedBy(m_currentCell.m_x, m_currentCell.m_y, this.gameObject);
                m_currentCell = m_targetCell;
                GameManager.Instance.m_Arena.SetOccupiedBy(m_currentCell.m_x, m_currentCell.m_y, this.gameObject);
                isMoving = false;
            }
            Vector3 targetPos = GameManager.Instance.m_Arena.GetCell(m_targetCell.m_x, m_targetCell.m_y).m_cellCentrePosWS;
            Vector3 prevPos = GameManager.Instance.m_Arena.GetCell(m_currentCell.m_x, m_currentCell.m_y).m_cellCentrePosWS;
            vCurrentPosition = Vector3.Lerp(prevPos, targetPos, currentTime / maxTime);
        }

        // Paths are rebuilt only between steps; ConstructPath may then start the next step at
        // once.
        if(isMoving == false && CheckTargetPathIsValid() == false)
        {
            m_targetCellList.Clear();
            ConstructPath();
        }
    }

    /// <summary>
    /// When idle, pops the front of the path and claims that cell immediately, so other units treat
    /// it as blocked while this one moves in. Does nothing with an empty path.
    /// </summary>
    public void SetNextTarget()
    {
        if(isMoving == false)
        {
            if (m_targetCellList.Count > 0)
            {
                isMoving = true;
                this.m_targetCell = m_targetCellList[0];
                m_targetCellList.RemoveAt(0);
                GameManager.Instance.m_Arena.SetOccupiedBy(m_targetCell.m_x, m_targetCell.m_y, this.gameObject);
            }
        }
    }

    /// <summary>
    /// An empty path counts as invalid so an idle unit without one asks for a new one; any claimed
    /// or obstacle cell still ahead also invalidates it.
    /// </summary>
    bool CheckTargetPathIsValid()
    {
        if(m_targetCellList.Count == 0)
        {
            return false;
        }
        for(int i = 0; i < m_targetCellList.Count; ++i)
        {
            if(GameManager.Instance.m_Arena.IsOccupied(m_targetCellList[i].m_x, m_targetCellList[i].m_y))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Builds a path from the current cell to a random grid cell using a fresh pathfinder. On
    /// failure the list stays empty, so a new random destination is tried on the next idle frame.
    /// </summary>
    public void ConstructPath()
    {
        AI_Pathfinder path = new AI_Pathfinder();
        path.Init();
        AI_Pathfinder.SCell start = new AI_Pathfinder.SCell(m_currentCell.m_x, m_currentCell.m_y);
        int x = Random.Range(0, GameManager.Instance.m_Arena.Width);
        int y = Random.Range(0, GameManager.Instance.m_Arena.Height);
        AI_Pathfinder.SCell end = new AI_Pathfinder.SCell(x, y);
        bool status = path.Search(start, end);
        if(status)
        {
            // FillPath replaces the list through its out parameter; its first entry is the start
            // cell, which is removed so the first step leads away from it.
            path.FillPath(out m_targetCellList);
            m_targetCellList.RemoveAt(0);
            SetNextTarget();
        }
    }

    /// <summary>
    /// Does nothing without a gun. Inside maxDistanceFromSnake the gun tracks and fires; outside it
    /// idles by spinning.
    /// </summary>
    void MoveGun(float dt)
    {
        if(m_gun != null)
        {
            Vector3 pos = GameManager.Instance.GetSnakeHeadPosWS();
            if(Vector3.Distance(m_gun.transform.position, pos) < maxDistanceFromSnake)
            {
                Vector3 dir = pos - m_gun.transform.position;
                dir.Normalize();
                // LookRotation of the negated direction turns the gun's forward axis away from the
                // snake head.
                m_gunTargetRot = Quaternion.LookRotation(-dir);
                // The Slerp fraction is dt × turnrate; at 60 frames per second with turnrate 25,
                // that is about 0.42 of the remaining angle each frame.
                m_gun.transform.rotation = Quaternion.Slerp(m_gun.transform.rotation, m_gunTargetRot, dt * turnrate);
                // Shots come every maxShootTime seconds of continuous tracking. Leaving range
                // resets the timer, so after re-entering the first shot waits a full interval.
                currentShootTime += dt;
                if (currentShootTime >= maxShootTime)
                {
                    Fire(dir);
                    currentShootTime = 0.0f;
                }
            }
            else
            {
                // Out of range the gun spins about world up at turnrate degrees per second.
                m_gun.transform.Rotate(Vector3.up, dt * turnrate);
                currentShootTime = 0.0f;
            }
        }
    }

    /// <summary>
    /// Spawns a bullet from the hidden template and hands Bullet.Init the gun position and the
    /// normalised direction to the snake head.
    /// </summary>
    void Fire(Vector3 dir)
    {
        Bullet b = GameManager.Instance.Spawn(m_bulletTemplate.gameObject).GetComponent<Bullet>();
        Vector3 pos = m_gun.transform.position;
        b.Init(pos, dir);
        b.gameObject.SetActive(true);
        AudioController.Instance.Play(m_weaponAudio, b.transform);
    }

    public void SetOnImpact()
    {
        // Each call removes one health point, so with maxHealth 10 the tenth hit kills. On death
        // both claimed cells are released, the kill and score go to GameManager, the gun is hidden
        // and isAlive stops further Update work.
        currentHealth--;
        if (currentHealth <= 0.0f)
        {
            GameManager.Instance.m_Arena.ClearOccupiedBy(m_currentCell.m_x, m_currentCell.m_y, this.gameObject);
            GameManager.Instance.m_Arena.ClearOccupiedBy(m_targetCell.m_x, m_targetCell.m_y, this.gameObject);
            GameManager.Instance.OnAIKilled(this);
            isAlive = false;
            if (m_gun != null)
            {
                m_gun.SetActive(false);
            }
            GameManager.Instance.AddScore(m_scoreValue, transform.position); 
            // The unit stays, in its dead state if it has one, for unspawnTimer seconds; the
            // engine sound stops at once.
            Destroy(this.gameObject, unspawnTimer);
            Destroy(m_engineAudioObject);
            if (m_deadStuff != null)
            {
                m_deadStuff.SetActive(true);
                AudioController.Instance.Play(m_deathAudio, m_deadStuff.transform);
            }
            if (m_aliveStuff != null)
            {
                m_aliveStuff.SetActive(false);
            }
        }
    }
    public bool IsAlive()
    {
        return isAlive;
    }
}
