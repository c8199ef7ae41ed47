using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Copies log messages into a Text element, keeping at most MaxLineCount of the newest lines.
/// </summary>
public class DebugLogOnScreen : MonoBehaviour
{
    public Text Target;
    public int MaxLineCount = 30;

    List<string> m_logText;
    // Time.time may only be read on the main thread, so Update keeps a copy for the log handler.
    float m_time;

    public string[] IgnoreFilter;
    public string[] FocusFilter;
    public string[] HiliteFilter;

    public bool AttachOnAwake = false;

    /// <summary>
    /// Attaching in Awake keeps the hook through disable and enable; otherwise it follows the
    /// enabled state.
    /// </summary>
    void Awake()
    {
        if (AttachOnAwake)
        {
            Attach();
        }
    }
    void OnEnable()
    {
        if (!AttachOnAwake)
        {
            Attach();
        }
    }
    void OnDisable()
    {
        if (!AttachOnAwake)
        {
            Detach();
        }
    }
    void OnDestroy()
    {
        Detach();
    }
    /// <summary>
    /// The log buffer is rebuilt on every attach, so earlier lines are lost after a re-enable.
    /// </summary>
    void Attach()
    {
        if (Target == null)
        {
            enabled = false;
        }

        m_logText = new List<string>();
        m_logText.Add("[DebugLogOnScreen]\n\r");

        // This threaded event can fire off the main thread.
        Application.logMessageReceivedThreaded += HandleLog;
    }
    void Detach()
    {
        Application.logMessageReceivedThreaded -= HandleLog;
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        // Any ignore pattern that matches drops the message.
        foreach (string ignorePattern in IgnoreFilter)
        {
            if (logString.Contains(ignorePattern))
            {
                return;
            }
        }

        // Every focus pattern must appear in the message, or it is dropped.
        foreach (string focusPattern in FocusFilter)
        {
            if (!logString.Contains(focusPattern))
            {
                logString = "IGNORED (" + logString + ")";
                return;
            }
        }

        foreach (string hilitePattern in HiliteFilter)
        {
            if (logString.Contains(hilitePattern))
            {
                // The first matching pattern wraps the line in one color tag.
                logString = "<color=yellow>" + logString + "</color>";
                break;
            }
        }

        // Old lines are removed first to keep room for the new one, e.g. with a limit of 30, 30
        // stored lines become 29 before the add. The lock keeps Update from reading meanwhile.
        lock (m_logText)
        {
            while (m_logText.Count >= MaxLineCount)
            {
                m_logText.RemoveAt(0);
            }
            m_logText.Add("[" + m_time.ToString("00.00") + "] " + logString + "\n\r");
        }
    }

    private void Update()
    {
        string txt = "";
        m_time = Time.time;
        lock (m_logText)
        {
            foreach (string s in m_logText)
            {
                txt = txt + s;
            }
        }
        Target.text = txt;
    }

}
