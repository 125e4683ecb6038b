/*
 * Base for conditions that compare an elapsed time against a stored span using a stored
 * comparison, with each subclass choosing in IsSatisfied which elapsed time to measure.
 */
namespace HyperCasual.Conditions
{
    /// <summary>
    /// 時間間隔[時刻]の条件判定を行うコンディション.
    /// </summary>
    public abstract class IntervalCondition : Condition
    {
        /// <summary>
        /// 時刻.
        /// </summary>
        protected UnityTimeSpan span = UnityTimeSpan.CreateFromTotalSeconds(0);

        /// <summary>
        ///　比較方法.
        /// </summary>
        protected Calculator.CompareOperation compare = Calculator.CompareOperation.LessThanOrEqualTo;

        /// <summary>
        /// 時間間隔コンディションをコンストラクタ.
        /// </summary>
        /// <param name="span">時間間隔</param>
        /// <param name="compare">比較方法</param>
        public IntervalCondition(UnityTimeSpan span, Calculator.CompareOperation compare)
        {
            // Both fields replace their defaults of zero seconds and LessThanOrEqualTo.
            this.span = span;
            this.compare = compare;
        }

        /// <summary>
        /// 判定条件の文字列表現を返却する.
        /// </summary>
        /// <returns>判定条件の文字列表現</returns>
        public override string ToString()
        {
            // Joins the class tag, the operator's mark and the span inside brackets with no
            // separators.
            return string.Format("[{0}{1}{2}]", "IntervalCondition", Calculator.ToMarkString(compare), span);
        }
    }
}
