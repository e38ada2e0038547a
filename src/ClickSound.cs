using UnityEngine;

/// <summary>
/// The button click, on the kept object "click_sound" that every scene finds by name.
/// </summary>
public class ClickSound : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void click()
    {
        audio.Play();
    }
}
