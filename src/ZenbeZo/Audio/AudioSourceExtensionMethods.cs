/*
 * Extension methods on Unity's AudioSource that drive an AntlerExtendedAudioSource emitter:
 * starting it by trigger behaviour, one-shots, fades, stops, per-play randomisation, and decibel
 * and semitone conversions. The emitter's emitterState, initFade and sequenceIndex are the shared
 * state. PlayXAS moves a Stopped emitter that has initFade set to Starting or Playing and clears
 * initFade, and StopAllowFadeOut and StopImmediate set it back so the next play can fade in again.
 * Fades, scatter spawners and end-of-clip callbacks run as coroutines started on the emitter
 * components, so those components host the timing. Inspector ranges in decibels and semitones pass
 * through DecibelToLinearVolume and St2pitch before they reach volume and pitch.
 */
using System;
using UnityEngine;
namespace ZenbeZo.Audio
{
    public static class AudioSourceExtensionMethods {
		/// <summary>
		/// Use to play an XAS. </summary>

		//////// Play methods /////////
		static float twelfthRootOfTwo = Mathf.Pow(2, 1f / 12f);
        /// <summary>
        /// The state steps at the top must run before the switch. A first call after a stop moves
        /// Stopped to Starting, then either picks a fade-in or goes straight to Playing, and clears
        /// initFade so later re-triggers skip that work. If initFade is false while Stopped, the
        /// state stays Stopped and randomisation is skipped, but the switch below still runs.
        /// </summary>
        public static void PlayXAS(this AudioSource _audioSource, AntlerExtendedAudioSource _ExtendedSource)
        {
            if(_ExtendedSource.emitterState == AntlerExtendedAudioSource.EmitterStates.Stopped)
            {
                if (_ExtendedSource.initFade == true)
                {
                    _ExtendedSource.emitterState = AntlerExtendedAudioSource.EmitterStates.Starting;
                }
            }

            if(_ExtendedSource.enableRandomisation)
            {
                // Randomisation only touches a running emitter; for Blend each track gets its own
                // values on its own AudioSource, otherwise the given source is randomised.
                if(_ExtendedSource.emitterState != AntlerExtendedAudioSource.EmitterStates.Stopped)
                {
                    if(_ExtendedSource.triggerBehaviour == AntlerExtendedAudioSource.TriggerBehaviours.Blend)
                    {
                        foreach ( AntlerExtendedAudioSource audioSource in _ExtendedSource.blendTrackList){
                            SetEmitterRandomProperties(audioSource._audioSource, audioSource);
                        }
                    }
                    else
                    {
                        SetEmitterRandomProperties(_audioSource, _ExtendedSource);
                    }
                }
            }

            // A fadeInRandMax at or under 0.1 counts as no random range, so the fixed fadeInTime
            // is used; with fadeInRandMin 0.5 and fadeInRandMax 2 the next branch passes both
            // bounds instead. Exactly 0.1 matches this test first.
            if (_ExtendedSource.enableFade && (_ExtendedSource.fadeInRandMax <= 0.1f) && (_ExtendedSource.emitterState == AntlerExtendedAudioSource.EmitterStates.Starting) && (_ExtendedSource.initFade))
            {
                _ExtendedSource.StartCoroutine(AntlerExtendedAudioSource.SmoothFadeIn(_audioSource, _ExtendedSource, _ExtendedSource.fadeInTime));
                _ExtendedSource.initFade = false;
            }else if (_ExtendedSource.enableFade && (_ExtendedSource.fadeInRandMax >= 0.1f) && (_ExtendedSource.emitterState == AntlerExtendedAudioSource.EmitterStates.Starting) && (_ExtendedSource.initFade))
            {
                _ExtendedSource.StartCoroutine(AntlerExtendedAudioSource.SmoothFadeIn(_audioSource, _ExtendedSource, _ExtendedSource.fadeInRandMin, _ExtendedSource.fadeInRandMax));
                _ExtendedSource.initFade = false;
            }else if (_ExtendedSource.initFade)
            {
                _ExtendedSource.emitterState = AntlerExtendedAudioSource.EmitterStates.Playing;
                _ExtendedSource.initFade = false;
            }

            switch(_ExtendedSource.triggerBehaviour)
            {
                // The clip is assigned on every call but only started when the source is idle, so
                // re-triggering a playing emitter does not restart it.
                case AntlerExtendedAudioSource.TriggerBehaviours.PlaySingleClip:
                _audioSource.clip = _ExtendedSource.clipToPlay;
                if (_audioSource.clip != null && !_audioSource.isPlaying)
                    _audioSource.Play();
                break;

                case AntlerExtendedAudioSource.TriggerBehaviours.Sequence:
                // The stored index is wrapped before it is read: with 3 clips, an index of 3
                // becomes 0, clip 0 is assigned and the index moves on to 1.
                if (_ExtendedSource.sequenceIndex >= _ExtendedSource.audioClips.Count)
                {
                    _ExtendedSource.sequenceIndex = 0;
                }

                int sequenceIndex = _audioSource.GetEmitterSequenceIndex(_ExtendedSource);
                _audioSource.clip = _ExtendedSource.audioClips[sequenceIndex];
                _ExtendedSource.sequenceIndex = _ExtendedSource.sequenceIndex + 1;
                
                if (_audioSource.clip != null && !_audioSource.isPlaying)
                {
                _audioSource.Play();
                
                    // With looping on, the clip is swapped right after Play for the next sequence
                    // entry, which the index now points to, wrapped to the first after the last.
                    if (_audioSource.loop)
                    {
                        int loopedSequenceIndex = _audioSource.GetEmitterSequenceIndex(_ExtendedSource) % _ExtendedSource.audioClips.Count;
                        _audioSource.clip = _ExtendedSource.audioClips[loopedSequenceIndex];
                    }

                }
                else
                {
                    Debug.LogError("Missing audio clip on " + _audioSource.gameObject);
                }
                break;

                case AntlerExtendedAudioSource.TriggerBehaviours.Random:
                // Range with int arguments excludes the upper bound, so the pick is 0 to Count-1
                // and the same clip can come up twice in a row.
                int randomClip = UnityEngine.Random.Range(0, _ExtendedSource.audioClips.Count);
                _audioSource.clip = _ExtendedSource.audioClips[randomClip];
                
                if (_audioSource.clip != null)
                {
                    _audioSource.Play();
                
                if (_audioSource.loop)
                {
                    // A second independent pick, which may equal the first, is assigned after Play
                    // for the looped case.
                    int loopedRandomClip = UnityEngine.Random.Range(0, _ExtendedSource.audioClips.Count);
                    _audioSource.clip = _ExtendedSource.audioClips[loopedRandomClip];
                    
                }
                    
                }else{
                Debug.LogError("Missing audio clip on " + _audioSource.gameObject);
                }


                break;

                case AntlerExtendedAudioSource.TriggerBehaviours.Scatter:
                        // Each scatterer child runs its spawner coroutine on its own component,
                        // with its own min and max times and this source's GameObject as parent;
                        // nothing is played on this source itself.
                        GameObject parent = _audioSource.gameObject;

                        //We set the first object to start the coroutine
                        if(!_audioSource.isPlaying)
                        {
                            //For each child we start it's own coroutine, with placement update as a switch. Essentially this makes these scatterer sub-sources into triggers that run off the Start action of their parent.
                            //To get them to re-trigger, either change the trigger property temporarily, or set them to non-looping so as to allow the Update method to take over
                            foreach (AntlerExtendedAudioSource audioSource in _ExtendedSource.scattererList)
                            {
                                audioSource._audioSource.loop = false;
                                audioSource.StartCoroutine(audioSource.ScattererEmitterSpawner(audioSource._audioSource, audioSource, audioSource.randScatterTimeMin, audioSource.randScatterTimeMax, parent));
                            }
                        }


                    
                break;

                case AntlerExtendedAudioSource.TriggerBehaviours.Blend:
                    // The guard reads this source's isPlaying, not the tracks', so whether tracks
                    // start depends on the main source being idle.
                    if(!_audioSource.isPlaying)
                    {
                        //Plays every blend track that is not stopped
                        foreach(AntlerExtendedAudioSource audioSource in _ExtendedSource.blendTrackList)
                        {
                            if(audioSource.emitterState != AntlerExtendedAudioSource.EmitterStates.Stopped)
                            {
                                audioSource._audioSource.Play();
                            }
                        }
                    }
                    break;
            }

            // GetPersistentEventCount counts only listeners assigned in the inspector, so
            // listeners added at runtime with AddListener do not by themselves trigger these
            // calls.
            if(_ExtendedSource.callbackStartOfNewClip.GetPersistentEventCount() != 0)
            {
                    _audioSource.OnClipPlayCallback(_ExtendedSource);
            }

            if(_ExtendedSource.callbackEndOfClip.GetPersistentEventCount() != 0)
            {
                _ExtendedSource.StartCoroutine(_ExtendedSource.EndOfClipCallback(_ExtendedSource));
            }
        }
        /// <summary>
        /// Plays clipToPlay alongside whatever the source already plays. Randomisation writes
        /// volume, pitch, pan and spatial blend on the source itself, so sounds already playing on
        /// it change too. The volume is captured after randomisation and handed to the fade
        /// coroutine. A positive fadeInRandMax picks the random fade, exactly 0 the fixed
        /// fadeInTime, and a negative value plays with no fade.
        /// </summary>
        public static void PlayXASOneShot(this AudioSource _audioSource, AntlerExtendedAudioSource _ExtendedSource, AudioClip clipToPlay, float volumeScale = 1f)
        {
            if(_ExtendedSource.enableRandomisation)
            {
                // Decibel bounds are converted to linear first; for example randVolumeMin -12 and
                // randVolumeMax 0 give a range of about 0.25 to 1.
                _audioSource.volume = UnityEngine.Random.Range(_audioSource.DecibelToLinearVolume(_ExtendedSource.randVolumeMin),_audioSource.DecibelToLinearVolume(_ExtendedSource.randVolumeMax));
                // Semitone bounds become pitch multipliers; -2 to +2 semitones gives about 0.89 to
                // 1.12.
                _audioSource.pitch = UnityEngine.Random.Range(_audioSource.St2pitch(_ExtendedSource.randPitchMin), _audioSource.St2pitch(_ExtendedSource.randPitchMax));
                _audioSource.panStereo = UnityEngine.Random.Range(_ExtendedSource.randPanMin, _ExtendedSource.randPanMax);
                _audioSource.spatialBlend = UnityEngine.Random.Range(_ExtendedSource.randSpatialBlendMin, _ExtendedSource.randSpatialBlendMax);
            }

            if (_ExtendedSource.enableFade && (_ExtendedSource.fadeInRandMax > 0f))
            {
                float cachedVolume = _audioSource.volume;
                _ExtendedSource.StartCoroutine(AntlerExtendedAudioSource.SmoothFadeInOneShotRandom(_audioSource, _ExtendedSource.fadeInRandMin, _ExtendedSource.fadeInRandMax, cachedVolume));
            }else if (_ExtendedSource.enableFade && (_ExtendedSource.fadeInRandMax  == 0f))
            {
                float cachedVolume = _audioSource.volume;
                _ExtendedSource.StartCoroutine(AntlerExtendedAudioSource.SmoothFadeInOneShot(_audioSource, _ExtendedSource.fadeInTime, cachedVolume));
            }

            _audioSource.PlayOneShot(clipToPlay, volumeScale);
            
        }
        /// <summary>
        /// The fade-in coroutine is started before the clip is assigned and played, and Unity runs
        /// a coroutine up to its first yield inside StartCoroutine, so that first step comes before
        /// Play. emitterState and initFade are not touched here. If the clip is null or the source
        /// is already playing, an error is logged instead.
        /// </summary>
        public static void PlayWithFadeIn(this AudioSource _audioSource, AntlerExtendedAudioSource _ExtendedSource, AudioClip clipToPlay, float fadeInTime){

            _ExtendedSource.StartCoroutine(AntlerExtendedAudioSource.SmoothFadeIn(_audioSource, _ExtendedSource, fadeInTime));
            _audioSource.clip = clipToPlay;
            if (_audioSource.clip != null && !_audioSource.isPlaying)
            {
                _audioSource.Play();
            }else
            {
                Debug.LogError("Missing audio clip on " + _audioSource.gameObject);
            }
        }
        /// <summary>
        /// Same order as the fixed-time overload, passing both random bounds to SmoothFadeIn.
        /// </summary>
        public static void PlayWithFadeIn(this AudioSource _audioSource, AntlerExtendedAudioSource _ExtendedSource, AudioClip clipToPlay, float fadeInTimeRandomMin, float fadeInTimeRandomMax){

            _ExtendedSource.StartCoroutine(AntlerExtendedAudioSource.SmoothFadeIn(_audioSource, _ExtendedSource, fadeInTimeRandomMin, fadeInTimeRandomMax));
            _audioSource.clip = clipToPlay;
            if (_audioSource.clip != null && !_audioSource.isPlaying)
            {
                _audioSource.Play();
            }else
            {
                Debug.LogError("Missing audio clip on " + _audioSource.gameObject);
            }
        }
        /// <summary>
        /// Starts the fade-out coroutine only; emitterState is left unchanged, unlike
        /// StopAllowFadeOut, which sets Stopping first.
        /// </summary>
        public static void StopWithFadeOut(this AudioSource _audioSource, AntlerExtendedAudioSource _ExtendedSource, float fadeOutTime)
        {
            _ExtendedSource.StartCoroutine(AntlerExtendedAudioSource.SmoothFadeOut(_audioSource, _ExtendedSource, fadeOutTime));
        }
        /// <summary>
        /// Random-range counterpart of the overload above; it also leaves emitterState unchanged.
        /// </summary>
        public static void StopWithFadeOut(this AudioSource _audioSource, AntlerExtendedAudioSource _ExtendedSource, float fadeOutTimeRandomMin, float fadeOutTimeRandomMax)
        {
            _ExtendedSource.StartCoroutine(AntlerExtendedAudioSource.SmoothFadeOut(_audioSource, _ExtendedSource, fadeOutTimeRandomMin, fadeOutTimeRandomMax));
        }
        /// <summary>
        /// Chooses how to stop from the fade-out bounds. When both bounds are at or under 0.1, the
        /// fixed fadeOutTime is used without checking enableFade. When fade is enabled and the max
        /// reaches 0.1, the random range is used. Anything else, such as enableFade off with
        /// fadeOutRandMax 0.5, stops at once. In every case initFade is set back to true, so the
        /// next PlayXAS can fade in again.
        /// </summary>
        public static void StopAllowFadeOut(this AudioSource _audioSource, AntlerExtendedAudioSource _ExtendedSource)
        {
            if(_ExtendedSource.emitterState != AntlerExtendedAudioSource.EmitterStates.Stopped) //Don't run this method if already stopped
            {
                    if ((_ExtendedSource.fadeOutRandMin <= 0.1f) && (_ExtendedSource.fadeOutRandMax <= 0.1f))
                    {

                        // For Scatter and Blend, only the child emitters are marked Stopping and
                        // faded, each on its own component; this emitter's own state and source
                        // are left as they are.
                        if(_ExtendedSource.triggerBehaviour == AntlerExtendedAudioSource.TriggerBehaviours.Scatter)
                        {

                            foreach ( AntlerExtendedAudioSource audioSource in _ExtendedSource.scattererList){
                                audioSource.emitterState = AntlerExtendedAudioSource.EmitterStates.Stopping;
                                // This test repeats the outer one on the parent's bounds, so it
                                // always holds here and each child fades over its own fadeOutTime.
                                if ((_ExtendedSource.fadeOutRandMin <= 0.1f) && (_ExtendedSource.fadeOutRandMax <= 0.1f))
                                {
                                    audioSource.StartCoroutine(AntlerExtendedAudioSource.SmoothFadeOut(audioSource._audioSource, audioSource, audioSource.fadeOutTime));
                                }else{
                                    audioSource.StartCoroutine(AntlerExtendedAudioSource.SmoothFadeOut(audioSource._audioSource, audioSource, audioSource.fadeOutRandMin, audioSource.fadeOutRandMax));
                                }
                            }
                        }
                        else  if(_ExtendedSource.triggerBehaviour == AntlerExtendedAudioSource.TriggerBehaviours.Blend)
                        {

                            foreach ( AntlerExtendedAudioSource audioSource in _ExtendedSource.blendTrackList){
                                audioSource.emitterState = AntlerExtendedAudioSource.EmitterStates.Stopping;
                                // As in the Scatter branch this always holds, so each blend track
                                // fades over its own fadeOutTime.
                                if ((_ExtendedSource.fadeOutRandMin <= 0.1f) && (_ExtendedSource.fadeOutRandMax <= 0.1f))
                                {
                                    audioSource.StartCoroutine(AntlerExtendedAudioSource.SmoothFadeOut(audioSource._audioSource, audioSource, audioSource.fadeOutTime));
                                }else{
                                    audioSource.StartCoroutine(AntlerExtendedAudioSource.SmoothFadeOut(audioSource._audioSource, audioSource, audioSource.fadeOutRandMin, audioSource.fadeOutRandMax));
                                }
                            }
                        }else{

                        _ExtendedSource.emitterState = AntlerExtendedAudioSource.EmitterStates.Stopping;
                        _ExtendedSource.StartCoroutine(AntlerExtendedAudioSource.SmoothFadeOut(_audioSource, _ExtendedSource, _ExtendedSource.fadeOutTime));
                        }
                    }
                    else if ((_ExtendedSource.enableFade) && (_ExtendedSource.fadeOutRandMax >= 0.1f))
                    {
                        _ExtendedSource.emitterState = AntlerExtendedAudioSource.EmitterStates.Stopping;
                        _ExtendedSource.StartCoroutine(AntlerExtendedAudioSource.SmoothFadeOut(_audioSource, _ExtendedSource, _ExtendedSource.fadeOutRandMin, _ExtendedSource.fadeOutRandMax));
                    }
                    else
                    {
                        // No fade branch applies, so the state goes straight to Stopped and the
                        // source stops.
                        _audioSource.StopImmediate(_ExtendedSource);
                    }
                    _ExtendedSource.initFade = true;
            }
        }

