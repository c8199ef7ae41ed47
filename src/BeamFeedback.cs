/*
 * Keeps visual and audio feedback for a power beam. Callers report reflector hits, block hits and
 * beam segments each frame, and Update turns those reports into positioned impact effects and line
 * renderers. Each Create method looks up an entry by the hit GameObject and refreshes its data.
 * When none matches, it instantiates a new effect under the parent PowerSystem. Update clears
 * IsHitting on every reported entry, so an entry stays active only while something reports it
 * again each frame; unreported impact effects are stopped, and unreported beam lines are destroyed
 * and removed from the list.
 */
using UnityEngine;
using System.Collections.Generic;
using static UnityEngine.ParticleSystem;

public class BeamFeedback : MonoBehaviour
{
    public GameObject BeamLineEffect;
    /// <summary>
    /// Replaced in Start by the first GenericSounds found on this object or its children, and used
    /// as one shared sound for all beam lines.
    /// </summary>
    public GenericSounds BeamLineGenericSound;

    /// <summary>
    /// Per-hit-object record for one impact effect; HitObject is the lookup key used by the Create
    /// methods, and IsHitting is a one-frame flag that they set and Update clears.
    /// </summary>
    [System.Serializable]
    public class ImpactSettings
    {
        public GameObject BeamImpactEffect;
        public GameObject HitObject;
        public Vector3 HitPos;
        public Vector3 HitNormal;
        public bool IsHitting;
    }

    /// <summary>
    /// Per-target record for one beam segment, keyed by HitObject; LineRend is taken from
    /// BeamLineEffectObject at creation and is what Update draws and destroys.
    /// </summary>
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

    /// <summary>
    /// Reflector and block impacts are kept in separate lists because they use different effect
    /// prefabs, but Update treats them the same way.
    /// </summary>
    public List<ImpactSettings> ReflectorHits = new List<ImpactSettings>();
    public List<ImpactSettings> BlockHits = new List<ImpactSettings>();

    public List<BeamSettings> BeamLines = new List<BeamSettings>();

    private void Start()
    {
        BeamLineGenericSound = GetComponentInChildren<GenericSounds>();
        BeamLineGenericSound.Volume = 0.5f;
    }

    private void Update()
    {
        // A reported hit moves the effect to the hit point, facing along the surface normal, and
        // clears the flag; the next frame without a new report falls into the else branch and
        // stops the particles and sound.
        foreach (ImpactSettings hit in ReflectorHits)
        {
            if (hit.IsHitting)
            {
                hit.BeamImpactEffect.GetComponent<GenericSounds>().PlaySequence();
                hit.BeamImpactEffect.transform.position = hit.HitPos;
                hit.BeamImpactEffect.transform.rotation = Quaternion.LookRotation(hit.HitNormal);
                hit.IsHitting=false;
            }
            else if (hit.BeamImpactEffect.GetComponent<ParticleSystem>().isPlaying)
            {
                hit.BeamImpactEffect.GetComponent<GenericSounds>().StopSequence();
                hit.BeamImpactEffect.GetComponent<ParticleSystem>().Stop();
            }
        }

        // Same handling as reflector hits, for the block impact effects.
        foreach (ImpactSettings hit in BlockHits)
        {
            if (hit.IsHitting)
            {
                hit.BeamImpactEffect.GetComponent<GenericSounds>().PlaySequence();
                hit.BeamImpactEffect.transform.position = hit.HitPos;
                hit.BeamImpactEffect.transform.rotation = Quaternion.LookRotation(hit.HitNormal);
                hit.IsHitting = false;
            }
            else if (hit.BeamImpactEffect.GetComponent<ParticleSystem>().isPlaying)
            {
                hit.BeamImpactEffect.GetComponent<GenericSounds>().StopSequence();
                hit.BeamImpactEffect.GetComponent<ParticleSystem>().Stop();
            }
        }

        foreach (BeamSettings beam in BeamLines)
        {
            LineRenderer lineEffect = beam.LineRend;

            // Width is set on every reported frame, so a beam shows at width 0.015 from start to
            // hit point and collapses to zero once it is no longer reported.
            if (beam.IsHitting)
            {
                lineEffect.startWidth = 0.015f;
                lineEffect.endWidth = 0.015f;

                beam.IsHitting = false;

                // The shared sound is started for every active beam each frame and is stopped only
                // once the last beam line has been removed.
                BeamLineGenericSound.PlaySequence();
                lineEffect.SetPosition(0, beam.StartPos);
                lineEffect.SetPosition(1, beam.HitPos);
            }
            else
            {
                lineEffect.startWidth = 0f;
                lineEffect.endWidth = 0f;

                // Destroys the instantiated BeamBlue object created in CreateBeamFeedback, reached
                // through its LineRenderer.
                Destroy(beam.LineRend.gameObject);
                BeamLines.Remove(beam);

                if(BeamLines.Count==0)
                {
                    BeamLineGenericSound.StopSequence();
                }

                // Removing from BeamLines inside the foreach would break the enumerator on its
                // next step, so the loop ends here; other stale beams are removed one per frame on
                // later Updates, and beams after this one are not redrawn this frame.
                return;
            }
        }
    }

