/*
 * Before the first scene loads, initializes AchievementManager and then logs in through
 * UserDataManager, so both are ready for every scene's scripts.
 */
using HyperCasual.User;
using UnityEngine;

namespace HyperCasual
{
    public class RuntimeInitializer
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void InitializeBeforeSceneLoad()
        {
            SettingsObject<AchievementManager>.Instance.Init();
            SettingsObject<UserDataManager>.Instance.Login();
        }
    }
}
