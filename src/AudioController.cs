/*
 * Plays named sound prefabs through one persistent instance reached via Instance. Awake registers
 * the instance, maps each AudioData ID to its prefab and starts the Music sound. Play instantiates
 * a prefab under a given transform and returns it so callers can destroy it later.
 */
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine;

public class AudioController : MonoBehaviour
{
	public AudioMixer m_mixer;
    public List<AudioData> m_audioData = new List<AudioData>();
    private Dictionary<string, GameObject> m_dict = new Dictionary<string, GameObject>();

    static AudioController s_instance = null;

    public static AudioController Instance
    {
        get
        {
            return s_instance;
        }
    }

    private void Awake()
    {
        s_instance = this;
        DontDestroyOnLoad(this);
        m_dict.Clear();
        int num = m_audioData.Count;
        for (int i = 0; i < num; ++i)
        {
            AudioData data = m_audioData[i];
            // Entries with an empty ID or no prefab are skipped; a repeated ID makes
            // Dictionary.Add throw.
            if (!string.IsNullOrEmpty(data.m_audioID) && data.m_audioObject != null)
            {
                m_dict.Add(data.m_audioID, data.m_audioObject);
            }
        }
        Play("Music");
    }

    /// <summary>
    /// An unknown ID returns null. Without t, the sound is parented to this controller.
    /// </summary>
    public GameObject Play(string audioID, Transform t = null)
    {
        GameObject audioObject = null;
        if(m_dict.TryGetValue(audioID, out audioObject) == true)
        {
            Transform target = t == null ? transform : t;
            return GameObject.Instantiate(audioObject, target.position, target.rotation, target);
        }
        return null;
    }

    public void TransitionSnapshot(string snapshotName)
    {
        AudioMixerSnapshot snapshot = m_mixer.FindSnapshot(snapshotName);
        // Blends to the named mixer snapshot over one second.
        snapshot.TransitionTo(1.0f);
    }
}

[System.Serializable]
public class AudioData
{
    public GameObject m_audioObject;
    public string m_audioID = string.Empty;
}
