/*
 * Runs scene transitions. For the main menu it fades to black and then loads the menu. For a level
 * it fades, shows a comic, loads the main scene on top of the menu, hands it the chosen level and
 * then unloads the menu. m_isLoading stops a second request from starting another transition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SimpleSceneLoad : MonoBehaviour
{
    public AudioClip LoadClip;
	public ComicStripController ComicControl;
    private LevelStateManager m_levelState;
    public RoomLoadFade LoadFade;

    private bool m_isLoading;

    public void Load(Level levelToLoad)
    {
        Debug.Log("Load");
        if (!m_isLoading)
        {
            if (this.GetComponent<AudioSource>() != null)
            {
                GetComponent<AudioSource>().PlayOneShot(LoadClip);
            }			
            StartCoroutine(LoadSceneAsync(levelToLoad));
            m_isLoading = true;
        }
    }

    public void LoadMainMenu()
    {
        if (!m_isLoading)
        {
            // Coroutines cannot start on an inactive GameObject, so it is activated first.
            if (!this.gameObject.activeSelf)
            {
                this.gameObject.SetActive(true);
            }
            StartCoroutine(LoadMainMenuRoutine());
            m_isLoading = true;
        }
    }

    IEnumerator LoadMainMenuRoutine()
    {
        LoadFade.FadeToBlack();
        while (!LoadFade.IsBlack)
        {
            yield return null;
        }
        m_isLoading = false;
        // Loads in single mode, replacing all open scenes.
        SceneManager.LoadScene("MainMenu");
    }

    IEnumerator LoadSceneAsync(Level levelToLoad)
    {
        if (LoadFade != null)
        {
            LoadFade.FadeToBlack();
            while (!LoadFade.IsBlack)
            {
                yield return null;
            }
        }

        ComicControl.StartComic(levelToLoad);
        while (!ComicControl.m_completed)
        {
            yield return null;
        }

        // The Application loads the Scene in the background at the same time as the current Scene.
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("MainScene", LoadSceneMode.Additive);

        //Wait until the last operation fully loads to return anything
        while (!asyncLoad.isDone)
        {
            yield return null;
        }

        // Waits for the scene to report loaded as well as for the async operation to finish,
        // before searching it for its manager.
        while (!SceneManager.GetSceneByName("MainScene").isLoaded)
        {
            yield return null;
        }

        m_levelState = FindObjectOfType<LevelStateManager>();
        // The new scene starts black, so nothing shows while both scenes are open and the level is
        // handed over.
        m_levelState.Fade.InstantBlack();
        while (!m_levelState.Fade.IsBlack)
        {
            yield return null;
        }

        m_levelState.m_selectedLevel = levelToLoad;

        yield return new WaitForSeconds(2.0f);

        m_levelState.Fade.FadeToClear();

        // The menu is unloaded only after the fade to clear has begun.
        AsyncOperation asyncUnload = SceneManager.UnloadSceneAsync("MainMenu");

        while (!asyncUnload.isDone)
        {
            yield return null;
        }

    }
}
