/*
 * Attribute that carries an upper bound for a serialized field; the parameterless form sets the
 * bound to 0.
 */
using UnityEngine;

namespace HyperCasual.Attributes
{
    public class Max : PropertyAttribute
    {
        public float max;

        public Max()
        {
            this.max = 0;
        }

        public Max(float max)
        {
            this.max = max;
        }
    }
}
