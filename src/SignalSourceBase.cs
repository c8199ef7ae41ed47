/*
 * Gives a GameObject a SignalSource: Value reads and writes it, Awake tags it with its own
 * GameObject so targets can tell senders apart, and Start sends the default value.
 */
using UnityEngine;


public class SignalSourceBase : MonoBehaviour {
	public bool ZoomOutOnSignal;
    // for things like the diagnostic monitor, dont rezoom the first time
    public bool m_initialZoomOutComplete = false;

	public SignalSource m_SignalSource;

	public static explicit operator SignalSource(SignalSourceBase sourceBase) 
	{
		return sourceBase.m_SignalSource;
	}

	public float Value
	{
		get
		{
			return m_SignalSource.Value;
		}
		set
		{
			m_SignalSource.Value = value;
		}
	}

	void Awake()
	{
		m_SignalSource.SourceObject = this.gameObject;
	}

	protected void Start()
	{
		m_SignalSource.SetDefaultValue();
	}

	public void ZoomOut()
	{
		Zoom zoom = GetComponentInParent<Zoom>();
		// Only zooms out when the nearest parent Zoom is zoomed in.
		if (zoom && zoom.IsZoomedIn)
		{
			zoom.ZoomOut();
		}
	}
}
