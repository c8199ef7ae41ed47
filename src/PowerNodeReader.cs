/*
 * Polls the listed nodes every frame. On each change between "some node has a connected producer"
 * and "none does", it fires OnHavePower or OnNoPower once, using m_canSwitchToHave as the edge
 * state.
 */
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Detect the input from power node listed to either stay or switch state from this script.
/// </summary>
public class PowerNodeReader : MonoBehaviour
{
    public List<PowerNode> NodesToRead;

    public bool HasPower;
    /// <summary>
    /// True means waiting for power to appear. Its starting value decides which event can fire
    /// first.
    /// </summary>
    public bool m_canSwitchToHave;
    public UnityEvent OnHavePower;
    public UnityEvent OnNoPower;

    void Update()
    {
        if (m_canSwitchToHave && CheckIfProducerExist())
        {
            HasPower = true;
            m_canSwitchToHave = false;
            OnHavePower.Invoke();
        }
        else if (!m_canSwitchToHave && !CheckIfProducerExist())
        {
            HasPower = false;
            m_canSwitchToHave = true;
            OnNoPower.Invoke();
        }
    }

    /// <summary>
    /// An empty list returns false.
    /// </summary>
    public bool CheckIfProducerExist()
    {
        foreach (PowerNode node in NodesToRead)
        {
            if (node.HighestConnectedProducer != null)
            {
                return true;
            }
        }

        return false;
    }
}
