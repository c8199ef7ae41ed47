/*
 * On start, picks the list entry right after the last completed level as the scroll target. During
 * a one-second window it then eases the scroll content toward it, and any key press cancels the
 * window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectTarget : MonoBehaviour
{
    public EventSystem EventSys;
    public RectTransform Target;

    public GameSaver Saver;

    float newLevelTime = 2f;
    ScrollRect m_scroll;
    float m_timer;
    // Start is called before the first frame update
    void Start()
    {
        m_scroll = GetComponent<ScrollRect>();

        m_timer = newLevelTime;

        int LastCompletedLevel= 0;
        for (int i = 0; i < Saver.Collectables.CollectableLevels.Count; i++)
        {
            if (Saver.Collectables.CollectableLevels[i].Level.Completed == true)
            {
                // Stores one past the highest completed index; with levels 0 to 2 completed it is
                // 3, the fourth child.
                LastCompletedLevel = i+1;
            }
        }

        List<RectTransform> levelRects = new List<RectTransform>();
        // Only direct children of the content are collected, in hierarchy order.
        foreach (RectTransform r in m_scroll.content.transform)
        {
            levelRects.Add(r);
        }

        if (LastCompletedLevel != 0 && LastCompletedLevel < levelRects.Count)
            Target = levelRects[LastCompletedLevel];
    }

    private void FixedUpdate()
    {
        m_timer -= Time.deltaTime;
        if (Input.anyKey == true)
        {
            m_timer = 0;
        }

        // The timer starts at 2, so snapping runs from one to two seconds after start.
        if (Target != null && m_timer < 1 && m_timer > 0)
        {
            SnapTo(Target);
        }
    }

    public void SnapTo(RectTransform target)
    {
        Vector2 targetPosition = (Vector2)m_scroll.transform.InverseTransformPoint(m_scroll.content.transform.position)
            - (Vector2)m_scroll.transform.InverseTransformPoint(target.transform.position);

        // Lerping by deltaTime times 5 on each call closes a fixed share of the remaining gap per
        // step.
        m_scroll.content.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(m_scroll.content.GetComponent<RectTransform>().anchoredPosition, targetPosition, Time.deltaTime * 5f);
    }
}
