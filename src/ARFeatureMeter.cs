/*
 * While the placement is placing, fills a slider with the feature point count divided by its
 * minimum, smoothed over about 0.1 s. The head and tail are coloured from a gradient at the slider
 * value.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ARFeatureMeter : MonoBehaviour
{
	public ARPlacement m_placement;
	public Slider m_bar;
	public Image m_barHead;
	public Image m_barTail;
	public Gradient m_barColorGradient;
	private float m_smoothFrac;

	private void OnEnable()
	{
		m_smoothFrac = 0f;
	}

	private void Update()
	{
		if (m_placement && m_placement.IsPlacing)
		{
			float frac = (float)m_placement.FeaturePointCount / m_placement.FeaturePointCountMin;
			// At 60 fps the factor is about 0.17; frames of 0.1 s or longer snap straight to the
			// target.
			m_smoothFrac = Mathf.Lerp(m_smoothFrac, frac, Time.deltaTime / 0.1f);
			m_bar.value = m_smoothFrac;
		}
		m_barHead.color = m_barColorGradient.Evaluate(m_bar.value);
		m_barTail.color = m_barColorGradient.Evaluate(m_bar.value);
	}
}
