/*
 * Keeps a map from each watched rock to an indicator object that is a child of this transform.
 * Every unpaused frame it turns the indicators toward their rocks and turns an Earth indicator
 * toward the asteroid spawner. With _betterVersion set, each rock indicator is also slid along its
 * own forward axis by an amount scaled from its rock's distance, and GenerateIndicator builds
 * indicators from the matching prefab. RemoveIndicator drops a rock's entry and destroys its
 * indicator.
 */
using System.Collections.Generic;
using UnityEngine;

public class IndicatorManager : MonoBehaviour
{
    [SerializeField] private GameObject _earthID;
    [SerializeField] private GameObject _rockID;
    [SerializeField] private GameObject _rockIDReMapped;
    [SerializeField] private Dictionary<GameObject, GameObject> _rocksToWatch = new Dictionary<GameObject, GameObject>();
    [SerializeField] private bool _betterVersion;

    public Dictionary<GameObject, GameObject> rocksToWatch
    {
        get { return _rocksToWatch; }
        set { _rocksToWatch = value; }
    }

    void Update()
    {
        if (ShipGameManager.instance._isPaused)
        {
            return;
        }

        if (!_betterVersion)
        {
            PointAtTargets();
        }
        else
        {
            PointAtAndShowRangeOfTargets();
        }
    }

    void PointAtTargets()
    {
        _earthID.transform.LookAt(ShipGameManager.instance._spawner.gameObject.transform.position);

        // While the gunner has no near rocks the Earth indicator still turns, but the rock
        // indicators are left as they were.
        if (ShipGameManager.instance._gunnerAI.nearProximityRocks.Count == 0)
        {
            return;
        }
        foreach (KeyValuePair<GameObject, GameObject> rockIndicatorPair in _rocksToWatch)
        {

            rockIndicatorPair.Value.transform.LookAt(rockIndicatorPair.Key.transform.position);

        }
    }
    void PointAtAndShowRangeOfTargets()
    {
        _earthID.transform.LookAt(ShipGameManager.instance._spawner.gameObject.transform.position);

        if (ShipGameManager.instance._gunnerAI.nearProximityRocks.Count == 0)
        {
            return;
        }
        foreach (KeyValuePair<GameObject, GameObject> rockIndicatorPair in _rocksToWatch)
        {
            float distance = (rockIndicatorPair.Key.transform.position - transform.position).magnitude;

            // Maps distance 5 to 0.01 and proximityRange to 0.5 linearly, without clamping; with a
            // range of 105, a rock 55 away gives (50 / 100) * 0.49 + 0.01 = 0.255.
            float newDistance = ReMapF(distance, 5, ShipGameManager.instance._gunnerAI.proximityRange, 0.01f, 0.5f);

            rockIndicatorPair.Value.transform.LookAt(rockIndicatorPair.Key.transform.position);

            // LookAt has just set the rotation, so localRotation * forward points at the rock in
            // the parent's space and the indicator sits newDistance out along that line.
            rockIndicatorPair.Value.transform.localPosition = rockIndicatorPair.Value.transform.localRotation * Vector3.forward * newDistance;
        }
    }

    public GameObject GenerateIndicator()
    {
        if (!_betterVersion)
        {
            return Instantiate(_rockID, transform);
        }
        else
        {
            return Instantiate(_rockIDReMapped, transform);
        }

    }

    public void RemoveIndicator(GameObject toKill)
    {
        // A rock with no entry is ignored, so a second call for the same rock does nothing.
        if (_rocksToWatch.TryGetValue(toKill, out GameObject indicator))
        {
            _rocksToWatch.Remove(toKill);
            Destroy(indicator);
        }
    }
    //Remap Function to another range
    private float ReMapF(float num, float fromLow, float fromHigh, float toLow, float toHigh)
    {
        // This is a linear mapping where fromLow lands on toLow and fromHigh on toHigh; equal
        // fromLow and fromHigh give a float division by zero, which returns infinity or NaN rather
        // than throwing.
        return (num - fromLow) / (fromHigh - fromLow) * (toHigh - toLow) + toLow;
    }
}
