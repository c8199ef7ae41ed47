/*
 * Holds a float signal and pushes it to one target GameObject by a SignalValue message whenever it
 * changes. A GameObject converts to one through whichever supported component it carries.
 */
using UnityEngine;

[System.Serializable]
public class SignalSource : ISignalSource
{
	public bool m_hasDefaultValue = true;
	public GameObject m_SignalTarget;

	private GameObject m_sourceObject;
	public float m_DefaultValue;

	// DEBUG
	public float DEBUG_VALUE;
	public float m_value;

	/// <summary>
	/// Tries SignalSourceBase, then InteractablePhys, then Fragment, takes the first one found, and
	/// returns null if none match.
	/// </summary>
	public static explicit operator SignalSource(GameObject go) 
	{
		SignalSourceBase sourceBase = go.GetComponent<SignalSourceBase>();
		if (sourceBase)
		{
			return (SignalSource) sourceBase;
		}

		InteractablePhys phys = go.GetComponent<InteractablePhys>();
		if (phys)
		{
			return (SignalSource) phys;
		}

		Fragment fragment = go.GetComponent<Fragment>();
		if (fragment)
		{
			return (SignalSource) fragment;
		}
		return null;
	}

	public GameObject SourceObject 
	{
		get
		{
			return m_sourceObject;
		}
		set
		{
			m_sourceObject = value;
		}
	}

	public void SendSignal()
	{
		if (m_SignalTarget != null)
		{
			m_SignalTarget.SendMessage("SignalValue", this);
		}
	}

	public float Value
	{
		get
		{
			return m_value;
		}
		set
		{
			// Writing the same value sends nothing, while a NaN current value is always replaced.
			if (!float.IsNaN(m_value) && value == m_value)
			{
				return;
			}
			m_value = value;

			DEBUG_VALUE = m_value;
			SendSignal();
		}
	}

	public void SetDefaultValue()
	{
		if (m_hasDefaultValue)
		{
			m_value = m_DefaultValue;
			DEBUG_VALUE = m_value;
			SendSignal();
		}
	}
}
