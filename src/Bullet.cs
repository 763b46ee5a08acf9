/*
 * Moves a projectile across the arena's XZ grid every frame and checks the cell under it for
 * obstacles, snake segments or AI occupants. Init must run first, since Update relies on the
 * velocity and arena reference it sets. What counts as a hit depends on the faction: enemy bullets
 * damage the game's health through GameManager, and player bullets notify AI. Any hit spawns
 * optional effects and sound, then destroys the bullet.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {

    public float m_Speed;
    public Faction m_Faction;
    public GameObject m_ImpactPrefab;

    public string m_impactAudioID = string.Empty;
    public string m_enemyImpactAudioID = string.Empty;

    private Vector3 m_velocity;
    private Arena m_arena;
    private float m_distTravelled;

    public float m_snakeHeadDamage = 25;
    public float m_snakeBodyDamage = 5;

    public void Init(Vector3 pos, Vector3 dir) {
        // Flattening before normalizing keeps travel on the ground plane at exactly m_Speed.
        dir.y = 0;
        dir.Normalize();
        m_velocity = dir * m_Speed;
        transform.localPosition = pos;
        transform.LookAt(pos + dir);
        m_arena = GameManager.Instance.m_Arena;
        m_distTravelled = 0;
    }

    public void Update() {
        Vector3 lp = transform.localPosition;
        lp += m_velocity * Time.deltaTime;
        transform.localPosition = lp;
        // Added as speed times time, so this equals path length while dir was non-zero.
        m_distTravelled += m_Speed * Time.deltaTime;

        // Check Collisions
        bool impact = false;
        // World X/Z are floored to integer cell coordinates, e.g. (3.7, 0, 5.2) reads cell (3, 5).
        ArenaCell cell = m_arena.GetCell(Mathf.FloorToInt(lp.x), Mathf.FloorToInt(lp.z));
        bool isAI = false;
        if (cell.m_isObstacle) {
            impact = true;
        }
        else {
            if (cell.m_occupiedBy != null) {
                // Snake segments are ignored for the first unit of travel; the AI check below has
                // no such delay.
                if (m_distTravelled > 1) {
                    SnakeSegment segment = cell.m_occupiedBy.GetComponent<SnakeSegment>();
                    if (m_Faction == Faction.Player) {
                        // Player bullets stop only on body segments and pass through the snake
                        // head.
                        if (segment != null && !segment.m_isHead) {
                            impact = true;
                        }
                    }
                    else if (m_Faction == Faction.Enemy) {
                        // Enemy bullets stop on any segment; the head costs m_snakeHeadDamage (25
                        // by default), body segments m_snakeBodyDamage (5).
                        if (segment != null) {
                            impact = true;
                            if (segment.m_isHead) {
                                if (m_snakeHeadDamage > 0) GameManager.Instance.ModifyHealth(-m_snakeHeadDamage);
                            }
                            else {
                                if (m_snakeBodyDamage > 0) GameManager.Instance.ModifyHealth(-m_snakeBodyDamage);
                            }
                        }
                    }
                }

                AI ai = cell.m_occupiedBy.GetComponent<AI>();
                if (ai != null && m_Faction == Faction.Player) {
                    impact = true;
                    isAI = true;
                    ai.SetOnImpact();
                }
            }
        }

        if (impact) {
            // Impact VFX/SFX
            if (m_ImpactPrefab) {
                GameObject impactGO = GameManager.Instance.Spawn(m_ImpactPrefab);
                impactGO.transform.position = transform.position;

                // The enemy sound is chosen only for AI hits, so obstacle and segment hits use
                // m_impactAudioID.
                if (isAI) {
                    AudioController.Instance.Play(m_enemyImpactAudioID, impactGO.transform);
                } else {
                    AudioController.Instance.Play(m_impactAudioID, impactGO.transform);
                }
            }

            // The bullet is destroyed on impact even when no prefab or sound was set.
            Destroy(gameObject);
        }
    }
}
