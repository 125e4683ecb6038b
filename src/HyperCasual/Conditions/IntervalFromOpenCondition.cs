/*
 * Condition decided by seconds elapsed since the game started, compared against the stored span.
 */
using UnityEngine;

namespace HyperCasual.Conditions
{
    /// <summary>
    /// アプリ起動後の時間間隔[時刻]の条件判定を行うコンディション.
    /// </summary>
    public class IntervalFromOpenCondition : IntervalCondition
    {
        /// <summary>
        /// アプリ起動後の時間間隔コンディションをコンストラクタ.
        /// </summary>
        /// <param name="span">時間間隔</param>
        /// <param name="compare">比較方法</param>
        public IntervalFromOpenCondition(UnityTimeSpan span, Calculator.CompareOperation compare)
            : base(span, compare)
        {
        }

        /// <summary>
        /// 条件を満たしているか.
        /// </summary>
        /// <returns>条件を満たしていればtrue</returns>
        public override bool IsSatisfied()
        {
            // Time.time is scaled game time at the start of the frame, so a timeScale of zero also
            // stops this count, and the span is converted to total seconds to match.
            float diff = Time.time;
            return Calculator.Calculate(diff, compare, span.ToTotalSeconds());
        }
    }
}
