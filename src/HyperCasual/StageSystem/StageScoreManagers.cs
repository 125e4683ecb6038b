/*
 * Static factories that build StageScoreManager instances set up for lower-is-better scoring,
 * named modes or no cooperation.
 */
using HyperCasual.User;
using HyperCasual.Storages;

namespace HyperCasual.StageSystem {
	public class StageScoreManagers {
		public StageScoreManagers() {
		}

		/// <summary>
		/// pre &gt; next makes a lower score a record: with a best of 30, a score of 25 counts.
		/// </summary>
		public static StageScoreManager CreateLowerIsBetter(string name = StageScoreManager.DefaultKey) {
			return new StageScoreManager(name, (pre, next) => pre > next, KeyValueStore.Repo);
		}

		public static StageScoreManager CreateForHardMode() {
			return new StageScoreManager("Hard");
		}


		public static StageScoreManager CreateForEasyMode() {
			return new StageScoreManager("Easy");
		}

		/// <summary>
		/// Both flags off means Fail and Success skip the UserDataManager counters.
		/// </summary>
		public static StageScoreManager CreateForNoCoorperation(string name = StageScoreManager.DefaultKey) {
			return new StageScoreManager(name) {
				CoorperateWithUserDataManager = false,
				CoorperateWithAnalyticsManager = false
			};
		}


	}

}
