/*
 * Condition decided by the games played since install, as UserDataManager counts them.
 */
using HyperCasual.User;

namespace HyperCasual.Conditions
{
    /// <summary>
    /// インストール後のプレイ回数の条件判定を行うコンディション.
    /// </summary>
    public class PlayCountFromInstallCondition : CountCondition
    {
        public PlayCountFromInstallCondition(int count, Calculator.CompareOperation compare)
            : base(count, compare)
        {
        }

        public override bool IsSatisfied()
        {
            return Calculator.Calculate(UserDataManager.Instance.GetTotalGames(), compare, count);
        }
    }
}
