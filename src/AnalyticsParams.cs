/*
 * Optional per-object analytics settings read by AnalyticsService. An object without this
 * component is never included. Exclude is never included, IncludeAlways always is, and IncludeOnce
 * is included only until SignalSent has counted one send.
 */
using UnityEngine;

public class AnalyticsParams : MonoBehaviour
{
	public enum Prio
	{
		Exclude = 0,
		IncludeOnce = 1,
		IncludeAlways = 2,
	}
	public Prio prio = Prio.IncludeOnce;
	public string EventID = "";
	private int m_sendCount;

	private void Awake()
	{
		m_sendCount = 0;
	}

	public static AnalyticsParams GetParams(GameObject go)
	{
		if (go == null)
		{
			return null;
		}
		return go.GetComponent<AnalyticsParams>();
	}

	public static string GetEventID(GameObject go, string defaultEventID)
	{
		AnalyticsParams analyticsParams = GetParams(go);
		// An empty EventID falls back to the caller's default name.
		if (analyticsParams != null && !string.IsNullOrEmpty(analyticsParams.EventID))
		{
			return analyticsParams.EventID;
		}
		return defaultEventID;
	}

	public static void SignalSent(GameObject go)
	{
		AnalyticsParams analyticsParams = GetParams(go);
		if (analyticsParams != null)
		{
			analyticsParams.m_sendCount++;
		}
	}

	public static bool ShouldInclude(GameObject go)
	{
		AnalyticsParams analyticsParams = GetParams(go);
		if (analyticsParams == null)
		{
			return false;
		}
		if (analyticsParams.prio == Prio.Exclude)
		{
			return false;
		}
		if (analyticsParams.prio == Prio.IncludeAlways)
		{
			return true;
		}
		// The send count resets in Awake, so IncludeOnce allows one send per object per load.
		return analyticsParams.prio == Prio.IncludeOnce && analyticsParams.m_sendCount == 0;
	}
}
