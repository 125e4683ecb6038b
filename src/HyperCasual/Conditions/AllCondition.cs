/*
 * Combines conditions so the result holds only when every one of them does. Nulls are dropped when
 * it is built, an empty set counts as satisfied, and checking stops at the first failure.
 */
using System.Collections.Generic;
using System.Linq;

namespace HyperCasual.Conditions
{
    public class AllCondition : Condition
    {
        List<Condition> conditions = new List<Condition>();
        public AllCondition(params Condition[] conditions)
        {
            this.conditions = new List<Condition>(conditions).Where(c => c != null).ToList();
        }
        public override bool IsSatisfied()
        {
            //すべての条件を満たしていれば、Trueを返す
            return conditions.All(c => c.IsSatisfied());
        }

        public override string ToString()
        {
            var names = new List<string>();
            foreach (var c in conditions)
            {
                names.Add(c.ToString());
            }
            // Nests the child descriptions inside brackets, joined by commas.
            return $"[{nameof(AllCondition)}({string.Join(",", names.ToArray())})]";
        }
    }
}
