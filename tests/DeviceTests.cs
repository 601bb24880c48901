/*
 * Tests for scripts that talk over serial ports, each against a helper process started from a bash
 * script in the stubs folder with the port's name. Device waits for the port file to appear,
 * writes lines to the helper's standard input for the scripts to receive, and reads what the
 * scripts send, one line at a time, from its standard output. The tests then load a scene and run
 * frames, with Until pumping the loop while the helper answers. Dispose quits the application
 * before closing the helper, so quit handlers run while the port still has a peer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.PlayerLoop;
using Xunit;

public class DeviceTests
{
    // stubs/serial-device, linked in the current folder, where the scripts open their ports.
    sealed class Device : IDisposable
    {
        readonly Process _process;

        public Device(string name)
        {
            var root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root);
            _process = Process.Start(new ProcessStartInfo("bash", new[] { Path.Combine(root, "stubs", "serial-device"), name })
            { RedirectStandardInput = true, RedirectStandardOutput = true });
            // Waits at most 100 × 50 ms = 5 s and goes on without failing if the port never
            // appears.
            for (int i = 0; i < 100 && !File.Exists(@"\\.\" + name); i++) Thread.Sleep(50);
        }

        public void Send(string line) => _process.StandardInput.WriteLine(line);

        public string Read()
        {
            var line = _process.StandardOutput.ReadLineAsync();
            // Gives null after 5 s with no line; the pending read is left running.
            return line.Wait(5000) ? line.Result : null;
        }

        public void Dispose()
        {
            Application.Quit();
            _process.StandardInput.Close();
            _process.WaitForExit(5000);
        }
    }

    // Frames until the condition holds, giving the device time to answer.
    static bool Until(Func<bool> condition)
    {
        // At most 500 frames with 10 ms sleeps, about 5 s; the result is the condition checked
        // once more after the loop.
        for (int i = 0; i < 500 && !condition(); i++)
        {
            Loop.Run(1);
            Thread.Sleep(10);
        }
        return condition();
    }

    [Fact]
    public void ThePlatformGetsTheTurretsPoseEveryFrame()
    {
        using var platform = new Device("COM7");
        Scenes.Load("game", "platform");
        GameTests.Run("click easy", "frames 40");
        // One pose line per frame: each must hold five numbers, the first all zeros, and the
        // fortieth must differ from it.
        var poses = Enumerable.Range(0, 40).Select(_ => platform.Read()).ToArray();
        Assert.All(poses, pose => Assert.Equal(5, pose.Split(',').Select(float.Parse).Count()));
        Assert.Equal("0,0,0,0,0", poses[0]);
        Assert.NotEqual(poses[0], poses[39]);
    }

    [Fact]
    public void EachNumberFromTheSensorSetsTheLightAndOtherLinesAreDropped()
    {
        using var sensor = new Device("COM3");
        Scenes.Load("light");
        var light = GameObject.Find("Light").GetComponent<Light>();
        sensor.Send("0.5");
        // Exact float equality is sound here because 0.5 and 2.5 are exact in binary.
        Assert.True(Until(() => light.intensity == 0.5f));
        sensor.Send("bright");
        sensor.Send("2.5");
        Assert.True(Until(() => light.intensity == 2.5f));
    }

    [Fact]
    public void UnitySerialPrintsEachLine()
    {
        var console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            using var device = new Device("COM6");
            device.Send("first");
            Scenes.Load("serial");
            device.Send("second");
            // Run on another task with a 5 s limit, so a frame that blocks waiting for a third
            // line fails the test instead of hanging it.
            var frames = Task.Run(() => GameTests.Run("frames 100"));
            Assert.True(frames.Wait(5000)); // frames go on while no line comes
            // Other console lines may fall between, but portOpen, first and second must appear in
            // that order, so a line sent before the scene loads is still printed.
            Assert.Matches("portOpen\n(.*\n)*first\n(.*\n)*second\n", printed.ToString());
        }
        finally
        {
            Console.SetOut(console);
        }
    }

    [Fact]
    public void SerialThreadWritesQueuedMessagesRaisesLinesOnTheMainThreadAndKillCloses()
    {
        using var device = new Device("COM5");
        Loop.Reset();
        var serial = SerialThread.instance;
        serial.Init("COM5", 9600);
        serial.SendSerialMessage("hello\n");
        Assert.Equal("hello", device.Read());
        int thread = 0;
        string received = null;
        serial.OnMessageReceived += message => (received, thread) = (message, Environment.CurrentManagedThreadId);
        device.Send("ping");
        Assert.True(Until(() => received != null));
        // The handler must run on the thread that pumps frames in Until, not on the port's reading
        // thread.
        Assert.Equal(("ping", Environment.CurrentManagedThreadId), (received, thread));
        serial.Kill();
        Assert.False(serial.serialPort.IsOpen);
    }
}
