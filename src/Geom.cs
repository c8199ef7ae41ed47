using UnityEngine;

// Handy geometry functions
public static class Geom {

    // Approximate distances in these functions are meant to be good enough,
    // but they will exactly match for regular translation, rotation, and uniform
    // scaling transforms.

    // Convert an approximate distance in world space to local space
    public static float ApproxDistWorldToLocal( float distWorld, Transform transform ) {
        // The unit diagonal (1,1,1) has length sqrt(3), so dividing by it recovers one axis'
        // worth. Under a uniform world scale of 2, a world distance of 4 becomes 2.
        return( transform.InverseTransformVector( Vector3.one * distWorld ).magnitude / Mathf.Sqrt( 3.0f ) );
    }

    // Convert an approximate distance in local space to world space
    public static float ApproxDistLocalToWorld( float distLocal, Transform transform ) {
        // This uses the same diagonal scheme in the opposite direction, so a local distance of 2
        // under a uniform scale of 2 becomes 4.
        return( transform.TransformVector( Vector3.one * distLocal ).magnitude / Mathf.Sqrt( 3.0f ) );
    }

    // Find where a ray intersects a plane
    public static float RayFracToPlane( Vector3 rayOrigin, Vector3 rayDir, Vector3 planePoint, Vector3 planeNormal ) {
        float t = Vector3.Dot( rayOrigin - planePoint, planeNormal );
        // The result is negative when the ray points away from the plane, whichever way the normal
        // faces. A ray parallel to the plane makes b zero. Example: origin (0,2,0), normal up and
        // direction down gives 2.
        float b = Vector3.Dot( rayDir, -planeNormal );
        return( t / b );
    }

    // Find the along-ray offset of a closest point on a ray to some point
    public static float PointOffsetAlongRay( Vector3 rayOrigin, Vector3 rayDir, Vector3 point ) {
        // rayDir must be unit length for this to be a distance. The result is negative for points
        // behind the origin and is not clamped.
        return( Vector3.Dot( point - rayOrigin, rayDir ) );
    }

    // Find the closest point on a ray
    public static Vector3 ProjectPointToRay( Vector3 rayOrigin, Vector3 rayDir, Vector3 point ) {
        float dist = PointOffsetAlongRay( rayOrigin, rayDir, point );
        return( dist * rayDir + rayOrigin );
    }

    // Find the distance from a point to a ray
    public static float PointDistToRay( Vector3 rayOrigin, Vector3 rayDir, Vector3 point ) {
        Vector3 proj = ProjectPointToRay( rayOrigin, rayDir, point );
        return( Vector3.Distance( point, proj ) );
    }

    // Find the distance from a point to a line segment
    public static float PointDistToLine( Vector3 lineStart, Vector3 lineEnd, Vector3 point ) {
        // The projection is not clamped to the endpoints, so this measures distance to the
        // infinite line through them.
        Vector3 lineDir = ( lineEnd - lineStart ).normalized;		
        return( PointDistToRay( lineStart, lineDir, point ) );
    }

    // Find the distance from a capsule's core segment to a point (which needs not be on the capsule's hemispherical tip region)
    public static float CapsuleRadiusFromPoint( Vector3 capsuleCoreStart, Vector3 capsuleCoreEnd, Vector3 point ) {
        // find the core axis
        Vector3 capsuleCoreAxis = capsuleCoreEnd - capsuleCoreStart;
        float capsuleCoreMag = capsuleCoreAxis.magnitude;
        // Start and end must differ, since the core length is a divisor here.
        Vector3 capsuleCoreDir = capsuleCoreAxis / capsuleCoreMag;

        // see where along the capsule's core ray that our point projects
        float offsetAlongCapsulCore = Vector3.Dot( point - capsuleCoreStart, capsuleCoreDir );

        // If we project off the tip of the capsule, compute the distance up from that tip,
        // else (on the core segment), compute the distance from the core segment to the point.
        float distFromSegToPoint;
        // Example: a core from (0,0,0) to (0,2,0) and the point (0,3,1) give an offset of 3, past
        // the end, so the result is sqrt(2).
        if ( offsetAlongCapsulCore < 0.0f ) {
            distFromSegToPoint = Vector3.Distance( capsuleCoreStart, point );
        } else if ( offsetAlongCapsulCore > capsuleCoreMag ) {
            distFromSegToPoint = Vector3.Distance( capsuleCoreEnd, point );
        } else {
            Vector3 projToCapsuleCore = ( offsetAlongCapsulCore * capsuleCoreDir + capsuleCoreStart );
            distFromSegToPoint = Vector3.Distance( point, projToCapsuleCore );
        }
        return( distFromSegToPoint );
    }

