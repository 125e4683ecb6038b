/*
 * Defines an achievement asset that compares a user statistic, chosen by AchievementType, against
 * Value with a configurable comparison. GetKey builds and caches an identifier. IsCompleted tests
 * a value supplied by the caller, while GetCurrentValue reads the live statistic from
 * UserDataManager to produce the progress text and ratio. Equality and hashing use type,
 * comparison and value only.
 */
using System;
using HyperCasual;
using UnityEngine;
using UnityEngine.Events;


namespace HyperCasual.User
{
    public class Achievement : AchievementBase
    {
        [SerializeField]
        private AchievementType type;

        [SerializeField]
        private Calculator.CompareOperation compare = Calculator.CompareOperation.GreaterThanOrEqualTo;

        private bool isUsedSpecialDescription = false;

        public override string GetKey(bool refresh = false)
        {
            // The key is built once and reused; pass refresh after changing fields. For example,
            // TotalScore with value 1000 yields type, short compare text and 1000 joined by
            // underscores, and the extension-parameter types insert paramName after the type.
            if (refresh || string.IsNullOrEmpty(key))
            {
                if (type == AchievementType.BestExtensionParam || type == AchievementType.TotalExtensionParam)
                {
                    key = string.Format("{0}_{1}_{2}_{3}", type.ToString(), this.paramName, Calculator.ToShortString(compare), value);
                }
                else
                {
                    key = string.Format("{0}_{1}_{2}", type.ToString(), Calculator.ToShortString(compare), value);
                }
            }
            return key;
        }

        /// <summary>
        /// Unity serializes enums by their numeric value, so changing these numbers would change
        /// which type existing assets point to.
        /// </summary>
        public enum AchievementType
        {
            TotalGames = 2,
            TotalLoginDays = 12,
            ContinuousLoginDays = 13,
            BestScore = 21,
            TotalScore = 22,
            TotalContinueTimes = 32,
            BestExtensionParam = 101,
            TotalExtensionParam = 102
        }

        public AchievementType Type
        {
            get
            {
                return type;
            }
        }

        public Calculator.CompareOperation Compare
        {
            get
            {
                return compare;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }
            Achievement that = (Achievement)obj;
            // paramName is not part of equality or the hash.
            return this.Type == that.Type && this.Compare == that.Compare && this.Value == that.Value;
        }

        public override int GetHashCode()
        {
            return this.Type.GetHashCode() ^ this.Compare.GetHashCode() ^ this.Value.GetHashCode();
        }

        public override bool IsCompleted(int value, string key)
        {
            switch (type)
            {
                case AchievementType.BestExtensionParam:
                case AchievementType.TotalExtensionParam:
                    // Extension-parameter achievements also need the supplied key to equal
                    // paramName; every other type ignores the key.
                    return key == paramName && Calculator.Calculate(value, this.Compare, Value);
                default:
                    return Calculator.Calculate(value, this.Compare, Value);
            }
        }

        public override string GetDescription()
        {
            if (isUsedSpecialDescription)
            {
                return howToUnlockText;
            }
            switch (this.Type)
            {
                case AchievementType.TotalLoginDays:
                    return string.Format("Play {0} days in total", Value);
                case AchievementType.ContinuousLoginDays:
                    return string.Format("Play {0} consecutive days", Value);
                case AchievementType.BestScore:
                    return string.Format("Score {0} points in a game", Value);
                case AchievementType.TotalScore:
                    return string.Format("Score {0} points in total", Value);
                case AchievementType.BestExtensionParam:
                    return string.Format("Complete {0} {1} in a game", Value, this.paramName);
                case AchievementType.TotalExtensionParam:
                    return string.Format("Complete {0} {1} in total", Value, this.paramName);
                case AchievementType.TotalGames:
                    return string.Format("Play {0} times", Value);
                case AchievementType.TotalContinueTimes:
                    return string.Format("Continue {0} times in total", Value);
            }
            // Reached only for numeric values outside the named members.
            return string.Empty;
        }

        public override string GetRatioText()
        {
            int currentValue = GetCurrentValue(this.Type);
            int numerator = Value;
            return string.Format("{0}/{1}", currentValue, numerator);
        }

        public override float GetRatio()
        {
            // Once unlocked, the ratio is 1 whatever the statistic. Otherwise 30 of 100 gives 0.3;
            // the result is not clamped, so 150 gives 1.5, and a Value of 0 divides by zero.
            if (IsUnlocked)
            {
                return 1;
            }
            int currentValue = GetCurrentValue(this.Type);
            int max = Value;
            return (float)currentValue / max;
        }

        public int GetCurrentValue(AchievementType type)
        {
            switch (type)
            {
                case AchievementType.TotalLoginDays:
                    return UserDataManager.Instance.GetTotalLoginDays();
                case AchievementType.ContinuousLoginDays:
                    return UserDataManager.Instance.GetContinuousLoginDays();
                case AchievementType.BestScore:
                    return UserDataManager.Instance.GetBestScore();
                case AchievementType.TotalScore:
                    return UserDataManager.Instance.GetTotalScore();
                case AchievementType.BestExtensionParam:
                    return UserDataManager.Instance.GetBestValue(this.paramName);
                case AchievementType.TotalExtensionParam:
                    return UserDataManager.Instance.GetTotalValue(this.paramName);
                case AchievementType.TotalGames:
                    return UserDataManager.Instance.GetTotalGames();
                case AchievementType.TotalContinueTimes:
                    return UserDataManager.Instance.GetTotalContinues();
            }
            // -1 marks an unrecognised type.
            return -1;
        }
    }

}
