/*
 * Satisfied at random with the given rate (0 to 1), drawn anew on each check from Random.value.
 */
using UnityEngine;

namespace HyperCasual.Conditions
{
    public class ProbabilityCondition : Condition
    {
        float rate;

        public ProbabilityCondition(float rate)
        {
            this.rate = rate;
        }

        public override bool IsSatisfied()
        {
            return Random.value < rate;
        }

        public override string ToString()
        {
            return $"[{nameof(ProbabilityCondition)}{rate}]";
        }
    }
}
