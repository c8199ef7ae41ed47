/*
 * A clickable piece whose on/off state is stored in its SignalSource as value 1 or 0, with
 * m_Inverted reversing the mapping. Each state change moves it between two local offsets and, if
 * enabled, recolors it. A click toggles it and plays a sound sequence.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Fragment : Interactable
{
	public Vector3 OffsetOff = Vector3.zero;
	public Vector3 OffsetOn = Vector3.forward * 0.1f;
	public bool m_Inverted;
    public bool ChangeColor = true;
	public Color ColorOn = Color.white;
	public Color ColorOff = Color.blue;

	public SignalSource m_SignalSource;

	Vector3 m_startPosLocal;

	public static explicit operator SignalSource(Fragment fragment)
	{
		return fragment.m_SignalSource;
	}

	public override void OnPointerDown(PointerEventData eventData, RaycastHit hit)
	{
		base.OnPointerDown(eventData, hit);
		Toggle();
		GenericSound.PlaySequence();
	}

	/// <summary>
	/// When not inverted, true means a value above zero; when inverted, true means zero or below.
	/// </summary>
	public bool State
	{
		get
		{
			if (!m_Inverted)
			{
				return m_SignalSource.Value > 0f;
			}
			else
			{
				return m_SignalSource.Value <= 0f;
			}
		}
		set
		{
			if (!m_Inverted)
			{
				m_SignalSource.Value = value ? 1f : 0f;
			}
			else
			{
				m_SignalSource.Value = value ? 0f : 1f;
			}
			Refresh();
		}
	}

	/// <summary>
	/// Whatever m_Inverted is set to, this writes 1 to the SignalSource.
	/// </summary>
	public void SetCorrectState()
	{
		if (m_startPosLocal == Vector3.zero)
		{
			m_startPosLocal = transform.localPosition;
		}

		State = !m_Inverted;
	}


	public void Toggle()
	{
		State = !State;
	}

	public void Start()
	{
		base.Start();
		m_SignalSource.SourceObject = this.gameObject;
		// A zero start position is treated as not yet captured, so a fragment at the local origin
		// recaptures its position here.
		if (m_startPosLocal == Vector3.zero)
		{
			m_startPosLocal = transform.localPosition;
		}

		// Leaves the source at 0 when not inverted and at 1 when inverted.
		State = false;

		foreach (var item in GenericSound.AudioClipList)
		{
            item.Pitch = UnityEngine.Random.Range(1f, 1.25f);
		}
	}

	void Refresh()
	{
		transform.localPosition = m_startPosLocal + (State ? OffsetOn : OffsetOff);
		if (ChangeColor)
		{
			GetComponent<MeshRenderer>().material.color = State ? ColorOn : ColorOff;
		}
	}
}
