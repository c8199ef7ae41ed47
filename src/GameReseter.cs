/*
 * Clears all saved progress through GameSaver, then loads the MainMenu scene.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class GameReseter : MonoBehaviour {
	public void ResetGame()
	{
		GameSaver.Instance.ResetTheGame();
        SceneManager.LoadScene("MainMenu");
	}
}
