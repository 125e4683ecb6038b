/*
 * A time span that Unity can serialize, kept as total seconds, and turned into a TimeSpan or
 * seconds for comparisons.
 */
using System;
using UnityEngine;

namespace HyperCasual
{
    [Serializable]
    public class UnityTimeSpan
    {
        [SerializeField]
        float totalSeconds;

        public static UnityTimeSpan OneYear => CreateFromTotalHours(24 * 365);

        public static UnityTimeSpan CreateFromTotalSeconds(float seconds)
        {
            return new UnityTimeSpan { totalSeconds = seconds };
        }

        public static UnityTimeSpan CreateFromTotalHours(float hours)
        {
            return CreateFromTotalSeconds(hours * 3600);
        }

        public TimeSpan ToTimeSpan()
        {
            return TimeSpan.FromSeconds(totalSeconds);
        }

        public float ToTotalSeconds()
        {
            return totalSeconds;
        }

        /// <summary>
        /// The span as TimeSpan writes it, such as "12:00:00".
        /// </summary>
        public override string ToString()
        {
            return ToTimeSpan().ToString();
        }
    }
}
