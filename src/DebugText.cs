/*
 * Shows 3D text labels that last only while they keep being redrawn. DrawText finds or clones a
 * TextMesh child named by id, sizes it, turns it to face along the camera's horizontal forward,
 * and marks it active. Update destroys every child that is neither the template nor drawn since
 * the previous Update, then clears the marks.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugText : MonoBehaviour
{
	public GameObject TemplateText;
	static DebugText m_instance;
	List<GameObject> m_active;

	// Use this for initialization
	public void Start()
	{
		m_instance = this;
		m_active = new List<GameObject>();
	}

	/// <summary>
	/// Requires Start to have run. Font size is height times 2000, rounded, and character size is
	/// height times 12 divided by that font size, so height 0.05 gives font size 100 and character
	/// size 0.006.
	/// </summary>
	public static void DrawText(string id, string text, Vector3 center, Color color, float height)
	{
		GameObject go;
		var t = m_instance.transform.Find(id);
		if (t != null)
		{
			go = t.gameObject;
		}
		else
		{
			go = GameObject.Instantiate(m_instance.TemplateText, center, Quaternion.identity, m_instance.transform);
			go.SetActive(true);
			go.name = id;
		}
		var tm = go.GetComponent<TextMesh>();

		go.transform.position = center;
		tm.text = text;
		tm.color = color;
		tm.fontSize = Mathf.RoundToInt(height * 2000f);
		tm.characterSize = height * 10f * 1.2f / tm.fontSize;
		go.transform.localScale = Vector3.one;
		var cameraForward = Camera.main.transform.forward;
		cameraForward.y = 0f;
		cameraForward.Normalize();
		go.transform.rotation = Quaternion.LookRotation(cameraForward, Vector3.up);

		m_instance.m_active.Add(go);
	}

	// Update is called once per frame
	public void Update()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			var child = transform.GetChild(i).gameObject;
			if (child == TemplateText || m_active.Contains(child))
			{
				continue;
			}
			GameObject.Destroy(child);
		}
		m_active.Clear();
	}
}
