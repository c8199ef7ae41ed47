/*
 * Two-step skip prompt. The first PrepareSkip call fades the skip text in, and a second call
 * inside the open window fires OnSkip and hides the text for good. Update moves the text alpha
 * toward DesiredAlphaValue, which SkipRoutine and DoSkip set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ClickToContinue : MonoBehaviour
{
    public Text SkipText;

    public float CurrentAlphaValue;

    public float DesiredAlphaValue;

    public bool CanSkip;
    public bool IsSkipped;

    public UnityEvent OnSkip;

    Coroutine m_skipRoutine = null;

    void Update()
    {
        // Alpha changes by at most deltaTime per frame, so a full fade from 0 to 1 takes one
        // second.
        CurrentAlphaValue = Mathf.MoveTowards(CurrentAlphaValue, DesiredAlphaValue, Time.deltaTime);
        Color color = new Color(SkipText.color.r, SkipText.color.g, SkipText.color.b, CurrentAlphaValue);
        SkipText.color = color;
    }

    public void PrepareSkip()
	{
		if (IsSkipped)
		{
            return;
		}

        if (CanSkip)
        {
            DoSkip();
            return;
        }

        // Repeated presses while the routine runs do not start a second one.
        if(m_skipRoutine == null)
        {
            m_skipRoutine = StartCoroutine(SkipRoutine());
        }
	}

    public void DoSkip()
	{
        OnSkip.Invoke();
        DesiredAlphaValue = 0;
        // Stops SkipRoutine so it cannot reset CanSkip or the alpha later; IsSkipped then makes
        // every later PrepareSkip return early.
        StopAllCoroutines();
        IsSkipped = true;
    }

    private IEnumerator SkipRoutine()
	{
        DesiredAlphaValue = 1;

        // Presses in the first half second only keep the prompt shown. After that the skip window
        // stays open for 3 seconds, then the prompt hides and the next press starts over.
        yield return new WaitForSeconds(0.5f);
        CanSkip = true;

        yield return new WaitForSeconds(3);
        CanSkip = false;
        DesiredAlphaValue = 0;
        m_skipRoutine = null;
    }


}
