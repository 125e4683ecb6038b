/*
 * Condition decided by how long ago the app was installed, as UserDataManager reports it.
 */
using HyperCasual.User;

namespace HyperCasual.Conditions
{
    /// <summary>
    /// インストール後の時間間隔[時刻]の条件判定を行うコンディション.
    /// </summary>
    public class IntervalFromInstallCondition : IntervalCondition
    {
        /// <summary>
        /// インストール後の時間間隔コンディションをコンストラクタ.
        /// </summary>
        /// <param name="span">時間間隔</param>
        /// <param name="compare">比較方法</param>
        public IntervalFromInstallCondition(UnityTimeSpan span, Calculator.CompareOperation compare)
            : base(span, compare)
        {
        }

        /// <summary>
        /// 条件を満たしているか.
        /// </summary>
        /// <returns>条件を満たしていればtrue</returns>
        public override bool IsSatisfied()
        {
            var diff = UserDataManager.Instance.GetTimeSpanFromInstall();
            // The elapsed time is passed first and the span second, with both converted to
            // TimeSpan so the types match.
            return Calculator.Calculate(diff, compare, span.ToTimeSpan());
        }
    }
}
