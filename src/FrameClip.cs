using UnityEngine;

[ExecuteInEditMode]
public class FrameClip : MonoBehaviour
{
    [Range(0.1f, 10f)]
    public float ClipSpan = 2f;
	[Range(0.1f, 2f)]
	public float m_ClipThickness = 0.1f;
	public bool ForceDisable = false;

	bool m_enabled = false;

	public void Enable()
	{
		Debug.Log("FrameClip Enabled");
        Shader.SetGlobalInt("_ForceDisableClip2", 0);
        Shader.SetGlobalInt("_FrameClipEnabled", 1);
		m_enabled = true;
	}
	public void Disable()
	{
		Debug.Log("FrameClip Disabled");
        Shader.SetGlobalInt("_ForceDisableClip2", 1);
        Shader.SetGlobalInt("_FrameClipEnabled", 0);
		m_enabled = false;
	}

	void Update()
	{
		Shader.SetGlobalMatrix("_ClipTransform", transform.worldToLocalMatrix);
        Shader.SetGlobalFloat("_ClipSpan", ClipSpan);

        var clipX = 0.5f  * transform.TransformVector(Vector3.right);
        var clipY = 0.5f  * transform.TransformVector(Vector3.up);
        var clipZ = 0.5f  * transform.TransformVector(Vector3.forward);

        Shader.SetGlobalVector("_FrameClipOrigin", transform.position);
		Shader.SetGlobalVector("_FrameClipX", clipX);
		Shader.SetGlobalVector("_FrameClipY", clipY);
		Shader.SetGlobalVector("_FrameClipZ", clipZ);
		Shader.SetGlobalFloat("_FrameClipThickness", m_ClipThickness);

		if (Application.isPlaying && m_enabled)
		{
			Shader.SetGlobalInt("_FrameClipEnabled", ForceDisable ? 0 : 1);
		}
		else
		{
			Shader.SetGlobalInt("_FrameClipEnabled", 0);
		}
	}
}

#if UNITY_EDITOR

[UnityEditor.CustomEditor(typeof(FrameClip))]
public class FrameClipEditor : UnityEditor.Editor
{
}

#endif
