/*
 * Switches a radar marker among three child objects to show whether its rock is the gunner's
 * current target, merely visible, or neither.
 */
using System.Linq;
using UnityEngine;

public class RadarPointer : MonoBehaviour
{
[SerializeField] private GameObject _myself;
[SerializeField] private GameObject _target;
[SerializeField] private GameObject _visible;
[SerializeField] private GameObject _theRest;

void Start()
    {
        // The marker starts in the neither state until the first Update.
        _target.SetActive(false);
        _visible.SetActive(false);
        _theRest.SetActive(true);
    }

    void Update()
    {
        // Finds this marker among the indicator map's values. Dictionary lists Keys and Values in
        // matching order, so the same index in Keys gives the rock this marker follows. A marker
        // that is not in the map gets -1 and is left unchanged.
        int element = ShipGameManager.instance._indicatorManager.rocksToWatch.Values.ToList().IndexOf(this.gameObject);
        if (element < 0 || ShipGameManager.instance._indicatorManager.rocksToWatch.Count < element)
        {
            return;
        }

        // A rock that is both visible and the current target fails this test and falls through to
        // the next branch, so the target state wins.
        if ((ShipGameManager.instance._gunnerAI.visibleTargets.IndexOf(ShipGameManager.instance._indicatorManager.rocksToWatch.Keys.ElementAt(element))>=0) && (ShipGameManager.instance._indicatorManager.rocksToWatch.Keys.ElementAt(element) != ShipGameManager.instance._gunnerAI.currentTarget))
        {
            _target.SetActive(false);
            _visible.SetActive(true);
            _theRest.SetActive(false);
        }
        else if (ShipGameManager.instance._indicatorManager.rocksToWatch.Keys.ElementAt(element) == ShipGameManager.instance._gunnerAI.currentTarget)
        {
            _target.SetActive(true);
            _visible.SetActive(false);
            _theRest.SetActive(false);
        }
        else
        {
            _target.SetActive(false);
            _visible.SetActive(false);
            _theRest.SetActive(true);

        }
    }
}
