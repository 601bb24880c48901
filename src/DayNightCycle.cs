/*
 * Spins this object about its own Y axis at _sunSpeed degrees per second, scaled by frame time.
 */
using UnityEngine;

public class DayNightCycle : MonoBehaviour
{

    [Range(0, 100)]
    [SerializeField] private float _sunSpeed;
    

    void Update()
    {
        transform.Rotate(0f, _sunSpeed * Time.deltaTime, 0f, Space.Self);
    }
}
