/*
 * Menu button handlers that fade the screen out, wait frame by frame until the fade ends, then
 * start the game or return to the front end.
 */
using System.Collections;

using UnityEngine;

public class UIButtons : MonoBehaviour {
    public void OnStartGameButton()
    {
        // The coroutine is started by name, so this string must match the method name.
        StartCoroutine("BeginGame");
        AudioController.Instance.Play("BeginGame", null);
    }

    public IEnumerator BeginGame()
    {
        Core.Instance.FadeOut();

        while (Core.Instance.IsFading())
        {
            yield return null;
        }

        Global.BeginGame();
    }

    public void OnQuitGameButton()
    {
        StartCoroutine("QuitGame");
    }

    public IEnumerator QuitGame()
    {
        Core.Instance.FadeOut();

        while (Core.Instance.IsFading())
        {
            yield return null;
        }

        Global.ReturnToFE();
    }
}
