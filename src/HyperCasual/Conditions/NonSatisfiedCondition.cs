/*
 * A Condition that never reports itself satisfied.
 */
namespace HyperCasual.Conditions
{
    public class NonSatisfiedCondition : Condition
    {
        public override bool IsSatisfied()
        {
            return false;
        }
    }
}
