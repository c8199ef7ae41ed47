/*
 * Decides where, how large and at what angle a cube is placed relative to the tracked AR camera,
 * using physics raycasts and the camera frustum. The camera position and a downward-clamped cast
 * direction feed CalculatePivot and the feature-point sweep. GetPlacementRotation supplies one
 * yaw-only rotation that the frustum scale and every PlaceCube variant share, and PlaceCubeEx does
 * the final positioning. The camera transform is read fresh on each call, so results follow its
 * current pose.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;

public class ARPlacementHelper
{
    private Camera m_cam;


    public ARPlacementHelper(Camera TrackedARCamera)
    {
        m_cam = TrackedARCamera;
    }

    public Vector3 CalculateCastOrigin()
    {
        return m_cam.transform.position;
    }

    /// <summary>
    /// Forces a downward cast by clamping y to [-0.6, -0.1] before normalizing, so a level forward
    /// (0,0,1) becomes about (0,-0.0995,0.995), and a camera looking straight up still casts
    /// straight down.
    /// </summary>
    public Vector3 CalculateCastDir()
    {
        Vector3 castDir = m_cam.transform.forward;
        castDir.y = Mathf.Clamp(castDir.y, -0.6f, -0.1f);
        castDir.Normalize();
        return castDir;
    }

    public Vector3[] RaycastFakeFeaturePoints(float distMax, int raycastCount)
    {
        LayerMask mask = LayerMask.GetMask("Default");

        // The global Random state is saved and reseeded with 0 so each call samples the same
        // viewport points, then restored so other users of Random keep their sequence.
        Random.State randomState = Random.state;
        Random.InitState(0);

        List<Vector3> featurePoints = new List<Vector3>();

        for (int i=0; i<raycastCount; i++)
        {
            // Viewport coordinates in [0,1] span the whole screen; rays hitting nothing on the
            // Default layer within distMax are dropped, so the result may hold fewer than
            // raycastCount points, or none.
            Vector2 rnd = new Vector2(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f));
            RaycastHit rayHit;

            if (Physics.Raycast(m_cam.ViewportPointToRay(rnd), out rayHit, distMax, mask))
            {
                featurePoints.Add(rayHit.point);
            }
        }

        Random.state = randomState;
        return featurePoints.ToArray();
    }


    public void SweepProbeTowardsFeaturePoints(GameObject probe, Vector3[] featurePoints, DistHist distHist, float smoothDistSpan)
    {
        LayerMask mask = 1 << probe.layer;
        
        // Clearing first means the histogram reflects only this call's hits; the caller owns
        // distHist and reads the smoothed result from it.
        distHist.Clear();

        Vector3 dir = CalculateCastDir();
        foreach (Vector3 point in featurePoints)
        {
            RaycastHit rayHit;
            // Each point casts back against the cast direction, only against colliders on the
            // probe's layer, up to distHist.DistMax; each hit adds weight 1.
            if (Physics.Raycast(point, -dir, out rayHit, distHist.DistMax, mask))
            {
                distHist.AddDistance(rayHit.distance, 1.0f);
            }
        }

        distHist.Smooth(smoothDistSpan);
    }


    public Vector3 CalculatePivot(float dist)
    {
        Vector3 origin = CalculateCastOrigin();
        Vector3 dir = CalculateCastDir();
        return origin + (dir * dist);
    }

    /// <summary>
    /// Returns the smallest number of offset lengths that any of the four edge rays travels from
    /// pivotWorld before crossing the left, right or bottom frustum plane, or PositiveInfinity if
    /// no ray crosses one.
    /// </summary>
    public float CalculateExpandedCubeScale(Vector3 pivotWorld, Quaternion rotation, float maxSize)
    {
        float cubeNonSymYExtend = 0.2f;

        Vector3 localX = rotation * Vector3.right;
        Vector3 localY = rotation * Vector3.up;
        Vector3 localZ = rotation * Vector3.back;

        Vector3 planeOffsLeft = (localZ - (localX * 0.5f)) * maxSize; // move towards black cube edges!
        Vector3 planeOffsRight = (localZ + (localX * 0.5f)) * maxSize;
        Vector3 planeOffsLeftUpper = (localZ - (localX * 0.5f) + (localY * cubeNonSymYExtend)) * maxSize;
        Vector3 planeOffsRightUpper = (localZ + (localX * 0.5f) + (localY * cubeNonSymYExtend)) * maxSize;

        float planeDistLeft = planeOffsLeft.magnitude;
        float planeDistRight = planeOffsRight.magnitude;
        float planeDistLeftUpper = planeOffsLeftUpper.magnitude;
        float planeDistRightUpper = planeOffsRightUpper.magnitude;

        // Let's cast rays that go through the black cube edges with the camera frustum planes and calculate the remaining camera distances till cube edge space.
        Ray planeRayLeft = new Ray(pivotWorld, planeOffsLeft);
        Ray planeRayRight = new Ray(pivotWorld, planeOffsRight);
        Ray planeRayLeftUpper = new Ray(pivotWorld, planeOffsLeftUpper);
        Ray planeRayRightUpper = new Ray(pivotWorld, planeOffsRightUpper);

        Ray[] planeRays = new Ray[4] { planeRayLeft, planeRayRight, planeRayLeftUpper, planeRayRightUpper };
        float[] planeDists = new float[4] { planeDistLeft, planeDistRight, planeDistLeftUpper, planeDistRightUpper };

        // GeometryUtility orders the planes left, right, bottom, top, near, far; only the first
        // three are kept, so the top, near and far planes never limit the scale.
        Plane[] frustumPlanes = GeometryUtility.CalculateFrustumPlanes(m_cam);
        Plane leftPlane = frustumPlanes[0], rightPlane = frustumPlanes[1], bottomPlane = frustumPlanes[2];
        frustumPlanes = new Plane[] { leftPlane, rightPlane, bottomPlane };

        float minRemainingDistance = float.PositiveInfinity;

        for (int iRay = 0; iRay < 4; ++iRay)
        {
            Ray planeRay = planeRays[iRay];
            float planeDist = planeDists[iRay];

            foreach (Plane plane in frustumPlanes)
            {
                float planeHitDist;

                if (plane.Raycast(planeRay, out planeHitDist))
                {
                    // Ray normalizes its direction, so planeHitDist is in world units; with
                    // maxSize 2, planeDistLeft is sqrt(1.25)×2 ≈ 2.236, and a hit at 4.472 yields
                    // 2.
                    float remainingDistance = planeHitDist / planeDist; // Raytrace steps that are multiples of 'planeDist' away from ray origin.
                    if (remainingDistance < minRemainingDistance)
                        minRemainingDistance = remainingDistance;
                }
            }
        }

        return minRemainingDistance; // Make sure black cube edges will hit camera frustum
    }


    public Quaternion GetPlacementRotation()
    {
        Vector3 placementForward = m_cam.transform.forward;
        placementForward.y = 0;
        placementForward.Normalize();
        Quaternion rotation = Quaternion.LookRotation(placementForward, Vector3.up);
        return rotation;
        }


    public void PlaceCubeProbe(GameObject cube, float maxSize)
    { 
        Quaternion rotation = GetPlacementRotation();
       
        PlaceCubeEx(cube, rotation, m_cam.transform.position, 1.0f, maxSize, 1.0f);
    }

    public void PlaceCube(GameObject cube, Vector3 pivot, float fullSize, float scaleBoost)
    {
        Quaternion rotation = GetPlacementRotation();

        float scale = CalculateExpandedCubeScale(pivot, rotation, fullSize); // Calculate cube expansion based on camera frustum

        PlaceCubeEx(cube, rotation, pivot, scale, fullSize, scaleBoost);
    }




    public void PlaceCubeNonAR(GameObject cube, float maxSize)
    {
        Quaternion rotation = GetPlacementRotation();
        Vector3 pivot = m_cam.transform.position + (m_cam.transform.forward * 1.0f);
        PlaceCubeEx(cube, rotation, pivot, 1.0f, maxSize, 1.0f);
    }


    public void PlaceCubeEx(GameObject cube, Quaternion rotation, Vector3 pivot, float scaleFwd, float maxSize, float scaleBwd)
    {
        // Edge length is maxSize × scaleFwd × scaleBwd. With scaleBwd 1 the local offset is (0, h,
        // -h), so the pivot sits mid-way along the bottom edge of the local +z face. scaleBwd
        // grows the cube along +z while the bottom and the -z face stay put: maxSize 1, scaleFwd
        // 1, scaleBwd 1.5 gives offset (0, 0.75, -0.25), with the bottom at the pivot, the -z face
        // 1 behind it and the +z face 0.5 ahead.
        float halfSizeFwd = 0.5f * maxSize * scaleFwd;

        Vector3 fwdY = (Vector3.back + Vector3.up);
        Vector3 offsFwdY = fwdY * halfSizeFwd;

        Vector3 bwdY = (Vector3.forward + Vector3.up);
        Vector3 dirBwdY = bwdY * halfSizeFwd;
        Vector3 offsBwdY = dirBwdY * (scaleBwd - 1.0f);

        Vector3 offsCenter = rotation * (offsFwdY + offsBwdY);

        cube.transform.position = pivot + offsCenter;
        cube.transform.localScale = Vector3.one * scaleFwd * maxSize * scaleBwd;

        cube.transform.rotation = rotation;
    }
}
