/*
 * Each frame casts a ray of 50 units along the origin's forward axis and moves the particle effect
 * to the hit point; on a miss it stays where it last was.
 */
using UnityEngine;

public class RaycastEndEffect : MonoBehaviour
{
    public Transform RaycastOrigin;
    public ParticleSystem EndEffect;

    // Update is called once per frame
    void Update()
    {
        Vector3 fwd = RaycastOrigin.TransformDirection( Vector3.forward );
        RaycastHit hit;
        if ( Physics.Raycast( RaycastOrigin.position, fwd, out hit, 50f ) )
        {
            Debug.Log( "hit: " + hit.collider.name );
            EndEffect.transform.position = hit.point;
        }
    }
}
