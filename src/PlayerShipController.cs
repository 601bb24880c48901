/*
 * Drives the player's ship from Input System actions. Awake builds the action set, OnEnable
 * enables each action and subscribes the reorient, retarget and pause handlers, and OnDisable
 * undoes both. Update samples the turn vector and throttle, switches the engine sound and updates
 * the re-entry fire, and FixedUpdate then turns those samples into acceleration and torque on the
 * Rigidbody. Both skip their work while the game manager reports a pause, but the pause handler
 * still runs because it is event driven.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerShipController : MonoBehaviour
{
    private Rigidbody _ship;
    [SerializeField] private ParticleSystem _reEntryFire;
    [SerializeField] private float _moveSpeed;
    [SerializeField] private float _turnSpeed;
    private Vector3 _input = Vector3.zero;
    private float _throttleNum;


    // Input System Setup
    [Header("--Platform Data--")]
    [SerializeField] private PlayerShipActions _playerShipActions;
    [SerializeField] private InputAction _turning;
    [SerializeField] private InputAction _thrust;
    [SerializeField] private InputAction _reorient;
    [SerializeField] private InputAction _retarget;
    [SerializeField] private InputAction _pause;



    //Sounds
    [Header("--Sound Controls--")]
    [SerializeField] private AudioSource _controllerAudioSource;

    void Awake()
    {
        // This must run before OnEnable reads the actions, and Unity calls Awake first for the
        // same component.
        _playerShipActions = new PlayerShipActions();
    }

    void OnEnable()
    {
        _playerShipActions.Enable();

        _turning = _playerShipActions.Player.SwayPitchRoll;
        _turning.Enable();

        _thrust = _playerShipActions.Player.Thrust;
        _thrust.Enable();

        _reorient = _playerShipActions.Player.Reorient;
        _reorient.Enable();
        _reorient.performed += Reorient;

        _retarget = _playerShipActions.Player.Retarget;
        _retarget.Enable();
        _retarget.performed += Retarget;

        _pause = _playerShipActions.Player.Pause;
        _pause.Enable();
        _pause.performed += Pause;
    }

    /// <summary>
    /// Handlers are removed here so that a later OnEnable, which adds them again, does not leave
    /// them subscribed twice.
    /// </summary>
    void OnDisable()
    {
        _reorient.performed -= Reorient;
        _retarget.performed -= Retarget;
        _pause.performed -= Pause;
        _turning.Disable();
        _thrust.Disable();
        _reorient.Disable();
        _retarget.Disable();
        _pause.Disable();
    }

    void Start()
    {
        _ship = GetComponent<Rigidbody>();
    }

    void Update()
    {
        if (ShipGameManager.instance._isPaused)
        {
            return;
        }

        _input.x = _turning.ReadValue<Vector3>().x;
        _input.y = _turning.ReadValue<Vector3>().y;
        _input.z = _turning.ReadValue<Vector3>().z;


        _throttleNum = _thrust.ReadValue<float>();
        // The sound starts on any positive throttle and stops at 0.01 or below.
        if (!_controllerAudioSource.isPlaying && _throttleNum > 0)
        {
            _controllerAudioSource.Play();
        }
        else if (_controllerAudioSource.isPlaying && _throttleNum <= 0.01)
        {
            _controllerAudioSource.Stop();
        }

        BurningUp();

    }

    private void FixedUpdate()
    {
        if (ShipGameManager.instance._isPaused)
        {
            return;
        }

        // ForceMode.Acceleration ignores the Rigidbody's mass, so _moveSpeed and _turnSpeed act
        // directly as accelerations.
        _ship.AddForce(_throttleNum * _moveSpeed * transform.forward, ForceMode.Acceleration);
        // Each input axis drives rotation about one local axis, with the sign flipped: y turns
        // about up, x about forward and z about right.
        _ship.AddTorque(_input.y * -_turnSpeed * transform.up, ForceMode.Acceleration);
        _ship.AddTorque(_input.x * -_turnSpeed * transform.forward, ForceMode.Acceleration);
        _ship.AddTorque(_input.z * -_turnSpeed * transform.right, ForceMode.Acceleration);

    }

    void Reorient(InputAction.CallbackContext context)
    {
        Vector3 playerDirection = transform.position - ShipGameManager.instance._spawner._spawnPoint.position;
        // Points the ship's up axis away from the spawner's spawn point and clears its spin,
        // leaving linear velocity unchanged.
        transform.up = playerDirection.normalized;
        _ship.angularVelocity = Vector3.zero;
    }

    void Retarget(InputAction.CallbackContext context)
    {
        ShipGameManager.instance._gunnerAI.currentTarget = null;
    }

    void Pause(InputAction.CallbackContext context)
    {
        // This handler only opens the menu and never unpauses.
        if (!ShipGameManager.instance._isPaused)
        {
            ShipGameManager.instance._menuManager.PauseMenuOpened();
        }
    }

    void BurningUp()
    {
        int desiredRange = 200;
        float currentAlt = ShipGameManager.instance._gunnerAI.distanceBetween - ShipGameManager.instance._earthSurface;

        // Below 200 units of altitude the fire plays with an opacity that grows toward the
        // surface. An altitude of 100 gives x = 0.5 and (0.4 / 0.9) * 0.2 + 0.1 ≈ 0.19, and an
        // altitude of 0 gives 0.3.
        if (currentAlt < desiredRange)
        {
            float x = 1f - (currentAlt / desiredRange);

            float newOpacity = ReMapF(x, 0.1f, 1, 0.1f, 0.3f);

            ParticleSystem.MainModule main = _reEntryFire.main;
            // Only the alpha changes; red, green and blue are copied from the current start
            // colour.
            main.startColor = new Color(_reEntryFire.main.startColor.color.r, _reEntryFire.main.startColor.color.g, _reEntryFire.main.startColor.color.b, newOpacity);

            if (!_reEntryFire.isPlaying)
            {
                _reEntryFire.Play();
            }
        }
        else if (_reEntryFire.isPlaying || _reEntryFire.isEmitting)
        {
            // Clear removes particles that were already emitted, so the fire vanishes at once
            // instead of fading out.
            _reEntryFire.Stop();
            _reEntryFire.Clear();
        }
    }


    //Remap Function to another range
    private float ReMapF(float num, float fromLow, float fromHigh, float toLow, float toHigh)
    {
        // Same linear mapping as the indicator code: here x = 0.1 maps to 0.1 and x = 1 maps to
        // 0.3.
        return (num - fromLow) / (fromHigh - fromLow) * (toHigh - toLow) + toLow;
    }
}
