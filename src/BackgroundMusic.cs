using UnityEngine;

/// <summary>
/// The music, on the kept object "background_music": it keeps playing across scene loads.
/// </summary>
public class BackgroundMusic : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void Play()
    {
        if (!audio.isPlaying)
        {
            audio.Play();
        }
    }
}
