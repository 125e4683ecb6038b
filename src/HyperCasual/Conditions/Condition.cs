/*
 * Defines an abstract yes/no check, IsSatisfied, along with a static factory that returns a new
 * Condition for each request, so callers never build the concrete classes themselves. The factory
 * offers fixed results, combinations over arrays, negation, random probability, play counts and
 * elapsed time since install or since open, and a wrapped delegate. Count and time checks take a
 * comparison operator that defaults to LessThanOrEqualTo, and the overloads taking float seconds
 * turn them into a UnityTimeSpan first. CountCondition holds the count and operator that the
 * count-based checks share.
 */
using UnityEngine;
using System;

namespace HyperCasual.Conditions
{

    /// <summary>
    /// 条件を表すクラスの基底クラスです.
    /// </summary>
    public abstract class Condition
    {
        /// <summary>
        /// 条件を検査します.
        /// </summary>
        /// <returns>条件が成立している場合はtrue、成立していない場合はfalseを返します.</returns>
        public abstract bool IsSatisfied(); 
    }

    /// <summary>
    /// 条件を取得するファクトリクラスです.
    /// </summary>
    public static class ConditionFactory
    {
        /// <summary>
        /// 常に条件を満たしていると判定するクラスです.
        /// </summary>
        /// <returns>新規に生成されたConditionクラスのインスタンス.</returns>
        public static Condition Satisfied()
        {
            return new SatisfiedCondition();
        }

        /// <summary>
        /// 常に条件を満たしていないと判定するクラスです.
        /// </summary>
        /// <returns>新規に生成されたConditionクラスのインスタンス.</returns>
        public static Condition NonSatisfied()
        {
            return new NonSatisfiedCondition();
        }

        /// <summary>
        /// 全ての条件を満たしているかどうかを判定するクラスです.
        /// </summary>
        /// <param name="conditions">比較演算を行う対象の条件の配列.</param>
        /// <returns>新規に生成されたConditionクラスのインスタンス.</returns>
        public static Condition All(params Condition[] conditions)
        {
            // The array passed through params is handed to the new condition as it is.
            return new AllCondition(conditions);
        }

        /// <summary>
        /// 何れかの条件を満たしているかどうかを判定するクラスです.
        /// </summary>
        /// <param name="conditions">比較演算を行う対象の条件の配列.</param>
        /// <returns>新規に生成されたConditionクラスのインスタンス.</returns>
        public static Condition Any(params Condition[] conditions)
        {
            return new AnyCondition(conditions);
        }

        /// <summary>
        /// 条件を満たしているかどうかを反転判定するクラスです.
        /// </summary>
        /// <param name="condition">判定する条件.</param>
        /// <returns>新規に生成されたConditionクラスのインスタンス.</returns>
        public static Condition Not(this Condition condition)
        {
            // Because it is declared with this, it can be called as condition.Not() as well as
            // through the factory.
            return new NotCondition(condition);
        }

        /// <summary>
        /// 確率を条件とするクラスです.
        /// </summary>
        /// <param name="rate">判定される確率(0～1).</param>
        /// <returns>新規に生成されたConditionクラスのインスタンス.</returns>
        public static Condition Probability(float rate)
        {
            return new ProbabilityCondition(rate);
        }

        /// <summary>
        /// アプリのインストール後のプレイ回数を条件とするクラスです.
        /// </summary>
        /// <param name="count">判定される値.</param>
        /// <param name="compare">判定に使う比較演算子.原則としてLessThan系を使用してください.</param>
        /// <returns>新規に生成されたConditionクラスのインスタンス.</returns>
        public static Condition PlayCountFromInstall(int count, Calculator.CompareOperation compare = Calculator.CompareOperation.LessThanOrEqualTo)
        {
            return new PlayCountFromInstallCondition(count, compare);
        }

        /// <summary>
        /// アプリのインストール後の経過時間を条件とするクラスです.
        /// </summary>
        /// <param name="span">判定される値.</param>
        /// <param name="compare">判定に使う比較演算子.原則としてLessThan系を使用してください.</param>
        /// <returns>新規に生成されたConditionクラスのインスタンス.</returns>
        public static Condition IntervalFromInstall(UnityTimeSpan span, Calculator.CompareOperation compare = Calculator.CompareOperation.LessThanOrEqualTo)
        {
            return new IntervalFromInstallCondition(span, compare);
        }

