/*
 * Shows the AR point cloud as particles. The manager's update event copies the latest world-space
 * points into a shared list and sets a flag. LateUpdate consumes that flag, passes the list
 * through SpaceTransfer when one is set, and writes up to maxPointsToShow particles. Particles
 * exist only when m_CreateParticles is set at Start, since that is the only place the system is
 * instantiated.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.XR.ARFoundation;

public class FeaturePoints : MonoBehaviour {
    List<Vector3> m_featurePoints = new List<Vector3>();
    
    public Transform SpaceTransfer;

    public ParticleSystem pointCloudParticlePrefab;
    public bool m_CreateParticles=false;

    public float particleSize = 1.0f;

    private ParticleSystem m_particleSystem;

    public ARPointCloudManager FeaturePointManager;

    public int maxPointsToShow;

    private bool frameUpdated = false;

    void Start() {
        if (FeaturePointManager) {
            FeaturePointManager.pointCloudUpdated += PointCloudUpdated;
        }

        if (m_CreateParticles) {
            m_particleSystem = Instantiate(pointCloudParticlePrefab);
        }

        frameUpdated = false;
    }




    void PointCloudUpdated(ARPointCloudUpdatedEventArgs updateArgs) {
        updateArgs.pointCloud.GetPoints(m_featurePoints, Space.World);
        frameUpdated = true;
    }

    private void LateUpdate() {
        if (!frameUpdated) {
            return;
        }

        // The flag is cleared before the particle check, so each update is handled once even when
        // there is no particle system.
        frameUpdated = false;

        if (m_particleSystem == null) {
            return;
        }
        

        if (m_featurePoints == null || m_featurePoints.Count == 0) {
            if (m_particleSystem) {

                // An empty cloud leaves one zero-size particle, which replaces the previous
                // points.
                ParticleSystem.Particle[] ps2 = new ParticleSystem.Particle[1];
                ps2[0].startSize = 0f;
                m_particleSystem.SetParticles(ps2, 1);
            }
            return;
        }


        if (SpaceTransfer!=null) {
            SpaceTransfer.TransformPointList(m_featurePoints);
        }

        if (m_particleSystem) {

            // For example, 500 points with maxPointsToShow 200 give 200 particles.
            int count = Mathf.Min(m_featurePoints.Count, maxPointsToShow);
            ParticleSystem.Particle[] ps = new ParticleSystem.Particle[count];

            for (int i = 0; i < ps.Length; i++) {
                ps[i].position = m_featurePoints[i];
                ps[i].startColor = new Color(1f, 1f, 1f);
                ps[i].startSize = particleSize * (SpaceTransfer != null ? SpaceTransfer.lossyScale.x : 1f);
            }

            m_particleSystem.SetParticles(ps, count);
        }
    }
}
