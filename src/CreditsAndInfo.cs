/*
 * Shows messages in a repeating cycle, each for messageDuration seconds. The alpha and scale
 * curves are sampled over a timer that runs from 0 to 1 for each message.
 */
using TMPro;
using UnityEngine;

public class CreditsAndInfo : MonoBehaviour {

    public float messageDuration;

    public AnimationCurve scale;
    public AnimationCurve alpha;

    public string[] messages;

    public TextMeshProUGUI textMesh;

    private float timer = 0;
    private int idx = -1;

    private void Start() {
        ShowNextMessage();
        // Updating at once applies the curve values before the first frame renders.
        Update();
    }

    private void Update() {
        // Normalized progress: with messageDuration 4, timer reaches 1 after four seconds.
        timer += Time.deltaTime / messageDuration;

        textMesh.alpha = alpha.Evaluate(timer);
        textMesh.transform.localScale = new Vector3(1,1,1) * scale.Evaluate(timer);

        if (timer >= 1) ShowNextMessage();
    }

    private void ShowNextMessage() {
        idx++;
        // Wraps to the first message, so the list loops endlessly.
        if (idx >= messages.Length) {
            idx = 0;
        }

        textMesh.text = messages[idx];
        timer = 0;
    }
}
