/*
 * Each frame, in edit mode too, publishes two colors and an axis from this transform's origin
 * along its local up as global shader values.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SceneGradient : MonoBehaviour
{
    public Color   m_Color0    = Color.white;
    public Color   m_Color1    = Color.white;

    public Vector3 m_Pos0      = new Vector3( 0,0,0 );
    public Vector3 m_Pos1      = new Vector3( 0,1,0 );

    void Update()
    {
        m_Pos0  = transform.position;
        // One local up unit in world space, so len follows the scale along up: with a Y scale of 5
        // and no parent scaling, len is 5.
        m_Pos1  = transform.TransformPoint( Vector3.up );

        Vector3 delta = m_Pos1 - m_Pos0;
        float   len   = delta.magnitude;
        Vector3 dir   = delta / len;

        Shader.SetGlobalVector( "_SceneGradient_Color0", m_Color0 );
        Shader.SetGlobalVector( "_SceneGradient_Color1", m_Color1 );
        Shader.SetGlobalVector( "_SceneGradient_Origin", m_Pos0 );
        Shader.SetGlobalVector( "_SceneGradient_Dir", dir );
        Shader.SetGlobalFloat( "_SceneGradient_Len", len );
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = m_Color0;
        // Spheres mark the positions stored by the last Update.
        Gizmos.DrawSphere( m_Pos0, 0.5f );

        Gizmos.color = m_Color1;
        Gizmos.DrawSphere( m_Pos1, 0.5f );
    }
}