    // Solve for the distance between 2 lines at the points of closest approach between the two lines.
    // Also find two fractions, one for the first line 0.0 means closest point is at lineStart0, and 1.0 means closest point is at lineEnd0.
    // The second fraction frac1 is similar, but for line1
    public static float LineLineDist( Vector3 lineStart0, Vector3 lineEnd0, Vector3 lineStart1, Vector3 lineEnd1, out float frac0, out float frac1 ) {

        Vector3 u = ( lineEnd0 - lineStart0 );
        Vector3 v = ( lineEnd1 - lineStart1 );
        Vector3 w = ( lineStart0 - lineStart1 );
        float a = Vector3.Dot( u, u ); // always positive
        float b = Vector3.Dot( u, v );
        float c = Vector3.Dot( v, v ); //always positive
        float d = Vector3.Dot( u, w );
        float e = Vector3.Dot( v, w );
        // This is never negative, and it reaches zero when the lines are parallel, where the
        // general solve would divide by zero.
        float dot = a*c - b*b; //always positive

        //compute the sc and tc
        if ( dot < float.Epsilon ) {
            // the lines are parallel, so just solve them for one of the two points.
            // just remember the distance between them
            frac0 = 0f;
            frac1 = b > c ? d / b : e / c;  //use the largest denominator
        } else {
            // These fractions are for the infinite lines and are not clamped to [0,1], so callers
            // check the range themselves.
            frac0 = ( b*e - c*d ) / dot;
            frac1 = ( a*e - b*d ) / dot;
        }

        // S is the vector between the two closest points.
        Vector3 U = ( frac0 * u - frac1 * v );
        Vector3 S = U + w;
        return( S.magnitude );
    }

    // Find the radius at which a ray intersects a capsule.
    // Probably doesn't work if we start inside capsule
    public static float CapsuleRadiusForRay( Vector3 capsuleCoreStart, Vector3 capsuleCoreEnd, Vector3 rayOrigin, Vector3 rayDir,
        out float rayFrac ) {
        float fraction0;
        // Passing rayOrigin+rayDir as the second point makes rayFrac count in units of rayDir.
        float dist = LineLineDist( capsuleCoreStart, capsuleCoreEnd, rayOrigin, rayOrigin+rayDir, out fraction0, out rayFrac );
        // If the closest point on the core line falls off either end, the distance from that
        // endpoint to the ray is used instead. rayFrac keeps the infinite-line value.
        if (fraction0 < 0f) {
            return( Geom.PointDistToRay( rayOrigin, rayDir, capsuleCoreStart ) );		
        }
        if (fraction0 > 1f) {
            return( Geom.PointDistToRay( rayOrigin, rayDir, capsuleCoreEnd ) );		
        }

        return( dist );
    } 

    // Set an array of all 8 oobb corners
    // Assumes at least 8 entries
    public static void GetCorners( Bounds oobb, ref Vector3[] c ) {
        Vector3 min = oobb.min;
        Vector3 max = oobb.max;
        // Index bits select max per axis (4 for x, 2 for y, 1 for z), so c[5] is max x, min y, max
        // z. An array of fewer than 8 entries throws.
        c[ 0 ] = min;
        c[ 7 ] = max;
        c[ 1 ] = new Vector3( min.x, min.y, max.z );
        c[ 2 ] = new Vector3( min.x, max.y, min.z );
        c[ 3 ] = new Vector3( min.x, max.y, max.z );
        c[ 4 ] = new Vector3( max.x, min.y, min.z );
        c[ 5 ] = new Vector3( max.x, min.y, max.z );
        c[ 6 ] = new Vector3( max.x, max.y, min.z );
    }

    // Find an axis-aligned bounding box from an oriented box transformed by an existing transform
    public static Bounds GetAABB( Transform transform, Bounds oobb ) {
        Vector3[] points = new Vector3[ 8 ];
        // oobb is given in the transform's local space.
        GetCorners( oobb, ref points ); 
        for ( int pt = 0; pt < 8; pt++ ) {
            points[ pt ] = transform.TransformPoint( points[ pt ] );
        }

        // find axis-aligned bounding box based on the OOBB corners
        Bounds aabb = new Bounds();
        // Seeding from a real corner rather than the default Bounds keeps the world origin out of
        // the result.
        aabb.min = points[ 0 ];
        aabb.max = points[ 0 ];
        for ( int pt = 1; pt < 8; pt++ ) {
            aabb.min = Vector3.Min( aabb.min, points[ pt ] );
            aabb.max = Vector3.Max( aabb.max, points[ pt ] );
        }
        return( aabb );
    }

    // Find an axis-aligned bounding box around children meshes
    public static Bounds GetTotalBounds( GameObject go ) {
        // Inactive children count too, and each renderer's bounds is already a world-space AABB.
        MeshRenderer[] meshRenderers = go.GetComponentsInChildren<MeshRenderer>( true );
        System.Collections.Generic.List<Bounds> b = new System.Collections.Generic.List<Bounds>();
        foreach ( MeshRenderer child in meshRenderers ) {
            b.Add( child.bounds );
        }

        // This requires at least one MeshRenderer under go, since an empty list has no first
        // entry.
        Bounds totalBound = b[ 0 ];
        for ( int i = 1; i < b.Count; ++i ) {
            totalBound.Encapsulate( b[ i ] );
        }
        return( totalBound );
    }

