/*
 * Plays AudioClipList as a sequence, giving each clip its own child AudioSource that is created
 * when needed and destroyed when done. PlaySequence only arms the sequence. Update then calls
 * PlayFromList to start the next clip, either when the previous clip's remaining time drops below
 * CrossFadeTime or, with no cross-fade, once no sources are active. Every started source is
 * tracked in m_activeSources, where Update applies fades and speed-based volume, and StopFromList
 * stops, untracks and destroys one. Starting a sequence also stops each GenericSounds listed in
 * AudioToStopOnPlay.
 */
using System.Collections.Generic;
using UnityEngine;

public class GenericSounds : MonoBehaviour
{
    /// <summary>
    /// When set, PlaySequence succeeds only once per component, because m_hasPlayed is never
    /// cleared. ForcePlaySequence ignores it.
    /// </summary>
    public bool OneShot;
    /// <summary>
    /// When set, PlayFromList wraps back to the first clip after the last, and StopFromList never
    /// ends the sequence.
    /// </summary>
    public bool LoopSequence;
    [Range(0.0f, 1.0f)]
    public float SpatialBlend = 1.0f;
    /// <summary>
    /// Seconds of overlap between clips. A value of 0 instead waits until every active source has
    /// been removed before starting the next clip.
    /// </summary>
    public float CrossFadeTime;
    public float m_timeUntilNextClip;
    /// <summary>
    /// Remaining pitch-adjusted play time of the most recently started clip, counted down in
    /// Update.
    /// </summary>
    public float m_lastClipPlayTimer;
    private bool m_hasPlayed;

    public bool PlayOnAwake;
    public bool FadeOut;
    public float FadeOutTime;
    public bool FadeIn;
    public float FadeInTime;

    //physical objects for now
    [Header("Only works with physical objects for now")]
    public bool PhysicalSpeedAffectsVolume;
    private Rigidbody m_rb;
    [Range(0.0f, 1.0f)]
    public float Volume = 1.0f;
    /// <summary>
    /// Scales the larger of angular speed and ten times linear speed into a target volume. For
    /// example, a linear speed of 0.3 gives 3, and 3 × 0.15 = 0.45.
    /// </summary>
    public float PhysicalSpeedVolumeMultiplier = 0.15f;

    [System.Serializable]
    public class AudioListSettings
    {
        public AudioClip Audio;
        public bool Loop;
        public bool Reverb;
        public float Pitch = 1.0f;
        public float RolloffDistance = 20.0f;
    }

    /// <summary>
    /// Runtime state for one spawned source. TimeUntilFadeOut starts as the clip's pitch-adjusted
    /// length minus FadeOutTime.
    /// </summary>
    [System.Serializable]
    public class AudioSourceSettings
    {
        public AudioSource Source;
        public float StartVolume;
        public bool IsFadingOut;
        public bool IsFadingIn;
        public float TimeUntilFadeOut;
    }

    public List<AudioListSettings> AudioClipList = new List<AudioListSettings>();
    public int m_currentSequenceIndex;
    public bool m_sequenceIsActive;
    public List<AudioSourceSettings> m_activeSources = new List<AudioSourceSettings>();
    public List<GenericSounds> AudioToStopOnPlay;

    private void OnEnable()
    {
        m_rb = GetComponent<Rigidbody>();
        // This runs on every enable, not just the first, so OneShot is what limits PlayOnAwake to
        // a single play.
        if (PlayOnAwake)
        {
            PlaySequence();
        }
    }

    private void Start()
    {
        // Mutes sources that are already tracked so the speed-driven volume starts from silence. A
        // null entry is removed, and the loop exits at once because the list has changed.
        if (PhysicalSpeedAffectsVolume)
        {
            foreach (AudioSourceSettings source in m_activeSources)
            {
                if (source.Source == null)
                {
                    m_activeSources.Remove(source);
                    return;
                }
                source.Source.volume = 0.0f;
            }
        }
    }

