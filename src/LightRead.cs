/*
 * Caches its Light and starts the shared serial reader on COM3 at 115200 baud when the scene
 * starts.
 */
using System.IO.Ports;
using UnityEngine;

public class LightRead : MonoBehaviour {
	
	private Light myLight;
	
	
	// Use this for initialization
	void Start () {
		myLight = GetComponent<Light>();
		BasicSerialThread.instance.Init("COM3", 115200, this);
	}
	

	
	public void ReceiveMessage(float val) {
		myLight.intensity = val;
	}
}
