/*
 * A goal node that charges from beam hits or from circuit power, up to m_maxCharge. Every frame,
 * Update shows the charge through a progress material, emissive colours and charge effects. The
 * first time the charge is full, or a forced finish is set, it plays the finish effects, may zoom
 * out or deactivate an enclosing Zoom, and invokes m_finishEvent. After that the finished state
 * stays latched, and the signal source outputs 1.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

[SelectionBase]
public class PowerFinish : PowerNode, IPowerConsumer
{
	public GenericSounds ChargeAudio;
	public GenericSounds FinishAudio;
	public ParticleSystem ChargeEffect;
	public ParticleSystem FinishEffect;
	public SignalSource m_SignalSource;
	public bool AutoZoomOut = true;
	public bool DeactivateZoomOnFinish;

	public bool Finished;
    public bool DevForceFinish;

    public string m_BoltSceneVar_PowerValue;

    public float        m_maxCharge              = 2f;
    public float        m_currentCharge                    = 0f;
    public float        ChargePercentage                = 0f;

    public Color        m_colorEmpty                   = Color.blue;

    public Color        m_colorFull                    = Color.cyan;

    public Material ProgressMat;

	public float        m_powerChargePerSecond      = 1f; // This must match the transferrate of the connected emitter

	/// <summary>
	/// Each receipt sets this to 0.1. Charge audio and effects stop once it has counted down.
	/// </summary>
	float				m_powerReceiveTimer         = 0;

    public UnityEvent m_finishEvent;

	public float m_beamHitTime;

	/// <summary>
	/// Latches after the first finish, so the finish sequence and the event fire once.
	/// </summary>
	private bool m_isFinished;

	public float PowerConsumptionPerSecond { get { return m_powerChargePerSecond; } }

	public virtual void ReceivePower(float transferredPower)
	{
		if (ChargeEffect && !ChargeEffect.isPlaying && transferredPower>0)
		{
			if (ChargeAudio) ChargeAudio.PlaySequence();
			ChargeEffect.Play();
		}
		m_powerReceiveTimer   =  0.1f;
		// Charge is clamped. At max 2 and charge 1.8, receiving 0.5 gives exactly 2.
		m_currentCharge      =  Mathf.Min(m_currentCharge +transferredPower, m_maxCharge);
        m_transferredPower  += transferredPower;
	}

	public void HitByBeam(PowerBeam emitter, Vector3 hitPoint, Vector3 hitNormal)
	{
		// The beam's own transferred amount is added as charge on each hit call.
		ReceivePower(emitter.m_transferredPower);
		m_beamHitTime = Time.time;
	}

	void Start()
	{
		base.Start();
		ChargeAudio = FindChildAudioWithName("ChargeAudio");
		FinishAudio = FindChildAudioWithName("FinishAudio");

		ChargeEffect = FindChildParticleWithName("ChargeEffect");
		FinishEffect = FindChildParticleWithName("FinishEffect");
		// Uses the first material of the first child's MeshRenderer.
		ProgressMat = transform.GetChild(0).GetComponent<MeshRenderer>().materials[0];
	}

	GenericSounds FindChildAudioWithName(string childName)
	{
		// The search includes this object's own transform and returns the first match by name, or
		// null.
		Transform[] children = GetComponentsInChildren<Transform>();
		foreach (Transform child in children)
		{
			if (child.name == childName)
			{
				return child.GetComponent<GenericSounds>();
			}
		}
		return null;
	}

	ParticleSystem FindChildParticleWithName(string childName)
	{
		Transform[] children = GetComponentsInChildren<Transform>();
		foreach (Transform child in children)
		{
			if (child.name == childName)
			{
				return child.GetComponent<ParticleSystem>();
			}
		}
		return null;
	}

	void Update()
	{
		if (m_powerReceiveTimer <= 0)
		{
			if (ChargeAudio) ChargeAudio.StopSequence();
			if (ChargeEffect) ChargeEffect.Stop();
		}
		else
		{
			m_powerReceiveTimer -= Time.deltaTime;
		}
        
		base.Update();
        // Renderers, including those on inactive children, are fetched again every frame.
        MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>(true);
        // For example, a charge of 1 with max 2 gives 0.5.
        ChargePercentage = m_currentCharge / m_maxCharge;
        ProgressMat.SetFloat("_Progress", ChargePercentage);
        foreach (MeshRenderer renderer in meshRenderers)
        {
            foreach (Material material in renderer.materials)
            {
                material.SetColor("_EmissiveColor", GetColorFromPowerFrac(ChargePercentage));
            }
        }

        if (!m_isFinished)
		{
			// Exact equality works because the clamp stores m_maxCharge itself when it is reached.
			Finished = m_currentCharge == m_maxCharge || DevForceFinish;
			if (Finished)
			{
				if (ChargeAudio) ChargeAudio.StopSequence();
				if (FinishAudio) FinishAudio.PlaySequence();
				if (ChargeEffect) ChargeEffect.Stop();
				if (FinishEffect) FinishEffect.Play();

				// If this machine is part of a Zoomable
				Zoom zoomable = GetComponentInParent<Zoom>();
				if (zoomable && AutoZoomOut && zoomable.IsZoomedIn)
				{
					zoomable.ZoomOut();
				}

				if (DeactivateZoomOnFinish && zoomable)
				{
					zoomable.DeactivateZoom();
				}

				if( m_finishEvent != null )
                {
                    m_finishEvent.Invoke();
                }
                m_isFinished = true;
            }
		}
		else if (ChargeAudio)
		{
			ChargeAudio.StopSequence();
		}

		// Written every frame. Once Finished is latched true, this stays 1.
		m_SignalSource.Value = Finished ? 1f : 0f;
	}

	/// <summary>
	/// A circuit pass clears m_beamHitTime, consumes the charge rate and lets power carry on.
	/// </summary>
	public override bool ProcessPower()
    {
        m_beamHitTime = 0;
        ConsumePower(m_powerChargePerSecond);
        return true;
    }
}
