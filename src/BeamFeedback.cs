using UnityEngine;
using System.Collections.Generic;
using static UnityEngine.ParticleSystem;

/// <summary>
/// Draws beam lines and impact effects from hit reports. Callers report each hit every frame
/// through the Create methods. Update consumes the IsHitting flag, so a hit that is not reported
/// again before the next Update counts as ended.
/// </summary>
public class BeamFeedback : MonoBehaviour
{
    public GameObject BeamLineEffect;
    public GenericSounds BeamLineGenericSound;

    [System.Serializable]
    public class ImpactSettings
    {
        public GameObject BeamImpactEffect;
        public GameObject HitObject;
        public Vector3 HitPos;
        public Vector3 HitNormal;
        public bool IsHitting;
    }

    [System.Serializable]
    public class BeamSettings
    {
        public GameObject BeamLineEffectObject;
        public GameObject HitObject;
        public LineRenderer LineRend;
        public Vector3 StartPos;
        public Vector3 HitPos;
        public bool IsHitting;
    }

    public List<ImpactSettings> ReflectorHits = new List<ImpactSettings>();
    public List<ImpactSettings> BlockHits = new List<ImpactSettings>();

    public List<BeamSettings> BeamLines = new List<BeamSettings>();

    private void Start()
    {
        // Replaces any inspector value, so a GenericSounds component must exist on this object or
        // a child.
        BeamLineGenericSound = GetComponentInChildren<GenericSounds>();
        BeamLineGenericSound.Volume = 0.5f;
    }

    private void Update()
    {
        // There is one entry per hit object, reused while that object keeps being hit. The effect
        // moves to the latest point, then the flag is cleared to wait for the next report.
        foreach (ImpactSettings Hits in ReflectorHits)
        {
            if (Hits.IsHitting)
            {
                Hits.BeamImpactEffect.GetComponent<GenericSounds>().PlaySequence();
                Hits.BeamImpactEffect.transform.position = Hits.HitPos;
                Hits.BeamImpactEffect.transform.rotation = Quaternion.LookRotation(Hits.HitNormal);
                Hits.IsHitting=false;
            }
            else if (Hits.BeamImpactEffect.GetComponent<ParticleSystem>().isPlaying)
            {
                // Reached when no hit was reported since the last Update and the particles still
                // play. Impact entries are kept for reuse, not destroyed.
                Hits.BeamImpactEffect.GetComponent<GenericSounds>().StopSequence();
                Hits.BeamImpactEffect.GetComponent<ParticleSystem>().Stop();
            }
        }

        foreach (ImpactSettings Hits in BlockHits)
        {
            if (Hits.IsHitting)
            {
                Hits.BeamImpactEffect.GetComponent<GenericSounds>().PlaySequence();
                Hits.BeamImpactEffect.transform.position = Hits.HitPos;
                Hits.BeamImpactEffect.transform.rotation = Quaternion.LookRotation(Hits.HitNormal);
                Hits.IsHitting = false;
            }
            else if (Hits.BeamImpactEffect.GetComponent<ParticleSystem>().isPlaying)
            {
                Hits.BeamImpactEffect.GetComponent<GenericSounds>().StopSequence();
                Hits.BeamImpactEffect.GetComponent<ParticleSystem>().Stop();
            }
        }

        // Unlike impacts, a beam that was not reported again is destroyed and its entry removed.
        foreach (BeamSettings Hits in BeamLines)
        {
            LineRenderer LineEffect = Hits.LineRend;

            if (Hits.IsHitting)
            {
                LineEffect.startWidth = 0.015f;
                LineEffect.endWidth = 0.015f;

                Hits.IsHitting = false;

                BeamLineGenericSound.PlaySequence();
                LineEffect.SetPosition(0, Hits.StartPos);
                LineEffect.SetPosition(1, Hits.HitPos);
            }
            else
            {
                LineEffect.startWidth = 0f;
                LineEffect.endWidth = 0f;

                Destroy(Hits.LineRend.gameObject);
                BeamLines.Remove(Hits);

                // The shared beam sound stops only once no beam line remains.
                if(BeamLines.Count==0)
                {
                    BeamLineGenericSound.StopSequence();
                }

                // Removing from the list being iterated invalidates the enumerator, so the loop
                // returns at once. At most one stale beam is removed per frame.
                return;
            }
        }
    }

