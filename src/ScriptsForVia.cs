/*
 * Collects small, independent Unity components: one builds a round tube mesh around a chain of
 * points, and the others handle scene setup, fading and cycling UI text, countdown and toggle
 * events, a skippable trailer, photo capture to disk, radio-style button highlighting, a hint
 * popup and a platform check. The components share no state with each other; each works only
 * through its Inspector-assigned references and Unity's Awake, Start and Update calls. The mesh
 * builder reads the tube's final point from m_points, so that list must hold at least one point
 * before a mesh is built.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Builds a tube: each input point gets a ring of vertices in a frame carried from point to point,
/// and consecutive rings are stitched into quads.
/// </summary>
public class SplineMesh : MonoBehaviour
{
    [Range(0.001f, 1f)]
    public float m_thickness = 0.1f;
    [Range(0.001f, 0.5f)]
    public float m_stepLength = 0.05f;
    [Range(0.05f, 10f)]
    public float m_texLength = 0.2f;
    /// <summary>
    /// Each ring holds m_sideCount + 1 vertices; the first and last share a position but differ in
    /// U, so the texture wraps without a seam.
    /// </summary>
    [Range(3, 40)] public int m_sideCount = 3;
    /// <summary>
    /// Local-space points; only the last one is used by GenerateMesh, appended after all segment
    /// points.
    /// </summary>
    public List<Vector3> m_points = null;
    public Vector3[] m_dirWorld = null;
    /// <summary>
    /// World-space point lists per segment; Init rebuilds the mesh from these when the filter has
    /// no mesh.
    /// </summary>
    [HideInInspector] public List<Vector3>[] m_segments = null;

    public static Color PointUnselectedColor = new Color(0, 0, 1, 0.1f);
    public static Color PointSelectedColor = new Color(1, 1, 0.5f, 1f);

    /// <summary>
    /// Supplies a default two-point line from local down to up when no points exist, and ensures a
    /// MeshFilter and MeshRenderer exist; the mesh is rebuilt only if the filter is empty and
    /// segments are stored.
    /// </summary>
    public void Init()
    {
        if (m_points == null)
        {
            m_points = new List<Vector3>();
            m_points.Add(Vector3.down);
            m_points.Add(Vector3.up);
        }
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter == null)
        {
            meshFilter = gameObject.AddComponent<MeshFilter>();
        }
        if (meshFilter.sharedMesh == null && m_segments != null) GenerateMesh(m_segments);
        if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
    }

    /// <summary>
    /// Segment points are in world space and results are converted to local space. At least two
    /// points in total, counting the appended last point, are needed because both end tangents read
    /// a neighbour.
    /// </summary>
    public void GenerateMesh(List<Vector3>[] beziers)
    {
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter.sharedMesh != null)
        {
            // The filter's current mesh is destroyed before rebuilding, so repeated rebuilds don't
            // pile up Mesh objects.
            DestroyImmediate(meshFilter.sharedMesh);
            meshFilter.sharedMesh = null;
        }
        
        // COMPUTE POINT POSITIONS
        int totalPointCount = 0;
        for (int j = 0; j < beziers.Length; j++)
        {
            List<Vector3> points = beziers[j];
            for (int i = 0; i < points.Count; i++)
                totalPointCount++;
        }
        totalPointCount++; // 1 last point to look at


        var vertices = new Vector3[totalPointCount];
        totalPointCount = 0;
        for (int j = 0; j < beziers.Length; j++)
        {
            List<Vector3> points = beziers[j];
            for (int i = 0; i < points.Count; i++)
            {
                vertices[totalPointCount] = points[i];
                totalPointCount++;
            }
        }
        // The last control point is moved from local to world space so it matches the segment
        // points.
        vertices[totalPointCount] = transform.TransformPoint(m_points[m_points.Count - 1]);
        totalPointCount++;

        int lastId = totalPointCount - 1;

        // FIND TANGENTS FOR EACH POINT
        var tangents = new Vector3[totalPointCount];
        // End tangents use one-sided differences and middle ones use central differences; points
        // (0,0,0), (1,0,0), (3,0,0) give a middle tangent of (3,0,0) before normalizing.
        tangents[0] = vertices[1] - vertices[0];
        tangents[lastId] = vertices[lastId] - vertices[lastId - 1];

        var normals = new Vector3[totalPointCount];
        var binormals = new Vector3[totalPointCount];

        // FIRST POINT
        binormals[0] = Vector3.Cross(transform.up, tangents[0]).normalized;
        // The first frame is seeded from the object's up axis; if the first tangent is parallel to
        // transform.up, the cross product is zero and the frame collapses.
        normals[0] = Vector3.Cross(tangents[0], binormals[0]).normalized;

        // MIDDLE POINTS
        for (int i = 1; i < totalPointCount - 1; i++)
        {
            tangents[i] = vertices[i + 1] - vertices[i - 1];
            tangents[i].Normalize();
        }


        // OTHER POINTS
        for (int i = 1; i < totalPointCount; i++)
        {
            // Each frame is derived from the previous normal, so normals turn gradually along the
            // curve; this loop needs all tangents computed first and must run in increasing order.
            binormals[i] = Vector3.Cross(normals[i - 1], tangents[i]);
            binormals[i].Normalize();
            normals[i] = Vector3.Cross(tangents[i], binormals[i]);
            normals[i].Normalize();
        }


        // APPLY VERTEX DATA
        int stepCountPerP = m_sideCount + 1;
        int verticesLength = totalPointCount * stepCountPerP;
        int polyPerP = 2 * m_sideCount;
        int trianglesPerP = 3 * polyPerP;
        int polyCount = (totalPointCount - 1);
        int trianglesCount = trianglesPerP * polyCount;

        Vector3[] newVertices = new Vector3[verticesLength];
        Vector3[] newNormals = new Vector3[verticesLength];
        var newUV = new Vector2[verticesLength];
        var newTriangles = new int[trianglesCount];

        // V accumulates distance divided by m_texLength, so the texture repeats every m_texLength
        // world units along the tube.
        float tempVComponent = 0;

        // EXTRUDED MESH
        for (int p = 0; p < totalPointCount; p++)
        {
            // RING INDEX
            int ringStart = p * stepCountPerP;
            for (int stepq = 0; stepq <= m_sideCount; stepq++)
            {
                // VERTEX INDEX
                int step = ringStart + stepq;
                // stepq runs to m_sideCount inclusive, so rad spans 0 to 2π and the final vertex
                // repeats the first with U = 1.
                float rad = (2 * Mathf.PI) * ((float)stepq / m_sideCount);
                Vector3 radvector = ((Mathf.Cos(rad) * normals[p]) + (Mathf.Sin(rad) * binormals[p]));
                // The ring radius is half of m_thickness, applied in world space before converting
                // to local; the normals are stored as the world-space radial directions.
                newVertices[step] = vertices[p] + (radvector * m_thickness * 0.5f);
                newVertices[step] = transform.InverseTransformPoint(newVertices[step]);
                newNormals[step] = radvector.normalized;
                newUV[step].x = ((float)stepq / m_sideCount);
                newUV[step].y = tempVComponent;
            }
            // TEXTURE LOOP
            if (p < vertices.Length - 1)
            {
                // Skipped for the last point, which has no successor.
                float pointsDistance = (vertices[p + 1] - vertices[p]).magnitude;
                tempVComponent += pointsDistance / m_texLength;
            }
        }

        // PROCEDURAL TRIANGLE INDICES LOOPS
        for (int q = 0; q < polyCount; q++)
        {
            // Each quad between ring q and ring q + 1 becomes two triangles; the index order sets
            // the winding, which decides which side is visible.
            int qMultiple = q * trianglesPerP;
            int qStepCount = q * stepCountPerP;
            int qStepCountPlusOne = (q + 1) * stepCountPerP;
            for (int step = 0; step < m_sideCount; step++)
            {
                int stepTimesSix = qMultiple + (6 * step);
                newTriangles[stepTimesSix] = qStepCount + step;
                newTriangles[stepTimesSix + 2] = qStepCount + 1 + step;
                newTriangles[stepTimesSix + 1] = qStepCountPlusOne + step;
                newTriangles[stepTimesSix + 3] = qStepCountPlusOne + step;
                newTriangles[stepTimesSix + 5] = qStepCount + 1 + step;
                newTriangles[stepTimesSix + 4] = qStepCountPlusOne + 1 + step;
            }

        }


        // Vertices are assigned before triangles because Unity checks triangle indices against the
        // current vertex count; the default 16-bit index format limits the mesh to 65535 vertices.
        Mesh mesh = new Mesh();
        mesh.vertices = newVertices;
        mesh.normals = newNormals;
        mesh.uv = newUV;
        mesh.triangles = newTriangles;
        meshFilter.sharedMesh = mesh;
    }
}

/// <summary>
/// Shifts the object by Offset in world space once, in Awake, before any Start runs.
/// </summary>
public class StartPositionOffset : MonoBehaviour
{
    public Vector3 Offset;

    private void Awake()
    {
        transform.position += Offset;
    }
}

/// <summary>
/// Copies the world pose of TeleportTo, then optionally parents to it; SetParent keeps the world
/// pose by default, so the object stays exactly on the target.
/// </summary>
public class TeleportOnStart : MonoBehaviour
{
    public Transform TeleportTo;
    public bool Attach;

    private void Start()
    {
        transform.position = TeleportTo.position;
        transform.rotation = TeleportTo.rotation;
        if (Attach)
        {
            transform.SetParent(TeleportTo);
        }
    }
}

/// <summary>
/// Cross-fades a UI Text: a new string first fades the old one out, swaps the text once it is
/// invisible, then fades back in; with AutoFade, the text fades out after AutoFadeTime has passed
/// since the last NewFadeText.
/// </summary>
public class TextFade : MonoBehaviour
{
    public Text FadeText;
    public float AutoFadeTime = 3f;

    public float CurrentAlphaValue;
    public float DesiredAlphaValue;
    
    public bool m_preparingNewText;
    public string NextText;
    
    public bool AutoFade;
    public float m_timer;

    /// <summary>
    /// True only at full opacity; the exact comparison works because Mathf.MoveTowards lands
    /// exactly on its target.
    /// </summary>
    public bool IsBlack
    {
        get
        {
            if (CurrentAlphaValue == 1f)
            {
                return true;
            }

            return false;
        }
    }
    
    public bool IsClear
    {
        get
        {
            if (CurrentAlphaValue == 0f)
            {
                return true;
            }

            return false;
        }
    }
    
    private void Update()
    {
        // Counting stops once AutoFadeTime is reached, so the timer overshoots by at most one
        // frame.
        if (m_timer < AutoFadeTime)
        {
            m_timer += Time.deltaTime;
        }
        
        if (m_preparingNewText)
        {
            // Fades out every frame until alpha reaches 0, and only then swaps the text, so a
            // visible string is never replaced.
            DesiredAlphaValue = 0f;

            if (IsClear)
            {
                m_preparingNewText = false;
                FadeText.text = NextText;
                DesiredAlphaValue = 1f;
            }
        }
        else if (AutoFade && m_timer > AutoFadeTime)
        {
            // The automatic fade-out waits for full opacity, so a fade-in already running finishes
            // first.
            if (IsBlack)
            {
                RemoveFadeText();
            }
        }
        
        // Alpha moves 5 units per second, so a full fade from 1 to 0 takes 0.2 seconds.
        CurrentAlphaValue = Mathf.MoveTowards(CurrentAlphaValue, DesiredAlphaValue, Time.deltaTime * 5f);
        Color newColor = new Color(FadeText.color.r, FadeText.color.g, FadeText.color.b, CurrentAlphaValue);
        FadeText.color = newColor;
    }

    public void NewFadeText(string text)
    {
        NextText = text;
        m_preparingNewText = true;
        // The timer restarts only if AutoFade is on at the moment of the call.
        if (AutoFade)
        {
            m_timer = 0f;
        }
    }

    public void NewFadeText(string text, float fadeTime)
    {
        // The new duration stays in effect for later calls as well.
        AutoFadeTime = fadeTime;
        NewFadeText(text);
    }

    public void RemoveFadeText()
    {
        DesiredAlphaValue = 0f;
    }
}

/// <summary>
/// Cycles through Texts in order, playing each entry's clip if one is set; Texts needs at least one
/// entry.
/// </summary>
public class TextMeshProTextSwitcher : MonoBehaviour
{
    [System.Serializable]
    public class TextSettings
    {
        [TextArea]
        public string Text;
        public AudioClip TextAudio;
    }

    public List<TextSettings> Texts;
    int m_currentTextIndex;
    public TextMeshPro TextToSwitch;
    public GenericSounds Sound;

    /// <summary>
    /// Shows the entry at the current index and then advances, so the first call shows entry 0 and
    /// the index wraps to 0 after the last entry.
    /// </summary>
    public void SwitchToNext()
    {
        if (Texts[m_currentTextIndex].TextAudio != null)
        {
            Sound.PlayClip(Texts[m_currentTextIndex].TextAudio);
        }
        
        TextToSwitch.text = Texts[m_currentTextIndex].Text;

        m_currentTextIndex++;

        if (m_currentTextIndex == Texts.Count)
        {
            m_currentTextIndex = 0;
        }
    }
}

/// <summary>
/// Counts down from TimeToEvent again and again, showing whole seconds and invoking OnTimeEvent
/// each time the timer goes below zero.
/// </summary>
public class TimerEvent : MonoBehaviour
{
    public TextMeshPro TimeDisplay;
    public float TimeToEvent;
    public float m_timer;
    public UnityEvent OnTimeEvent;

    private void Start()
    {
        m_timer = TimeToEvent;
    }

    void Update()
    {
        // The value is floored before the decrement, so 2.7 seconds left shows as 2.
        TimeDisplay.text = Mathf.FloorToInt(m_timer).ToString("F0");
        m_timer -= Time.deltaTime;
        if (m_timer < 0)
        {
            // Resetting to the full duration drops the overshoot, so each cycle lasts TimeToEvent
            // plus the excess of its last frame.
            m_timer = TimeToEvent;
            OnTimeEvent.Invoke();
        }
    }
}

/// <summary>
/// Keeps an on/off state: Start replays the event list for the initial state, DoToggle flips the
/// state and then fires, and ForceOffToggle fires the off list even when the state is already off.
/// </summary>
public class ToggleEvents : MonoBehaviour
{
    [System.Serializable]
    public class ToggleSettings
    {
        public UnityEvent Event;
    }

    public bool CurrentToggle;

    public List<ToggleSettings> OnToggle;
    public List<ToggleSettings> OffToggle;

    void Start()
    {
        DoToggleEvents();
    }

    public void DoToggle()
    {
        CurrentToggle = !CurrentToggle;
        if (CurrentToggle)
        {
            foreach (ToggleSettings toggleEvent in OnToggle)
            {
                toggleEvent.Event.Invoke();
            }
        }
        else
        {
            foreach (ToggleSettings toggleEvent in OffToggle)
            {
                toggleEvent.Event.Invoke();
            }
        }
    }

    public void ForceOffToggle()
    {
        CurrentToggle = false;
        
        foreach (ToggleSettings toggleEvent in OffToggle)
        {
            toggleEvent.Event.Invoke();
        }
    }

    void DoToggleEvents()
    {
        if (CurrentToggle)
        {
            foreach (ToggleSettings toggleEvent in OnToggle)
            {
                toggleEvent.Event.Invoke();
            }
        }
        else
        {
            foreach (ToggleSettings toggleEvent in OffToggle)
            {
                toggleEvent.Event.Invoke();
            }
        }
    }
}

/// <summary>
/// When TrailerWatch is 1, both fades clear instantly and the object deactivates; otherwise the
/// menu is covered, menu music stops and the video plays until it ends or Skip is called.
/// </summary>
public class TrailerController : MonoBehaviour
{
    public VideoPlayer Video;
    public RoomLoadFade MainMenuFade;
    public RoomLoadFade TrailerFade;
    public UnityEvent OnFinish;
    public GameSaver Saver;

    void Start()
    {
        if (Saver.TrailerWatch == 1)
        {
            TrailerFade.InstantClear();
            MainMenuFade.InstantClear();
            Video.Stop();
            gameObject.SetActive(false);
        }
        else
        {
            MainMenuFade.FadeToBlack();
            Video.Play();
            GlobalMusic.Instance.MenuMusic.StopSequence();
            
            // Subscribed only when the trailer plays; the handler starts the same ending routine
            // that Skip starts.
            Video.loopPointReached += EndReached;
        }
    }

    private void EndReached(VideoPlayer vp)
    {
        StartCoroutine(EndRoutine());
    }

    public void Skip()
    {
        StartCoroutine(EndRoutine());
    }

    /// <summary>
    /// Waits frame by frame for the trailer fade to be fully black before stopping the video, so
    /// the cut is hidden, then reveals the menu, invokes OnFinish and finally deactivates this
    /// object.
    /// </summary>
    IEnumerator EndRoutine()
    {
        TrailerFade.FadeToBlack();
        while (!TrailerFade.IsBlack)
        {
            yield return null;
        }

        Video.Stop();
        
        MainMenuFade.FadeToClear();

        OnFinish.Invoke();
        gameObject.SetActive(false);
    }
}

/// <summary>
/// Renders the main camera into a 512×512 image and saves it as PNG under
/// persistentDataPath/Photos, named after the first photo collectable that is not picked; when
/// every photo is picked, nothing is written.
/// </summary>
public class PhotoCreator : MonoBehaviour
{
    private int m_widthResolution = 512;
    private int m_heightResolution = 512;

    public Texture2D LatestLoadedTexture;

    private Camera m_photoCamera;

    private CollectableData m_collectableData;
    
    Level m_curLevel
    {
        get { return FindObjectOfType<LevelStateManager>().m_selectedLevel; }
    }

    private void Start()
    {
        if (m_collectableData == null)
        {
            m_collectableData = Resources.Load<CollectableData>("Items/CollectableData");
        }
    }

    public void TakePhoto()
    {
        if (GlobalSounds.Instance)
        {
            GlobalSounds.Instance.PlayPhoto();
        }

        if (m_photoCamera == null)
        {
            m_photoCamera = Camera.main;
        }

        // The camera is pointed at a RenderTexture with a 24-bit depth buffer and rendered once;
        // its pixels are read while that texture is active, and both targets are reset before it
        // is destroyed.
        RenderTexture rt = new RenderTexture(m_widthResolution, m_heightResolution, 24);
        m_photoCamera.targetTexture = rt;
        Texture2D screenShot = new Texture2D(m_widthResolution, m_heightResolution, TextureFormat.RGB24, false);
        m_photoCamera.Render();
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, 0, m_widthResolution, m_heightResolution), 0, 0);

        m_photoCamera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);
        
        byte[] bytes = screenShot.EncodeToPNG();
        Destroy(screenShot);

        ItemCollectable photoAsset = GetPhotoCollectable();
        if (photoAsset == null)
        {
            return;
        }

        string photoName = GetPhotoName(photoAsset);
        string filename = Application.persistentDataPath + "/Photos/" + photoName + ".png";
        // CreateDirectory also creates missing parent folders; WriteAllBytes replaces any earlier
        // photo with the same name.
        if (!System.IO.Directory.Exists(Application.persistentDataPath + "/Photos/"))
        {
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/Photos/");
        }

        Debug.Log(filename);
        System.IO.File.WriteAllBytes(filename, bytes);
        Debug.Log(string.Format("Took screenshot to: {0}", filename));
    }


    string GetPhotoName(ItemCollectable photoAsset)
    {
        return photoAsset.name;
    }

    /// <summary>
    /// Scans levels and then photos in list order and returns the first entry whose Picked is
    /// false.
    /// </summary>
    ItemCollectable GetPhotoCollectable()
    {
        foreach (CollectableData.CollectablesLevelSettings levelSettings in m_collectableData.CollectableLevels)
        {
            for (int i = 0; i < levelSettings.Photos.Count; i++)
            {
                if (!levelSettings.Photos[i].Picked)
                {
                    return levelSettings.Photos[i];
                }
            }
        }

        CreatePhotoDeleteWarning();
        return null;
    }

    void CreatePhotoDeleteWarning()
    {
    }
}

/// <summary>
/// Treats Buttons as a radio group: the pressed image gets ActivateColor and the higher sorting
/// order, and every other entry gets the deactivated look.
/// </summary>
public class UIButtonPressSettings : MonoBehaviour
{
    [System.Serializable]
    public class ButtonsChangeSettings
    {
        public Canvas CanvasToSort;
        public Image ImageToColor;
    }

    public Color ActivateColor = Color.white;
    public int ActivateSortingOrder = 41;

    public Color DeActivateColor = Color.grey;
    public int DeActivateSortingOrder = 40;

    public List<ButtonsChangeSettings> Buttons;

    private Image m_lastButton;

    public void Activate(Image buttonImage)
    {
        if (m_lastButton)
        {
            // The parent of each button image must carry an Animator with a Pressed bool; the
            // previous one is cleared first, so pressing the same button twice leaves it pressed.
            m_lastButton.transform.parent.GetComponent<Animator>().SetBool("Pressed", false);
        }

        buttonImage.transform.parent.GetComponent<Animator>().SetBool("Pressed", true);

        m_lastButton = buttonImage;

        foreach (var changeSettings in Buttons)
        {
            if (changeSettings.ImageToColor == buttonImage)
            {
                changeSettings.ImageToColor.color = ActivateColor;
                changeSettings.CanvasToSort.sortingOrder = ActivateSortingOrder;
            }
            else
            {
                changeSettings.ImageToColor.color = DeActivateColor;
                changeSettings.CanvasToSort.sortingOrder = DeActivateSortingOrder;
            }
        }
    }
}

/// <summary>
/// A single hint popup, reached through the static Instance that Start assigns.
/// </summary>
public class UIHint : MonoBehaviour
{
    public static UIHint Instance;
    public Text HintText;
    public GameObject HintObject;
    
    float m_cooldownTimer;
    float m_clickCooldown = 0.25f;
    
    void Start()
    {
        Instance = this;
        HintObject.SetActive(false);
    }


    void Update()
    {
        m_cooldownTimer += Time.deltaTime;
    }

    public void DisplayConversationHint(string hint)
    {
        HintObject.SetActive(true);
        HintText.text = hint;
        m_cooldownTimer = 0f;
    }

    public void HideConversationHint()
    {
        // A hide that arrives within 0.25 seconds of a display is ignored, so the hint stays
        // visible.
        if (m_cooldownTimer < m_clickCooldown)
        {
            return;
        }
        
        HintObject.SetActive(false);
    }
}

/// <summary>
/// Deactivates ObjectToAffect in Awake on every platform except iPhone and Android players, the
/// editor included.
/// </summary>
public class WindowsDisabler : MonoBehaviour
{
    public GameObject ObjectToAffect;
    
    
    void Awake()
    {
        if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
        {
            ObjectToAffect.gameObject.SetActive(false);
        }
    }
}
