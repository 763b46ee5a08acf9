/*
 * Per-frame display of score, length and health read from GameManager, plus a shared timeline
 * director that plays either the get-ready or the game-over message. Its static Instance is
 * registered in Awake. It is cleared in OnDestroy only when it still refers to this HUD.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

using TMPro;

public class HUD : MonoBehaviour {

    public TextMeshProUGUI m_scoreText;

    public TextMeshProUGUI m_lengthText;

    public Image m_healthBar;
    public Image m_healthBarBG;
    public Gradient m_healthBarGrad;

    public PlayableDirector m_popupMessagePlayer;
    public PlayableAsset m_getReadyTimeline;
    public PlayableAsset m_gameOverTimeline;

    private static HUD s_instance;

    public static HUD Instance {
        get {
            return s_instance;
        }
    }

    public void Awake() {
        s_instance = this;
    }

    public void OnDestroy() {
        // Only clears its own registration, so a newer HUD that has already registered keeps its
        // place.
        if (s_instance == this)
            s_instance = null;
    }

    private void Update() {

        int score = GameManager.Instance.Score;
        int length = GameManager.Instance.Length;
        float healthBar = GameManager.Instance.HealthBarValue;

        this.m_healthBar.fillAmount = healthBar;
        // The bar takes its colour from the gradient at the current fraction, so colour follows
        // health.
        Color col = this.m_healthBarGrad.Evaluate(healthBar);
        this.m_healthBar.color = col;
        // The background takes the same colour but keeps its own alpha.
        col.a = this.m_healthBarBG.color.a;
        this.m_healthBarBG.color = col;

        this.m_scoreText.text = string.Format("{0}", score);
        this.m_lengthText.text = string.Format("{0}", length);
    }

    public void PlayGetReady() {
        // Both messages share one director, so starting one replaces whichever was playing.
        this.m_popupMessagePlayer.playableAsset = this.m_getReadyTimeline;
        this.m_popupMessagePlayer.Play();
    }

    public void PlayGameOver() {
        this.m_popupMessagePlayer.playableAsset = this.m_gameOverTimeline;
        this.m_popupMessagePlayer.Play();
    }
}
