/*
 * Finds an ARToggle in the scene on first use, keeps it, and puts it into its preparing state.
 */
using UnityEngine;

public class ARPuzzle : MonoBehaviour
{
	private ARToggle m_arToggle;

	public void StartARPuzzle()
	{
		if (TheARToggle)
		{
			TheARToggle.PrepareAR();
		}
	}

	public ARToggle TheARToggle
	{
		get
		{
			if (!m_arToggle)
			{
				m_arToggle = FindObjectOfType<ARToggle>();
			}
			return m_arToggle;
		}
	}
}
