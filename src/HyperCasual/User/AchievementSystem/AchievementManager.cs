/*
 * Builds and tracks achievements for one named store, reloading each one if it was saved before
 * and saving it again whenever it unlocks. A caller creates achievements through
 * MakeNewAchievement, then calls CheckAllAchievement to test every registered condition in one
 * pass and write the results with a single save. Each Get call makes a fresh manager, so two
 * managers with the same key share storage but not their lists.
 */
using System.Collections.Generic;
using System.Linq;
using HyperCasual.Storages;

namespace HyperCasual.User.AchievementSystem
{
    //実績を登録、保存するクラス
    public class AchievementManager
    {
        KeyValueStore store = null;
        const string defaultKvsKey = "__Default";

        /// <summary>
        /// シングルトン化はしない
        /// </summary>
        protected AchievementManager(KeyValueStore store)
        {
            this.store = store;
        }

        public static AchievementManager Get(string key = defaultKvsKey)
            => new AchievementManager(KeyValueStore.Get($"__HyperCommonAchievement.{key}"));

        protected List<Achievement> Achievements = new List<Achievement>();

        /// <summary>
        /// 達成条件を作成する
        /// </summary>
        public virtual Achievement MakeNewAchievement(string key, string description, System.Func<bool> achievingCondition, string groupName = "Default")
        {
            // Reuses the stored object for this group and key, so its achieved state survives a
            // restart. A new object is built from the arguments only when nothing is stored.
            Achievement achievement = GetAchievement<Achievement>(key, groupName);
            if (achievement == null)
            {
                achievement = new Achievement(key, groupName, description, achievingCondition);
            }

            Achievements.Add(achievement);
            achievement.OnAchieved += SaveAchievement;
            return achievement;
        }

        /// <summary>
        /// 引数の実績を除いたすべての実績が解除されているかを返す
        /// </summary>
        public bool IsAchievedAllExceptFor(Achievement achievement)
        {
            // Compares by reference, and returns true when the list holds no other achievement.
            return Achievements.Where(a => a != achievement).All(a => a.IsAchieved);
        }

        /// <summary>
        /// 登録したすべての実績に自動解除されていないかチェック
        /// </summary>
        public void CheckAllAchievement()
        {
            //一々保存しないように
            store.AutoSave = false;

            foreach (Achievement achievement in Achievements)
            {
                achievement.TryAchieving();
            }

            store.AutoSave = true;
            store.Save();
        }

        /// <summary>
        /// プレイヤーの実績をリセット
        /// </summary>
        public static void ResetAllAchievement(string key = defaultKvsKey)
        {
            KeyValueStore.Get($"__HyperCommonAchievement.{key}").RemoveAll();
        }

        public void Reset()
        {
            store.RemoveAll();
        }

        protected void SaveAchievement(Achievement achievement)
        {
            // Stored under the group, then the key; for example, group Default and key Win10 give
            // the id Default_Win10, which is the same id GetAchievement reads.
            store.Set($"{achievement.GroupName}_{achievement.Key}", achievement);
        }

        protected T GetAchievement<T>(string key, string groupName)
        {
            string id = $"{groupName}_{key}";
            if (store.HasKey(id))
            {
                return store.Get<T>(id);
            }

            return default;
        }
    }
}
