/*
 * Reads newline-terminated lines from a serial port on a background thread and hands numeric ones
 * to observer components on the main thread. Init opens the port and starts the thread only once.
 * ThreadLoop queues lines under a lock, and Update drains that queue, parses floats and calls
 * ReceiveMessage on each observer through SendMessage. OnApplicationQuit closes the port and
 * clears the loop flag.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

using System;
using System.IO.Ports;

public class BasicSerialThread : MonoBehaviour {

	private SerialPort serialPort;
	private string comPort = "COM3";
	private int baudRate = 9600;
	/// <summary>
	/// Lines that arrive while the queue already holds 100 are dropped.
	/// </summary>
	private int maxUnreadMessages = 100;
	private bool isInitialized = false;

	private static BasicSerialThread _instance;

	private Thread thread;
	private bool threadIsLooping;
	private readonly object inputQueueLock = new object();
	private Queue<string> inputQueue;

	[SerializeField]
	private List<MonoBehaviour> observers;

	/// <summary>
	/// The instance is created on first access as a GameObject that survives scene loads.
	/// </summary>
	public static BasicSerialThread instance {
		get {
			if(_instance == null) {
				var go = new GameObject("BasicSerialThread_Singleton");
				BasicSerialThread._instance = go.AddComponent<BasicSerialThread>();
				DontDestroyOnLoad(go);
			}
			return _instance;
		}
	}

	public void Init(string com, int baud, MonoBehaviour observer = null) {
		// Calls after the first are ignored, so later port or baud values have no effect.
		if(isInitialized == false) {
			print("Initialize: " + this.name);
			comPort = com;
			baudRate = baud;
			threadIsLooping = true;
			inputQueue = new Queue<string>();
			
			if (observer != null && observers != null) {
				observers.Add(observer);
			}
			
			OpenPort();
			
			StartThread();
			isInitialized = true;	
		}
	}
	
	private void OpenPort() {
		if(serialPort == null) {
			// The \\.\ device prefix lets Windows open ports numbered COM10 and above.
			serialPort = new SerialPort(@"\\.\" + comPort);
			serialPort.BaudRate = baudRate;
			serialPort.DataBits = 8;
			serialPort.Parity = Parity.None;
			// ReadLine waits at most 10 s; a timeout throws, gets printed, and the loop tries
			// again.
			serialPort.ReadTimeout = 10000;
		}
		
		try {
			serialPort.Open();
			Debug.Log(@"Initialize Serial Port: " + comPort);
		} catch (Exception e) {
			Debug.LogError("Error opening " + comPort + "\n" +  e.Message);
		}
	}

	void OnApplicationQuit() {
		if(serialPort != null && serialPort.IsOpen == true) {
			print("Close serialPort");
			serialPort.Close();
		}
		StopThread();
	}
	
	void Update () {
		// The lock is held for the whole drain, so the reader thread waits meanwhile; lines that
		// do not parse as floats are discarded.
		lock(inputQueueLock) {
			while(inputQueue.Count > 0) {
				string message = inputQueue.Dequeue();
				float messageFloat;
				if (float.TryParse(message, out messageFloat)) {
					for(int i = 0; i < observers.Count; i++) {
						observers[i]?.SendMessage("ReceiveMessage", messageFloat);
					}
				}
			}
		}
	}

	public void StartThread() {
		thread = new Thread(ThreadLoop);
		thread.Start();
	}

	public void ThreadLoop() {
		print("Thread start");
		while(threadIsLooping) {
			if(serialPort != null && serialPort.IsOpen) {
				try {
					string message = serialPort.ReadLine();
					if(message != "") {
						lock(inputQueueLock) {
							// Each enqueue takes the same lock as Update's drain, which keeps the
							// queue consistent across the two threads.
							if(inputQueue.Count < maxUnreadMessages) {
								inputQueue.Enqueue(message);
							}
						}
					}
				} catch (Exception exception) {
					print(exception.Message);
				}
			}
		}
	}

	/// <summary>
	/// The loop exits only after its current ReadLine returns or times out.
	/// </summary>
	public void StopThread() {
		lock(this) {
			threadIsLooping = false;
		}
	}
}
