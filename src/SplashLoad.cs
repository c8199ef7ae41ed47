using UnityEngine;
using System.Collections;

public class SplashLoad : MonoBehaviour 
{
    public RoomLoadFade Fade;

    // Start is called before the first frame update
	void Start () 
    {
        // set fade to black
        Fade.InstantBlack();

        // Load wait Show Splash Screen 1
		StartCoroutine(SplashRoutine());
	}

    /// <summary>
    /// The screen starts black, shows the splash after 1 second, holds it for 3 seconds, then waits
    /// for the full fade to black before the menu loads so the scene switch is not visible.
    /// </summary>
    IEnumerator SplashRoutine()
    {
        yield return new WaitForSeconds(1);
        Fade.FadeToClear();
        yield return new WaitForSeconds(3);
        Fade.FadeToBlack();
        while(!Fade.IsBlack)
        {
            yield return null;
        }
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
    }
}
