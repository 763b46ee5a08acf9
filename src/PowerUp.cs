/*
 * A pickup that flies from its spawn point in an arc to an arena cell picked by the arena, then
 * claims that cell. Init chooses the cell and target position and must run before Update. Over one
 * second the object moves along the arc, with its floor glow tracking underneath. On landing it
 * marks the cell as occupied by itself, or despawns if the cell is taken. Despawn spawns the
 * optional collect effect before destroying the object.
 */
using UnityEngine;

public class PowerUp : MonoBehaviour {
	
	public Transform m_floorGlow;
	public Transform m_spinTransform;
	public float m_spinRate;
	public GameObject m_collectEffect;

	public int m_growAmount = 2;
	public float m_healAmount = 5f;

	private int m_tx;
	private int m_ty;

	private Vector3 m_targetPos;
	private Vector3 m_spawnPos;
	private float m_lerpTimer;

	public void Init(Vector3 spawnPos) {
		// The flight lasts one second.
		this.m_lerpTimer = 1f;
		this.m_spawnPos = spawnPos;
		this.m_tx = this.m_ty = 0;
		
		GameManager.Instance.m_Arena.SelectPowerUpLocation(spawnPos, out m_tx, out m_ty);
		this.m_targetPos = GameManager.Instance.m_Arena.GetCell(this.m_tx, this.m_ty).m_cellCentrePosWS;
	}

    private void Update() {
		if (m_lerpTimer > 0) {
			m_lerpTimer = Mathf.Clamp01(this.m_lerpTimer - Time.deltaTime);

			// The timer counts down from 1, so the lerp runs from the spawn point to the target.
			Vector3 newPos = Vector3.Lerp (this.m_targetPos, this.m_spawnPos, this.m_lerpTimer);
			// Height follows a sine arc: 0 at both ends and a 5-unit peak at 0.5 s.
			newPos.y = Mathf.Sin (this.m_lerpTimer * Mathf.PI) * 5f;

			this.transform.position = newPos;

			// The glow stays at a fixed height of 0.5 under the flying pickup.
			newPos.y = 0.5f;
			this.m_floorGlow.position = newPos;

			// Runs only on the frame the timer reaches 0; the outer check keeps this branch from
			// running again.
			if (m_lerpTimer <= 0f) {
				if (GameManager.Instance.m_Arena.GetCell (this.m_tx, this.m_ty).m_occupiedBy == null) {
					GameManager.Instance.m_Arena.SetOccupiedBy (this.m_tx, this.m_ty, this.gameObject);
				} else {
					this.Despawn ();
				}
			}
		}
        // Spinning continues during and after the flight.
        m_spinTransform.Rotate(Vector3.up, Time.deltaTime * m_spinRate);
    }

	public void Despawn() {
		if (this.m_collectEffect != null) {
			GameObject obj = GameManager.Instance.Spawn (this.m_collectEffect);
			obj.transform.position = this.transform.position;
		}
		
		GameObject.Destroy(this.gameObject);
	}
}
