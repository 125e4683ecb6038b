/*
 * Attribute that carries a lower bound for a serialized field; the parameterless form sets the
 * bound to 0.
 */
using UnityEngine;

namespace HyperCasual.Attributes
{
    public class Min : PropertyAttribute
    {
        public float min;

        public Min()
        {
            this.min = 0;
        }

        public Min(float min)
        {
            this.min = min;
        }
    }
}
