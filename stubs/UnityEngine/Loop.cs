// Stand-in for Unity's player loop: what the player does each frame, and a fresh start for a new
// scene. The start (example/) calls it; the scripts never do.
using System.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine.PlayerLoop
{
    public static class Loop
    {
        const float FixedStep = 0.02f;

        // One frame: Start, FixedUpdate and the physics step, Update, coroutines, then Destroy.
        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Time.frameCount++;
                Time.deltaTime = FixedStep * Time.timeScale;
                Time.time += Time.deltaTime;
                foreach (var b in Active())
                    if (!b.started && b.gameObject.activeInHierarchy)
                    {
                        b.started = true;
                        b.Call("Start");
                    }
                if (Time.timeScale > 0)
                {
                    Each("FixedUpdate");
                    Physics.Step(Time.deltaTime);
                }
                Each("Update");
                Coroutine.Resume();
                Object.FlushDestroyed();
                Input.EndFrame();
            }
        }

        static MonoBehaviour[] Active() => Object.FindObjectsOfType<MonoBehaviour>();

        static void Each(string message)
        {
            foreach (var b in Active())
                if (b.started && b.gameObject.activeInHierarchy) b.Call(message);
        }

        // Destroys every object at once and sets time, sound and input back.
        public static void Reset()
        {
            foreach (var g in GameObject.all.Where(g => g.transform.parent is null).ToArray()) g.DestroyNow();
            Object.FlushDestroyed();
            Coroutine.running.Clear();
            Physics.Reset();
            InputAction.all.Clear();
            InputSystem.InputSystem.values.Clear();
            Time.timeScale = 1;
            Time.time = 0;
            Time.frameCount = 0;
            AudioListener.volume = 1;
        }
    }
}
