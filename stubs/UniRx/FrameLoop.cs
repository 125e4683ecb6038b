// Replaces the frame driver behind UniRx's timers, and drives the DOTween replacement's tweens: an
// ordinary MonoBehaviour on a GameObject made on first use, whose Update runs the pending steps
// on the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    internal class FrameLoop : MonoBehaviour
    {
        static FrameLoop loop;
        static readonly List<(int frame, Func<bool> step)> steps = new List<(int, Func<bool>)>();

        /// <summary>Calls step once a frame from the next frame on, until it returns true.</summary>
        internal static void Add(Func<bool> step)
        {
            if (loop == null) loop = new GameObject("FrameLoop").AddComponent<FrameLoop>();
            steps.Add((Time.frameCount, step));
        }

        void Update()
        {
            // By index, as a step may add steps; those wait for the next frame. A step that throws
            // is logged and dropped, as a timer whose subscriber threw is finished.
            for (int i = 0; i < steps.Count; i++)
            {
                if (steps[i].frame >= Time.frameCount) continue;
                bool done = true;
                try { done = steps[i].step(); }
                catch (Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message); }
                if (done) steps.RemoveAt(i--);
            }
        }
    }
}
