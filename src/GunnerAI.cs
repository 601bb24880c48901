/*
 * Drives an automatic turret whose parent transform is the ship. Each unpaused frame it measures
 * the distance from the spawner's spawn point to set the crash or escape flag, refreshes which
 * spawner rocks are near the ship and inside its vision cone, picks the one closest to the ship's
 * forward axis, turns toward it and sizes the beam from a raycast. When a target exists and no
 * firing sequence is stored, it starts a coroutine that charges, fires, recoils, returns and
 * reloads, then clears the stored handle. MenuManager reads the flags, target and handle, and
 * calls ResetShip and ResetCannon when a round starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GunnerAI : MonoBehaviour
{
    /// <summary>
    /// When set, Start initialises PlatformController and FaceTarget writes the turret's pose to it
    /// every frame.
    /// </summary>
    [SerializeField] private bool _PlatformPluggedIn;

    /// <summary>
    /// Assigned from the parent transform in Start; all range and cone checks measure from this
    /// transform, not from the turret.
    /// </summary>
    public Transform _ship;
    [SerializeField] private ParticleSystem _charging;
    [SerializeField] private GameObject _LazarBeam;
    /// <summary>
    /// Covers recoil, return and reload together; the recoil and return phases each take (_coolDown
    /// minus the third clip's length) / 2 seconds.
    /// </summary>
    [SerializeField] private float _coolDown;
    [SerializeField] private int _proximityRange;
    [SerializeField] private int _visionAngle;
    [SerializeField] private float _distanceBetween;

    /// <summary>
    /// Set only in AntiEscape; MenuManager.GameEndings reads and clears these, while _isFiring is
    /// cleared only by MenuManager.OpenWinMenu.
    /// </summary>
    public bool _crashed = false;
    public bool _tooFar;
    public bool _isFiring;


    [Header("--Targeting Info--")]

    [SerializeField] private GameObject _currentTarget;
    [SerializeField] private List<GameObject> _nearProximityRocks;
    [SerializeField] private List<GameObject> _visibleTargets;
    /// <summary>
    /// Updated in FaceTarget; FiringSequence proceeds only when this is at most 5 degrees.
    /// </summary>
    private float _angleToTarget;
    /// <summary>
    /// Update starts a firing sequence only while this is null, and MenuManager waits for it to
    /// become null before showing the win menu.
    /// </summary>
    private Coroutine _fireCoroutine;

    [Header("--Sound Controls--")]
    [SerializeField] private AudioSource _gunnerAudioSource;
    [SerializeField] [Range(0f, 1f)] private float _firingOrderVolume;
    [SerializeField] private AudioClip[] _firingOrderClips;


    public int proximityRange
    {
        get { return _proximityRange; }
    }
    public float distanceBetween
    {
        get { return _distanceBetween; }
    }

    public GameObject currentTarget
    {
        get { return _currentTarget; }
        set { _currentTarget = value; }
    }
    public List<GameObject> nearProximityRocks
    {
        get { return _nearProximityRocks; }
    }
    public List<GameObject> visibleTargets
    {
        get { return _visibleTargets; }
    }
    public Coroutine fireCoroutine
    {
        get { return _fireCoroutine; }
        set { _fireCoroutine = value; }
    }

    void Start()
    {
        _ship = this.transform.parent;
        _nearProximityRocks = new List<GameObject>();
        _visibleTargets = new List<GameObject>();

        _LazarBeam.SetActive(false);

        if (_PlatformPluggedIn)
        {
            PlatformController.singleton.Init("COM7", 115200);
        }
    }

    void Update()
    {
        // Paused frames skip all targeting and firing, while ShipGameManager holds the time scale
        // at zero.
        if (ShipGameManager.instance._isPaused)
            return;

        _distanceBetween = Vector3.Distance(ShipGameManager.instance._spawner._spawnPoint.transform.position, transform.position);
        // Order matters: the rock lists must be refreshed before a target is chosen, and
        // FaceTarget must update _angleToTarget before FiringSequence reads it.
        AntiEscape();
        FindNearByRocks();
        SetActiveTarget();
        FaceTarget();

        // StartCoroutine runs the body up to its single yield at once, so the beam length is set
        // during this frame.
        StartCoroutine(LazarLength());

        if (_currentTarget != null && _fireCoroutine == null)
            _fireCoroutine = StartCoroutine(FiringSequence());
    }

    private void AntiEscape()
    {
        // With _leftOrbit 3200 and _earthSurface 1040, a distance of 3200 or more marks escape and
        // 1040 or less marks a crash.
        if (_distanceBetween >= ShipGameManager.instance._leftOrbit)
        {
            _tooFar = true;
        }
        else if (_distanceBetween <= ShipGameManager.instance._earthSurface)
            _crashed = true;
    }


    private IEnumerator LazarLength()
    {
        RaycastHit hit;
        Ray ray = new Ray(transform.position, transform.forward);

        // The return value is ignored; on a miss hit.collider stays null and the else branch gives
        // a fixed 15000-unit beam.
        Physics.Raycast(ray, out hit);

        if (hit.collider != null && hit.collider.tag == "Earth")
        {
            // Subtracting the current Y scale and then adding the distance sets the local Y scale
            // to exactly hit.distance, and the beam's local Z position is moved to the same
            // distance.
            _LazarBeam.transform.localScale -= new Vector3(0f, _LazarBeam.transform.localScale.y, 0f);
            _LazarBeam.transform.localScale += new Vector3(0f, hit.distance, 0f);
            _LazarBeam.transform.localPosition = new Vector3(_LazarBeam.transform.localPosition.x, _LazarBeam.transform.localPosition.y, hit.distance);
        }
        else
        {
            _LazarBeam.transform.localScale -= new Vector3(0f, _LazarBeam.transform.localScale.y, 0f);
            _LazarBeam.transform.localScale += new Vector3(0f, 15000f, 0f);
            _LazarBeam.transform.localPosition = new Vector3(_LazarBeam.transform.localPosition.x, _LazarBeam.transform.localPosition.y, 15000f+1);
        }
        yield return null;
    }



    private IEnumerator FiringSequence()
    {
        // With no target or an aim error above 5 degrees the routine ends at once without changing
        // _fireCoroutine.
        if (_currentTarget != null && _angleToTarget <= 5f)
        {
            yield return new WaitForSeconds(0.25f);

            _charging.Play();

            //UpdateChargeSFX
            _gunnerAudioSource.PlayOneShot(_firingOrderClips[0], _firingOrderVolume);
            // Firing begins halfway through the charging particle system's duration, so a 2-second
            // effect gives a 1-second wait.
            yield return new WaitForSeconds(_charging.main.duration / 2);
            // Stays true after the sequence ends; the win check in MenuManager requires it.
            _isFiring = true;

            // Stopping first cuts off the charging clip before firing clip 1 starts.
            _gunnerAudioSource.Stop();
            _gunnerAudioSource.PlayOneShot(_firingOrderClips[1], _firingOrderVolume);

            _LazarBeam.SetActive(true);


            Vector3 turretStart = transform.localPosition;
            Vector3 turretEnd = transform.localPosition + new Vector3(0, 0, -5);
            float startTime = 0;
            // With _coolDown 4 and a 1-second reload clip each phase lasts 1.5 seconds; if the
            // result is zero or negative both loops are skipped.
            float endTime = (_coolDown - _firingOrderClips[2].length)/2 ;	// In seconds
            while (startTime < endTime)
            {
                startTime += Time.deltaTime;
                float currentTime = startTime / endTime;
                // Hides the beam once recoil has run one second; a phase shorter than that keeps
                // the beam on until the lines after the loop.
                if (startTime >= 1)
                {
                    _LazarBeam.SetActive(false);
                    _gunnerAudioSource.Stop();
                }

                // Moves the turret back 5 local Z units in proportion to elapsed time; Lerp clamps
                // the slight overshoot on the last frame.
                transform.localPosition = Vector3.Lerp(turretStart, turretEnd, currentTime);
                yield return null;
            }

            _LazarBeam.SetActive(false);
            _gunnerAudioSource.Stop();

            startTime = 0f;
            turretStart = transform.localPosition;
            // Return starts from wherever recoil ended and moves forward the same 5 units,
            // bringing the turret back to where it began.
            turretEnd = transform.localPosition + new Vector3(0, 0, 5);
            while (startTime < endTime)
            {
                startTime += Time.deltaTime;
                float currentTime = startTime / endTime;

                transform.localPosition = Vector3.Lerp(turretStart, turretEnd, currentTime);
                yield return null;
            }

            _gunnerAudioSource.PlayOneShot(_firingOrderClips[2], _firingOrderVolume);
            // Recoil, return and this wait add up to 2 * endTime plus the clip length, which
            // equals _coolDown.
            yield return new WaitForSeconds(_firingOrderClips[2].length);

            _fireCoroutine = null;

        }
    }

    public void SetActiveTarget()
    {
        // A new target is picked only when none is held; a held target is kept even if another
        // rock comes closer to the ship's forward.
        if (_currentTarget == null && _visibleTargets.Count > 0)
        {
            List<float> _angleFromShipToRock = new List<float>();
            for (int i = 0; i < _visibleTargets.Count; i++)
            {
                //angle between LazarBeamDirection vs Angle between Shipforward direction and Shipto Rock
                Vector3 _shipLazarVector = _ship.forward; //Direction ship is facing

                // Angles are measured from the ship's position and forward, not the turret's.
                Vector3 _shipToRockVector = _visibleTargets[i].transform.position - _ship.position;
                _angleFromShipToRock.Add(Vector3.Angle(_shipLazarVector, _shipToRockVector));
            }

            //Sort the list of LazarForward to where it now knows which index is the closest to its forward
            List<float> _sortedAngles = new List<float>();
            _sortedAngles.AddRange(_angleFromShipToRock);
            _sortedAngles.Sort();

            //Easier way to search for the target that is closet to its forward, this will be done before it shoots.
            int _closestIndex = _angleFromShipToRock.IndexOf(_sortedAngles[0]);
            _currentTarget = _visibleTargets[_closestIndex];
            return;
        }
        else if (_currentTarget != null && !_visibleTargets.Contains(_currentTarget))
        {
            // A target that has left the visible list is dropped, so a new one can be picked on
            // the next frame.
            _currentTarget = null;
        }

    }

    private void FaceTarget()
    {
        // The turret aims only while its forward is within this many degrees of the ship's
        // forward; at exactly 15 neither branch below runs.
        int _visibleAngle = 15;

        // Defaults to the current forward, so with no target the LookRotation below only re-levels
        // the turret against the ship's up.
        Vector3 _targetsDirection = this.transform.forward;
        float _angleDifferenceFromShip = Vector3.Angle(_ship.forward, this.transform.forward);

        if (_PlatformPluggedIn)
        {
            PlatformController.singleton.Yaw = this.transform.localEulerAngles.y;
            PlatformController.singleton.Pitch = this.transform.localEulerAngles.x;
            // Surge and sway are local offsets times 4; heave subtracts 3 first, so a local Y of
            // 3.5 sends 2.
            PlatformController.singleton.Surge = this.transform.localPosition.z * 4;
            PlatformController.singleton.Sway = this.transform.localPosition.x * 4;
            PlatformController.singleton.Heave = (this.transform.localPosition.y - 3) * 4;
        }
            
        if (_currentTarget != null)
        {
            _targetsDirection = _currentTarget.transform.position - this.transform.position;
            _angleToTarget = Vector3.Angle(this.transform.forward, _targetsDirection);
        }
        else
            transform.localRotation = Quaternion.Slerp(this.transform.localRotation, Quaternion.Euler(0, 0, 0), Time.deltaTime);
        if (_angleDifferenceFromShip < _visibleAngle)
        {
            // Slerp by Time.deltaTime covers a fraction of the remaining angle each frame, so the
            // turn slows as it converges.
            this.transform.rotation = Quaternion.Slerp(this.transform.rotation, Quaternion.LookRotation(_targetsDirection, _ship.transform.up), Time.deltaTime);
            return;
        }
        else if (_angleDifferenceFromShip > _visibleAngle)
        {
            // Past the cone the turret drifts back to neutral, which brings it inside again and
            // re-enables aiming.
            this.transform.localRotation = Quaternion.Slerp(this.transform.localRotation, Quaternion.Euler(0, 0, 0), Time.deltaTime);
        }

    }

    public void RemoveAsteroidFromList(GameObject asteroid)
    {
        // Rocks absent from a list are ignored, and neither the current target nor the indicator
        // is changed here.
        int visibleIndex = _visibleTargets.IndexOf(asteroid), nearIndex = _nearProximityRocks.IndexOf(asteroid);

        if (visibleIndex >= 0)
        {
            _visibleTargets.RemoveAt(visibleIndex);
        }
        if (nearIndex >= 0)
        {
            _nearProximityRocks.RemoveAt(nearIndex);
        }
    }

    private void FindNearByRocks()
    {
        //Code to populate the _nearProximityRocks list with rocks in spawner list
        for (int i = 0; i < ShipGameManager.instance._spawner.existingRocks.Count; i++)
        {
            int _RockAlreadyExists = 0;
            // A rock exactly at _proximityRange is neither added here nor removed below.
            if (Vector3.Distance(ShipGameManager.instance._spawner.existingRocks[i].transform.position, _ship.position) < _proximityRange)
            {
                // Stays -1 for a rock first seen this frame, so such a rock can enter
                // _visibleTargets only on a later frame.
                _RockAlreadyExists = _nearProximityRocks.IndexOf(ShipGameManager.instance._spawner.existingRocks[i]);
                if (_RockAlreadyExists == -1)
                {
                    _nearProximityRocks.Add(ShipGameManager.instance._spawner.existingRocks[i]);
                    ShipGameManager.instance._indicatorManager.rocksToWatch.TryAdd(ShipGameManager.instance._spawner.existingRocks[i], ShipGameManager.instance._indicatorManager.GenerateIndicator());
                }

                //Adds it to the list of active targets if the target is in range and the angle is inside the ship
                Vector3 _vectorFromShipToRock = ShipGameManager.instance._spawner.existingRocks[i].transform.position - _ship.position;
                float _angleFromShipToRock = Vector3.Angle(_ship.forward, _vectorFromShipToRock);

                if (_RockAlreadyExists > -1 && _angleFromShipToRock <= _visionAngle)
                {
                    // The near-list entry at this index is the same rock as existingRocks[i]; the
                    // check keeps duplicates out of the visible list.
                    if (_visibleTargets.IndexOf(_nearProximityRocks[_RockAlreadyExists]) == -1)
                    {
                        _visibleTargets.Add(ShipGameManager.instance._spawner.existingRocks[i]);
                    }
                }

            }
        }

        //Riddance list of all dandling rocks inside list
        for (int i = 0; i < _nearProximityRocks.Count; i++)
        {
            int _removeIndexFromVisible = 0;
            // Out-of-range rocks leave both lists and lose their indicator; i is decremented
            // because RemoveAt shifts the next item into the current index.
            if (Vector3.Distance(_nearProximityRocks[i].transform.position, _ship.position) > _proximityRange)
            {
                _removeIndexFromVisible = _visibleTargets.IndexOf(_nearProximityRocks[i]);
                if (_removeIndexFromVisible >= 0)
                {
                    _visibleTargets.RemoveAt(_removeIndexFromVisible);
                }
                ShipGameManager.instance._indicatorManager.RemoveIndicator(_nearProximityRocks[i]);
                _nearProximityRocks.RemoveAt(i);
                i--;

            }
        }

        //Remove from the selectable targets if the angle from the ship is too far off
        for (int i = 0; i < _visibleTargets.Count; i++)
        {
            Vector3 _vectorFromShipToRock = _visibleTargets[i].transform.position - _ship.position;
            float _angleFromShipToRock = Vector3.Angle(_ship.forward, _vectorFromShipToRock);

            // Rocks that drift outside _visionAngle stop being selectable, and SetActiveTarget
            // then drops them as the target.
            if (_angleFromShipToRock > _visionAngle)
            {
                _visibleTargets.RemoveAt(i);
                i--;
            }
        }
    }

    //These methods are used when stopping or starting the game.
    public void ResetCannon()
    {
        // Also stops the LazarLength coroutines and any pending firing sequence, which is why
        // _fireCoroutine is cleared by hand; _isFiring is left as it was.
        StopAllCoroutines();
        _LazarBeam.SetActive(false);
        _charging.Clear();
        _fireCoroutine = null;
        _currentTarget = null;
        transform.rotation = _ship.rotation;
    }
    public void ResetShip()
    {
        if (!ShipGameManager.instance._spawner._singleOnly)
        {
            // Places the ship in a random direction from the world origin at a distance between
            // the spawner's min and max ranges; in single-only mode it stays put.
            _ship.position = Random.onUnitSphere * Random.Range(ShipGameManager.instance._spawner.minSpawnRange, ShipGameManager.instance._spawner.maxSpawnRange);
        }

    }
}
