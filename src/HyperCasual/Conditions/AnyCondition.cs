/*
 * Combines conditions so the result holds when at least one of them does. Nulls are dropped when
 * it is built, an empty set is never satisfied, and checking stops at the first success.
 */
using System.Collections.Generic;
using System.Linq;

namespace HyperCasual.Conditions
{
    public class AnyCondition : Condition
    {
        List<Condition> conditions = new List<Condition>();
        public AnyCondition(params Condition[] conditions)
        {
            this.conditions = new List<Condition>(conditions).Where(c => c != null).ToList();
        }
        public override bool IsSatisfied()
        {
            //いずれかの条件を満たしていれば、Trueを返す
            return conditions.Any(c => c.IsSatisfied());
        }

        public override string ToString()
        {
            var names = new List<string>();
            foreach (var c in conditions)
            {
                names.Add(c.ToString());
            }
            // Nests the child descriptions inside brackets, joined by commas.
            return $"[{nameof(AnyCondition)}({string.Join(",", names.ToArray())})]";
        }
    }
}
