/*
 * Holds a persistent singleton that owns a full-screen fade overlay, and on startup loads the
 * front end when neither main controller exists. Callers start fades with FadeIn or FadeOut and
 * poll IsFading. Update moves the fade level toward 0 or 1 and shows the overlay only while it is
 * above zero.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Core : MonoBehaviour {

    static Core s_instance = null;
    public static Core Instance {
        get {
            return s_instance;
        }
    }

    public Image m_screenFadeQuad;
    private float m_fadeVel;
    /// <summary>
    /// Starts at 1, fully opaque, so a scene begins covered until FadeIn runs.
    /// </summary>
    private float m_fade = 1;

    private void Awake() {
        DontDestroyOnLoad(gameObject);
        s_instance = this;

        SceneManager.UnloadSceneAsync("Core");

        if (GameManager.Instance == null && FrontEnd.Instance == null) {
            SceneManager.LoadScene("FrontEnd");
        }

        m_screenFadeQuad.gameObject.SetActive(false);
    }

    private void Update() {
        if (m_fadeVel != 0) {
            // At 2 units per second a full fade takes 0.5 seconds; clamping holds the level in
            // 0..1.
            m_fade = Mathf.Clamp01(m_fade + (m_fadeVel * Time.deltaTime));
            if (m_fadeVel < 0 && m_fade <= 0) {
                m_fadeVel = 0;
            }
            if (m_fadeVel > 0 && m_fade >= 1) {
                m_fadeVel = 0;
            }
        }

        if (m_fade > 0) {
            m_screenFadeQuad.gameObject.SetActive(true);
            Color c = m_screenFadeQuad.color;
            c.a = m_fade;
            m_screenFadeQuad.color = c;
        }
        else {
            m_screenFadeQuad.gameObject.SetActive(false);
        }
    }

    public bool IsFading() {
        // True while a fade is running, and false once the level reaches its end.
        return m_fadeVel != 0;
    }

    public void FadeIn() {
        m_fadeVel = -1 / 0.5f;
    }

    public void FadeOut() {
        m_fadeVel = 1 / 0.5f;
    }
}
