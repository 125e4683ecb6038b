/*
 * A Condition that always reports itself satisfied.
 */
namespace HyperCasual.Conditions
{
    public class SatisfiedCondition : Condition
    {
        public override bool IsSatisfied()
        {
            return true;
        }
    }
}