    // Find the barycentric coords for a ray on a triangle
    public static bool GetTriangleCoordsForRay( Vector3 rayOrigin, Vector3 rayDir, Vector3 v0, Vector3 v1, Vector3 v2,
            out Vector3 barycentric, out float rayFrac ) {

        // find the plane normal
        Vector3 r0 = v1 - v0;
        Vector3 r1 = v2 - v0;
        Vector3 crossR0R1 = Vector3.Cross( r0, r1 );
        Vector3 planeNormal = crossR0R1.normalized;

        // make sure the ray isn't parallel to the triangle, which would
        // have us projecting to not-a-number.
        if ( Mathf.Abs( Vector3.Dot( rayDir, planeNormal ) ) < float.Epsilon ) {
            // A degenerate triangle also lands here, because normalizing a zero cross product
            // yields the zero vector.
            rayFrac = 0.0f;
            barycentric = Vector3.zero;
            return( false );
        }

        // find the position on the triangle's plane
        rayFrac = RayFracToPlane( rayOrigin, rayDir, v0, planeNormal );
        // p lies on the triangle's plane, and it is behind the ray origin when rayFrac is
        // negative.
        Vector3 p = rayOrigin + rayFrac * rayDir;

        return( GetTriangleCoordsForPoint( p, v0, v1, v2, out barycentric ) );
    }

    // Find the barycentric coords for a point on a triangle
    public static bool GetTriangleCoordsForPoint( Vector3 point, Vector3 v0, Vector3 v1, Vector3 v2, out Vector3 barycentric ) { 

        // compute the two triangle axes
        Vector3 u = v1 - v0;
        Vector3 v = v2 - v0;

        // twice the area of the triangle is the length of the normal obtained from the cross product
        Vector3 normal = Vector3.Cross( u, v );
        float areaSquared = Vector3.Dot( normal, normal );

        // find the normal possibly from the back side of the triangle too
        Vector3 tN = normal.normalized;

        // look how much the original triangle normal points in the same direction
        // as our possibly-backfacing triangle normal
        Vector3 r2 = point - v0;
        // Removing the normal component below projects the point onto the plane, so off-plane
        // points still get coordinates.
        float orientation = Vector3.Dot( tN, r2 );

        // find  the point on the triangle's plane that we're interested in
        Vector3 P = point - orientation * tN;

        //find the full area axes
        Vector3 r0 = v1 - v0;
        Vector3 r1 = v2 - v1;
        Vector3 r2_ = v0 - v2;

        // find the vectors from the points to the point in question
        Vector3 fromV0 = P - v0;
        Vector3 fromV1 = P - v1;
        Vector3 fromV2 = P - v2;

        // compute the cross product of the total area axes with the triangle areas
        Vector3 crossR0fV0 = Vector3.Cross( r0, fromV0 );
        // Each coordinate is the signed area of the sub-triangle opposite one vertex over the full
        // area, so x weights v0, y weights v1 and z weights v2, and they sum to 1 on the plane.
        // Example: v0 (0,0,0), v1 (1,0,0), v2 (0,1,0) and P (0.25,0.25,0) give (0.5,0.25,0.25).
        Vector3 crossR1fV1 = Vector3.Cross( r1, fromV1 );
        Vector3 crossR2fV2 = Vector3.Cross( r2_, fromV2 );

        // compute the barycentric coords, but they're non-normalized
        barycentric.x = Vector3.Dot( normal, crossR1fV1 );
        barycentric.y = Vector3.Dot( normal, crossR2fV2 );
        barycentric.z = Vector3.Dot( normal, crossR0fV0 );

        // Normalize the barycentric coords
        barycentric = barycentric / areaSquared;

        // barycentric coords should be positive if O is inside the triangle
        if ( barycentric.y < 0.0f ) {
            return( false );
        } 
        // A point exactly on an edge gives a zero coordinate and still counts as inside.
        if ( barycentric.x < 0.0f ) {
            return( false );
        }
        if ( ( barycentric.z < 0.0f ) ) {
            return( false );
        }

        return( true );
    }

    // Lerp an arbitrary variable type using barycentric coordinates.
    // For convenience, we just overload a couple of the variable type names
    public static Vector3 lerpBC( Vector3 bc, Vector3 v0, Vector3 v1, Vector3 v2 ) {
        // The weights match GetTriangleCoordsForPoint: bc.x for v0, bc.y for v1 and bc.z for v2.
        return( v0 * bc.x + v1 * bc.y + v2 * bc.z );
    }
    public static Vector2 lerpBC( Vector3 bc, Vector2 v0, Vector2 v1, Vector2 v2 ) {
        return( v0 * bc.x + v1 * bc.y + v2 * bc.z );
    }
    public static Color lerpBC( Vector3 bc, Color v0, Color v1, Color v2 ) {
        return( v0 * bc.x + v1 * bc.y + v2 * bc.z );
    }
}
