/*
 * Plays audio through a Unity AudioSource under a small state machine held in emitterState, with a
 * chosen trigger behaviour; actual playback starts are handed to the PlayXAS extension on the
 * AudioSource. Awake caches the AudioSource, takes over its loop flag and records the starting
 * volume and pitch. OnEnable, which Unity runs after Awake, resets the state and, for Scatter or
 * Blend on objects tagged "ExtendedAudioSource", clones the GameObject as children. Update
 * re-triggers playback once a looping source has gone silent, and for a Blend parent it drives
 * each track's volume from a curve. Static coroutines fade the volume per frame and move
 * emitterState to Playing or Stopped when they finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ZenbeZo.Audio
{
    [RequireComponent(typeof(AudioSource))]
    public class AntlerExtendedAudioSource : MonoBehaviour
    {
        /// <summary>
        /// Replaced in Awake by GetComponent, which RequireComponent guarantees will find a source;
        /// the static fade coroutines also reach each scatterer's source through this field.
        /// </summary>
        public AudioSource _audioSource;
        public AudioClip clipPlaying;
        public AudioClip clipToPlay;
        /// <summary>
        /// Scatter reads a random index in [0, Count), and Blend reads index 0 and makes one track
        /// per entry, so both need at least one clip.
        /// </summary>
        public List<AudioClip> audioClips = new List<AudioClip>();
        /// <summary>
        /// Update's looping only runs while the state is not Stopped; fade-ins end in Playing, and
        /// fade-outs write Stopping every frame and then Stopped.
        /// </summary>
        public enum EmitterStates
        {
            Stopped,
            Starting,
            Playing,
            Stopping,
        }
        /// <summary>
        /// Remaining seconds in EndOfClipCallback's countdown, starting at the clip length divided
        /// by the absolute pitch.
        /// </summary>
        public float timeToPlay;
        /// <summary>
        /// On a Blend parent this is the input to every track's curve, and Update copies it to each
        /// track every frame.
        /// </summary>
        public float blendValue;
        /// <summary>
        /// Update evaluates blendTrackList[i].blendCurves[i], so track i uses the curve at its own
        /// index; clones copy this array from the parent, so it needs one curve per clip, e.g.
        /// three clips need three curves.
        /// </summary>
        public AnimationCurve[] blendCurves = new AnimationCurve[1];

        public enum TriggerBehaviours
        {
            PlaySingleClip,
            Sequence,
            Random,
            Scatter,
            Blend
        }
        /// <summary>
        /// Chooses which initialisation in OnEnable and which looping branch in Update apply.
        /// </summary>
        public TriggerBehaviours triggerBehaviour = TriggerBehaviours.PlaySingleClip;
        public EmitterStates emitterState = EmitterStates.Stopped;
        public bool enableScatterer = false;
        /// <summary>
        /// Scatter delay bounds in seconds; ScattererEmitterSpawner waits a fresh Random.Range
        /// between these before each one-shot.
        /// </summary>
        public float randScatterTimeMin = 0f;
        public float randScatterTimeMax = 10f;
        /// <summary>
        /// Half the side of the square XZ area used for scatter positions; a value of zero or less
        /// leaves the position unchanged.
        /// </summary>
        public float spawnDistance = 1f;
        /// <summary>
        /// Target number of scatterer clones under a parent; existing clones count towards it.
        /// </summary>
        public int polyphony;
        /// <summary>
        /// Only used in Awake, for a Scatter source with playOnAwake whose isParent is already
        /// true.
        /// </summary>
        public bool spawnOnAwake = false;
        /// <summary>
        /// Gates the gizmo, the Blend loop in Update and the PlayXAS call after scatter setup.
        /// </summary>
        public bool isParent = false;
        /// <summary>
        /// Holds the AudioSource's original loop flag, which Awake clears; Update only re-triggers
        /// when this is true, so looping is done by replaying rather than by Unity's own loop.
        /// </summary>
        private bool loopingSource = false;
        private bool playOnAwake = false;
        /// <summary>
        /// Forced off for Blend in OnEnable; when on, every scatter spawn calls
        /// SetEmitterRandomProperties before playing.
        /// </summary>
        public bool enableRandomisation = false;
        /// <summary>
        /// randVolumeMax is rewritten with LinearVolumeToDecibel during and after fade-outs, so the
        /// volume bounds are on that decibel scale.
        /// </summary>
        public float randVolumeMin = -80f;
        public float randVolumeMax = 0f;
        public float randPitchMin = 0f;
        public float randPitchMax = 0f;
        public float randPanMin = -1f;
        public float randPanMax = 1f;
        public float randSpatialBlendMin = 0f;
        public float randSpatialBlendMax = 1f;
        /// <summary>
        /// Overwritten for each track in Update's Blend loop, so at each check it reflects only the
        /// track currently being visited.
        /// </summary>
        private bool allFadesAreDone = true;
        public bool enableFade;
        /// <summary>
        /// Both SmoothFadeOut overloads set this back to true once the source is stopped.
        /// </summary>
        public bool initFade = true;
        public float fadeInTime = 0.1f;
        public float fadeOutTime = 0.1f;
        public float fadeInRandMin = 0.1f;
        public float fadeInRandMax = 0.1f;
        public float fadeOutRandMin = 0.1f;
        public float fadeOutRandMax = 0.1f;
        /// <summary>
        /// Captured at the end of Awake, before OnEnable mutes a Blend parent, so it keeps the
        /// inspector volume.
        /// </summary>
        public float startingVol;
        public float startingPitch;
        /// <summary>
        /// Absolute Time.time before which Update will not re-trigger, e.g. a 4 s clip at pitch 2
        /// set at time 10 gives 12.
        /// </summary>
        private float timeForNextClipLooping;
        /// <summary>
        /// Playback duration in seconds of the last clip timed by Update, the clip length divided
        /// by the absolute pitch.
        /// </summary>
        private float calculatedLengthOfClip;
        /// <summary>
        /// Scatter clones under this parent; filling starts at Count, so enabling again tops the
        /// list up to polyphony instead of adding another full set.
        /// </summary>
        public List<AntlerExtendedAudioSource> scattererList = new List<AntlerExtendedAudioSource>();
        /// <summary>
        /// One Blend track per clip, where the track at index i plays clip i and evaluates curve i.
        /// </summary>
        public List<AntlerExtendedAudioSource> blendTrackList = new List<AntlerExtendedAudioSource>();
        private int c_loop;
        /// <summary>
        /// GetPersistentEventCount only counts listeners set in the inspector, so listeners added
        /// from code with AddListener do not enable the scatter callbacks.
        /// </summary>
        public UnityEvent callbackStartOfNewClip;
        public UnityEvent callbackEndOfClip;
        public int sequenceIndex;
        /// <summary>
        /// Set to the track's position in the parent's blendTrackList when the track is created.
        /// </summary>
        public int blendTrackIndex;

        /// <summary>
        /// Runs on every enable, so the setup methods it calls must tolerate lists that are already
        /// filled.
        /// </summary>
        void OnEnable()
        {
            // Set emitter state towards Stopped to prevent fading issues, callback are triggered within the AudioSource extension methods. 
            emitterState = EmitterStates.Stopped;

            // Objects without the tag fall to the error branch below and get no scatter setup.
            if(triggerBehaviour == TriggerBehaviours.Scatter && gameObject.tag == "ExtendedAudioSource")
            {
               InitializeScatterer();
            }
            else if(triggerBehaviour == TriggerBehaviours.Scatter && gameObject.tag != "ExtendedAudioSource")
            {
               Debug.LogError(gameObject.name + " is not a AudioEmitter-prefab object! Audio will not run from this object. Please use the Antler Extended Audio Source-prefab structure when using the Extended Audio Source-component");
            }

            if (triggerBehaviour == TriggerBehaviours.Blend && gameObject.tag == "ExtendedAudioSource")
            {
                // Blend ignores the inspector randomisation flag; Update sets each track's volume
                // from the curves instead.
                enableRandomisation = false;
                InitializeBlend();
            }
            else if(triggerBehaviour == TriggerBehaviours.Blend && gameObject.tag != "ExtendedAudioSource")
            {
                Debug.LogError(gameObject.name + " is not a AudioEmitter-prefab object! Audio will not run from this object. Please use the Antler Extended Audio Source-prefab structure when using the Extended Audio Source-component");
            }

            if (_audioSource.playOnAwake)
            {
                playOnAwake = true;
            }
        }

        /// <summary>
        /// Unity calls this before OnEnable, so _audioSource is assigned before OnEnable reads it.
        /// </summary>
        void Awake()
        {
            _audioSource = GetComponent<AudioSource>();

            // Check to make sure that the user isn't doing something stupid when setting up their AudioSource, overriding some values for purposes.
            if (_audioSource.loop)
            {
                // Unity's own loop is switched off and the request is remembered, so Update can
                // replay the clip and re-apply behaviour each cycle.
                _audioSource.loop = false;
                loopingSource = true;
            }

            if (_audioSource.playOnAwake)
            {
               // Non-Scatter sources start at once; a Scatter source relies on OnEnable's setup,
               // and here only plays when isParent is already set, because InitializeScatterer has
               // not run yet.
               if (triggerBehaviour != TriggerBehaviours.Scatter)
               {
                    InvokeNewPlayXAS();
               }
               else if(isParent && spawnOnAwake)
               {
                    SpawnScattererOnAwake();
               }
            }

            // Read after a possible PlayXAS call, so any volume or pitch change made by that call
            // is what gets recorded.
            startingVol = _audioSource.volume;
            startingPitch = _audioSource.pitch;
        }

        /// <summary>
        /// Decides by the parent transform: a root object or a child of an untagged object becomes
        /// a parent and spawns clones, while a child of a tagged object removes its own children.
        /// Instantiate copies the whole hierarchy, so a new clone arrives with copies of any
        /// scatterers already under the original; the middle branch removes them. Destroy is
        /// deferred to the end of the frame, so looping over the transform while destroying its
        /// children is allowed.
        /// </summary>
        void InitializeScatterer()
        {
            // Initialize parent object as well as it's child objects if the gameObject is recognized as a given parent object (root transform)
            if(gameObject.transform.parent == null)
            {
                isParent = true;
                // Children already spawned by an earlier enable are kept.
                for (int i = scattererList.Count; i < polyphony; i++)
                {
                    // Passing false keeps the clone's transform values as local values under this
                    // object instead of keeping its world position.
                    GameObject newScatterer = Instantiate(gameObject, gameObject.transform, false);
                    AntlerExtendedAudioSource spawnedEmitter = newScatterer.GetComponent<AntlerExtendedAudioSource>();
                    // Marked as a child so it draws no gizmo and runs no parent-only logic
                    // afterwards.
                    spawnedEmitter.isParent = false;
                    scattererList.Add(spawnedEmitter);
                }
            }
            // Delete all child objects, if selected gameObject is a given child object.
            else if (gameObject.transform.parent.tag == "ExtendedAudioSource")
            {
                foreach (Transform child in gameObject.transform)
                {
                    GameObject.Destroy(child.gameObject);
                    scattererList.Remove(child.GetComponent<AntlerExtendedAudioSource>());
                }
            }
            // Don't allow child object to be selected in inspector, force user to use parent object
            else if (gameObject.transform.parent.tag != "ExtendedAudioSource")
            {
                isParent = true;
                for (int i = scattererList.Count; i < polyphony; i++)
                {
                    GameObject newScatterer = Instantiate(gameObject, gameObject.transform, false);
                    newScatterer.GetComponent<AntlerExtendedAudioSource>().isParent = false;
                    scattererList.Add(newScatterer.GetComponent<AntlerExtendedAudioSource>());
                }
            }

            // Invoke PlayXAS extension method for Parent object, triggering Scatter behaviour
            if(isParent)
            {
                // Only the parent starts playback, and the clones are driven from it.
                InvokeNewPlayXAS();
            }
        }

        /// <summary>
        /// Plays one random clip once at a random spot, without the repeating loop of
        /// ScattererEmitterSpawner.
        /// </summary>
        private void SpawnScattererOnAwake()
        {
            // Check if randomization is active
            if (enableRandomisation)
            {
                _audioSource.SetEmitterRandomProperties(this);
            }      
            // Randomize spawn position within a circle around the parent object
            if(spawnDistance > 0)
            {
                // The offset is a square of side 2 * spawnDistance in the XZ plane, centred on the
                // parent, or on this object at the root; height is kept.
                Vector3 newPos = gameObject.transform.parent ? gameObject.transform.parent.position : gameObject.transform.position;
                newPos.x = newPos.x + Random.Range(-spawnDistance, spawnDistance);
                newPos.z = newPos.z + Random.Range(-spawnDistance, spawnDistance);
                _audioSource.gameObject.transform.position = new Vector3(newPos.x, newPos.y, newPos.z);
            }
            // Select and play a random clip within the audioclip list.
            int randomClipToPlay = Random.Range(0, audioClips.Count);
            _audioSource.clip = audioClips[randomClipToPlay];
            float fadeVolume = _audioSource.volume;
            // PlayOneShot multiplies the source volume by its scale argument, so a volume of 0.5
            // plays this shot at 0.25.
            _audioSource.PlayOneShot(audioClips[randomClipToPlay],  fadeVolume);
        }

        /// <summary>
        /// Uses the same three parent cases as InitializeScatterer, but creates one track per clip
        /// instead of polyphony clones.
        /// </summary>
        void InitializeBlend()
        { 

            if (gameObject.transform.parent == null)
            {
                isParent = true;
                // The parent holds clip 0 and is muted below, while the tracks carry the audible
                // sound.
                _audioSource.clip = audioClips[0];
                for (int i = blendTrackList.Count; i < audioClips.Count; i++)
                {
                    GameObject newBlendTrack = Instantiate(gameObject, gameObject.transform, false);
                    AntlerExtendedAudioSource spawnedEmitter = newBlendTrack.GetComponent<AntlerExtendedAudioSource>();
                    blendTrackList.Add(spawnedEmitter);
                    // The mute only happens inside the loop, so when no new tracks are added the
                    // parent's volume is left as it is.
                    _audioSource.volume = 0f;
                    blendTrackList[i].blendTrackIndex = i;
                    spawnedEmitter._audioSource.clip = audioClips[i];
                }
            }
            else if (gameObject.transform.parent.tag == "ExtendedAudioSource")
            {
                // Removes copies of tracks that came along when this object was cloned from a
                // parent.
                foreach (Transform child in gameObject.transform)
                {
                    GameObject.Destroy(child.gameObject);
                    blendTrackList.Remove(child.GetComponent<AntlerExtendedAudioSource>());
                }
            }
            else if (gameObject.transform.parent.tag != "ExtendedAudioSource")
            {
                isParent = true;
                _audioSource.clip = audioClips[0];
                for (int i = blendTrackList.Count; i < audioClips.Count; i++)
                {
                    GameObject newBlendTrack = Instantiate(gameObject, gameObject.transform, false);
                    AntlerExtendedAudioSource spawnedEmitter = newBlendTrack.GetComponent<AntlerExtendedAudioSource>();
                    blendTrackList.Add(spawnedEmitter);
                    _audioSource.volume = 0f;
                    blendTrackList[i].blendTrackIndex = i;
                    blendTrackList[i]._audioSource.clip = audioClips[i];
                }
            }
        }

        /// <summary>
        /// Every looping branch needs the source to have gone silent with a clip still set and the
        /// emitter not Stopped; non-looping sources only run the Stopping check at the end.
        /// </summary>
        void Update()
        {
            /* If Emitter is not stopped, handle/create looping behaviour of currently playing tracks */
            if (emitterState != EmitterStates.Stopped && loopingSource && _audioSource.clip != null && !_audioSource.isPlaying)
            {
                // Handling looping for Play a single audio clip
                if (triggerBehaviour == TriggerBehaviours.PlaySingleClip)
                {
                    // Update length of clip playing
                    AudioClip currentClip = _audioSource.clip;
                    // Create an offset for when we need to play the next clip, as soon as our current clip is finished.
                    if (Time.time > timeForNextClipLooping)
                    {
                        // Absolute pitch keeps reverse playback timed by its length, e.g. a 6 s
                        // clip at pitch 1.5 or -1.5 gives 4 s.
                        calculatedLengthOfClip = currentClip.length / Mathf.Abs(_audioSource.pitch);
                        timeForNextClipLooping = Time.time + calculatedLengthOfClip;
                        // The time gate above stops a silent source from calling PlayXAS again
                        // every frame while the next clip starts.
                        InvokeNewPlayXAS();
                    }
                }

                // Handling looping for Random
                if (triggerBehaviour == TriggerBehaviours.Random && emitterState != EmitterStates.Stopped)
                {
                    // Update length of clip playing
                    AudioClip currentClip = _audioSource.clip;
                    // Create an offset for when we need to play the next clip, as soon as our current clip is finished.
                    if (Time.time > timeForNextClipLooping)
                    {
                        calculatedLengthOfClip = currentClip.length / Mathf.Abs(_audioSource.pitch);
                        timeForNextClipLooping = Time.time + calculatedLengthOfClip;
                        InvokeNewPlayXAS();
                    }
                }

                // Handling looping during Sequence behaviour
                if (triggerBehaviour == TriggerBehaviours.Sequence)
                {
                    // Drawn every frame in this branch and used only to choose which clip length
                    // c_loop is compared with.
                    int randomClipToPlay = Random.Range(0, audioClips.Count);
                    // Update length of clip playing
                    AudioClip currentClip = _audioSource.clip;
                    // Create an offset for when we need to play the next clip, as soon as our current clip is finished.
                    if (Time.time > timeForNextClipLooping)
                    {
                        calculatedLengthOfClip = currentClip.length / Mathf.Abs(_audioSource.pitch);
                        timeForNextClipLooping = Time.time + calculatedLengthOfClip;

                        // c_loop is compared with the clip length in seconds and reset to zero
                        // once it exceeds it.
                        if (c_loop > audioClips[randomClipToPlay].length)
                        {
                            c_loop = 0;
                        }
                        InvokeNewPlayXAS();
                    }
                }

                // Runs only while the parent's own muted source is silent, since this sits inside
                // the outer check.
                if (triggerBehaviour == TriggerBehaviours.Blend && isParent)
                {
                    for (int i = 0; i < blendTrackList.Count; i++)
                    {
                        if(blendTrackList[i].emitterState != EmitterStates.Stopped)
                        {
                            allFadesAreDone = false;
                        }
                        else
                        {
                            allFadesAreDone = true;
                        }

                        AudioClip currentClip = blendTrackList[i]._audioSource.clip;
                        // Example: with linear curves from 1 to 0 and from 0 to 1, a blendValue of
                        // 0.25 sets track 0 to 0.75 and track 1 to 0.25.
                        blendTrackList[i]._audioSource.volume = blendTrackList[i].blendCurves[i].Evaluate(blendValue);
                        blendTrackList[i].blendValue = blendValue;

                        // Create an offset for when we need to play the next clip, as soon as our current clip is finished.
                        if (Time.time > blendTrackList[i].timeForNextClipLooping)
                        {
                            // The track's length is divided by the parent's pitch, not the track's
                            // own pitch.
                            calculatedLengthOfClip = currentClip.length / Mathf.Abs(_audioSource.pitch);
                            blendTrackList[i].timeForNextClipLooping = Time.time + calculatedLengthOfClip;
                            // Replays on the parent only when the track just visited is not
                            // Stopped.
                            if (emitterState != EmitterStates.Stopped && !allFadesAreDone)
                            {
                                InvokeNewPlayXAS();
                            }
                        }
                    }
                }
            }
            
            // While a fade-out runs, this keeps randVolumeMax at the current volume in decibels,
            // every frame, whether or not the source loops.
            if(emitterState == EmitterStates.Stopping)
            {
                randVolumeMax = _audioSource.LinearVolumeToDecibel(_audioSource.volume);
            }
            
        }

        /// <summary>
        /// The single point where this component starts playback through PlayXAS.
        /// </summary>
        void InvokeNewPlayXAS()
        {
            _audioSource.PlayXAS(this);
        }

        /// <summary>
        /// Editor gizmo drawn only on parents, centred on the object that spawns are positioned
        /// around.
        /// </summary>
        void OnDrawGizmos()
        {
            // Visual Cue to help artists visualize the spawnDistance area for Scatterer Emitters
            if (isParent)
            {
                Gizmos.color = Color.cyan;
                Gizmos.DrawWireSphere(gameObject.transform.position, spawnDistance);
            }
        }

        /// <summary>
        /// The fade ramps a value from zero by deltaTime/duration per frame and maps it through
        /// LogarithmicFadeCurve. It stops once the value reaches the volume held at the start, so
        /// it lasts duration × that volume, e.g. 0.5 and 2 s give about 1 s. A starting volume of
        /// zero skips the loop and sets Playing at once. For Scatter, the parent and every
        /// scatterer get the same value each frame.
        /// </summary>
        public static IEnumerator SmoothFadeIn(AudioSource _audioSource, AntlerExtendedAudioSource _ExtendedSource, float duration)
        {
            float targetVolume = _audioSource.volume;
            float fadeVolume = 0f;

            if (_ExtendedSource.triggerBehaviour == TriggerBehaviours.Scatter)
            {
                while (fadeVolume < targetVolume)
                {
                    fadeVolume += Time.deltaTime / duration;
                    _audioSource.volume = Mathf.Clamp01(_audioSource.LogarithmicFadeCurve(fadeVolume));

                    foreach (AntlerExtendedAudioSource scatterer in _ExtendedSource.scattererList)
                    {
                        scatterer._audioSource.volume = Mathf.Clamp01(_audioSource.LogarithmicFadeCurve(fadeVolume));
                    }

                    // Yields once per frame so the volume changes in step with Time.deltaTime.
                    yield return new WaitForEndOfFrame();
                }
                _ExtendedSource.emitterState = EmitterStates.Playing;
            }
            else
            {
                while (fadeVolume < targetVolume)
                {
                    fadeVolume += Time.deltaTime / duration;
                    _audioSource.volume = Mathf.Clamp01(_audioSource.LogarithmicFadeCurve(fadeVolume));

                    yield return new WaitForEndOfFrame();
                }
                _ExtendedSource.emitterState = EmitterStates.Playing;
            }
        }

        /// <summary>
        /// Same as the fixed-duration fade, except the duration is drawn once at random between the
        /// two bounds before the ramp begins.
        /// </summary>
        public static IEnumerator SmoothFadeIn(AudioSource _audioSource, AntlerExtendedAudioSource _ExtendedSource, float durationMin, float durationMax)
        {
            float targetVolume = _audioSource.volume;
            float fadeVolume = 0f;
            float randomFadeIn = Random.Range(durationMin, durationMax);
            if (_ExtendedSource.triggerBehaviour == TriggerBehaviours.Scatter)
            {
                while (fadeVolume < targetVolume)
                {
                    fadeVolume += Time.deltaTime / randomFadeIn;
                    _audioSource.volume = Mathf.Clamp01(_audioSource.LogarithmicFadeCurve(fadeVolume));
                   
                    foreach(AntlerExtendedAudioSource scatterer in _ExtendedSource.scattererList)
                    {
                        scatterer._audioSource.volume = Mathf.Clamp01(_audioSource.LogarithmicFadeCurve(fadeVolume));
                    }
                 
                    yield return new WaitForEndOfFrame();
                }
                _ExtendedSource.emitterState = EmitterStates.Playing;
            }
            else
            {
                while (fadeVolume < targetVolume)
                {
                    fadeVolume += Time.deltaTime / randomFadeIn;
                    _audioSource.volume = Mathf.Clamp01(_audioSource.LogarithmicFadeCurve(fadeVolume));
                    
                    yield return new WaitForEndOfFrame();
                }
                _ExtendedSource.emitterState = EmitterStates.Playing;
            }
        }

        /// <summary>
        /// One-shot fade: the curve gets fadeTarget as well, the loop is still bounded by the
        /// starting volume, and emitterState is never changed.
        /// </summary>
        public static IEnumerator SmoothFadeInOneShot(AudioSource _audioSource, float duration, float fadeTarget)
        {
            float targetVolume = _audioSource.volume;
            float fadeVolume = 0f;

                while (fadeVolume < targetVolume)
                {
                    fadeVolume += Time.deltaTime / duration;
                    _audioSource.volume = Mathf.Clamp01(_audioSource.LogarithmicFadeCurve(fadeVolume, fadeTarget));
                    
                    yield return new WaitForEndOfFrame();
                }
        }

        /// <summary>
        /// Like SmoothFadeInOneShot, but the duration is drawn once between the two bounds.
        /// </summary>
        public static IEnumerator SmoothFadeInOneShotRandom(AudioSource _audioSource, float durationMin, float durationMax, float fadeTarget)
        {
            float targetVolume = _audioSource.volume;
            float fadeVolume = 0f;
            float randomFadeIn = Random.Range(durationMin, durationMax);

            while (fadeVolume < targetVolume)
            {
                fadeVolume += Time.deltaTime / randomFadeIn;
                _audioSource.volume = Mathf.Clamp01(_audioSource.LogarithmicFadeCurve(fadeVolume, fadeTarget));
                
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// The fade counts down from the current volume by deltaTime/duration per frame, so 0.8
        /// over 1 s reaches zero after about 0.8 s. The clamp to the current volume means the
        /// volume never rises during the fade. Stopping is rewritten every frame so Update keeps
        /// tracking the decibel level until the source is stopped.
        /// </summary>
        public static IEnumerator SmoothFadeOut(AudioSource _audioSource, AntlerExtendedAudioSource _extendedSource, float duration)
        {

            float startVolume = _audioSource.volume;
            float fadeVolume = startVolume;
            
            while (fadeVolume > 0)
            {
                // Change emitter state towards Stopping which will trigger a new check of current AudioSource.volume during Update loop.
                _extendedSource.emitterState = EmitterStates.Stopping;
                fadeVolume -= Time.deltaTime / duration;
                _audioSource.volume = Mathf.Clamp(_audioSource.LogarithmicFadeCurve(fadeVolume), 0, _audioSource.volume);
                
                yield return new WaitForEndOfFrame();
            }
            // Stop happens before the state becomes Stopped, and the volume is only restored one
            // frame later.
            _audioSource.StopImmediate(_extendedSource);
            
            _extendedSource.emitterState = EmitterStates.Stopped;
            _extendedSource.initFade = true;
            // Puts randVolumeMax back to the decibel value of the volume the fade started from,
            // after Update lowered it during Stopping.
            _extendedSource.randVolumeMax = _audioSource.LinearVolumeToDecibel(startVolume);

            /* Reset volume of AudioSource back to starting volume.
             * This will only work after a yield return new WaitForEndOfFrame(), else a 0dB version of Random.Range volume will be returned.
             */
            yield return new WaitForEndOfFrame();
            _audioSource.volume = startVolume;
        }

        public static IEnumerator SmoothFadeOut(AudioSource _audioSource, AntlerExtendedAudioSource _extendedSource, float durationMin, float durationMax)
        {
            float startVolume = _audioSource.volume;
            float fadeVolume = startVolume;

            while (fadeVolume > 0)
            {
                // Change emitter state towards Stopping which will trigger a new check of current AudioSource.volume during Update loop.
                _extendedSource.emitterState = EmitterStates.Stopping;
                // A new duration is drawn every frame, so the speed varies from frame to frame and
                // the total time lies between startVolume × durationMin and startVolume ×
                // durationMax.
                fadeVolume -= Time.deltaTime / Random.Range(durationMin, durationMax);
                _audioSource.volume = Mathf.Clamp(_audioSource.LogarithmicFadeCurve(fadeVolume), 0, _audioSource.volume);
                
                yield return new WaitForEndOfFrame();
            }
            _audioSource.StopImmediate(_extendedSource);
            _extendedSource.emitterState = EmitterStates.Stopped;
            _extendedSource.initFade = true;
            _extendedSource.randVolumeMax = _audioSource.LinearVolumeToDecibel(startVolume);

            /* Reset volume of AudioSource back to starting volume if Transition/PlayEffects extension methods are used.
             * Scatterer Emitters should keep their low volume randomized signature.
             * This will only work after a yield return new WaitForEndOfFrame(), else a 0dB version of Random.Range volume will be returned.
             */
            yield return new WaitForEndOfFrame();
            // Scatter and Blend sources keep their faded volume; every other behaviour gets its
            // starting volume back.
            if (_extendedSource.triggerBehaviour != TriggerBehaviours.Scatter && _extendedSource.triggerBehaviour != TriggerBehaviours.Blend)
            {
                _audioSource.volume = startVolume;
            }
        }
        
        /// <summary>
        /// Repeats while the emitter is neither Stopping nor Stopped. Each pass applies
        /// randomisation, moves the source around the parent, picks a clip, waits a random delay
        /// and then plays it once. Setting Stopped at the end also covers the case where the loop
        /// ended because of Stopping.
        /// </summary>
        public IEnumerator ScattererEmitterSpawner(AudioSource _audioSource, AntlerExtendedAudioSource _extendedSource, float spawnTimeMin, float spawnTimeMax, GameObject parent)
        {
            bool canPlayCallBacks = false;
            while (_extendedSource.emitterState != EmitterStates.Stopping && _extendedSource.emitterState != EmitterStates.Stopped)
            {
                // Check if randomization is active
                if (_extendedSource.enableRandomisation)
                {
                    _audioSource.SetEmitterRandomProperties(_extendedSource);
                }               
                // Randomize spawn position within a circle around the parent object
                if(_extendedSource.spawnDistance > 0)
                {
                    Vector3 newPos = parent.transform.position;
                    newPos.x = newPos.x + Random.Range(-_extendedSource.spawnDistance, _extendedSource.spawnDistance);
                    newPos.z = newPos.z + Random.Range(-_extendedSource.spawnDistance, _extendedSource.spawnDistance);
                    _audioSource.gameObject.transform.position = new Vector3(newPos.x, newPos.y, newPos.z);
                }                
                // Select a random clip within a given list of audioclip
                int randomClipToPlay = Random.Range(0, _extendedSource.audioClips.Count);
                // The clip and position are set before the delay, so they are already in place
                // while the spawner waits.
                _audioSource.clip = _extendedSource.audioClips[randomClipToPlay];
                yield return new WaitForSeconds(Random.Range(_extendedSource.randScatterTimeMin, _extendedSource.randScatterTimeMax));
                float fadeVolume = _audioSource.volume;
                // If the emitter was stopped during the wait, this last shot plays at zero volume
                // before the loop condition ends the spawner.
                if (_extendedSource.emitterState == EmitterStates.Stopped)
                {
                    fadeVolume = 0f;
                }

                _audioSource.PlayOneShot(_extendedSource.audioClips[randomClipToPlay], fadeVolume);

                canPlayCallBacks = true;
                // The start and end callbacks are only triggered when listeners were assigned in
                // the inspector.
                if (_extendedSource.callbackStartOfNewClip.GetPersistentEventCount() != 0) 
                {
                    _audioSource.OnClipPlayCallback(_extendedSource);
                }
                if (_extendedSource.callbackEndOfClip.GetPersistentEventCount() != 0 && canPlayCallBacks)
                {
                    _audioSource.OnClipEndedCallback(_extendedSource);
                }
            }
            _extendedSource.emitterState = EmitterStates.Stopped;
        }
        
        /// <summary>
        /// Counts down the clip's playback time using Time.deltaTime, so time scale affects it. For
        /// example, a 3 s clip at pitch 0.5 waits 6 s before callbackEndOfClip runs. With no clip
        /// assigned, the coroutine ends without invoking anything.
        /// </summary>
        public IEnumerator EndOfClipCallback(AntlerExtendedAudioSource _extendedSource)
        {
           
            // Callback invoked when reaching the end of the playing clip
            if(_extendedSource._audioSource.clip != null)
            {
                // The countdown is the clip length divided by the absolute pitch, as in Update.
                _extendedSource.timeToPlay = _extendedSource._audioSource.clip.length / Mathf.Abs(_extendedSource._audioSource.pitch);
                while (_extendedSource.timeToPlay > 0)
                {
                    _extendedSource.timeToPlay -= Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }
                
                _extendedSource.callbackEndOfClip.Invoke();
                yield break;
                
            }
        }
     
 
    }
}
