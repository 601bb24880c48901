// The console of the start: one command a line, as a player would act on the running scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.PlayerLoop;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Program hands each line of standard input to Run and stops reading once it returns false.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Only the Application.quitting handler sets this. Run clears it before each command, so the
    /// result reports a quit caused by that command alone.
    /// </summary>
    static bool _quit;

    /// <summary>
    /// The static constructor subscribes once, before the first Run, so every later quit reaches
    /// _quit.
    /// </summary>
    static Commands() => Application.quitting += () => _quit = true;

    // Runs one line; false once the game has quit.
    public static bool Run(string line, TextWriter output)
    {
        _quit = false;
        // Runs of spaces collapse. A blank line gives no words, so FirstOrDefault yields null, the
        // null case does nothing, and Run returns true.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // arg is null when the line holds only the command word. Then click matches no name and
        // prints "not on screen", and show lists every root.
        string arg = words.Length > 1 ? words[1] : null;
        switch (words.FirstOrDefault())
        {
            case null: break;
            case "frames": Loop.Run(int.Parse(arg)); break;
            // Buttons are matched by name and sliders are left out. The 0 passed along is dropped
            // by the button actions that Scenes registers.
            case "click": Use(output, c => c.ui.name == arg && c.ui.GetComponent<Slider>() == null, 0); break;
            // Any active slider qualifies, so the first on-screen one in Scenes.controls takes the
            // value, whatever its name.
            case "slide": Use(output, c => c.ui.GetComponent<Slider>() != null, Number(arg)); break;
            case "set":
                // With more than three words the control is held at a Vector3 from words 2 to 4,
                // otherwise at one float. For example, "set <Joystick>/stick 0 1 0" holds (0, 1,
                // 0) and "set <Joystick>/throttle 0.5" holds 0.5f.
                InputSystem.Set(arg, words.Length > 3 ? new Vector3(Number(words[2]), Number(words[3]), Number(words[4])) : (object)Number(words[2]));
                break;
            case "press": InputSystem.Press(arg); break;
            case "key":
                // Input clears pressed keys at the end of a frame, so one frame runs here to let
                // scripts see the key once.
                Input.Press(arg);
                Loop.Run(1);
                break;
            case "show": Show(output, arg); break;
            case "quit": Application.Quit(); break;
            default: output.WriteLine("commands: frames N, click NAME, slide N, set CONTROL X [Y Z], press CONTROL, key NAME, show [NAME], quit"); break;
        }
        return !_quit;
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same under any machine locale.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    // Only what is on screen can be used.
    static void Use(TextWriter output, Func<(GameObject ui, Action<float> use), bool> which, float value)
    {
        // activeInHierarchy is tested first, so controls inside an inactive menu never match. If
        // none matches, FirstOrDefault gives the default tuple with both parts null.
        var control = Scenes.controls.FirstOrDefault(c => c.ui.activeInHierarchy && which(c));
        if (control.use == null)
        {
            output.WriteLine("not on screen");
            return;
        }
        var slider = control.ui.GetComponent<Slider>();
        // The slider shows the new value before its action runs, as if a player had dragged it.
        if (slider != null) slider.value = value;
        control.use(value);
    }

    // The active objects, or those under NAME, with what a player would see of each.
    static void Show(TextWriter output, string name)
    {
        output.WriteLine($"time {Time.time:F2} s, timeScale {Time.timeScale}, volume {AudioListener.volume}");
        // Without a name every root transform is listed. With a name only GameObject.Find's result
        // is listed, and nothing follows the header if it finds none.
        var roots = name == null
            ? Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
            : new[] { GameObject.Find(name)?.transform }.Where(t => t != null);
        foreach (var root in roots) Show(output, root, 0);
    }

    static void Show(TextWriter output, Transform t, int depth)
    {
        var g = t.gameObject;
        // Each line is indented two spaces per level, then gives the name and world position.
        // Further parts appear only for the components the object has.
        var parts = new List<string> { new string(' ', depth * 2) + g.name, t.position.ToString() };
        // An object registered as a control that has no Slider is labelled as a button.
        if (Scenes.controls.Any(c => c.ui == g) && g.GetComponent<Slider>() == null) parts.Add("button");
        if (g.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI text) parts.Add($"\"{text.text.Replace("\n", " / ")}\" {text.color}");
        if (g.GetComponent<RectTransform>() is RectTransform rect) parts.Add("size " + rect.sizeDelta);
        if (g.GetComponent<Image>() is Image image) parts.Add("fill " + image.color);
        if (g.GetComponent<Slider>() is Slider slider) parts.Add("slider " + slider.value);
        if (g.GetComponent<Light>() is Light light) parts.Add("intensity " + light.intensity);
        if (g.GetComponent<ParticleSystem>() is ParticleSystem particles && particles.isPlaying) parts.Add("particles playing");
        if (g.GetComponent<AudioSource>() is AudioSource sound && sound.isPlaying) parts.Add("sound playing");
        output.WriteLine(string.Join("  ", parts));
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf) Show(output, t.GetChild(i), depth + 1);
    }
}
