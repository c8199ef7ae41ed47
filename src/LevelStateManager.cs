using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class LevelStateManager : MonoBehaviour
{
    public UnityEvent LoadFinished;
    public UnityEvent UnloadFinished;

    /// <summary>
    /// Static, so the elapsed time is shared by every manager and reset on each load request.
    /// </summary>
    private static float m_levelEnterTime;

    public static float TimeSinceLevelStart
    {
        get { return Time.time - m_levelEnterTime; }
    }

    public ContentFrameManager m_ContentFrameManager;
    #region Private and Protected Variables

    public RoomLoadFade Fade;
    public Level m_selectedLevel;
    private Level m_loadedLevel;
    private SceneLoader[] m_scenes;
    public LevelNavigator m_navigator;

    private bool m_shouldBeLoaded;
    private SceneLoader.States m_sceneStateAggregate;

    #endregion

    /// <summary>
    /// Sets NotLoaded first so UpdateSelectedLevel builds the scene list instead of issuing an
    /// unload.
    /// </summary>
    void Awake()
    {
        this.m_sceneStateAggregate = SceneLoader.States.NotLoaded;
        this.UpdateSelectedLevel();     // To force loading with right scene names
    }

    private void Start()
    {
        if ( !m_navigator )
            m_navigator = FindObjectOfType<LevelNavigator>();
    }

    void OnEnable()
    {
        LoadCurrentLevelScenes();
    }

    public void LoadCurrentLevelScenes()
    {
        m_levelEnterTime = Time.time;
        m_shouldBeLoaded = true;
        RefreshSceneStates();
    }

    public void UnloadCurrentLevelScenes()
    {
        m_shouldBeLoaded = false;
        RefreshSceneStates();
    }

    private void RefreshSceneStates()
    {
        var loadedScenesCount = 0;

        if ( this.m_scenes == null )
            return;

        // Scenes are staged: all but the last follow the load flag at once, and the last loads
        // only after the others report Loaded.
        for ( int i = 0; i < m_scenes.Length; i++ )

        {
            var scene = m_scenes[ i ];
            if ( scene.State == SceneLoader.States.Loaded )
            {
                ++loadedScenesCount;
            }

            // Avoid unloading A and loading B at the same time due
            // to GPU performance issues; to prevent frame drops.
            // All other scenes must be loaded before we unload
            // one due to our always-on master scene design.
            if ( i < m_scenes.Length - 1 )
            {
                scene.ShouldBeLoaded = m_shouldBeLoaded;
            }
            else
            {
                // Example: with 4 scenes, the last loads once 3 are counted Loaded; the count
                // covers only scenes checked earlier this pass.
                scene.ShouldBeLoaded = ( m_shouldBeLoaded && ( loadedScenesCount >= ( m_scenes.Length - 1 ) ) );
            }
        }
    }

    /// <summary>
    /// Acts once per change of the combined scene state, firing load or unload work on that
    /// transition.
    /// </summary>
    private void UpdateSceneStateAggregate()
    {
        var stateAggregate = SceneLoader.GetAggregateState( m_scenes );

        // Execute level manager events on scene state transitions
        if ( stateAggregate != m_sceneStateAggregate )
        {
            Debug.Log( "[LevelManager] Aggregated scene state changed from " + m_sceneStateAggregate + " to " + stateAggregate );

            if ( stateAggregate == SceneLoader.States.Undefined )
            {
                Debug.LogWarning( "[LevelManager] Undefined RoomScenes State!" );
                // Returns before saving the state, so the same Undefined warning repeats until the
                // state changes.
                return;
            }
            else if ( m_shouldBeLoaded && stateAggregate == SceneLoader.States.Loaded )
            {
                // Check and apply light probe for larger-static scene(s)
                var probeHandlers = GameObject.FindObjectsOfType<ApplyLightProbes>();

                if ( probeHandlers.Length == 1 )
                {
                    probeHandlers[ 0 ].Apply();
                }
                else if ( probeHandlers.Length > 1 )
                {
                    Debug.LogWarning( "More than one ApplyLightProbes component in Level." );
                }
                else
                {
                    Debug.LogWarning( "Missing ApplyLightProbes component in Level." );
                }

                // Create navigator from loaded scenes
                var scenes = m_scenes.Select( s => s.Scene ).ToArray();
                // Rooms are built only after every scene is loaded, since the navigator reads each
                // scene's root objects.
                m_navigator.CreateFromScenes( scenes );

                // Scene loading is complete, fire event if we have one
                if ( this.LoadFinished != null )
                {
                    this.LoadFinished.Invoke();
                }
            }

            if ( !m_shouldBeLoaded && stateAggregate == SceneLoader.States.NotLoaded )
            {
                // Scene unloading is complete, fire event if we have one
                if ( this.UnloadFinished != null )
                {
                    this.UnloadFinished.Invoke();
                }
            }

            m_sceneStateAggregate = stateAggregate;
        }
    }

    /// <summary>
    /// A new level's scenes replace the old ones only once everything is unloaded; until then this
    /// keeps requesting the unload.
    /// </summary>
    private void UpdateSelectedLevel()
    {
        if ( m_loadedLevel != m_selectedLevel )
        {

            // Only load new scenes if the scenes previously loaded are completely unloaded
            if ( m_sceneStateAggregate == SceneLoader.States.NotLoaded )
            {
                m_scenes = null;
                m_loadedLevel = m_selectedLevel;

                // Update level scenes
                if ( m_loadedLevel )
                {
                    m_scenes = new SceneLoader[ m_loadedLevel.Scenes.Count ];

                    for ( int i = 0; i < m_loadedLevel.Scenes.Count; i++ )
                    {
                        m_scenes[ i ] = new SceneLoader { m_name = m_loadedLevel.Scenes[ i ] };
                    }
                }
            }
            else
            {
                // Issue unloading
                UnloadCurrentLevelScenes();
            }
        }
    }

    /// <summary>
    /// Order matters: request states, react to the combined result, then switch levels once
    /// unloaded.
    /// </summary>
    void Update()
    {
        RefreshSceneStates();
        UpdateSceneStateAggregate();
        UpdateSelectedLevel();
    }
}