        //Stops the audio source immediately without a fade out
        public static void StopImmediate(this AudioSource _audioSource, AntlerExtendedAudioSource _ExtendedSource)
        {
        // Stopped together with initFade true lets the next PlayXAS move to Starting and run a
        // fade-in.
        _ExtendedSource.emitterState = AntlerExtendedAudioSource.EmitterStates.Stopped;
        _ExtendedSource.initFade = true; 
        _audioSource.Stop();
        }


        /// <summary>
        /// Returns the stored index as is; wrapping is left to the caller, as PlayXAS does before
        /// and after reading it.
        /// </summary>
        public static int GetEmitterSequenceIndex(this AudioSource _audioSource, AntlerExtendedAudioSource _ExtendedSource)
        {
            return _ExtendedSource.sequenceIndex;
        }

        /// <summary>
        /// StopCoroutine by name only stops coroutines that were started by name; a spawner started
        /// from an enumerator ends on the Stopped state after its current wait. The position reset
        /// always happens.
        /// </summary>
        public static void StopScattererEmitter(this AudioSource _audioSource, AntlerExtendedAudioSource _ExtendedSource, GameObject parent)
        {
            _ExtendedSource.StopCoroutine("ScattererEmitterSpawner");
            _ExtendedSource.emitterState = AntlerExtendedAudioSource.EmitterStates.Stopped;
            _ExtendedSource.transform.position = parent.transform.position; //Resets the emitter to the source object after the scatterer was triggered
        }

