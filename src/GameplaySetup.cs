/*
 * Holds the prefab references and difficulty curves a game scene draws from. Awake deactivates the
 * snake, power-up and AI prefab objects, so they stay hidden in the scene and their clones start
 * inactive. It also picks a random AI prefab per spawn and a randomized respawn delay from a curve
 * keyed in minutes.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameplaySetup : MonoBehaviour {

    public Snake m_SnakePrefab;
    public List<AI> m_AIPrefab;
    public PowerUp m_PowerUp;
    public PowerUp m_SuperPowerUp;
    public int m_SuperPowerUpCount = 10;
    public AnimationCurve m_snakeSpeedMulCurve;
    public AnimationCurve m_targetEnemyCountCurve;
    public AnimationCurve m_baseRespawnDelay;
    public ScorePopup m_ScorePopup;

    private void Awake() {
        this.m_SnakePrefab.gameObject.SetActive(false);

        this.m_PowerUp.gameObject.SetActive(false);
        this.m_SuperPowerUp.gameObject.SetActive(false);

        foreach (AI ai in m_AIPrefab) {
            ai.gameObject.SetActive(false);
        }
    }

    public AI GetAIPrefab() {
        // The integer Random.Range excludes its upper bound, so each index from 0 to Count-1 is
        // equally likely.
        int index = Random.Range(0, this.m_AIPrefab.Count);
        return this.m_AIPrefab[index];
    }

    public GameObject GetPowerUpPrefab() {
        return this.m_PowerUp.gameObject;
    }

    public GameObject GetSuperPowerUpPrefab() {
        return this.m_SuperPowerUp.gameObject;
    }

    /// <summary>
    /// Get respawn delay, _in seconds_.
    /// </summary>
    public float GetRespawnDelay(float gameTimeInSeconds) {
        // The curve is keyed in minutes, so 120 s samples it at 2.
        float baseDelay = this.m_baseRespawnDelay.Evaluate(gameTimeInSeconds / 60f);
        // Spreads the delay from a quarter to 1.25 times the base: a 4 s base gives 1–5 s.
        float actualDelay = Random.Range(baseDelay * 0.25f, baseDelay * 1.25f);
        return actualDelay;
    }
}
