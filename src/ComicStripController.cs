/*
 * Plays a panel-by-panel comic before a level. StartComic picks the comic whose LevelConnection
 * matches, waits, fades in, and FixedUpdate then pans a camera pivot across each panel while its
 * voice-over and subtitle play. After the last panel, NextImage calls CompletedComic, which fades
 * to black and sets m_completed; FixedUpdate then swaps back to the game camera and deactivates
 * this object. ComicInitiated decides which of the two cameras is active through SetCameraState,
 * and the Skip flag jumps straight to the completion fade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ComicStripController : MonoBehaviour
{
    public bool Skip;

    public Camera GameCamera;
    public Camera ComicCamera;
    public Transform ComicCameraPivot;
    private Vector3 m_comicCameraStartPos;

    public GenericSounds VoiceOverAudio;

    public TextFade SubtitleText;

    [System.Serializable]
    public class ComicStripSelector
    {
        public Level LevelConnection;
        public GameObject ComicObject;
        public List<ComicStripSettings> Comic;
    }

    [System.Serializable]
    public class ComicStripSettings
    {
        public Transform ImageTransform;
        public Vector3 Panning;
        public float Time;
        public AudioClip VoiceOver;
        [TextArea]
        public string Subtitles;
    }

    public List<ComicStripSelector> ComicCollection;

    public ComicStripSelector ActiveComic;

    ComicStripSettings ActiveComicImage;

    private int m_currentComicIndex = 0;

    public float m_panningTimer = 0;

    public bool ComicInitiated;

    public bool SwitchingImage;

    public Vector3 offset;
    public Vector3 m_cameraDesiredPos;

    public RoomLoadFade ComicFade;
    public bool m_completed;

    /// <summary>
    /// Records the comic camera's resting local position, the base for panning offsets, then hides
    /// the controller until StartComic enables it.
    /// </summary>
    private void Start()
    {
        m_comicCameraStartPos = ComicCamera.transform.localPosition;

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Syncs the cameras each time the object is enabled, so the game camera stays active until
    /// DoComic sets ComicInitiated.
    /// </summary>
    private void OnEnable()
    {
        SetCameraState();
    }

    public void StartComic(Level levelReference)
	{
        gameObject.SetActive(true);

        if (Skip)
        {
            CompletedComic();
            return;
        }

        m_completed = false;
        StartCoroutine(ComicStart(levelReference));
    }

    /// <summary>
    /// If no selector matches, ActiveComic keeps whatever value it already had.
    /// </summary>
    private IEnumerator ComicStart(Level levelReference)
    {
        foreach (ComicStripSelector selector in ComicCollection)
        {
            if (selector.LevelConnection == levelReference)
            {
                ActiveComic = selector;
                break;
            }
        }

        ActiveComic.ComicObject.SetActive(true);

        // Panning does not start until 2 seconds after the comic object is shown.
        yield return new WaitForSeconds(2f);
        ComicFade.FadeToClear();
        DoComic();
        GlobalMusic.Instance.PlayComicMusic(true);
    }

    private void FixedUpdate()
    {
        if (ComicInitiated)
        {
            // The first tick after DoComic loads panel zero through NextImage.
            if(ActiveComicImage == null)
            {
                NextImage();
                return;
            }


            // The pivot aims at the panel minus Panning times a quarter of the panel duration;
            // with Panning (1,0,0) and Time 4, the target sits 1 unit back along x.
            offset = ActiveComicImage.Panning * (ActiveComicImage.Time / 4);
            var NextPos = ActiveComicImage.ImageTransform.position-offset;

            // Panning and the panel timer run only once the pivot is within 25 units of its
            // target; while it is still travelling, the camera eases back to its start offset.
            if(Vector3.Distance(ComicCameraPivot.position,NextPos) < 25)
            {
                // The lerp factor is deltaTime over the panel duration, so longer panels drift
                // toward m_cameraDesiredPos more slowly.
                ComicCamera.transform.localPosition = Vector3.Lerp(ComicCamera.transform.localPosition, m_cameraDesiredPos, Time.deltaTime / ActiveComicImage.Time);

                m_panningTimer += Time.deltaTime;

    
                // The timer counts only while the pivot is near the panel, so travel time between
                // panels is not part of a panel's duration.
                if (m_panningTimer > ActiveComicImage.Time)
                {
                    NextImage();
                }
            }
			else
			{
                ComicCamera.transform.localPosition = Vector3.Lerp(ComicCamera.transform.localPosition, m_comicCameraStartPos, Time.deltaTime * 2);
            }
            ComicCameraPivot.position = Vector3.Lerp(ComicCameraPivot.position, NextPos, Time.deltaTime*2);
        }

        // Reached after the completion fade is black; ComicInitiated is already false, so
        // SetCameraState re-enables the game camera before this object is hidden.
        if(m_completed && ComicFade.IsBlack)
		{
            SetCameraState();

            gameObject.SetActive(false);

        }
    }

    private void NextImage()
    {
        // Resetting the index and panel lets the next comic start at its first panel.
        if(m_currentComicIndex >= ActiveComic.Comic.Count)
        {
            CompletedComic();
            m_currentComicIndex = 0;
            ActiveComicImage = null;
            return;
        }            

        ActiveComicImage = ActiveComic.Comic[m_currentComicIndex];

        VoiceOverAudio.PlayClip(ActiveComicImage.VoiceOver);
        // Panel duration follows the voice-over and overwrites the Time field; a 3.5 second clip
        // gives 4 seconds, so every panel needs a VoiceOver clip.
        ActiveComicImage.Time = ActiveComicImage.VoiceOver.length+0.5f;
        SubtitleText.NewFadeText(ActiveComicImage.Subtitles);

        // The camera drifts four times the Panning vector from its start, so Panning (1,0,0) moves
        // it 4 units along local x.
        m_cameraDesiredPos = ActiveComicImage.Panning*4 + m_comicCameraStartPos;
        
        m_panningTimer = 0;
        m_currentComicIndex += 1;
    }

    /// <summary>
    /// Setting ComicInitiated before SetCameraState switches rendering to the comic camera and lets
    /// FixedUpdate start the panels.
    /// </summary>
    private void DoComic()
    {
        ComicInitiated = true;
        SetCameraState();
    }

    public void CompletedComic()
    {
        GlobalMusic.Instance.PlayComicMusic(false);
        VoiceOverAudio.StopSequence();
        StartCoroutine(DoCompleteRoutine());
    }

    /// <summary>
    /// Clearing ComicInitiated first halts panning; m_completed is set only once the fade reports
    /// black, which FixedUpdate waits for.
    /// </summary>
    private IEnumerator DoCompleteRoutine()
	{
        ComicInitiated = false;
        ComicFade.FadeToBlack();

        while (!ComicFade.IsBlack)
        {
            yield return null;
        }

        m_completed = true;
    }

    private void SetCameraState()
	{
        GameCamera.gameObject.SetActive(!ComicInitiated);
        ComicCamera.gameObject.SetActive(ComicInitiated);
    }
}
