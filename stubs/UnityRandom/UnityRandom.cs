// Stand-in for the UnityRandom library: uniform random points in the unit disk and on a band of the unit sphere, drawn with UnityEngine.Random.
using UnityEngine;

public class UnityRandom
{
    public Vector2 PointInADisk()
    {
        float radius = Mathf.Sqrt(Random.Range(0f, 1f));
        float angle = Random.Range(0f, 2f * Mathf.PI);
        return new Vector2(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle));
    }

    // A point on the unit sphere whose angle from +z lies between the two angles (degrees), uniform over that band.
    public Vector3 PointOnRing(float innerAngle, float outerAngle)
    {
        float z = Random.Range(Mathf.Cos(outerAngle * Mathf.Deg2Rad), Mathf.Cos(innerAngle * Mathf.Deg2Rad));
        float ringRadius = Mathf.Sqrt(1f - z * z);
        float angle = Random.Range(0f, 2f * Mathf.PI);
        return new Vector3(ringRadius * Mathf.Cos(angle), ringRadius * Mathf.Sin(angle), z);
    }
}
