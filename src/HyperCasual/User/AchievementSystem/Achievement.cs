/*
 * Holds one achievement: its key, group and description, a condition that unlocks it once, and
 * optional callbacks that report progress as a number and as text. The setup methods return the
 * same instance, so registration can be chained. Unlocking sets a serialized flag and raises
 * OnAchieved, which a manager uses to persist the achievement.
 */
using System;
using UnityEngine;

namespace HyperCasual.User.AchievementSystem
{
    [Serializable]
    public class Achievement
    {
        //状態変化を保存して通知している変数
        [SerializeField] protected bool isAchieved = false;

        public Achievement(string key, string group, string description, Func<bool> achievingCondition)
        {
            this.Key = key;
            this.Description = description;
            this.AchievingCondition = achievingCondition;
            this.GroupName = group;
        }

        public string Key { get; protected set; }

        public string Description { get; protected set; }

        public bool IsAchieved
        {
            get { return isAchieved; }
        }

        protected Func<bool> AchievingCondition = () => true;

        protected Func<string> makeRatioText = null;

        protected Func<float> makeRatio = null;

        /// <summary>
        /// Both progress properties invoke their callback directly, so reading one before its
        /// Register method has been called throws a NullReferenceException.
        /// </summary>
        public string RatioText => makeRatioText.Invoke();

        public float Ratio => makeRatio.Invoke();

        /// <summary>
        /// The event's backing field is kept out of serialization, so only the data is stored and
        /// the listeners are not.
        /// </summary>
        [field: NonSerialized]
        public event Action<Achievement> OnAchieved;

        public Achievement AddListenerOnAchieved(Action<Achievement> action)
        {
            this.OnAchieved += action;
            return this;
        }

        public Achievement RegisterRatioTextFunc(Func<string> func)
        {
            makeRatioText = func;
            return this;
        }

        public Achievement RegisterRatioFunc(Func<float> func)
        {
            makeRatio = func;
            return this;
        }

        /// <summary>
        /// Returns true only on the call that performs the unlock. Later calls return false because
        /// canUnlockFirst checks isAchieved first, so listeners fire once through this path.
        /// </summary>
        public bool TryAchieving()
        {
            if (canUnlockFirst)
            {
                Achieve();
                return true;
            }

            return false;
        }

        public string GroupName { get; private set; }

        protected void Achieve()
        {
            isAchieved = true;
            OnAchieved?.Invoke(this);
        }

        protected virtual bool canUnlockFirst => !isAchieved && AchievingCondition();
    }
}
