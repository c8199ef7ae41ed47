using UnityEngine;

/// <summary>
/// The finish screen, with one panel each for a finished level, a finished level with the survey,
/// and the finished game.
/// </summary>
public class UIFinish : MonoBehaviour
{
    public static UIFinish Instance;

    public GameObject LevelFinishPanel;
    public GameObject LevelFinishSurveyPanel;
    public GameObject GameFinishPanel;

    void Awake()
    {
        Instance = this;
    }

    public void LevelFinish()
    {
        LevelFinishPanel.SetActive( true );
    }

    public void LevelFinishWithSurvey()
    {
        LevelFinishSurveyPanel.SetActive( true );
    }

    public void GameFinish()
    {
        GameFinishPanel.SetActive( true );
    }
}
