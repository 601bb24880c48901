/*
 * Creates asteroid prefabs and tracks them in a list that other code reads through existingRocks.
 * In single mode it places one rock of the first prefab at a fixed point on the first unpaused
 * frame. Otherwise Start makes _maxRocks placement attempts, and Update makes one more attempt per
 * frame whenever the list holds fewer than _maxRocks. Each attempt picks a random point in a
 * spherical shell around this object and gives up if any collider lies within 12 units of it. A UI
 * slider and label show the cap, which SetMaxRocks changes at run time.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class AsteroidSpawner : MonoBehaviour
{
    //Audios
    [Header("--Audios--")]
    public AudioClip[] _explosionClips;

    //Testing Slider
    [SerializeField] private Slider _maxRocksSlider;
    [SerializeField] private TextMeshProUGUI _MaxRocksText;


    //Gravity Controls
    [Header("--Gravity Data--")]
    [SerializeField] private float _gravityConstant;
    [SerializeField] private float _massBig;
    [SerializeField] private float _massSmall;

    public float gravityConstant
    {
        get
        { return _gravityConstant; }

        set
        { _gravityConstant = value; }
    }

    public float massBig
    {
        get
        { return _massBig; }

        set
        { _massBig = value; }
    }

    public float massSmall
    {
        get
        { return _massSmall; }

        set
        { _massSmall = value; }
    }





    //Spawning Controls
    [Header("--Spawn data--")]
    //spawner controls
    [Range(1, 10000)][SerializeField] private int _maxRocks;
    /// <summary>
    /// The two Range limits keep the inner radius (1050 to 1100) below the outer one (1500 to 2000)
    /// when set in the inspector.
    /// </summary>
    [Range(1050, 1100)][SerializeField] private float _minSpawnRange;
    [Range(1500, 2000)][SerializeField] private float _maxSpawnRange;
    [SerializeField] private GameObject[] _asteroids;
    public Transform _spawnPoint;
    private int _rockChoice;


    //checker
    [SerializeField] private List<GameObject> _existingRocks = new List<GameObject>();


    //public
    public bool _singleOnly = true;
    public bool _hasSpawned;


    public int maxRocks
    {
        get { return _maxRocks; }
    }

    public float minSpawnRange
    {
        get { return _minSpawnRange; }
    }

    public float maxSpawnRange
    {
        get { return _maxSpawnRange; }
    }

    public List<GameObject> existingRocks
    {
        get { return _existingRocks; }
    }

    /// <summary>
    /// Takes a float to match a slider value and truncates it, so 12.7 becomes a cap of 12, then
    /// refreshes the label to match.
    /// </summary>
    public void SetMaxRocks(float max)
    {
        _maxRocks = (int)max;
        _MaxRocksText.text = _maxRocks.ToString();
    }

    void Start()
    {
        _maxRocksSlider.value = _maxRocks;
        _MaxRocksText.text = _maxRocks.ToString();

        if (!_singleOnly)
        {
            for (int i = 0; i < _maxRocks; i++)
            {
                Spawner();
            }
        }
    }

    void Update()
    {
        if (ShipGameManager.instance._isPaused)
        {
            return;
        }

        // This is checked before the top-up step so single mode never falls through to it; after
        // one spawn _hasSpawned stays true and nothing more is created.
        if (!_hasSpawned&&_singleOnly)
        {
            SingleSpawner();
            return;
        }

        if (_existingRocks.Count < _maxRocks && !_singleOnly)
        {
            Spawner();
        }


        
    }


    private void SingleSpawner(){
        _rockChoice = 0;
        _existingRocks.Add(Instantiate(_asteroids[_rockChoice], new Vector3 (0,1100,50), Quaternion.identity));
        _hasSpawned = true;
    }

    private void Spawner()
    {
        // Random.onUnitSphere gives a unit direction that is scaled by a radius between the two
        // ranges, so with this object at the origin and ranges of 1050 and 1500 the point lies
        // 1050 to 1500 units away.
        Vector3 randomPos = transform.position + Random.onUnitSphere * Random.Range(_minSpawnRange, _maxSpawnRange);
        // A failed clearance test skips the rock silently; in multi mode Update tries again on the
        // next frame while the list is under the cap.
        if (Physics.OverlapSphere(randomPos, 12f).Length == 0)
        {
            // The clearance test above uses randomPos, while the rock itself is placed at
            // randomPos shifted by the spawn point's position.
            Vector3 spawnpos = _spawnPoint.position + randomPos;
            _rockChoice = Random.Range(0, _asteroids.Length);
            _existingRocks.Add(Instantiate(_asteroids[_rockChoice], spawnpos, Quaternion.identity));


        }
    }
}
