using UnityEngine;

/// <summary>
/// Plays the music of the kind of scene; one instance lives through every scene load.
/// </summary>
public class Music : MonoBehaviour
{
    [Header("Requirement")]
    public AudioSource audioSource;
    /// <summary>
    /// Indexed by MusicType; None has no clip.
    /// </summary>
    public AudioClip[] clips;
    private MusicType current;

    private void Awake()
    {
        // The copy that each scene brings removes itself while one already plays.
        if (Library.music)
        {
            Destroy(gameObject);
            return;
        }
        Library.music = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The Game scene has its own music and every other scene the menu's; the same type goes on
    /// unchanged.
    /// </summary>
    public void Play(SceneName sceneName)
    {
        var type = sceneName == SceneName.Game ? MusicType.Game : MusicType.Menu;
        if (type == current)
            return;
        current = type;
        audioSource.clip = clips[(int)type];
        audioSource.Play();
    }
}
