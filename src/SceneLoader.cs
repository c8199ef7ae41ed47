/*
 * Tracks one scene, loaded additively by name, and reconciles its actual state with a requested
 * one. Setting ShouldBeLoaded runs ProcessState, which starts an async load from NotLoaded or an
 * unload from Loaded. Each completion callback sets the new state and runs ProcessState again, so
 * a request changed mid-operation is applied after the current operation finishes.
 * GetAggregateState reduces several loaders to one summary state.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class SceneLoader
{
    public enum States { Undefined, NotLoaded, Loading, Loaded, Unloading };

    public string m_name;
    private bool m_shouldBeLoaded;
    private States m_state;

    private Scene m_scene;
    private AsyncOperation m_async;

    public bool ShouldBeLoaded
    {
        get { return m_shouldBeLoaded; }
        set
        {
            m_shouldBeLoaded = value;
            ProcessState();
        }
    }

    public States State
    {
        get { return m_state; }
    }

    public Scene Scene
    {
        get { return m_scene; }
    }

    public SceneLoader()
    {
        m_state = States.NotLoaded;
        m_shouldBeLoaded = false;
    }


    void ProcessState()
    {
        // While Loading or Unloading, nothing happens here; the pending completion callback
        // re-runs this check.
        switch (m_state)
        {
            case States.NotLoaded:
                {
                    if (m_shouldBeLoaded)
                    {
                        Load();
                        return;
                    }
                    break;
                }
            case States.Loaded:
                {
                    if (!m_shouldBeLoaded)
                    {
                        Unload();
                        return;
                    }
                    break;
                }
        }
    }

    void Load()
    {
        Debug.Log("[LevelManager] Scene " + m_name + " loading...");
        m_async = SceneManager.LoadSceneAsync(m_name, LoadSceneMode.Additive);

        // A null operation means the load could not start; clearing the request leaves the state
        // at NotLoaded.
        if (m_async == null)
        {
            Debug.LogWarning("[LevelManager] Scene " + m_name + " loading failed!");
            m_shouldBeLoaded = false;
            return;
        }

        m_async.allowSceneActivation = true;
        m_state = States.Loading;

        // The state becomes Loaded before the scene is looked up and made active, so each finished
        // load switches the active scene to it.
        m_async.completed += (AsyncOperation op) =>
        {
            m_state = States.Loaded;

            m_scene = SceneManager.GetSceneByName(m_name);
            SceneManager.SetActiveScene(m_scene);
            Debug.Log("[LevelManager] Scene " + m_name + " loaded!  (isLoaded=" + m_scene.isLoaded + ", isValid=" + m_scene.IsValid() + ")");

            ProcessState();
        };
    }

    void Unload()
    {
        Debug.Log("[LevelManager] Scene " + m_name + " unloading...");
        m_async = SceneManager.UnloadSceneAsync(m_name);

        // The state stays Loaded here, so setting ShouldBeLoaded to false again retries the
        // unload.
        if (m_async == null)
        {
            Debug.LogWarning("[LevelManager] Scene " + m_name + " unloading failed!");
            return;
        }

        m_state = States.Unloading;

        m_async.completed += (AsyncOperation op) =>
        {
            m_state = States.NotLoaded;
            Debug.Log("[LevelManager] Scene " + m_name + " unloaded!");

            ProcessState();
        };
    }

    /// <summary>
    /// Null or empty input, and any Undefined member, give Undefined.
    /// </summary>
    public static States GetAggregateState(IEnumerable<SceneLoader> scenes)
    {
        if (scenes == null)
            return States.Undefined;

        int total = 0;
        int undefined = 0;
        int notLoaded = 0;
        int loading = 0;
        int loaded = 0;
        int unloading = 0;

        foreach (var scene in scenes)
        {
            total++;

            switch (scene.State)
            {
                case States.Undefined: undefined++; break;
                case States.NotLoaded: notLoaded++; break;
                case States.Loading: loading++; break;
                case States.Loaded: loaded++; break;
                case States.Unloading: unloading++; break;
            }
        }

        if (total == 0)
            return States.Undefined;

        if (undefined > 0)
            return States.Undefined;

        if (notLoaded + loading + loaded + unloading < total)
            return States.Undefined;  // More states than counted, impossible

        if (notLoaded == total)
            return States.NotLoaded;

        if (loaded == total)
            return States.Loaded;

        // Mixes of Loading and Loaded report Loading, and mixes of Unloading and NotLoaded report
        // Unloading; e.g. 2 Loaded and 1 Loading gives Loading, while 1 Loaded and 1 NotLoaded
        // falls through to Undefined.
        if (loading + loaded == total)
            return States.Loading;

        if (unloading + notLoaded == total)
            return States.Unloading;

        return States.Undefined;
    }
}