    /// <summary>
    /// Called with the object a reflector beam hits; matching on hitObject gives each hit object
    /// one impact effect in ReflectorHits, as long as entries are added through this method.
    /// </summary>
    public void CreateReflectorFeedback(GameObject hitObject, Vector3 hitPos, Vector3 hitNormal)
    {
        foreach (ImpactSettings hit in ReflectorHits)
        {
            if (hitObject == hit.HitObject)
            {
                // Restarts particles that Update stopped after a gap in reports, without
                // restarting ones still playing.
                if (!hit.BeamImpactEffect.GetComponent<ParticleSystem>().isPlaying)
                {
                    hit.BeamImpactEffect.GetComponent<ParticleSystem>().Play();
                }

                hit.HitPos = hitPos;
                hit.HitNormal = hitNormal;
                hit.IsHitting = true;

                return;
            }
        }

        // A new entry is added with IsHitting false and no HitPos, so its effect is moved to the
        // hit point only after a later call for the same object marks it hitting.
        var impactSettings = new ImpactSettings();

        var impactPrefab = Resources.Load<ParticleSystem>("Effects/BeamImpactEffect");

        // The effect is parented under the PowerSystem ancestor, not the hit object, so this needs
        // a PowerSystem above this component.
        impactSettings.BeamImpactEffect = Instantiate(impactPrefab.gameObject, GetComponentInParent<PowerSystem>().transform);
        impactSettings.HitObject = hitObject;
        impactSettings.HitNormal = hitNormal;

        ReflectorHits.Add(impactSettings);
    }

    /// <summary>
    /// Same lookup-or-create flow as CreateReflectorFeedback, using BlockHits and the block impact
    /// prefab.
    /// </summary>
    public void CreateBlockFeedback(GameObject hitObject, Vector3 hitPos, Vector3 hitNormal)
    {
        foreach (ImpactSettings hit in BlockHits)
        {
            if (hitObject == hit.HitObject)
            {
                if (!hit.BeamImpactEffect.GetComponent<ParticleSystem>().isPlaying)
                {
                    hit.BeamImpactEffect.GetComponent<ParticleSystem>().Play();
                }

                hit.HitPos = hitPos;
                hit.HitNormal = hitNormal;
                hit.IsHitting = true;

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

    /// <summary>
    /// Unlike the impact methods, a new beam entry starts with IsHitting true and both endpoints
    /// set, so it is drawn on the very next Update.
    /// </summary>
    public void CreateBeamFeedback(Vector3 startPos, GameObject hitObject, Vector3 hitPos)
    {
        foreach (BeamSettings beam in BeamLines)
        {
            if (hitObject == beam.HitObject)
            {
                beam.StartPos = startPos;
                beam.HitPos = hitPos;
                beam.IsHitting = true;

                return;
            }
        }

        var lineSettings = new BeamSettings();

        var linePrefab = Resources.Load<LineRenderer>("Effects/BeamBlue");

        // The line lives under the PowerSystem ancestor; Update destroys it through LineRend when
        // the beam stops being reported.
        lineSettings.BeamLineEffectObject = Instantiate(linePrefab.gameObject, GetComponentInParent<PowerSystem>().transform);
        lineSettings.LineRend = lineSettings.BeamLineEffectObject.GetComponent<LineRenderer>();
        lineSettings.HitObject = hitObject;
        lineSettings.StartPos = startPos;
        lineSettings.HitPos = hitPos;
        lineSettings.IsHitting = true;

        BeamLines.Add(lineSettings);
    }

}
