/*
 * On start, finds the highest-indexed completed level in the collectables list and requests a
 * store review when it is the second or fourth level and the matching rated flag is unset.
 */
using SA.CrossPlatform.UI;
using System.Collections;
using UnityEngine;

public class RateCondition : MonoBehaviour
{
    public int LastCompletedLevelIndex;

    // Start is called before the first frame update
    void Start()
    {
        bool completedOnce = false;
        // Later completed entries overwrite the index, so with levels 0 and 1 completed the result
        // is 1, the second level.
        for (int i = 0; i < GameSaver.Instance.Collectables.CollectableLevels.Count; i++)
        {
            if (GameSaver.Instance.Collectables.CollectableLevels[i].Level.Completed == true)
            {
                completedOnce = true;
                LastCompletedLevelIndex = i;
            }
        }

        if (!completedOnce)
            return;

        if (LastCompletedLevelIndex == 1 && !GameSaver.Instance.HasRatedAfterLevel2 ||
            LastCompletedLevelIndex == 3 && !GameSaver.Instance.HasRatedAfterLevel4)
        {
            StartCoroutine(ReviewRoutine());
        }
    }

    IEnumerator ReviewRoutine()
    {
        yield return new WaitForSeconds(0.1f);
        UM_ReviewController.RequestReview();
    }
}
