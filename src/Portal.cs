/*
 * Handles a clickable portal that either ends the game, finishes a level, or moves the player to
 * another room. On release, NavigateOut fades to black, plays the exit effect, waits, asks the
 * LevelNavigator to switch rooms, and then starts NavigateIn on the connected portal, which fades
 * back in and plays the enter effect. An optional Nova character walks out with a dissolve on exit
 * and briefly appears on entry. m_isNavigating blocks a second NavigateOut on the same portal
 * while its exit or entry sequence runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class Portal : Interactable
{
    #region Nova

    public GameObject Nova;
    public Vector3 m_startOutPos;
    public List<SkinnedMeshRenderer> NovaRenderers;

    #endregion

    public GameObject DestinationRoom;
    public Portal ConnectedPortal;

    public bool FinishGame;
    public bool FinishPortal;
    public Level LevelToFinish;
    public bool SurveyPortal;

    LevelNavigator m_navigator;
    bool m_isNavigating = false;

    public ParticleSystem PortalUseEffectExit;
    public ParticleSystem PortalUseEffectEnter;

    public RoomLoadFade m_roomFade;
    /// <summary>
    /// Finds the first active RoomLoadFade in the scene on first use and caches it. The result
    /// stays null until one exists.
    /// </summary>
    public RoomLoadFade RoomFade
    {
        get
        {
            if (!m_roomFade)
            {
                m_roomFade = GameObject.FindObjectOfType<RoomLoadFade>();
            }

            return m_roomFade;
        }
    }

    public override void Start()
    {
        base.Start();

        // Hides every active child mesh renderer under the portal at start.
        MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer tmpMeshRenderer in meshRenderers)
        {

            tmpMeshRenderer.enabled = false;
        }

        m_navigator = GameObject.FindObjectOfType<LevelNavigator>();

        if (Nova)
        {
            SkinnedMeshRenderer[] smrs = Nova.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer smr in smrs)
            {
                NovaRenderers.Add(smr);
                // _Dissolve starts at 1, the value both walk routines begin from.
                smr.material.SetFloat("_Dissolve", 1.0f);
            }

            // The exit walk starts from this position. The entry walk starts 1 unit further along
            // local z, turned 180 degrees.
            m_startOutPos = Nova.transform.localPosition;
            Nova.SetActive(false);
        }
    }

    void OnEnable()
    {
        // Resets the dissolve each time the portal object is turned back on, e.g. after
        // DisablePortals and EnablePortals.
        if (NovaRenderers.Count > 0)
        {
            foreach (SkinnedMeshRenderer smr in NovaRenderers)
            {
                smr.material.SetFloat("_Dissolve", 1.0f);
            }
        }
    }

    public override void OnPointerDown(PointerEventData eventData, RaycastHit hit)
    {
        base.OnPointerDown(eventData, hit);
    }

    public override bool OnPointerDrag(PointerEventData eventData)
    {
        if (base.OnPointerDrag(eventData))
        {
            return true;
        }
        // Holding longer than 0.5 s or moving more than 0.3 world units also reports true, on top
        // of what the base class decides.
        if (PressDuration > 0.5f)
        {
            return true;
        }
        if (PressDistanceWorld > 0.3f)
        {
            return true;
        }
        return false;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        // FinishGame is checked before FinishPortal, and neither path navigates to a room.
        if (FinishGame)
        {
            DoGameFinish();
            return;
        }

        if (FinishPortal)
        {
            DoLevelFinish();
            return;
        }

        if (!m_isNavigating)
        {
            StartCoroutine(NavigateOut());
        }
    }

    public void DoGameFinish()
    {
        UIFinish.Instance.GameFinish();
    }

    public void DoLevelFinish()
    {
        if (PortalUseEffectExit) PortalUseEffectExit.Play();

        // A survey portal shows the survey finish without saving the level ID.
        if (SurveyPortal)
        {
            UIFinish.Instance.LevelFinishWithSurvey();
        }
        else
        {
            GameSaver.SaveID(LevelToFinish.ID);
            UIFinish.Instance.LevelFinish();
        }
    }


    public void StartNavigateOut()
    {
        if (!m_isNavigating)
        {
            StartCoroutine(NavigateOut());
        }
    }


    IEnumerator NovaWalkOutRoutine()
    {
        Nova.SetActive(true);
        Nova.transform.localPosition = m_startOutPos;
        Nova.transform.localEulerAngles = Vector3.zero;
        Nova.GetComponent<Animator>().SetTrigger("Walk");

        float dissolveValue = 1.0f;
        // Steps of 0.01 per frame take about 100 frames to go from 1 to 0.
        while (dissolveValue > 0.0f)
        {
            dissolveValue -= 0.01f;
            foreach (SkinnedMeshRenderer smr in NovaRenderers)
            {
                smr.material.SetFloat("_Dissolve", dissolveValue);
            }
            yield return null;
        }

        Nova.SetActive(false);
    }

    IEnumerator NovaWalkInRoutine()
    {
        Nova.SetActive(true);
        Nova.transform.localPosition = m_startOutPos + new Vector3(0f, 0f, 1f);
        Nova.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
        Nova.GetComponent<Animator>().SetTrigger("Walk");

        float dissolveValue = 1.0f;
        // Goes down to 0.8 in about 20 frames, then back up to 1 in about 20 more.
        while (dissolveValue > 0.8f)
        {
            dissolveValue -= 0.01f;
            foreach (SkinnedMeshRenderer smr in NovaRenderers)
            {
                smr.material.SetFloat("_Dissolve", dissolveValue);
            }
            yield return null;
        }

        while (dissolveValue < 1.0f)
        {
            dissolveValue += 0.01f;
            foreach (SkinnedMeshRenderer smr in NovaRenderers)
            {
                smr.material.SetFloat("_Dissolve", dissolveValue);
            }
            yield return null;
        }

        Nova.SetActive(false);
    }

    IEnumerator NavigateOut()
    {
        if (Nova)
        {
            // The walk runs alongside this routine and is not waited for.
            StartCoroutine(NovaWalkOutRoutine());
        }

        // Start portal exit routine. 
        if (GlobalSounds.Instance)
        {
            GlobalSounds.Instance.PlayNavigateRoom();
        }

        RoomFade.FadeToBlack();
        m_isNavigating = true;
        Debug.Log("Portal Exit " + gameObject.name + " (start)");
        if (PortalUseEffectExit)
        {
            PortalUseEffectExit.Play();
            // Waits until the particle system stops. With no exit effect, only the 0.5 s wait
            // below comes before the room change.
            yield return new WaitWhile(() => PortalUseEffectExit.isPlaying);
        }
        Debug.Log("Portal Exit " + gameObject.name + " (finish)");

        // With no destination, only the sound, the fade and the exit effect run, and then the flag
        // is cleared.
        if (DestinationRoom!=null)
        {
            var destRoomGO = DestinationRoom.gameObject;
            if (destRoomGO)
            {
                yield return new WaitForSeconds(0.5f);

                Room room = destRoomGO.GetComponent<Room>();
                m_navigator.NavigateToRoom(room);

                // activate entrance portal in the next room.
                if (ConnectedPortal != null)
                {
                    var connectedPortalGO = ConnectedPortal.gameObject;
                    if (connectedPortalGO)
                    {
                        Portal connectedPortal = connectedPortalGO.GetComponent<Portal>();
                        var connectedPortalParent = connectedPortal.transform.parent.gameObject;
                        // A coroutine cannot be started on an inactive GameObject, so the
                        // connected portal's parent is switched on first.
                        if (!connectedPortalParent.activeSelf)
                        {
                            connectedPortalParent.SetActive(true);
                        }

                        // Started on the connected portal, so the entry sequence runs on that
                        // object and sets that portal's own m_isNavigating.
                        connectedPortal.StartCoroutine(connectedPortal.NavigateIn());
                    }
                }
            }
        }

        m_isNavigating = false;
    }
    IEnumerator NavigateIn()
    {
        if (GlobalSounds.Instance)
        {
            GlobalSounds.Instance.PlayNavigateRoom();
        }

        // Waits 0.5 s, then frame by frame until a RoomLoadFade can be found, before fading back
        // in.
        yield return new WaitForSeconds(0.5f);

        while (!RoomFade)
        {
            yield return null;
        }

        RoomFade.FadeToClear();
        m_isNavigating = true;
        Debug.Log("Portal enter " + gameObject.name + " (start)");
        if (PortalUseEffectEnter)
        {
            PortalUseEffectEnter.Play();
            yield return new WaitWhile(() => PortalUseEffectEnter.isPlaying);
        }
        Debug.Log("Portal Enter " + gameObject.name + " (finish)");
        m_isNavigating = false;

        if (Nova)
        {
            // Unlike the exit, entry waits for Nova's walk to end.
            yield return StartCoroutine(NovaWalkInRoutine());
        }

    }
}
