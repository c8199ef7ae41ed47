/*
 * Treats each child object as a state and keeps a stack of entered states, with the current one on
 * top, so GoBack can return to earlier ones. Every transition runs LeaveState, then the history
 * change, then EnterState, which activates the child and fires OnStateChange. Managers can nest:
 * each change is reported up through the ancestor managers, and BuildStatePath joins the current
 * state names from the top down with dots.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class ObjectStateManager : MonoBehaviour
{

    public GameObject StartState;
    public Text StateDebugText;

    public UnityEvent OnStateChange;

    /// <summary>
    /// When true, StartState is entered once in Start; when false, it is entered again on every
    /// OnEnable.
    /// </summary>
    public bool OnlyRunAtStart = false;

    class State
    {
        public string name;
        public GameObject obj;
        public float enterTime;
        public float leaveTime;
    }
    List<State> m_stateHistory;

    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Runs from Awake and again from PushState, so a GotoState that arrives before Awake still
    /// finds a list; the null check makes later calls do nothing, so they don't deactivate the
    /// active state.
    /// </summary>
    void Init()
    {
        if (m_stateHistory != null) return;

        var myPath = BuildStatePath();
        Debug.Log("[OSM] " + myPath + ".Awake");
        m_stateHistory = new List<State>();

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    void Start()
    {
        if (OnlyRunAtStart)
        {
            GotoState(StartState);
        }
    }

    void OnEnable()
    {
        if (!OnlyRunAtStart)
        {
            GotoState(StartState);
        }
    }
    /// <summary>
    /// Only deactivates the current child and keeps the history, so the next OnEnable pushes
    /// StartState on top of the old entries.
    /// </summary>
    void OnDisable()
    {
        LeaveState();
    }

    State CurState
    {
        get
        {
            if (m_stateHistory == null) return null;
            if (m_stateHistory.Count == 0) return null;
            return m_stateHistory[m_stateHistory.Count - 1];
        }
    }

    public float CurStateElapsedTime
    {
        get
        {
            if (CurState == null) return 0;
            return Time.time - CurState.enterTime;
        }
    }


    ObjectStateManager Parent
    {
        get
        {
            if (transform.parent == null) return null;
            // Searching from the parent upward skips this manager itself and yields the nearest
            // ancestor manager, or null at the top.
            return transform.parent.GetComponentInParent<ObjectStateManager>();
        }
    }

    void NotifyStateChange(string sourcePath)
    {


        if (StateDebugText != null)
        {
            StateDebugText.text = sourcePath;

        }
        // Each ancestor writes the same source path to its own debug text and passes it on, so the
        // change reaches the root.
        if (Parent)
        {
            Parent.OnDecendantStateChange(this, sourcePath);
        }
    }

    void OnDecendantStateChange(ObjectStateManager decendent, string sourcePath)
    {
        NotifyStateChange(sourcePath);
    }

    /// <summary>
    /// Recurses to the root; for example, a parent in state Menu and this manager in state Settings
    /// give Menu.Settings.
    /// </summary>
    public string BuildStatePath()
    {
        string myPath = this.CurStateName;
        var parent = Parent;
        if (parent != null) return parent.BuildStatePath() + "." + myPath;
        return myPath;
    }

    public string CurStateName
    {
        get { return (CurState == null) ? "[NoState]" : CurState.name; }
    }

    void PushState(State state)
    {
        Init();
        m_stateHistory.Add(state);
        NotifyStateChange(BuildStatePath());
    }

    void PopState()
    {
        if (m_stateHistory.Count > 0)
            m_stateHistory.RemoveAt(m_stateHistory.Count - 1);
        NotifyStateChange(BuildStatePath());
    }

    void TransitionIn(GameObject go)
    {
        go.SetActive(true);
        // OnStateChange fires after activation on every entry, GoBack included, but not when a
        // state is left.
        OnStateChange.Invoke();
    }

    void TransitionOut(GameObject go)
    {
        go.SetActive(false);
    }

    GameObject GetStateObjectByName(string stateName)
    {
        var t = transform.Find(stateName);
        if (t == null) return null;
        return t.gameObject;
    }

    void LeaveState()
    {
        // Only an active state object gets its leave time stamped and is deactivated; the debug
        // text is reset either way and is overwritten by the next push.
        if (CurState != null && CurState.obj.activeSelf)
        {
            CurState.leaveTime = Time.time;
            TransitionOut(CurState.obj);
        }
        if (StateDebugText != null)
        {
            StateDebugText.text = "(no state)";
        }
    }


    void EnterState()
    {
        TransitionIn(CurState.obj);
    }

    /// <summary>
    /// Drops the current state from the history and re-activates the one below it; that earlier
    /// State keeps its original enterTime, so CurStateElapsedTime counts from its first entry.
    /// </summary>
    public void GoBack()
    {
        Debug.Log("[OSM] " + name + ".GotoBack()");
        LeaveState();
        this.PopState();
        if (CurState != null)
        {
            EnterState();
        }
        else
        {
            Debug.Log("[OSM] WARNING: No previous state not found!");
        }

    }

    public void GoPrev()
    {
        if (transform.childCount == 0 || !gameObject.activeSelf)
        {
            Debug.LogWarning("ObjectState is missing, create a state to use this function");
            return;
        }

        int currentIndex = GetCurrentStateIndex();

        GameObject state;

        // Wraps around: from index 0 (which is also the result when no child is active) it goes to
        // the last child, index 2 of three. GoNext wraps the other way, from the last child back
        // to index 0.
        if (currentIndex - 1 == -1)
        {
            state = transform.GetChild(transform.childCount - 1).gameObject;
        }
        else
        {
            state = transform.GetChild(currentIndex - 1).gameObject;
        }

        // The target is found again by name, so children that share a name can't be told apart.
        string stateName = state.name;
        Debug.Log("[OSM] " + name + ".GotoState(" + stateName + ")");

        if (state == null)
        {
            Debug.LogError("[OSM] Target state object of " + name + " is null!");
            return;
        }
        GotoStateInternal(stateName, false);
    }

    public void GoNext()
    {
        if (transform.childCount == 0|| !gameObject.activeSelf)
        {
            Debug.LogWarning("ObjectState is missing, create a state to use this function");
            return;
        }

        int currentIndex = GetCurrentStateIndex();

        GameObject state;

        if (currentIndex + 1 == transform.childCount)
        {
            state = transform.GetChild(0).gameObject;
        }
        else
        {
            state = transform.GetChild(currentIndex + 1).gameObject;
        }

        string stateName = state.name;
        Debug.Log("[OSM] " + name + ".GotoState(" + stateName + ")");

        if (state == null)
        {
            Debug.LogError("[OSM] Target state object of " + name + " is null!");
            return;
        }
        GotoStateInternal(stateName, false);
    }

    public int GetCurrentStateIndex()
    {
        GameObject currentGameObject = null;
        // Keeps the last active child found, so if several are active the highest sibling index
        // wins.
        foreach (Transform tr in transform)
        {
            if (tr.gameObject.activeSelf)
            {
                currentGameObject = tr.gameObject;
            }
        }

        if (currentGameObject == null) return 0;

        int index = currentGameObject.transform.GetSiblingIndex();

        return index;
    }
    void GotoStateInternal(string stateName, bool pop)
    {

        // LeaveState runs before the lookup, so an unknown name leaves the old state deactivated
        // while it stays on top of the history.
        LeaveState();
        var newState = CreateState(stateName);
        if (newState != null)
        {
            // With pop, the current entry is replaced instead of stacked, so GoBack then skips it.
            if (pop)
            {
                this.PopState();
            }
            this.PushState(newState);
            EnterState();
        }
    }

    State CreateState(string stateName)
    {
        var so = GetStateObjectByName(stateName);
        if (so == null) return null;
        var newState = new State();
        newState.obj = so;
        newState.name = stateName;
        newState.enterTime = Time.time;
        newState.leaveTime = -1;
        return newState;
    }

    public void GotoState(GameObject stateObject)
    {
        if (stateObject == null) return;

        string stateName = stateObject.name;

        GotoStateInternal(stateName, false);
    }

    public void GotoStateWithPop(string stateName)
    {
        GotoStateInternal(stateName, true);
    }
}
