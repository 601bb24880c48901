/*
 * Opens COM6 at 9600 baud on Start, prints one line from it each frame, and closes the port on
 * destroy or quit.
 */
using System.IO.Ports;
using UnityEngine;

public class UnitySerial : MonoBehaviour
{

    SerialPort serialPort;

    // Start is called before the first frame update
    void Start()
    {
        serialPort = new SerialPort();
        serialPort.BaudRate = 9600;
        serialPort.PortName = "COM6";
        // With a 10 ms timeout, ReadLine throws in any frame that lacks a full line, and that
        // message is printed instead of blocking the frame.
        serialPort.ReadTimeout = 10;
        try
        {
            serialPort.Open();
            print("portOpen");
        }
        catch (System.Exception ex)
        {

            print(ex.Message);
        }
    }

    // Update is called once per frame
    void Update()
    {
        try
        {
            print(serialPort.ReadLine()); 
        }
        catch (System.Exception ex)
        {

            print((ex.InnerException ?? ex).Message);
        }


    }

    private void OnDestroy()
    {
        // The IsOpen check makes the second close, on quit after destroy, do nothing.
        OnApplicationQuit();
    }

    private void OnApplicationQuit()
    {

        if (serialPort != null && serialPort.IsOpen)
        {
            serialPort.Close();
        }
    }
}
