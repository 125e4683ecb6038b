// Stands in for the Android haptic-feedback device: each vibration prints one line.
using System;

namespace HyperCasual.Vibration
{
    public static class AndroidHapticFeedback
    {
        public static void Vibrate(long milliseconds) => Console.WriteLine($"Vibrate {milliseconds} ms");

        public static void Vibrate(long[] pattern, int repeat) => Console.WriteLine($"Vibrate pattern {string.Join(",", pattern)} repeat {repeat}");
    }
}
