using UnityEngine;

/// <summary>
/// Draws the solder line through the visited nodes and moves the solder effect along the current
/// segment toward the mouse.
/// </summary>
[RequireComponent(typeof(PowerCanvas))]
public class SolderFeedback : MonoBehaviour 
{
    private float m_offsetDist = 0.005f;

	// I need 
	// camera
	// node
	// solder effect
	// power canvas
	// renderer
	PowerCanvas m_powerCanvas;

	PowerFinish m_powerFinish;
	Camera m_mainCam;

	public bool m_canSolder;
	bool m_hasActivatedFinishBehavior;
	PowerNode m_firstNode;
	PowerSegment m_lastPowerSegment;

	public GameObject ActiveSolderEffect;
	public Vector3 DebugDrawValue;
    public Vector3[] LinePositions;

	// Use this for initialization
	void Start () 
	{
		m_powerCanvas = GetComponent<PowerCanvas>();
        PowerSystem powerSystem = GetComponentInParent<PowerSystem>();

        m_powerFinish = powerSystem.GetComponentInChildren<PowerFinish>();
		m_mainCam = Camera.main;
        
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(ActiveSolderEffect)
		{
			// 1) Null everything out
            LinePositions = new Vector3[m_powerCanvas.m_nodeHistory.Count + 2];

			// 2) EVERYTHING UP 
		    ActiveSolderEffect.GetComponent<LineRenderer>().positionCount = LinePositions.Length;

            Vector3 firstNodeUp = m_firstNode.transform.up * m_offsetDist;
            // Each point is lifted by m_offsetDist along the node's up axis so the line sits just
            // off the panel.
            LinePositions[0] = m_firstNode.transform.position + firstNodeUp;

			if(m_powerCanvas.m_nodeHistory.Count > 0)
            {
			    for(int i = 0; i < m_powerCanvas.m_nodeHistory.Count; ++i)
			    {
				    // a) Need the direction to the other node from our current node
                    Vector3 historyNodeUp = m_powerCanvas.m_nodeHistory[i].transform.up * m_offsetDist;
                    // b) Move it from our position by this direction (makes it off the panel)
                    Vector3 p = m_powerCanvas.m_nodeHistory[i].transform.position;
				    // History entries fill from index 0, so the first history node overwrites the
				    // first-node point written above.
				    LinePositions[(i)] = p + historyNodeUp;
			    }
            }

            
            // only added once we are actively drawing
	        // 4) Add the last point, mouse based pos
            if (m_powerCanvas.m_node)
            {
                Vector3 curUp = m_powerCanvas.m_node.transform.up * m_offsetDist;
                LinePositions[LinePositions.Length - 2] = m_powerCanvas.m_node.transform.position + curUp;
                m_lastPowerSegment = m_powerCanvas.m_node.GetLastSegment();
				// Basically feed it the line between the two nodes then find the closest
				// point to our mouse on that line!
				Vector3 nA = m_lastPowerSegment.m_nodeA.transform.position;
				Vector3 nB = m_lastPowerSegment.m_nodeB.transform.position;

				Vector3 mousePos = Input.mousePosition;
				// The screen point is projected at the segment's distance from the camera so it
				// lands roughly in the panel plane.
				mousePos.z = Vector3.Distance(m_mainCam.transform.position, m_lastPowerSegment.transform.position);

				Vector3 mouseT = m_mainCam.ScreenToWorldPoint(mousePos);

				Vector3 closestPoint = ClosestPoint(nA, nB, mouseT) + (m_lastPowerSegment.transform.up * m_offsetDist);
				LinePositions[LinePositions.Length - 1] = closestPoint;
            }
			ActiveSolderEffect.GetComponent<LineRenderer>().SetPositions(LinePositions);
		}
        

        // The first frame a node becomes active spawns the effect; from then on it follows the
        // mouse.
        if (m_powerCanvas.m_node && !m_canSolder)
        {
            // started first solder, initiate finish behavior next frame
            StartSolder();
            
        } 
		
        if (m_canSolder)
        {
            m_powerCanvas.GenericSound.PlaySequence();
                // When the node is released, the effect is parked at the segment end and
                // destroyed, which ends the soldering.
                if (m_powerCanvas.m_node == null)
                {
                    ActiveSolderEffect.transform.position = m_lastPowerSegment.EndPointB;
                    ActiveSolderEffect.GetComponent<ParticleSystem>().Stop();
                    Destroy(ActiveSolderEffect);
                    ActiveSolderEffect = null;
                    m_canSolder = false;
                    return;
                }

                // Leaves the last segment of the current node in use.
                foreach (PowerSegment p in m_powerCanvas.m_node.Segments)
                {
                    m_lastPowerSegment = p;
                }
            
				Vector3 nA = m_lastPowerSegment.m_nodeA.transform.position;
				Vector3 nB = m_lastPowerSegment.m_nodeB.transform.position;

				Vector3 mousePos = Input.mousePosition;
				mousePos.z = Vector3.Distance(m_mainCam.transform.position, m_lastPowerSegment.transform.position);

				Vector3 mouseT = m_mainCam.ScreenToWorldPoint(mousePos);

                DebugDrawValue = mouseT;

				Vector3 closestPoint = ClosestPoint(nA, nB, mouseT);

				ActiveSolderEffect.transform.position = closestPoint;
            
        }
        else
        {
            // we arn't soldering, stop the sound
            m_powerCanvas.GenericSound.StopSequence();
        }
	}
	
	// ref: http://answers.unity3d.com/questions/510037/find-closest-point-on-line-segment-.html
	Vector3 ClosestPoint(Vector3 startNode, Vector3 endNode, Vector3 point)
	{
		// Projects the point onto segment AB and clamps it to the ends; a near-zero-length segment
		// returns the start point.
		if (point == endNode)
		{
			return endNode;
		}

		var diff = endNode - startNode;
        var magnitude = diff.sqrMagnitude;
        if (magnitude < 0.001f)
            return startNode;
 
        // For example, A=(0,0,0), B=(2,0,0) and point (1,1,0) give t=0.5, so the result is
        // (1,0,0).
        var t = -Vector3.Dot(diff, startNode - point) / magnitude;

		return startNode + Mathf.Clamp01(t) * diff;
	}

	void StartSolder()
	{

		// Loaded from Resources; the asset must exist at this path or Instantiate fails on the
		// null reference.
		ParticleSystem solderEffectPrefab = Resources.Load<ParticleSystem>("Effects/SolderEffectNew");
		ActiveSolderEffect = GameObject.Instantiate (solderEffectPrefab.gameObject, m_powerCanvas.m_node.transform.position, Quaternion.Euler(Vector3.zero), m_powerCanvas.transform);
		ActiveSolderEffect.transform.localEulerAngles = Vector3.zero;

		m_firstNode = m_powerCanvas.m_node;

        m_canSolder = true;
	}
}
