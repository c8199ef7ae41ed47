/*
 * Shows a rolling frame rate in the attached Text: the inverse of the mean of the last SampleCount
 * frame times. Frame times of 0.016, 0.017 and 0.018 s average 0.017 s and display 59.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class FPS : MonoBehaviour
{
	public int SampleCount;
	List<float> m_deltaTime;

	void Start()
	{
		m_deltaTime = new List<float>();
	}

	void Update()
	{
		if (SampleCount < 1)
		{
			return;
		}

		//calc fps
		m_deltaTime.Add(Time.deltaTime);
		while (m_deltaTime.Count > SampleCount)
		{
			m_deltaTime.RemoveAt(0);
		}
		float dt = 0f;
		foreach (var item in m_deltaTime)
		{
			dt += item;
		}
		dt /= m_deltaTime.Count;
		var fps = 1 / dt;

		GetComponent<Text>().text = Mathf.RoundToInt(fps).ToString();
	}
}
