/*
 * Each frame rotates the object about its local axes by _ISS_RotationDirection scaled by
 * _ISS_Speed, in degrees per second.
 */
using UnityEngine;

public class ISSActions : MonoBehaviour
{
    [Header("ISS Stuff")]
    [SerializeField] private float _ISS_Speed;
    [SerializeField] private Vector3 _ISS_RotationDirection;

    void Start()
    {
        
    }

    void Update()
    {
        StationOrbit();
    }

    private void StationOrbit()
    {
        transform.Rotate(_ISS_Speed * _ISS_RotationDirection * Time.deltaTime);
    }
}
