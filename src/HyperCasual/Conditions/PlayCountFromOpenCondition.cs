/*
 * Condition decided by the games played since the app was opened, as UserDataManager counts them.
 */
using HyperCasual.User;

namespace HyperCasual.Conditions
{
    /// <summary>
    /// アプリ起動後のプレイ回数の条件判定を行うコンディション.
    /// </summary>
    public class PlayCountFromOpenCondition : CountCondition
    {
        public PlayCountFromOpenCondition(int count, Calculator.CompareOperation compare)
            : base(count, compare)
        {
        }

        public override bool IsSatisfied()
        {
            return Calculator.Calculate(UserDataManager.Instance.GetCurrentGames(), compare, count);
        }
    }
}
