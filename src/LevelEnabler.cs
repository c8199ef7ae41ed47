/*
 * Drives one level button on the selection screen. OnEnable treats free or bought levels as
 * unlocked. CheckEnableConditions then applies the force flags, the free and bought state and
 * whether the prerequisite level is completed; it sets m_canProgress and greys the button when the
 * level is blocked. TryStartLoad loads the level only when it is both unlocked and allowed to
 * progress; a locked level replays the lock and buy animations instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelEnabler : MonoBehaviour
{
    public Level LevelToLoad;
    public SimpleSceneLoad SceneLoad;

    public Animator Anim;
    public Animator BuyButtonAnim;

    public Button LevelButton;

    public Level UnlocksAfterLevel;
    public bool ForceDisable;
    public bool ForceAvailable;

    private bool m_unlocked;
    private bool m_canProgress;

    void OnEnable()
    {
        if ( LevelToLoad.ForFree || LevelToLoad.Bought )
        {
            Anim.gameObject.SetActive( false );
            m_unlocked = true;
        }
    }

    // Event function
    public void TryStartLoad()
    {
        // An unlocked level blocked by an unfinished prerequisite does nothing; every locked case
        // calls Lock again.
        if ( m_canProgress )
        {
            if ( m_unlocked )
            {
                SceneLoad.Load( LevelToLoad );
            }
            else
            {
                Lock();
            }

        }
        else
        {
            if ( !m_unlocked )
            {
                Lock();
            }
        }
    }

    // State machine function
    /// <summary>
    /// To be run by the level selection state machine:
    /// Checks save and other dependencies
    /// </summary>
    public void CheckEnableConditions()
    {
        // ForceDisable wins when both force flags are set, because it returns first.
        if ( ForceDisable )
        {
            Lock();

            m_canProgress = false;

            LevelButton.GetComponent<Image>().color = Color.grey;

            return;
        }

        if ( ForceAvailable )
        {
            Unlock();

            m_canProgress = true;

            LevelButton.GetComponent<Image>().color = Color.white;

            return;
        }

        // A free level is unlocked here even when an unfinished prerequisite below greys it out.
        if ( this.LevelToLoad.ForFree )
        {
            Unlock();
        }

        if ( this.UnlocksAfterLevel != null )
        {

            // This level is available if it was bought.
            if ( this.LevelToLoad.Bought )
            {
                Unlock();
            }

            // This level becomes unavailable if the pre-requisite isn't completed.
            if ( this.UnlocksAfterLevel.Completed )
            {
                m_canProgress = true;

                LevelButton.GetComponent<Image>().color = Color.white;
            }
            else
            {
                m_canProgress = false;

                LevelButton.GetComponent<Image>().color = Color.grey;
            }


        }
        else
        {
            // We don't need to unlock after a level
            m_canProgress = true;
        }
    }

    /// <summary>
    /// Fires the unlock animation only on the change from locked to unlocked, so repeated calls
    /// don't retrigger it.
    /// </summary>
    public void Unlock()
    {
        if ( m_unlocked == false )
        {
            Anim.SetTrigger( "Unlock" );
            m_unlocked = true;
        }
    }

    /// <summary>
    /// Unlike Unlock, this always retriggers both animations, even when the level is already
    /// locked.
    /// </summary>
    public void Lock()
    {
        Anim.SetTrigger( "Locked" );
        BuyButtonAnim.SetTrigger( "Start" );
        m_unlocked = false;
    }
}
