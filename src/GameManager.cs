/*
 * Central controller for the game scene, reached through a static Instance that is set in Awake
 * and cleared in OnDestroy. Awake requests the Core scene if needed, shows the HUD, spawns the
 * player snake, hooks the camera to its head and starts the intro coroutine. Each Update tracks
 * elapsed time and reads snake speed and target enemy count from setup curves keyed in minutes.
 * Whenever fewer AI exist than the target, it spawns one after a random delay. It owns score,
 * length, health and kill count, which the HUD reads through properties. Coroutines fade out and
 * load the front-end scene. Spawn parents created objects under one root.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GameManager : MonoBehaviour {

	static GameManager s_instance = null;

    public static GameManager Instance {
        get {
            return s_instance;
        }
    }

    public HUD m_HUD;
    public Arena m_Arena;
    public Transform m_AimingCursor;
    public Transform m_SpawnedObjectRoot;
    public GameCamera m_GameCamera;
    public GameplaySetup m_Setup;
    
    private int m_AIEntitiesCount = 0;
    /// <summary>
    /// Starts at 0, so the first AI spawns on the first frame where fewer than the target exist.
    /// </summary>
    private float m_respawnDelay;
    private float m_currentTime;
    private Snake m_snake;

    private int m_score;
    private int m_length;
    private int m_enemyKillCount = 0;

    private float m_gameTimer = 0f;

    /// <summary>
    /// Kept in 0–100; HealthBarValue turns it into a 0–1 fraction.
    /// </summary>
    private float m_snakeHP = 100f;

    private int m_targetEnemyCount = 1;
    private float m_snakeSpeedMultiplier = 1f;

    private void Awake() {
        s_instance = this;
        
        // Core finishes loading on a later frame, which is why GameStartSequence yields once
        // before touching Core.Instance.
        Global.LoadCore();

        // Activating the HUD here runs its Awake, so HUD.Instance is set before the start sequence
        // calls it.
        m_HUD.gameObject.SetActive(true);
        InitGame();
    }

    /// <summary>
    /// Passing Vector3.zero adds the score without spawning a popup.
    /// </summary>
    public void AddScore(int score, Vector3 pos) {
        m_score += score;

		if (pos != Vector3.zero) {
			GameObject obj = Spawn (m_Setup.m_ScorePopup.gameObject);
			ScorePopup popup = obj.GetComponent<ScorePopup> ();

			popup.transform.position = pos;
			popup.Init (score);
			}
    }

    /// <summary>
    /// A negative hp deals damage. The change only applies while the snake is alive, and reaching 0
    /// kills it.
    /// </summary>
    public void ModifyHealth(float hp) {
        if (m_snake.IsAlive) {
            this.m_snakeHP = Mathf.Clamp(this.m_snakeHP + hp, 0f, 100f);
        }

        if (this.m_snakeHP <= 0f) {
            this.m_snake.Kill();
        }
    }

    private void Update() {
        // Mirrors the snake's length every frame so that Length and the high-score check see a
        // current value.
        this.m_length = this.m_snake.Length;
        this.m_gameTimer += Time.deltaTime;

        // Forcing HP to 0 once dead keeps the health bar empty, however the snake died.
        if (!this.m_snake.IsAlive) {
            this.m_snakeHP = 0f;
        }

        // Curves are sampled in minutes: at 90 s of play they are evaluated at 1.5.
        this.m_snakeSpeedMultiplier = 
            this.m_Setup.m_snakeSpeedMulCurve.Evaluate(this.m_gameTimer / 60f);

        // Mathf.RoundToInt sends halves to the even integer, so a curve value of 2.5 gives 2
        // enemies.
        this.m_targetEnemyCount = 
            Mathf.RoundToInt(this.m_Setup.m_targetEnemyCountCurve.Evaluate(this.m_gameTimer / 60f));

        // The spawn timer only accumulates while below target; at or above target it pauses and
        // keeps its partial time.
        if (this.m_AIEntitiesCount < this.m_targetEnemyCount) {
            this.m_currentTime += Time.deltaTime;
            if (this.m_currentTime >= this.m_respawnDelay) {
                this.m_currentTime = 0f;

                int x, y;
                this.m_Arena.SelectEnemySpawnLocation(out x, out y);
                this.AddAI(x, y);
                // Each spawn draws a fresh randomized delay for the next one, from the current
                // game time.
                this.m_respawnDelay = m_Setup.GetRespawnDelay(this.m_gameTimer);
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape)) {
            this.StartCoroutine("GTFO");
        }
    }

    private void InitGame() {
        // Seeds with the current millisecond, a value from 0 to 999.
        UnityEngine.Random.InitState(DateTime.Now.Millisecond);

        // Spawns the player at cell (15,10) with direction 1, then runs the intro.
        this.AddSnake(15, 10, 1);
        StartCoroutine("GameStartSequence");
    }

    public IEnumerator GameStartSequence() {
        yield return null;
        Core.Instance.FadeIn();
        AudioController.Instance.TransitionSnapshot("Gameplay");
        HUD.Instance.PlayGetReady();
        yield return new WaitForSeconds(2f);
    }

    public void PlayGameOverSequence() {
        this.StartCoroutine("GameOverSequence");
    }

    /// <summary>
    /// Each high value is compared and saved on its own, so a run can set a new best length without
    /// a new best score.
    /// </summary>
    public IEnumerator GameOverSequence() {
        int currentScore = PlayerPrefs.GetInt("hiScore", 0);
        int currentLength = PlayerPrefs.GetInt("hiLength", 0);
            
        if (this.m_score > currentScore) {
            PlayerPrefs.SetInt("hiScore", m_score);
        }

        if (this.m_length > currentLength) {
            PlayerPrefs.SetInt("hiLength", m_length);
        }

        yield return null;
        Core.Instance.FadeIn();
        HUD.Instance.PlayGameOver();
        yield return new WaitForSeconds(3);

        Core.Instance.FadeOut();
        AudioController.Instance.TransitionSnapshot("Default");
        // Waits for the fade-out to finish before loading the front end, which replaces this
        // scene.
        while(Core.Instance.IsFading()) {
            yield return null;
        }

        Global.ReturnToFE();
    }

    public IEnumerator GTFO() {
        Core.Instance.FadeOut();
        AudioController.Instance.TransitionSnapshot("Default");
        while (Core.Instance.IsFading()) {
            yield return null;
        }
        Global.ReturnToFE();
    }

    private void AddSnake(int x, int y, int dir) {
        GameObject obj = this.Spawn(this.m_Setup.m_SnakePrefab.gameObject);
        Snake snake = obj.GetComponent<Snake>();
        snake.Init(x, y, dir, this.m_AimingCursor);

        this.m_snake = snake;

        // Turns the head to face world +X before the camera's Init, so the camera's first snap
        // uses that facing.
        snake.GetHead().LookAt(snake.GetHead().position + Vector3.right);

        m_GameCamera.Init(snake.GetHead());
    }

    public void AddAI(int x, int y) {

        AI aiPrefab = this.m_Setup.GetAIPrefab();
        GameObject obj = this.Spawn(aiPrefab.gameObject);
        AI ai = obj.GetComponent<AI>();
        ai.Init(x, y);

        // Incremented here and decremented in OnAIKilled; this pair keeps the count that Update
        // compares with the target enemy count.
        this.m_AIEntitiesCount++;
    }

    public GameObject Spawn(GameObject srcObject) {
        GameObject obj = Instantiate(srcObject);
        // Parenting with worldPositionStays false, then resetting local scale and rotation, makes
        // each clone take the root's space and keep the prefab's own position as a local offset.
        obj.transform.SetParent(this.m_SpawnedObjectRoot, false);
        obj.transform.localScale = Vector3.one;
        obj.transform.localRotation = Quaternion.identity;
        return obj;
    }

    public void OnAIKilled(AI ai) {
        m_AIEntitiesCount--;
        this.m_enemyKillCount += 1;

        // Every m_SuperPowerUpCount-th kill yields a super power-up: with 10, kills 10, 20 and 30
        // do.
        bool isSuperPowerUp = this.m_enemyKillCount % this.m_Setup.m_SuperPowerUpCount == 0;
        GameManager.Instance.SpawnPowerUp(ai.transform.position, isSuperPowerUp);
    }

    public void SpawnPowerUp(Vector3 from, bool isSuperPowerUp) {
        PowerUp powerUp = isSuperPowerUp ? 
            this.Spawn(this.m_Setup.GetSuperPowerUpPrefab()).GetComponent<PowerUp>()
            : this.Spawn(this.m_Setup.GetPowerUpPrefab()).GetComponent<PowerUp>();
        powerUp.Init(from);
        // Prefabs are deactivated in GameplaySetup.Awake, so the clone stays inactive until Init
        // has set its flight.
        powerUp.gameObject.SetActive(true);
    }

    private void OnDestroy() {
        s_instance = null;
    }

    public bool IsPlayerAlive {
        get {
            return this.m_snake.IsAlive;
        }
    }

    public Vector3 GetSnakeHeadPosWS() {
        return this.m_snake.GetHead().transform.position;
    }

    public int Score {
        get {
            return this.m_score;
        }
    }

    public int Length {
        get {
            return this.m_length;
        }
    }

    public float SnakeSpeedMultiplier {
        get {
            return this.m_snakeSpeedMultiplier;
        }
    }

    public float HealthBarValue {
        get {
            // 50 HP gives 0.5.
            return this.m_snakeHP / 100;
        }
    }
}
