/*
 * Spins Target about one local axis each physics step while CanRotate is set. It eases toward the
 * chosen speed and keeps the optional spin audio playing or stopped to match.
 */
using UnityEngine;

public class SimpleRotation : MonoBehaviour 
{
	
	public float SelectedRotationSpeed;
	public bool Invert;
	private float m_curSpeed;
	public Transform Target;
	public SpinAxis SelectedSpinAxis;
	
	public enum SpinAxis
	{
		X,
		Y,
		Z
	};


	public bool CanRotate = false;

	public GenericSounds SpinAudio;
	
	void FixedUpdate () 
	{
		if(! CanRotate)
		{
            if (SpinAudio)
            {
                SpinAudio.StopSequence();
            }

			return;
		}

		if (SpinAudio)
		{
			SpinAudio.PlaySequence();	
		}
		
		// Speed changes by at most 1 per step, e.g. 0 to 5 takes five steps; it is not reset on
		// stop, so restarting resumes the last speed.
		m_curSpeed = Mathf.MoveTowards(m_curSpeed, SelectedRotationSpeed, 1.0f);
		
		float speed = m_curSpeed;
		if(Invert)
		{
			speed = -speed;
		}
		
		switch (SelectedSpinAxis) 
		{
			case SpinAxis.X:
			{
				Target.Rotate(speed, 0.0f, 0.0f);
				break;
			}
			case SpinAxis.Y:
			{
				Target.Rotate(0.0f, speed, 0.0f);
				break;
			}
			case SpinAxis.Z:
			{
				Target.Rotate(0.0f, 0.0f, speed);
				break;
			}
		}
	}
    public void SetRotationSpeed(float speed)
    {
        SelectedRotationSpeed = speed;
    }
	public void StartRotate()
	{
		CanRotate = true;
	}
	
	public void StopRotate()
	{
		CanRotate = false;
	}
}
