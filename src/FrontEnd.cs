/*
 * Drives the title screen. It registers a singleton, requests the core scene, and shows stored
 * high scores. A few frames later it fades the screen in, and Escape quits.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FrontEnd : MonoBehaviour {

    private static FrontEnd s_instance = null;
    public static FrontEnd Instance {
        get {
            return s_instance;
        }
    }

    public TextMeshProUGUI m_highScoreText;

    private int m_frameCount = 0;

    private string m_hiScoreFormat = "HIGH SCORE  <#ffffff>{0}</color>       LONGEST SNEK  <#ffffff>{1}</color>";

    private void Awake() {
        s_instance = this;

        Global.LoadCore();

        // Both values default to 0 when nothing has been saved yet.
        int hiscore = PlayerPrefs.GetInt("hiScore", 0);
        int hilength = PlayerPrefs.GetInt("hiLength", 0);
        m_highScoreText.text = string.Format(m_hiScoreFormat, hiscore, hilength);
    }

    private void Update() {
        m_frameCount++;
        // The fade starts on the fourth Update rather than the first, and runs only once because
        // the counter keeps rising.
        if (m_frameCount == 4) {
            Core.Instance.FadeIn();
        }

        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }
    }

    private void OnDestroy() {
        // Clearing the instance lets Core's startup check see that no front end exists.
        s_instance = null;
    }
}
