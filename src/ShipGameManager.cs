/*
 * Holds the scene-wide state that other scripts reach through the static instance: the spawner,
 * turret, indicator and menu references, the pause flag, play time and kill counts with their
 * limits, and the crash and escape distances. Start derives those distances from the spawner, and
 * Update advances play time and sets the time scale from the pause flag.
 */
using UnityEngine;

public class ShipGameManager : MonoBehaviour
{

    public static ShipGameManager instance;
    public bool _isPaused;
    [SerializeField] private int _maxTime = 1;
    [SerializeField] private int _maxCount = 1;
    public AsteroidSpawner _spawner;
    public GunnerAI _gunnerAI;

    public IndicatorManager _indicatorManager;
    public MenuManager _menuManager;

    [Header("Asteroid Data")]
    [SerializeField] private bool _stopAllAsteroids;
    private float _currentTime;
    private int _currentCount;

    private float _defaultTimeScale;

    public float _earthSurface = 1010;
    public float _leftOrbit = 3200;

    public bool stopAllAsteroids
    {
        get { return _stopAllAsteroids; }
        set {_stopAllAsteroids = value; }
    }
    public int maxPlayTime
    {
        get { return _maxTime; }
        set { _maxTime = value; }
    }
    public int maxKillCount
    {
        get { return _maxCount; }
        set { _maxCount = value; }
    }
    public float currentPlayTime
    {
        get { return _currentTime; }
        set { _currentTime = value; }
    }
    public int currentKillCount
    {
        get { return _currentCount; }
        set { _currentCount = value; }
    }
    private void Awake()
    {
        // Set in Awake so it is ready before other scripts' Start and Update use it.
        instance = this;
    }

    void Start()
    {
        if(_currentTime != 0 || _currentCount != 0)
        {
            _currentTime = 0;
            _currentCount = 0;
        }
        _defaultTimeScale = Time.timeScale;
        // This overwrites the inspector values: a max spawn range of 3000 gives an escape distance
        // of 3200, and a spawn point Z scale of 2000 gives a surface distance of 1040.
        _leftOrbit = _spawner.maxSpawnRange + 200;
        _earthSurface = (_spawner._spawnPoint.GetComponent<MeshRenderer>().transform.localScale.z / 2) + 40;
    }

    void Update()
    {
        if (!_isPaused)
        {
            // Time accrues only while unpaused, and while paused the time scale is held at zero.
            _currentTime += Time.deltaTime;
            Time.timeScale = _defaultTimeScale;
        }
        else
        {
            Time.timeScale = 0f;
        }
    }

}