        /// <summary>
        /// Same as the overload above but without the position reset, so the emitter keeps its
        /// current position.
        /// </summary>
        public static void StopScattererEmitter(this AudioSource _audioSource, AntlerExtendedAudioSource _ExtendedSource)
        {
            _ExtendedSource.StopCoroutine("ScattererEmitterSpawner");
            _ExtendedSource.emitterState = AntlerExtendedAudioSource.EmitterStates.Stopped;
        }

        
        /// <summary>
        /// While Playing, volume moves from its current value toward a new random target by the
        /// fraction Time.deltaTime, about 1.7 percent per call at 60 frames per second, so repeated
        /// calls drift rather than jump. Pitch drifts the same way in every state, while pan and
        /// spatial blend jump straight to new random values.
        /// </summary>
        public static void SetEmitterRandomProperties (this AudioSource source, AntlerExtendedAudioSource extSource)
        {   
            if(extSource.emitterState == AntlerExtendedAudioSource.EmitterStates.Playing)
            {
                float source_volume = source.volume;
                float max_volume = UnityEngine.Random.Range(source.DecibelToLinearVolume(extSource.randVolumeMin), source.DecibelToLinearVolume(extSource.randVolumeMax));
                source.volume = Mathf.Lerp (source_volume, max_volume, Time.deltaTime / 1.0f);
                Debug.Log("Setting random volume!");
                
            }
            if(extSource.triggerBehaviour == AntlerExtendedAudioSource.TriggerBehaviours.Blend && extSource.emitterState == AntlerExtendedAudioSource.EmitterStates.Playing)
            {
                // For a playing Blend track, the drifted volume is overwritten by a fresh random
                // level scaled by that track's curve, chosen by blendTrackIndex and evaluated at
                // blendValue; a curve value of 0.5 halves the random level.
                source.volume = UnityEngine.Random.Range(source.DecibelToLinearVolume(extSource.randVolumeMin), source.DecibelToLinearVolume(extSource.randVolumeMax)) * extSource.blendCurves[extSource.blendTrackIndex].Evaluate(extSource.blendValue);
            }

            float source_pitch = source.pitch;
            float max_pitch = UnityEngine.Random.Range(source.St2pitch(extSource.randPitchMin), source.St2pitch(extSource.randPitchMax));
            source.pitch = Mathf.Lerp (source_pitch, max_pitch, Time.deltaTime / 1.0f);
            source.panStereo = UnityEngine.Random.Range(extSource.randPanMin, extSource.randPanMax);
            source.spatialBlend = UnityEngine.Random.Range(extSource.randSpatialBlendMin, extSource.randSpatialBlendMax);
        }
        /// <summary>
        /// Unlike the overload above, values are set outright with no drift, and the volume range
        /// runs from the linear randVolumeMin up to volumeMaxClamp.
        /// </summary>
        public static void SetEmitterRandomProperties (this AudioSource source, AntlerExtendedAudioSource extSource, float volumeMaxClamp)
        {   
            if(extSource.emitterState != AntlerExtendedAudioSource.EmitterStates.Starting) //We use this to declamp whilst we fade up to random volume. This should be in the fade in, but it's clamped elsewhere at 0dB
            source.volume = UnityEngine.Random.Range(source.DecibelToLinearVolume(extSource.randVolumeMin),volumeMaxClamp);
            source.pitch = UnityEngine.Random.Range(source.St2pitch(extSource.randPitchMin), source.St2pitch(extSource.randPitchMax));
            source.panStereo = UnityEngine.Random.Range(extSource.randPanMin, extSource.randPanMax);
            source.spatialBlend = UnityEngine.Random.Range(extSource.randSpatialBlendMin, extSource.randSpatialBlendMax);
        }

