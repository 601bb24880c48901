/*
 * Feeds the motion platform: Init starts the shared SerialThread on the platform's port, and every
 * frame the pose that GunnerAI sets goes out as one line "Yaw,Pitch,Surge,Sway,Heave".
 */
using System.Globalization;
using UnityEngine;

public class PlatformController : MonoBehaviour
{
    static PlatformController _singleton;
    public static PlatformController singleton
    {
        get
        {
            if (_singleton == null)
            {
                GameObject ob = new GameObject("PlatformControllerSingleton");
                _singleton = ob.AddComponent<PlatformController>();
                DontDestroyOnLoad(ob);
            }
            return _singleton;
        }
    }

    public float Yaw;
    public float Pitch;
    public float Surge;
    public float Sway;
    public float Heave;

    private SerialThread _serialThread;

    public void Init(string com, int baud)
    {
        _serialThread = SerialThread.instance;
        _serialThread.Init(com, baud);
    }

    void Update()
    {
        // A port that failed to open destroys its SerialThread, and nothing is sent.
        if (_serialThread != null)
        {
            _serialThread.SendSerialMessage(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4}\n", Yaw, Pitch, Surge, Sway, Heave));
        }
    }
}
