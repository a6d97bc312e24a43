// Stand-in for Unity's player loop: the one frame entry that the host program and the tests call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        /// <summary>Fixed simulation step (seconds of game time per frame at timeScale 1).</summary>
        public const float Step = 1f / 60f;

        public static int FrameCount { get; private set; }

        // Phases other parts of the stand-in hook into, run in this order each frame.
        internal static event Action OnInput;        // input edges (GetMouseButtonDown/Up)
        internal static event Action OnFixedUpdate;  // FixedUpdate messages
        internal static event Action OnPhysics;      // trigger checks
        internal static event Action OnUpdate;       // Update messages
        internal static event Action OnCoroutines;   // coroutine steps, Invoke timers
        internal static event Action OnTweens;       // DOTween
        internal static event Action OnAnimations;   // Spine / Animator / Animation timers
        internal static event Action OnLateUpdate;   // LateUpdate messages
        internal static event Action OnEndOfFrame;   // WaitForEndOfFrame, pending destroys
        internal static event Action OnPosted;       // posted async continuations, scene loads

        /// <summary>Advances the game by one frame.</summary>
        public static void Frame()
        {
            Install();
            // Task.Delay counts wall-clock time: while an async method awaits, a frame lasts one Step of real time.
            if (MainThreadContext.Awaiting)
                System.Threading.Thread.Sleep(Math.Max(0, (int)(s_LastFrame + Step * 1000 - s_Clock.Elapsed.TotalMilliseconds)));
            s_LastFrame = s_Clock.Elapsed.TotalMilliseconds;
            InFrame = true;
            try { RunPhases(); }
            finally { InFrame = false; }
        }

        static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();
        static double s_LastFrame;

        internal static bool InFrame { get; private set; }

        static void RunPhases()
        {
            FrameCount++;
            int fixedSteps = Time.BeginFrame();
            OnInput?.Invoke();
            for (int i = 0; i < fixedSteps; i++)
            {
                Time.FixedStep(true);
                OnFixedUpdate?.Invoke();
                OnPhysics?.Invoke();
                Time.FixedStep(false);
            }
            OnUpdate?.Invoke();
            OnCoroutines?.Invoke();
            OnTweens?.Invoke();
            OnAnimations?.Invoke();
            OnLateUpdate?.Invoke();
            OnEndOfFrame?.Invoke();
            OnPosted?.Invoke();
        }

        /// <summary>Makes the calling thread the frame thread: installs the SynchronizationContext that
        /// posts await continuations to the frame loop, and hooks the script messages. Frame calls it too.</summary>
        public static void Install()
        {
            MainThreadContext.Install();
            Lifecycle.Hook();
        }

        internal static event Action OnReset;        // other parts of the stand-in drop their state

        /// <summary>Drops the whole scene and the stand-in's state (time, coroutines, posted work) for a fresh start.</summary>
        public static void Reset()
        {
            OnReset?.Invoke();
            Lifecycle.Reset();
            Coroutines.Reset();
            MainThreadContext.Clear();
            Time.Reset();
            Application.QuitRequested = false;
            FrameCount = 0;
        }

        /// <summary>Runs frames for that many seconds of game time (unscaled frame count).</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Step);
            for (int i = 0; i < frames; i++) Frame();
        }
    }
}
