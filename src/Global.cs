/*
 * Static scene switches: load the game or front-end scene, and load Core additively.
 */
using UnityEngine.SceneManagement;

public class Global {

	public static void BeginGame() {
        SceneManager.LoadScene("Game");
    }

    public static void ReturnToFE() {
        SceneManager.LoadScene("FrontEnd");
    }

    public static void LoadCore() {
        // Loads Core only when no instance exists, so re-entering a game keeps a single Core.
        if (Core.Instance == null)
            SceneManager.LoadScene("Core", LoadSceneMode.Additive);
    }
}
