/*
 * On ReadEvent, compares the sprites of two renderers and raises OnCorrect when they match. If
 * CanReset is set, FixedUpdate counts ResetTime down after a match, then raises OnIncorrect and
 * restarts the timer.
 */
using UnityEngine;
using UnityEngine.Events;

public class IconReader : MonoBehaviour
{
    public SpriteRenderer IconToRead;
    public SpriteRenderer IconToMeasure;
    public UnityEvent OnCorrect;
    public UnityEvent OnIncorrect;
    
    public bool CanReset;
    private bool m_isCorrect;
    public float ResetTime;
    float m_resetTimer;

    // Use this for initialization
    void Start ()
    {
        m_resetTimer = ResetTime;
    }

    private void FixedUpdate()
    {
        if(CanReset && m_isCorrect == true)
        {
            // The timer is not reset by another correct read, so repeated matches do not extend
            // the time.
            m_resetTimer -= Time.deltaTime;
            if( m_resetTimer < 0)
            {
                Incorrect();
                m_resetTimer = ResetTime;
            }
        }
    }

    /// <summary>
    /// A mismatch raises nothing; OnIncorrect comes only from the reset timer.
    /// </summary>
    public void ReadEvent()
    {
        if (IconToMeasure.sprite == IconToRead.sprite)
        {
            Correct();
        }
    }

    void Correct()
    {
        OnCorrect.Invoke();
        m_isCorrect = true;
    }
    void Incorrect()
    {
        OnIncorrect.Invoke();
        m_isCorrect = false;
    }
}
