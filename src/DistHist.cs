/*
 * Collects weighted distance samples into fixed-width buckets, smooths them, picks one distance
 * and draws the result as debug lines in front of a camera. Call Clear before AddDistance, because
 * Clear allocates the buckets. ChooseFirstMostProminentDist stores the maximum and average that
 * DrawHistogram scales by, so run it after filling or smoothing and before drawing.
 */
using UnityEngine;

public class DistHist {

    void Start() {
        Clear();
    }

    float[] m_histogram = null;
    public float BucketWidth = 0.25f;

    public float DistMin = 0.1f;
    public float DistMax = 4.0f;

    public float ViewportY0 = 0.1f;
    public float ViewportY1 = 0.5f;

    public float ViewportX0 = 0.1f;
    public float ViewportX1 = 0.9f;

    /// <summary>
    /// Draws a vertical bar at width fraction hfx, rising from ViewportY0 to height fraction hfy,
    /// set just past the near clip plane.
    /// </summary>
    void DrawBucket( float hfx, float hfy, Color color, Camera cam ) {
        float y0 = Mathf.Lerp( ViewportY0, ViewportY1, hfy);
        float x = Mathf.Lerp(ViewportX0, ViewportX1, hfx);

        Vector3 b = new Vector3(x, ViewportY0, cam.nearClipPlane * 1.05f + 0.1f);
        Vector3 a = new Vector3(x, y0, cam.nearClipPlane * 1.05f + 0.1f);

        Vector3 posA = cam.ViewportToWorldPoint(a);
        Vector3 posB = cam.ViewportToWorldPoint(b);

        DebugRender.DrawLine(posA, posB, color, 4f, 0f);
    }

    void DrawThreshold(float hfy, Color color, Camera cam) {
        float y0 = Mathf.Lerp(ViewportY0, ViewportY1, hfy);

        Vector3 a = new Vector3(ViewportX0, y0, cam.nearClipPlane * 1.05f + 0.1f);
        Vector3 b = new Vector3(ViewportX1, y0, cam.nearClipPlane * 1.05f + 0.1f);

        Vector3 posA = cam.ViewportToWorldPoint(a);
        Vector3 posB = cam.ViewportToWorldPoint(b);

        DebugRender.DrawLine(posA, posB, color, 4f, 0f);
    }

    float m_maxBucketValue = 0f;
    float m_avgBucketValue = 0f;

    public void DrawHistogram(Camera cam) {
        // A zero maximum means every bucket is empty or no maximum has been computed yet, and
        // returning here avoids dividing by zero.
        if (m_histogram == null || m_histogram.Length == 0 || m_maxBucketValue == 0f) {
            return;
        }

        for (int i = 0; i < m_histogram.Length; i++) {
            float bucketValue = m_histogram[i];
            // The bucket index becomes a distance, i*BucketWidth, and then a fraction of
            // DistMin..DistMax. Bar heights are relative to the tallest bucket.
            float bx = ( (i * BucketWidth) - DistMin ) / (DistMax - DistMin);
            float by = bucketValue / m_maxBucketValue;
            DrawBucket( bx, by, Color.magenta, cam );
        }

        DrawThreshold( m_avgBucketValue / m_maxBucketValue, Color.cyan, cam );
    }

    public void DrawDistOverHistogram(float dist, Camera cam) {
        float x = (dist - DistMin) / (DistMax - DistMin);
        float y = 1f;
        
        DrawBucket(x, y, Color.yellow, cam);
    }

    public void Clear() {
        // With the defaults, (4.0-0.1)/0.25 = 15.6 rounds up to 16 buckets.
        int buckets = Mathf.CeilToInt((DistMax - DistMin) / BucketWidth);
        m_histogram = new float[buckets];
    }
    public void AddDistance(float dist, float weight=1.0f) {

        // Buckets start at zero, not at DistMin, so 1.3 lands in bucket floor(5.2)=5. Values below
        // 0, or at or above 16*0.25=4.0, are logged and dropped.
        int bucket = Mathf.FloorToInt( dist / BucketWidth );
        if (bucket < 0 || bucket >= m_histogram.Length) {
            Debug.Log("[DistHist] dist=" + dist);
            return;
        }

        m_histogram[bucket] += weight;
    }


    public void Smooth(float distSpan = 0.1f) {
        // distance span this distance, the fold that distance into buckets
        int span = Mathf.RoundToInt(distSpan / BucketWidth);

        Smooth(span);
    }

    public void Smooth(int bucketSpan = 10) {
        // Writing to a new array keeps every average reading unsmoothed neighbours.
        float[] copy = new float[m_histogram.Length];
        int hs = bucketSpan;

        for (int i = 0; i < m_histogram.Length; i++) {
            float sum = 0f;
            float weightSum = 0f;

            // calc avg
            for (int j = -hs; j <= hs; j++) {
                int k = i + j;
                // Clamping repeats the end buckets for offsets that fall outside the array.
                k = Mathf.Clamp(k, 0, m_histogram.Length - 1);


                // 1 ----- * ---- , 0: center, -1 and 1 are edges of box. We wish for:
                // s( 0)  = 1
                // s(-1)  = (true!) 0
                // s( 1)  = (true!) 0

                float x = (hs > 0) ? (float)j / hs : 0f; // x is [-1,1]

                float s;
                s = 1f - Mathf.Abs(x);

                // These steps reduce to a weight of 1 - x*x. For span 2, offsets -2..2 get 0,
                // 0.75, 1, 0.75, 0.
                float a = 1 - s;
                a = 1 - Mathf.Pow(a, 2f); // a is inverted [1,0.0]
                s =  a;

                weightSum += m_histogram[k] * s;

                sum += s;
            }

            // Here sum totals the weights and weightSum the weighted bucket values, so val is
            // their weighted average.
            if (sum > 0f) {
                float val = weightSum / sum;
                copy[i] = val;
            }
            else {
                copy[i] = 0;
            }
        }


        m_histogram = copy;
    }

    public float ChooseFirstMostProminentDist() {

        m_maxBucketValue = 0f;
        m_avgBucketValue = 0f;

        // calc avg, max
        if (m_histogram == null || m_histogram.Length == 0) {
            return Mathf.Infinity;
        }

        for (int i = 0; i < m_histogram.Length; i++) {
            float bucketValue = m_histogram[i];

            if (bucketValue > m_maxBucketValue) {
                m_maxBucketValue = bucketValue;
            }

            m_avgBucketValue += bucketValue;
        }

        m_avgBucketValue /= m_histogram.Length;

        if (m_maxBucketValue == 0f) {
            return Mathf.Infinity;
        }

        int bucket = 0;
        for (int i = 0; i < m_histogram.Length; i++) {
            float bucketValue = m_histogram[i];

            float prevValue = (i > 0) ? m_histogram[i - 1] : bucketValue;
            float nextValue = (i < m_histogram.Length - 1) ? m_histogram[i + 1] : bucketValue;

            // Only local peaks pass: a bucket no lower than either neighbour. End buckets are
            // compared with themselves.
            if (bucketValue < prevValue || bucketValue < nextValue) {
                continue;
            }

            float maxThreshold = 0.5f;

            // The first peak above half the maximum or 1.5 times the average wins. For example,
            // [0,3,1,4] gives a maximum of 4 and an average of 2, so bucket 1 is chosen (3 > 2)
            // and the result is 0.25.
            if (bucketValue > m_maxBucketValue * maxThreshold || bucketValue > m_avgBucketValue * 1.5f) {
                bucket = i;
                break;
            }
        }

        // The result is the lower edge of the chosen bucket.
        return bucket * BucketWidth;
    }

}
