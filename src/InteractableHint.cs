/*
 * Shows hints from Hints in turn through UIHint each time it is pressed, wrapping back to the
 * first hint after the last. Once a PowerFuseBox on the same object reports IsConnected, Update
 * removes this component.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class InteractableHint : Interactable 
{
    [TextArea]
    public List<string> Hints;
    int m_currentHintIndex = 0;

    PowerFuseBox m_fuseBox;
    void Start()
    {
        base.Start();
        m_fuseBox = GetComponent<PowerFuseBox>();
    }

    private void Update()
    {
        if(m_fuseBox && m_fuseBox.IsConnected)
        {
            RemoveInteractableHint();
        }
    }

    public override void OnPointerDown(PointerEventData eventData, RaycastHit hit)
    {
        base.OnPointerDown(eventData, hit);

        if (UIHint.Instance)
        {
            // The index wraps to 0 after the last hint, so hints repeat in order.
            string newHint = Hints[m_currentHintIndex];
            UIHint.Instance.DisplayConversationHint(newHint);
            m_currentHintIndex++;

            if(m_currentHintIndex == Hints.Count)
            {
                m_currentHintIndex = 0;
            }
        }
        
    }

    public void RemoveInteractableHint()
    {
        // Destroys only this component; the GameObject and its other components remain.
        Destroy(this);
    }
}