        /// <summary>
        /// アプリのインストール後の経過秒を条件とするクラスです.
        /// </summary>
        /// <param name="seconds">判定される経過秒.</param>
        /// <param name="compare">判定に使う比較演算子.原則としてLessThan系を使用してください.</param>
        /// <returns>新規に生成されたConditionクラスのインスタンス.</returns>
        public static Condition IntervalFromInstall(float seconds, Calculator.CompareOperation compare = Calculator.CompareOperation.LessThanOrEqualTo)
        {
            // Same check as the UnityTimeSpan overload; the seconds are only turned into a span
            // first.
            return new IntervalFromInstallCondition(UnityTimeSpan.CreateFromTotalSeconds(seconds), compare);
        }

        /// <summary>
        /// アプリの起動後のプレイ回数を条件とするクラスです.
        /// </summary>
        /// <param name="count">判定される値.</param>
        /// <param name="compare">判定に使う比較演算子.原則としてLessThan系を使用してください.</param>
        /// <returns>新規に生成されたConditionクラスのインスタンス.</returns>
        public static Condition PlayCountFromOpen(int count, Calculator.CompareOperation compare = Calculator.CompareOperation.LessThanOrEqualTo)
        {
            return new PlayCountFromOpenCondition(count, compare);
        }

        /// <summary>
        /// アプリの起動後の経過時間を条件とするクラスです.
        /// </summary>
        /// <param name="span">判定される値.</param>
        /// <param name="compare">判定に使う比較演算子.原則としてLessThan系を使用してください.</param>
        /// <returns>新規に生成されたConditionクラスのインスタンス.</returns>
        public static Condition IntervalFromOpen(UnityTimeSpan span, Calculator.CompareOperation compare = Calculator.CompareOperation.LessThanOrEqualTo)
        {
            return new IntervalFromOpenCondition(span, compare);
        }

        /// <summary>
        /// アプリの起動後の経過秒を条件とするクラスです.
        /// </summary>
        /// <param name="seconds">判定される経過秒.</param>
        /// <param name="compare">判定に使う比較演算子.原則としてLessThan系を使用してください.</param>
        /// <returns>新規に生成されたConditionクラスのインスタンス.</returns>
        public static Condition IntervalFromOpen(float seconds, Calculator.CompareOperation compare = Calculator.CompareOperation.LessThanOrEqualTo)
        {
            // Same check as the UnityTimeSpan overload; the seconds are only turned into a span
            // first.
            return new IntervalFromOpenCondition(UnityTimeSpan.CreateFromTotalSeconds(seconds), compare);
        }

        /// <summary>
        /// 外部のBool処理を元に条件を満たしているかどうかを判定するクラスです.
        /// </summary>
        /// <param name="e">判定処理を持つメソッドへの参照.</param>
        /// <returns>新規に生成されたConditionクラスのインスタンス.</returns>
        public static Condition Wrapped(Func<bool> e)
        {
            return new WrappedCondition(e);
        }
    }

    /// <summary>
    /// 回数を条件とした抽象クラスです.
    /// </summary>
    public abstract class CountCondition : Condition
    {
        protected int count;
        /// <summary>
        /// The constructor always sets this field, so the initializer's value is always replaced.
        /// </summary>
        protected Calculator.CompareOperation compare = Calculator.CompareOperation.LessThanOrEqualTo;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="count">判定される値.</param>
        /// <param name="compare">判定に使う比較演算子.原則としてLessThan系を使用してください.</param>
        public CountCondition(int count, Calculator.CompareOperation compare)
        {
            this.count  = count;
            this.compare = compare;
        }

        public override string ToString()
        {
            // Gives "[CountCondition", then the operator's mark from Calculator.ToMarkString, then
            // the count, then "]".
            return $"[{"CountCondition"}{Calculator.ToMarkString(compare)}{count}]";
        }
    }
}
