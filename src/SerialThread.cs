/*
 * A lazily created singleton that survives scene loads and moves text between a serial port and
 * the main thread. Init sets the port name and baud rate once, opens the port and starts a
 * background loop, and calls Kill instead if opening fails. The loop writes at most one queued
 * outgoing message per pass and reads whole lines into an incoming queue capped at 100. Update on
 * the main thread drains that queue and raises OnMessageReceived for each line. Two lock objects
 * guard the queues, and Kill closes the port, stops the loop, waits for the thread and destroys
 * the singleton's object.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;
using UnityEngine.PlayerLoop;

public class SerialThread : MonoBehaviour // MonoBehaviour to manage thread creation and deletion
{
    static SerialThread _instance;
    public static SerialThread instance
    {
        get
        {
            // Accessing instance creates a GameObject carrying this component when none exists and
            // keeps it across scene loads.
            if (_instance == null)
            {
                GameObject ob = new GameObject("SerialThreadSingleton");
                _instance = ob.AddComponent<SerialThread>();
                DontDestroyOnLoad(ob);
            }
            return _instance;
        }
    }

    public SerialPort serialPort;
    private string comPort = "COM3";
    private int baudRate = 9600;
    private int maxUnreadMessages = 100;
    private readonly object inputQueueLock = new object();
    private readonly object outputQueueLock = new object();

    /// <summary>
    /// Starting with an empty handler lets Update raise the event without a null check.
    /// </summary>
    public event Action<string> OnMessageReceived = (string a) => { };


    bool isInitialized;
    /// <summary>
    /// The field is volatile so the background loop sees the stop flag written by the main thread.
    /// </summary>
    volatile bool threadIsLooping;
    Thread thread;
    Queue<string> inputQueue;
    Queue<string> outputQueue;


    public void Init(string com, int baud, bool openPort = true, bool startThread = true)
    {
        if (!isInitialized)
        {
            comPort = com;
            baudRate = baud;

            threadIsLooping = true;
            inputQueue = new Queue<string>();
            outputQueue = new Queue<string>();


            // The queues are created above, before the thread starts, because the thread loop uses
            // them from its first pass.
            CreateSerialPort();
            // With openPort false the thread still starts, but the loop does nothing until the
            // port is open.
            if (!openPort || OpenSerialPort())
            {
                if (startThread)
                    StartSerialThread();
            }
            else
            {
                Kill();
            }

            isInitialized = true;
        }
    }

    void CreateSerialPort()
    {
        if (serialPort == null)
        {
            // The \\.\ prefix is the Windows device path form of the port name.
            serialPort = new SerialPort($"\\\\.\\{comPort}");
            serialPort.BaudRate = baudRate;
            serialPort.DataBits = 8;
            serialPort.Parity = Parity.None;
            // ReadLine waits up to 5000 ms for a newline; a timeout throws and is printed by the
            // loop.
            serialPort.ReadTimeout = 5000;
        }
    }
    /// <summary>
    /// Returns true if the port is already open, false if none was created, and otherwise whether
    /// Open succeeded.
    /// </summary>
    public bool OpenSerialPort()
    {
        bool opened;

        if (serialPort != null)//the serial port has been created
        {
            if (!serialPort.IsOpen) // it is not open yet
            {
                try
                {
                    serialPort.Open();
                    Debug.Log("Initialize Serial Port: " + comPort);
                    opened = true;
                }
                catch (Exception ex)
                {
                    Debug.LogError("Error opening " + comPort + "\n" + ex.Message);
                    opened = false;
                }
            }
            else
            {
                return true;
            }
        }
        else
        {
            return false;
        }

        return opened;
    }

    private void OnApplicationQuit() // Ensures that we close our serial port and join thread
    {
        Kill();
    }

    public void Kill()
    {
        print("kill");
        ClosePort();
        RequestStopThread();
        // Join waits for ThreadLoop to see the cleared flag and return, so the thread has finished
        // before the object is destroyed.
        if (thread != null && thread.ThreadState == ThreadState.Running) // if we are using the thread and it is still running, then
        {
            print("join");
            thread.Join(); // makes sure thread has closed before we kill
        }
        Destroy(this.gameObject);
    }

    public void ClosePort()
    {
        if (serialPort != null && serialPort.IsOpen)
        {
            print("Close serialPort");
            serialPort.Close();
        }
    }

    public void SendSerialMessage(string msg)
    {
        // queue up messages, thread pulls messages from queue when write buffer is empty
        lock (outputQueueLock)
        {
            outputQueue.Enqueue(msg);
        }
    }


    // dispatching queued serial data as events
    void Update()
    {
        // Handlers run on the main thread while the input lock is held, so the reader thread
        // cannot enqueue until every pending message has been dispatched.
        lock (inputQueueLock)
        {
            while (inputQueue.Count > 0)
            {
                string message = inputQueue.Dequeue();
                OnMessageReceived(message);
            }
        }
    }

    public void StartSerialThread() // starts serialThread, note that it also starts the thread with the loop
    {
        if (thread == null)
        {
            thread = new Thread(new ThreadStart(ThreadLoop));
            thread.Start();
        }
    }
    public void ThreadLoop() // thread loop
    {
        while (threadIsLooping)
        {
            if (serialPort != null && serialPort.IsOpen)
            {
                try
                {
                    lock (outputQueueLock) // control when the output loop gets execution
                    {
                        // Only one message is written per pass, so input is checked between
                        // writes.
                        if (outputQueue.Count > 0)
                        {
                            string message = outputQueue.Dequeue();
                            serialPort.Write(message);
                        }
                    }
                    if (serialPort.BytesToRead > 0) // this is for receiving input
                    {
                        var message = serialPort.ReadLine();
                        if (message != "")
                        {
                            lock (inputQueueLock)
                            {
                                // When 100 lines are unread, further lines are still read from the
                                // port but dropped.
                                if (inputQueue.Count < maxUnreadMessages)
                                {
                                    inputQueue.Enqueue(message);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any I/O error, including a read timeout, is printed and the loop keeps
                    // running while the flag is set.
                    print(ex.Message);
                }
            }
        }
        print("thread exit");
    }
    public void RequestStopThread()
    {
        lock (this)
        {
            print("Request Stop Thread");
            threadIsLooping = false;
        }
    }
}
