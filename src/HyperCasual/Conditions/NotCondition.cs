/*
 * Inverts another condition: satisfied exactly when the wrapped one is not.
 */
namespace HyperCasual.Conditions
{
    public class NotCondition : Condition
    {
        Condition condition;

        public NotCondition(Condition condition)
        {
            this.condition = condition;
        }

        public override bool IsSatisfied()
        {
            return !condition.IsSatisfied();
        }

        public override string ToString()
        {
            return $"[{nameof(NotCondition)}({condition})]";
        }
    }
}
