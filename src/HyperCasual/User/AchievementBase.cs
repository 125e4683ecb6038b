/*
 * Abstract asset base holding the data shared by achievements: a parameter name, custom unlock
 * text, the target value, the unlocked flag and a key cache for subclasses. Subclasses supply the
 * key, the completion test and the progress figures. Lock and Unlock set the flag from within the
 * assembly.
 */
using UnityEngine;
using UnityEngine.Events;

namespace HyperCasual.User
{
    public abstract class AchievementBase : ScriptableObject
    {
        protected string key;

        [SerializeField]
        protected string paramName;

        [SerializeField]
        protected string howToUnlockText;

        [SerializeField]
        protected int value;

        [SerializeField]
        protected bool isUnlocked;


        public string ParamName
		{
			get
			{
                return paramName;
			}
            internal set
			{
                paramName = value;
			}
		}

        public abstract string GetKey(bool refresh = false);

		public virtual string GetDescription()
		{
            // Custom unlock text, when set, takes priority. Otherwise the text reads as the value
            // followed by the parameter name and "in a game".
            if (!string.IsNullOrEmpty(this.howToUnlockText))
                return this.howToUnlockText;
            return string.Format("{0} {1} in a game", this.Value, this.paramName);
        }

        public abstract bool IsCompleted(int value, string key);

        public abstract string GetRatioText();

        public abstract float GetRatio();

        public int Value
        {
            get
            {
                return value;
            }
        }

        public virtual bool IsUnlocked
        {
            get
            {
                return isUnlocked;
            }
        }

        internal void Lock()
        {
            isUnlocked = false;
        }

        internal void Unlock()
        {
            isUnlocked = true;
        }
    }
}
