/*
 * Sets one target object's active state at startup from the running platform: hidden everywhere
 * except iPhone, where Revert decides visibility.
 */
using UnityEngine;

public class IOSEnabler : MonoBehaviour
{
    public GameObject ObjectToAffect;
    public bool Revert;

    void Awake()
    {
        switch ( Application.platform )
        {

            default:
                this.ObjectToAffect.gameObject.SetActive( false );
                break;

            case RuntimePlatform.IPhonePlayer:
                this.ObjectToAffect.gameObject.SetActive( !this.Revert );
                break;

        }
    }
}
