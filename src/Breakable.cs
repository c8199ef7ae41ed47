/*
 * Makes an object breakable. At Start, debris pieces are spawned hidden and frozen. Break can be
 * called directly, or from a pointer press while interactable. It hides the object, plays its
 * effect and sound, fires OnBreak and throws the debris out, then destroys everything within a few
 * seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(BoxCollider))]
public class Breakable : Interactable
{
    public List<GameObject> DebrisObjects;
    private List<GameObject> SpawnedDebris = new List<GameObject>();

    public int DebrisOnBreak;

    private Renderer m_renderer;

    private Collider m_collider;

    public UnityEvent OnBreak;

    public ParticleSystem EffectOnBreak;

    void Start()
    {
        base.Start();

        // Each instance picks a pitch between 0.9 and 1.1 for its clips, so repeated breaks do not
        // sound identical.
        foreach(GenericSounds.AudioListSettings Audio in GenericSound.AudioClipList)
        {
            Audio.Pitch = Random.Range(0.9f, 1.1f);
        }

        m_renderer = GetComponent<Renderer>();

        m_collider = GetComponent<Collider>();

        // Debris is picked at random from DebrisObjects with repeats allowed, parented to this
        // object, and kept kinematic and invisible until Break; DebrisObjects must be non-empty
        // when DebrisOnBreak is above zero.
        for (int i = 0; i < DebrisOnBreak; i++)
        {
            int randomNum = Random.Range(0, DebrisObjects.Count);
            var Obj = Instantiate(DebrisObjects[randomNum], transform);
            var rb = Obj.GetComponent<Rigidbody>();
            rb.isKinematic = true;
            var rend = Obj.GetComponent<Renderer>();
            rend.enabled = false;
            SpawnedDebris.Add(Obj);
        }
    }

    public override void OnPointerDown(PointerEventData eventData, RaycastHit hit)
    {
        base.OnPointerDown(eventData, hit);

        if (!IsInteractable)
            return;

        Break();
    }

    public void Break()
    {
        EffectOnBreak.Play();
        GenericSound.PlaySequence();

        m_renderer.enabled = false;

        m_collider.enabled = false;

        OnBreak.Invoke();

        Destroy(gameObject, 5f);

        foreach (GameObject obj in SpawnedDebris)
        {
            obj.GetComponent<Renderer>().enabled = true;

            // Integer Random.Range excludes the maximum, so x and z are -3 to 2 and y is 2 or 3.
            Vector3 ForceDirection = new Vector3(Random.Range(-3, 3), Random.Range(2, 4), Random.Range(-3, 3));

            Rigidbody rb = obj.GetComponent<Rigidbody>();
            rb.isKinematic = false;
            rb.AddForce(ForceDirection, ForceMode.Impulse);
        
            // Each piece lives 3 or 4 seconds; pieces still parented here go with this object when
            // it is destroyed at 5 seconds.
            Destroy(obj, Random.Range(3, 5));
        }

        this.enabled = false;
    }
}
