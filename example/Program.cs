// Runs the game as the engine would: loads the first scene, then runs frames of 1/60 s and gives
// input as the lines on standard input ask (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Each "wait" is cut into frames of this length, so a "wait" can only cover a whole number of
    /// frames.
    /// </summary>
    const float FrameTime = 1f / 60f;

    /// <summary>
    /// Maps a button object's name to the UIButtons handler that "click" calls. A name works only
    /// if it is listed here and an active object with that name exists.
    /// </summary>
    static readonly Dictionary<string, Action<UIButtons>> s_buttons = new Dictionary<string, Action<UIButtons>> {
        { "StartButton", b => b.OnStartGameButton() },
        { "QuitButton", b => b.OnQuitGameButton() },
    };

    public static void Main() {
        // The scene builders are registered by name before any scene is loaded.
        Scenes.Register();
        SceneManager.LoadScene("Core");
        string line;
        // Quit is checked before each read, so once a frame asks to quit no further input line is
        // read. End of input also ends the loop.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null) {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try {
                Run(words);
            } catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) {
                Console.WriteLine("cannot do '" + line + "': " + e.Message);
            }
        }
        // "quit" is printed only when the game asked to quit, not when input simply ran out.
        if (Application.quitRequested) Console.WriteLine("quit");
    }

    static void Run(string[] words) {
        switch (words[0]) {
            case "wait":
                float seconds = float.Parse(words[1], CultureInfo.InvariantCulture);
                // The frame count is the rounded ratio. "wait 0.5" gives 0.5 × 60 = 30 frames,
                // "wait 0.01" gives 0.6, which rounds to 1, and a wait under 1/120 s runs no frame
                // at all. The loop stops early once a frame requests quit.
                for (int i = 0; i < Mathf.RoundToInt(seconds / FrameTime) && !Application.quitRequested; ++i) {
                    Engine.Step(FrameTime);
                }
                Console.WriteLine(Status());
                break;
            case "key":
                // Enum.Parse needs the exact KeyCode name, such as Z or Escape. The press is
                // cleared by Input.EndFrame at the end of the next Engine.Step.
                Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                break;
            case "aim":
                Aim(int.Parse(words[1]), int.Parse(words[2]));
                break;
            case "button":
                // "button down" holds mouse button 0 until a later "button" line, with any other
                // word, releases it.
                Input.SetMouseButton(0, words[1] == "down");
                break;
            case "click":
                GameObject button = GameObject.Find(words[1]);
                // GameObject.Find only sees active objects, so a button whose object is inactive
                // or not yet built counts as missing. The handler runs at once, between frames.
                if (button == null || !s_buttons.ContainsKey(words[1])) throw new ArgumentException("no such button");
                s_buttons[words[1]](button.GetComponent<UIButtons>());
                break;
            case "gizmos":
                Engine.DrawGizmos();
                StringBuilder counts = new StringBuilder("gizmos");
                // Groups the drawn gizmos by shape and RGB colour, leaving alpha out, and prints a
                // count per group in order of first appearance, for example "gizmos
                // <shape>(1,0,0)=3".
                foreach (var group in Gizmos.drawn.GroupBy(d => string.Format(CultureInfo.InvariantCulture, "{0}({1},{2},{3})",
                    d.shape, d.color.r, d.color.g, d.color.b))) {
                    counts.Append(" " + group.Key + "=" + group.Count());
                }
                Console.WriteLine(counts);
                break;
            case "map":
                // Map ends every row with a newline, so Write adds none.
                Console.Write(Map());
                break;
            default:
                throw new ArgumentException("unknown command");
        }
    }

    /// <summary>Moves the mouse to where the centre of that arena cell is seen now.</summary>
    static void Aim(int x, int y) {
        // Aim and Map need the game scene's GameManager. Without it, Aim fails with an argument
        // error, which Main reports as a line it cannot do.
        if (GameManager.Instance == null) throw new ArgumentException("no game is running");
        Camera camera = GameManager.Instance.m_GameCamera.GetComponent<Camera>();
        // The cell centre in world space goes through the game camera. The depth in z is dropped,
        // since only the pixel position is used.
        Vector3 pixel = camera.WorldToScreenPoint(GameManager.Instance.m_Arena.GetCell(x, y).m_cellCentrePosWS);
        Input.mousePosition = new Vector3(pixel.x, pixel.y, 0f);
    }

    static string Status() {
        StringBuilder s = new StringBuilder();
        // The line starts like "t=1.00 scenes=Core,FrontEnd". Each part below is added only while
        // its object exists.
        s.AppendFormat(CultureInfo.InvariantCulture, "t={0:F2} scenes={1}", Time.time, string.Join(",", SceneManager.loadedScenes));
        if (Core.Instance != null) {
            // The fade is reported as the quad's alpha only while its object is itself active, and
            // as 0 otherwise.
            bool shown = Core.Instance.m_screenFadeQuad.gameObject.activeSelf;
            s.AppendFormat(CultureInfo.InvariantCulture, " fade={0:F2}", shown ? Core.Instance.m_screenFadeQuad.color.a : 0f);
        }
        if (AudioController.Instance != null) s.Append(" mixer=" + AudioController.Instance.m_mixer.current.name);
        if (HUD.Instance != null) {
            if (HUD.Instance.m_popupMessagePlayer.playing != null) s.Append(" director=" + HUD.Instance.m_popupMessagePlayer.playing.name);
            s.AppendFormat(CultureInfo.InvariantCulture, " health={0:F2}", HUD.Instance.m_healthBar.fillAmount);
        }
        // Every active TextMeshPro text is appended as name=text, in the order the objects were
        // made.
        foreach (TMP_Text text in UnityEngine.Object.FindObjectsOfType<TMP_Text>()) s.Append(" " + text.name + "=" + text.text);
        return s.ToString();
    }

    /// <summary>The arena, top row first: # obstacle, H head, S body, A enemy, + power-up, . free.</summary>
    static string Map() {
        if (GameManager.Instance == null) return "no game is running\n";
        Arena arena = GameManager.Instance.m_Arena;
        StringBuilder s = new StringBuilder();
        // Rows run from Height - 1 down to 0, so the highest y prints first.
        for (int y = arena.Height - 1; y >= 0; --y) {
            for (int x = 0; x < arena.Width; ++x) {
                ArenaCell cell = arena.GetCell(x, y);
                GameObject o = cell.m_occupiedBy;
                char c = '.';
                // An obstacle wins over any occupant. After that come a snake segment, then an
                // enemy, then a power-up. Any other occupant prints as '.'.
                if (cell.m_isObstacle) c = '#';
                else if (o != null && o.GetComponent<SnakeSegment>() != null) c = o.GetComponent<SnakeSegment>().m_isHead ? 'H' : 'S';
                else if (o != null && o.GetComponent<AI>() != null) c = 'A';
                else if (o != null && o.GetComponent<PowerUp>() != null) c = '+';
                s.Append(c);
            }
            s.Append('\n');
        }
        return s.ToString();
    }
}