        public static void SetNewAudioClipOnLoop (this AudioSource source, AntlerExtendedAudioSource extSource, AudioClip newClip)
        {   
            // Replaces the clip without calling Play.
            source.clip = newClip;
        }

        /// <summary>
        /// Invokes the start callback only when it has inspector-assigned listeners; once it is
        /// invoked, runtime listeners run as well.
        /// </summary>
        public static void OnClipPlayCallback(this AudioSource source, AntlerExtendedAudioSource extSource)
        {
            if(extSource.callbackStartOfNewClip.GetPersistentEventCount() != 0)
            {
            extSource.callbackStartOfNewClip.Invoke();
                Debug.Log("new clip started with callback!");
            }
        }

        /// <summary>
        /// Unlike PlayXAS, starts the end-of-clip coroutine without checking for persistent
        /// listeners.
        /// </summary>
        public static void OnClipEndedCallback(this AudioSource source, AntlerExtendedAudioSource extSource)
        {
        extSource.StartCoroutine(extSource.EndOfClipCallback(extSource));
        }

        /// <summary>
        /// Converts decibels to a 0..1 gain as 10^(dB/20): -6 dB gives about 0.50, 0 dB gives 1,
        /// positive values clamp to 1, and -80 dB or below returns 0.
        /// </summary>
        public static float DecibelToLinearVolume(this AudioSource _audioSource, float value)
        {
            if(value > -80f)
            {
                return Mathf.Clamp01(Mathf.Pow(10,(value/20)));
            }else
            {
                return 0;
            }
            
        }
        /// <summary>
        /// Inverse of DecibelToLinearVolume over the same -80..0 range: 0.5 gives about -6.02 dB,
        /// gains above 1 clamp to 0 dB, and zero or negative gains return -80.
        /// </summary>
        public static float LinearVolumeToDecibel(this AudioSource _audioSource, float value)
        {
            if(value > 0)
            {
                return Mathf.Clamp(20 * Mathf.Log10(value), -80f, 0f);
            }else
            {
                return -80f;
            }

        }
        /// <summary>
        /// Maps semitones to an AudioSource pitch multiplier: 12 gives 2 and -12 gives 0.5. Results
        /// are clamped to 0..4, so anything above 24 semitones yields 4.
        /// </summary>
        public static float St2pitch(this AudioSource _audioSource, float st)
        {
            return Mathf.Clamp(Mathf.Pow(twelfthRootOfTwo, st), 0f, 4f);
        }
        /// <summary>
        /// Inverse of St2pitch without clamping: pitch 2 gives 12 semitones and pitch 1 gives 0.
        /// </summary>
        public static float Pitch2st(this AudioSource _audioSource, float pitch)
        {
            return Mathf.Log(pitch, twelfthRootOfTwo);
        }
        /// <summary>
        /// Builds a new curve on every call and evaluates it at value; the (1f - 0f) factor leaves
        /// value unchanged.
        /// </summary>
        public static float LogarithmicFadeCurve(this AudioSource _audioSource, float value)
        {
            AnimationCurve curve = new AnimationCurve(new Keyframe[2]);
		    curve.AddKey(0.0f, 0.0f);
            curve.AddKey(1.0f, 1.0f);
            return 0f + curve.Evaluate(value * (1f - 0f));
        }
        /// <summary>
        /// Same curve, evaluated at value times volumeTarget; value 0.5 with volumeTarget 0.8
        /// evaluates at 0.4.
        /// </summary>
        public static float LogarithmicFadeCurve(this AudioSource _audioSource, float value, float volumeTarget)
        {
            AnimationCurve curve = new AnimationCurve(new Keyframe[2]);
		    curve.AddKey(0.0f, 0.0f);
            curve.AddKey(1.0f, 1.0f);
            return 0f + curve.Evaluate(value * (volumeTarget - 0f));
        }

    }
}
