/*
 * Sets the particle system's start size each frame from how fast this transform moves, estimated
 * from its position change since the previous frame, then scaled and clamped between MinSize and
 * MaxSize.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSizeBasedOnAngularVelocity : MonoBehaviour
{
    ParticleSystem m_particles;

    public float MaxSize = 0.5f;
    public float MinSize = 0.05f;
    public float SizeMultiplier = 1;

    void Awake() {
        m_particles = GetComponent<ParticleSystem>();
    }
    // Update is called once per frame
    void Update()
    {
        curPos = transform.position;
        // Speed is the world-space distance moved divided by frame time: moving 0.1 units in 0.02
        // s gives 5, which with SizeMultiplier 1 clamps to MaxSize 0.5.
        Vector3 vel = (curPos - lastPos) / Time.deltaTime;
        var main = m_particles.main;
        main.startSize = Mathf.Clamp(vel.magnitude * SizeMultiplier, MinSize, MaxSize);
        lastPos = curPos;
    }

    Vector3 curPos;
    Vector3 lastPos;
}
