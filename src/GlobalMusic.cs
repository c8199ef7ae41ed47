/*
 * Holds three GenericSounds music players and starts or stops them. Every method goes through the
 * static Instance that Awake sets, so calls act on the most recently awakened GlobalMusic.
 */
using UnityEngine;

public class GlobalMusic : MonoBehaviour
{
    public static GlobalMusic Instance;
    public GenericSounds MenuMusic;
    public GenericSounds ComicMusic;
    public GenericSounds GameplayMusic;
    

    void Awake ()
    {
        Instance = this;	
	}
    
    public void PlayMenuMusic()
    {
        Instance.MenuMusic.PlaySequence();
    }

    /// <summary>
    /// true starts the comic music sequence and false stops it.
    /// </summary>
    public void PlayComicMusic(bool state)
    {
        if(state)
        {
            Instance.ComicMusic.PlaySequence();
        }
        else
        {
            Instance.ComicMusic.StopSequence();
        }
        
    }

    public void PlayGameplayMusic()
    {
        Instance.GameplayMusic.PlaySequence();
    }
}