    public void CreateReflectorFeedback(GameObject hitObject, Vector3 hitPos, Vector3 hitNormal)
    {
        foreach (ImpactSettings Hits in ReflectorHits)
        {
            if (hitObject == Hits.HitObject)
            {
                if (!Hits.BeamImpactEffect.GetComponent<ParticleSystem>().isPlaying)
                {
                    Hits.BeamImpactEffect.GetComponent<ParticleSystem>().Play();
                }

                Hits.HitPos = hitPos;
                Hits.HitNormal = hitNormal;
                Hits.IsHitting = true;

                return;
            }
        }

        // A new entry starts with IsHitting false and no HitPos, so the effect is placed only when
        // the same object is reported again.
        var impactSettings = new ImpactSettings();

        var impactPrefab = Resources.Load<ParticleSystem>("Effects/BeamImpactEffect");

        // Effects are parented to the PowerSystem above this object, which must exist.
        impactSettings.BeamImpactEffect = Instantiate(impactPrefab.gameObject, GetComponentInParent<PowerSystem>().transform);
        impactSettings.HitObject = hitObject;
        impactSettings.HitNormal = hitNormal;

        ReflectorHits.Add(impactSettings);
    }

    /// <summary>
    /// Same as CreateReflectorFeedback, but with the block impact prefab and the BlockHits list.
    /// </summary>
    public void CreateBlockFeedback(GameObject hitObject, Vector3 hitPos, Vector3 hitNormal)
    {
        foreach (ImpactSettings Hits in BlockHits)
        {
            if (hitObject == Hits.HitObject)
            {
                if (!Hits.BeamImpactEffect.GetComponent<ParticleSystem>().isPlaying)
                {
                    Hits.BeamImpactEffect.GetComponent<ParticleSystem>().Play();
                }

                Hits.HitPos = hitPos;
                Hits.HitNormal = hitNormal;
                Hits.IsHitting = true;

                return;
            }
        }

        var impactSettings = new ImpactSettings();

        var impactPrefab = Resources.Load<ParticleSystem>("Effects/BeamBlockImpactEffect");

        impactSettings.BeamImpactEffect = Instantiate(impactPrefab.gameObject, GetComponentInParent<PowerSystem>().transform);
        impactSettings.HitObject = hitObject;
        impactSettings.HitNormal = hitNormal;

        BlockHits.Add(impactSettings);
    }

    public void CreateBeamFeedback(Vector3 startPos, GameObject hitObject, Vector3 hitPos)
    {
        foreach (BeamSettings Hits in BeamLines)
        {
            if (hitObject == Hits.HitObject)
            {
                Hits.StartPos = startPos;
                Hits.HitPos = hitPos;
                Hits.IsHitting = true;

                return;
            }
        }

        var lineSettings = new BeamSettings();

        var linePrefab = Resources.Load<LineRenderer>("Effects/BeamBlue");

        lineSettings.BeamLineEffectObject = Instantiate(linePrefab.gameObject, GetComponentInParent<PowerSystem>().transform);
        lineSettings.LineRend = lineSettings.BeamLineEffectObject.GetComponent<LineRenderer>();
        lineSettings.HitObject = hitObject;
        lineSettings.StartPos = startPos;
        lineSettings.HitPos = hitPos;
        // Starts as hitting so the first Update keeps the new line instead of destroying it.
        lineSettings.IsHitting = true;

        BeamLines.Add(lineSettings);
    }

}
