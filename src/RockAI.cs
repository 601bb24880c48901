/*
 * Moves an asteroid around the spawner's planet under Newtonian gravity, spins it, and shows
 * targeting markers based on the gunner's current and visible targets. Start launches it at
 * circular-orbit speed in a random in-plane direction. FixedUpdate pulls it toward the spawner
 * each physics step, and Update removes it once it leaves the band between the earth surface and
 * the orbit limit. A laser trigger marks it killed, and PlayBoom then plays a sound and explosion
 * before KillTheRock unregisters it from the spawner, gunner and indicator manager and destroys
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class RockAI : MonoBehaviour
{
    [SerializeField] private Transform _rock;
    [SerializeField] private Rigidbody _rockBody;
    [SerializeField] private GameObject _rockTargeter;
    [SerializeField] private GameObject _rockSecondary;

    [SerializeField] private GameObject _rockSplosion;

    [Header("--Audios--")]
    [SerializeField] AudioSource _rockAudioSource;
    [Range(0f,1f)]
    [SerializeField] float _explosionVolume;

    [Header("--Spin Data--")]
    [SerializeField] private int _xRot;

    [SerializeField] private int _yRot;
    [SerializeField] private int _zRot;

    [SerializeField] private float _movementSpeed;
    /// <summary>
    /// Once set, RockMovement no longer moves the rock and IndicatorOn stops switching markers;
    /// nothing here clears it again.
    /// </summary>
    private bool _wasKilled = false;
    public bool wasKilled {
        set {_wasKilled = value;}
        get {return _wasKilled;}
    }
    
    [SerializeField]
    private float _distanceBetween;

    private void Start()
    {
        _rockSplosion.SetActive(false);
        // Spin rates in degrees per second, each drawn from 0 to 359.
        _xRot = Random.Range(0, 360);
        _yRot = Random.Range(0, 360);
        _zRot = Random.Range(0, 360);
        _rockTargeter.SetActive(false);
        // The distance to the spawner sets the starting speed and is what the first AntiEscape
        // check tests.
        _distanceBetween = (ShipGameManager.instance._spawner.gameObject.transform.position - transform.position).magnitude;
        transform.LookAt(ShipGameManager.instance._spawner.gameObject.transform);
        if (!ShipGameManager.instance.stopAllAsteroids)
        {
            // Zeroing z keeps the launch in the XY plane; sqrt(G*M/r) is the circular-orbit speed,
            // e.g. G times massBig of 100 at distance 25 gives 2, scaled by the direction's
            // length.
            Vector3 direction = Random.onUnitSphere;
            direction.z = 0f;
            _rockBody.velocity = direction * Mathf.Sqrt(ShipGameManager.instance._spawner.gravityConstant * ShipGameManager.instance._spawner.massBig / _distanceBetween);
        }
    }

    private void Update()
    {
        AntiEscape();
        _movementSpeed = _rockBody.velocity.magnitude;
        IndicatorOn();
        IndicatorOff();
    }

    private void FixedUpdate()
    {
        if (ShipGameManager.instance._isPaused) { return;}
        RockMovement();
    }

    private void RockMovement()
    {
        if (!wasKilled)
        {
            // Time.deltaTime inside FixedUpdate is the fixed step, so the spin rates stay per
            // second.
            _rock.Rotate(_xRot*Time.deltaTime, _yRot*Time.deltaTime, _zRot*Time.deltaTime);
            Vector3 fallingOrbitalSpeed = _rockBody.velocity;


            if (!ShipGameManager.instance.stopAllAsteroids)
            {
                RockGravity();
                // The velocity read before RockGravity is written back after it; AddForce only
                // queues a force for the physics step, so gravity still bends the path.
                _rockBody.velocity = fallingOrbitalSpeed;
            }
            else if (ShipGameManager.instance.stopAllAsteroids)
            {
                _rockBody.velocity = Vector3.zero;
            }
        }
    }

    private void RockGravity()
    {
        _distanceBetween = (ShipGameManager.instance._spawner.gameObject.transform.position - transform.position).magnitude;
        // Newton's law G*M*m/r²: doubling the distance quarters the pull.
        float force = ShipGameManager.instance._spawner.gravityConstant * (ShipGameManager.instance._spawner.massBig * ShipGameManager.instance._spawner.massSmall) / (_distanceBetween * _distanceBetween);
        _rockBody.AddForce((ShipGameManager.instance._spawner.gameObject.transform.position - transform.position).normalized * force);
    }

    private void AntiEscape()
    {
        // _distanceBetween is refreshed only in Start and RockGravity, so while asteroids are
        // stopped or the game is paused, the last stored value is tested.
        if (_distanceBetween > ShipGameManager.instance._leftOrbit || _distanceBetween < ShipGameManager.instance._earthSurface)
        {
            KillTheRock();
        } 
    }

    private void KillTheRock()
    {
        _rockTargeter.SetActive(false);
        _rockSecondary.SetActive(false);
        ShipGameManager.instance._spawner.existingRocks.Remove(gameObject);
        ShipGameManager.instance._gunnerAI.RemoveAsteroidFromList(gameObject);
        

        // Clears the gunner's target if it is this rock, so nothing aims at a destroyed object.
        if (gameObject == ShipGameManager.instance._gunnerAI.currentTarget)
        {
            ShipGameManager.instance._gunnerAI.currentTarget = null;
        }

        ShipGameManager.instance._indicatorManager.RemoveIndicator(gameObject);
        Destroy(gameObject);
    }

    public void IndicatorOn()
    {
        if (!wasKilled)
        {
            if (ShipGameManager.instance._gunnerAI.currentTarget == gameObject)
            {
                _rockTargeter.SetActive(true);
                _rockSecondary.SetActive(false);
            }
            else if (ShipGameManager.instance._gunnerAI.visibleTargets.Contains(gameObject) && ShipGameManager.instance._gunnerAI.currentTarget != gameObject)
            {
                _rockTargeter.SetActive(false);
                _rockSecondary.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Runs after IndicatorOn every frame, so a rock missing from visibleTargets ends with both
    /// markers hidden, even when it is the current target.
    /// </summary>
    public void IndicatorOff()
    {
        if (!ShipGameManager.instance._gunnerAI.visibleTargets.Contains(gameObject))
        {
            _rockTargeter.SetActive(false);
            _rockSecondary.SetActive(false);
        }
    }

    private IEnumerator PlayBoom()
    {
        ShipGameManager.instance.currentKillCount++;
        _rock.gameObject.SetActive(false);
        if (gameObject == ShipGameManager.instance._gunnerAI.currentTarget)
            ShipGameManager.instance._gunnerAI.currentTarget = null;
        _rockTargeter.SetActive(false);
        _rockSecondary.SetActive(false);
        AudioClip explosionClip = ShipGameManager.instance._spawner._explosionClips[Random.Range(0,ShipGameManager.instance._spawner._explosionClips.Length)];
        _rockAudioSource.PlayOneShot(explosionClip,_explosionVolume);
        _rockSplosion.SetActive(true);
        yield return new WaitForSeconds(explosionClip.length);
        _rockSplosion.SetActive(false);
        KillTheRock();
    }

    private void OnTriggerEnter(Collider other)
    {
        // Entering or leaving a LazarBeam trigger starts the explosion once; setting _wasKilled
        // first stops RockMovement on the next physics step.
        if (other.CompareTag("LazarBeam") && !_wasKilled)
        {
            _wasKilled = true;


            StartCoroutine(PlayBoom());
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("LazarBeam") && !_wasKilled)
        {
            _wasKilled = true;
            Debug.Log(gameObject.name + " was killed by the player on Exit!");
            StartCoroutine(PlayBoom());
        }
    }
}