    private void Update()
    {
        float velocity = 0.0f;

        if(PhysicalSpeedAffectsVolume && m_rb)
        {
            var v1 = m_rb.velocity.magnitude * 10.0f;
            velocity = m_rb.angularVelocity.magnitude > v1? m_rb.angularVelocity.magnitude: v1;

            foreach (AudioSourceSettings source in m_activeSources)
            {
                // The lerp factor is deltaTime × 10, about 0.17 at 60 fps, so the volume eases
                // toward the speed target rather than jumping.
                source.Source.volume = Mathf.Lerp(source.Source.volume, velocity * PhysicalSpeedVolumeMultiplier, Time.deltaTime * 10.0f);
            }
        }


        // This fade loop runs even after m_sequenceIsActive is cleared, which lets StopSequence's
        // fade-outs finish.
        foreach(AudioSourceSettings source in m_activeSources)
        {
            if(source.IsFadingIn)
            {
                // The step is 1/FadeInTime volume per second, so the fade length scales with
                // StartVolume. With FadeInTime 2, a StartVolume of 0.5 is reached in 1 second.
                source.Source.volume = Mathf.MoveTowards(source.Source.volume, source.StartVolume, Time.deltaTime / FadeInTime);
                if(source.Source.volume >= source.StartVolume)
                {
                    source.IsFadingIn = false;
                }
            }

            if(source.IsFadingOut)
            {
                source.Source.volume = Mathf.MoveTowards(source.Source.volume, 0.0f, Time.deltaTime / FadeOutTime);
                if (source.Source.volume <= 0.0f)
                {
                    // The return leaves the foreach because StopFromList removed an element. Any
                    // remaining sources are handled on the next frame.
                    StopFromList(source);
                    return;
                }
            }
        }

        if (m_sequenceIsActive)
        {
            if(CrossFadeTime > 0.0f)
            {
                m_lastClipPlayTimer -= Time.deltaTime;
                // Example: a 4-second clip with CrossFadeTime 1 goes negative after just over 3
                // seconds, and the next clip starts while the current one still has 1 second to
                // run.
                m_timeUntilNextClip = m_lastClipPlayTimer - CrossFadeTime;
                if(m_timeUntilNextClip < 0.0f)
                {
                    m_lastClipPlayTimer = 0.0f; //needed so the actual transition isn't overwritten by the lastclip timer
                    PlayFromList();
                }
            }
            else
            {
                if(m_activeSources.Count == 0)
                {
                    PlayFromList();
                }
            }
            
            foreach (AudioSourceSettings source in m_activeSources)
            {
                // Looping sources, and all sources when FadeOut is off, are never faded here. They
                // are removed only once they stop playing.
                if(FadeOut && source.Source.loop == false)
                {
                    source.TimeUntilFadeOut -= Time.deltaTime;
                    if(source.TimeUntilFadeOut < 0.0f)
                    {
                        source.IsFadingOut = true;
                        source.IsFadingIn = false;
                    }
                }
                else if(!source.Source.isPlaying)
                {
                    StopFromList(source);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Ignores a clip that is already listed. A random pitch is rolled once, here, so every play of
    /// that entry uses the same value between 0.8 and 1.2.
    /// </summary>
    public void AddClip(AudioClip clip, bool loop = false, bool randomPitch = false)
    {
        foreach (AudioListSettings item in AudioClipList)
        {
            if (item.Audio == clip)
            {
                return;
            }
        }

        AudioListSettings newClip = new AudioListSettings();
        newClip.Audio = clip;
        newClip.Loop = loop;
        if(randomPitch)
        {
            newClip.Pitch = Random.Range(0.8f, 1.2f);
        }
        else
        {
            newClip.Pitch = 1.0f;
        }
        

        AudioClipList.Add(newClip);
    }

    public void PlaySequence()
    {
        if(AudioClipList.Count == 0)
        {
            return;
        }

        // m_hasPlayed is set before the active check, so with OneShot a call made while a sequence
        // runs still uses up the single play.
        if(OneShot)
        {
            if (!m_hasPlayed)
            {
                m_hasPlayed = true;
            }
            else
            {
                return;
            }       
        }
        
        if (m_sequenceIsActive)
        {
            return;
        }
        else
        {
            // Resets the sequence to its first clip; the clip itself is started by the next
            // Update.
            m_currentSequenceIndex = 0;
            m_sequenceIsActive = true;

            if (AudioToStopOnPlay != null && AudioToStopOnPlay.Count > 0)
            {
                foreach (GenericSounds sounds in AudioToStopOnPlay)
                {
                    sounds.StopSequence();
                }
            }
        }
    }

    /// <summary>
    /// Skips the empty-list, OneShot and already-active checks, so calling it mid-sequence restarts
    /// from the first clip while the current sources keep playing.
    /// </summary>
    public void ForcePlaySequence()
    {
        m_currentSequenceIndex = 0;
        m_sequenceIsActive = true;

        if (AudioToStopOnPlay != null && AudioToStopOnPlay.Count > 0)
        {
            foreach (GenericSounds sounds in AudioToStopOnPlay)
            {
                sounds.StopSequence();
            }
        }
    }

    /// <summary>
    /// Replaces the whole clip list with this one clip at pitch 1, no loop and no reverb. It does
    /// nothing while a sequence is active.
    /// </summary>
    public void PlayClip(AudioClip clip)
    {
        if (m_sequenceIsActive)
        {
            return;
        }
        else
        {
            AudioClipList.Clear();
            AddClip(clip, false, false);
            m_currentSequenceIndex = 0;
            m_sequenceIsActive = true;
        }
    }

    public void PlayClipIndex(int index)
    {
        // Because PlayClip clears the list, this shrinks AudioClipList to the chosen clip with
        // default settings. An index outside the list throws.
        PlayClip(AudioClipList[index].Audio);
    }

    public void StopSequence()
    {
        if(!m_sequenceIsActive)
        {
            return;
        }

        Debug.Log(gameObject.name + " stopped audio sequence");
        foreach (AudioSourceSettings source in m_activeSources)
        {
            source.IsFadingIn = false;
        }

        // With FadeOut the sources stay tracked and are destroyed by Update once their volume
        // reaches 0.
        if (FadeOut)
        {
            foreach (AudioSourceSettings source in m_activeSources)
            {
                source.IsFadingOut = true;
            }
        }
        else if(PhysicalSpeedAffectsVolume)
        {
            // ToArray takes a copy because StopFromList removes entries from m_activeSources.
            foreach (AudioSourceSettings source in m_activeSources.ToArray())
            {
                if(source.Source.volume == 0)
                {
                    StopFromList(source);
                }
                else
                {
                    // Audible sources fade out and are stopped once silent.
                    source.IsFadingOut = true;
                }
            }
        }
        else
        {
            foreach (AudioSourceSettings source in m_activeSources.ToArray())
            {
                StopFromList(source);
            }
        }
        m_sequenceIsActive = false;
    }

    public void StopFromList(AudioSourceSettings source)
    {
        // The sequence ends when the clip being removed came after the last clip was started.
        // PlayFromList has already advanced the index to Count by then.
        if (m_currentSequenceIndex == AudioClipList.Count && !LoopSequence)
        {
            m_sequenceIsActive = false;
        }
        
        source.Source.Stop();
        m_activeSources.Remove(source);
        Debug.Log("Removed: " + source.Source.gameObject.name);
        // Destroying the child also removes any AudioReverbFilter added to it.
        Destroy(source.Source.gameObject);
    }

    public void PlayFromList()
    {
        if (m_currentSequenceIndex == (AudioClipList.Count))
        {
            if (LoopSequence)
            {
                m_currentSequenceIndex = 0;
            }
            else
            {
                return;
            }
        }
        
        // Each clip gets a child GameObject at this object's position, so the sound follows the
        // parent.
        AudioClip clip = AudioClipList[m_currentSequenceIndex].Audio;
        m_lastClipPlayTimer = clip.length;
        GameObject go = new GameObject();
        go.transform.SetParent(transform);
        go.transform.localPosition = Vector3.zero;
        go.name = clip.name;
        AudioSource source = go.AddComponent<AudioSource>();
        if(AudioClipList[m_currentSequenceIndex].Reverb)
        {
            AudioReverbFilter filter = go.AddComponent<AudioReverbFilter>();
            filter.reverbPreset = AudioReverbPreset.Forest;
        }
        source.spatialBlend = SpatialBlend;
        source.dopplerLevel = 0.0f;
        source.playOnAwake = PlayOnAwake;
        source.clip = clip;
        source.loop = AudioClipList[m_currentSequenceIndex].Loop;
        source.pitch = AudioClipList[m_currentSequenceIndex].Pitch;
        // A pitch of 0 is replaced with 1 because the clip would not advance and the division
        // below would be by zero.
        if (source.pitch == 0.0f)
        {
            source.pitch = 1.0f;
        }
        // The timer counts real time, so faster pitch shortens it. A 6-second clip at pitch 1.2
        // gives 5 seconds.
        m_lastClipPlayTimer /= Mathf.Abs(source.pitch);
        source.rolloffMode = AudioRolloffMode.Linear;
        source.maxDistance = AudioClipList[m_currentSequenceIndex].RolloffDistance;
        if(source.maxDistance == 0.0f)
        {
            source.maxDistance = 10.0f;
        }

        AudioSourceSettings audio = new AudioSourceSettings();
        audio.StartVolume = Volume;
        audio.Source = source;
        audio.IsFadingOut = false;
        audio.TimeUntilFadeOut = m_lastClipPlayTimer - FadeOutTime;
        m_activeSources.Add(audio);
        if (FadeIn)
        {
            source.volume = 0.0f;
            audio.IsFadingIn = true;
        }
        else if(PhysicalSpeedAffectsVolume)
        {
            // The speed-based lerp in Update raises the volume from silence.
            source.volume = 0.0f;
        }
        else
        {
            source.volume = audio.StartVolume;
        }

        Debug.Log(gameObject.name + " started audio");
        source.Play();
        // The index moves past the clip just started, so a value equal to Count means the list is
        // exhausted.
        m_currentSequenceIndex++;
    }
}
