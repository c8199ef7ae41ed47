/*
 * On Android, the back button (read as Escape) quits from the main menu, or returns to it from the
 * main scene, acting on the first matching loaded scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AndroidBackButton : MonoBehaviour
{
	[Header("Reference needed in MainScene")]
	public SimpleSceneLoad SceneLoad;

	private void Update()
	{
		if (Application.platform != RuntimePlatform.Android || !Input.GetKeyDown(KeyCode.Escape))
		{
			return;
		}
		for (int index = 0; index < SceneManager.sceneCount; index++)
		{
			Scene scene = SceneManager.GetSceneAt(index);
			if (scene.name == "MainMenu" && scene.isLoaded)
			{
				Application.Quit();
				return;
			}
			if (scene.name == "MainScene" && scene.isLoaded)
			{
				SceneLoad.LoadMainMenu();
				return;
			}
		}
	}
}
