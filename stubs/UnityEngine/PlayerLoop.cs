// Engine stand-in: the player loop the host and the tests drive (Start, Update, coroutines,
// LateUpdate, end of frame, destroys), paced to about 60 frames a second on the real clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        static readonly Stopwatch s_clock = Stopwatch.StartNew();

        // Seconds a frame takes at least (the loop sleeps the rest); 0 runs frames back to back.
        public static float FrameInterval = 1f / 60f;

        public static bool QuitRequested { get; internal set; }

        internal static double RealNow { get { return s_clock.Elapsed.TotalSeconds; } }

        public static void Frame()
        {
            double frameStart = RealNow;
            Time.BeginFrame(frameStart);

            MonoBehaviour[] all = Engine.s_behaviours.ToArray();
            foreach (MonoBehaviour mb in all)
            {
                if (mb.m_started || !mb.m_onEnableCalled || mb.m_destroyed) continue;
                mb.m_started = true;
                IEnumerator routine = Engine.Invoke(mb, "Start") as IEnumerator;
                if (routine != null && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
                    Coroutines.Start(mb, routine, null);
            }

            RunCallback("Update");
            Coroutines.Step();
            RunCallback("LateUpdate");
            Coroutines.EndOfFrame();
            Engine.ProcessDestroys();
            Engine.Compact();

            if (FrameInterval > 0f)
            {
                double rest = FrameInterval - (RealNow - frameStart);
                if (rest > 0.001) Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
        }

        static void RunCallback(string name)
        {
            foreach (MonoBehaviour mb in Engine.s_behaviours.ToArray())
            {
                if (!mb.m_started || !mb.m_onEnableCalled || mb.m_destroyed) continue;
                if (Messages.FindCallback(mb.GetType(), name) == null) continue;
                Engine.Invoke(mb, name);
            }
        }

        // The app goes to the background (true) or comes back (false): OnApplicationPause to every active behaviour.
        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in Engine.s_behaviours.ToArray())
                if (mb.m_onEnableCalled && !mb.m_destroyed) Messages.Call(mb, "OnApplicationPause", paused);
        }

        // Runs frames for that many real seconds (stops early when the game quits).
        public static void Run(float seconds)
        {
            double end = RealNow + seconds;
            do
            {
                if (QuitRequested) return;
                Frame();
            } while (RealNow < end);
        }

        // Runs frames until the condition holds (true) or the timeout passes (false).
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            double end = RealNow + timeoutSeconds;
            while (true)
            {
                if (condition()) return true;
                if (RealNow >= end || QuitRequested) return condition();
                Frame();
            }
        }

        // Destroys every object and clears all stand-in state so the game can boot again in the
        // same process (the game's own static fields are not touched).
        public static void Reset()
        {
            Engine.ResetAll();
            Coroutines.Clear();
            Resources.ClearCache();
            PrefabBuilder.ClearCache();
            PlayerPrefs.ResetCache();
            Application.ResetState();
            Input.ResetState();
            QuitRequested = false;
            Time.ResetClock(RealNow);
        }
    }

    public static class Time
    {
        static double s_start;
        static double s_lastFrame = -1;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        public static float realtimeSinceStartup
        {
            get { return (float)(PlayerLoop.RealNow - s_start); }
        }

        internal static void BeginFrame(double now)
        {
            float d = s_lastFrame < 0 ? 1f / 60f : (float)(now - s_lastFrame);
            s_lastFrame = now;
            if (d > maximumDeltaTime) d = maximumDeltaTime;
            if (d < 0f) d = 0f;
            unscaledDeltaTime = d;
            unscaledTime += d;
            deltaTime = d * timeScale;
            time += deltaTime;
            frameCount++;
        }

        internal static void ResetClock(double now)
        {
            s_start = now;
            s_lastFrame = -1;
            time = 0f;
            deltaTime = 0f;
            unscaledTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
