/*
 * Keeps per-stage play and clear statistics for one named mode, stored through key-value stores
 * from a repository. Stage IDs are grouped into buckets of 100, and each bucket is a separate
 * store cached in a dictionary. A metadata store holds the last played, last cleared and highest
 * cleared stage IDs. StartStage, Fail and Success each read a stage's ScoreSet, update its
 * counters and write it back. A flag set by StartStage keeps a play from being counted twice when
 * Fail or Success follows, and Fail and Success also report counts to UserDataManager unless that
 * cooperation is switched off.
 */
using System;
using System.Collections.Generic;
using HyperCasual.Storages;
using HyperCasual.User;

namespace HyperCasual.StageSystem {

    public class StageScoreManager {
        /// <summary>
        /// Keys inside the metadata store; each getter below falls back to 0 when its key is
        /// absent.
        /// </summary>
        private const string LastPlayStageIDKey = "LastPlayStageID";
        private const string LastClearStageIDKey = "LastClearStageID";
        private const string MaxClearStageIDKey = "MaxClearStageID";

        /// <summary>
        /// Name used by Default and by the default arguments of the StageScoreManagers factories.
        /// </summary>
        public const string DefaultKey = "Normal";

        /// <summary>
        /// Shared instance behind Default, created on first access.
        /// </summary>
        private static StageScoreManager instance;

        private KeyValueStore metaDataStore;

        /// <summary>
        /// Called as isBetterScore(currentBest, newScore); true means the new score replaces the
        /// best. The one-argument constructor passes pre &lt; next, so higher scores win there.
        /// </summary>
        private Func<long, long, bool> isBetterScore;

        private IKeyValueStoreRepository kvsRepository;

        private string name;

        /// <summary>
        /// Appended to the stage ID to key free-form stage data: stage 42 keeps its data under
        /// "42.Data" beside its ScoreSet under "42" in the same store.
        /// </summary>
        private const string DataSuffix = ".Data";


        /// <summary>
        /// Uses the shared KeyValueStore.Repo repository and higher-is-better scoring.
        /// </summary>
        public StageScoreManager(string name) : this(name, (long pre, long next) => pre < next, KeyValueStore.Repo) {

        }



        /// <summary>
        /// Holds one store per bucket key, so the repository is asked only once per bucket for this
        /// instance.
        /// </summary>
        Dictionary<string, KeyValueStore> scoreStores = new Dictionary<string, KeyValueStore>();

        /// <summary>
        /// Both cooperation flags start true, and the metadata store is fetched once here under
        /// name + ".MetaData", e.g. "Normal.MetaData".
        /// </summary>
        public StageScoreManager(string name, Func<long, long, bool> isBetterScore, IKeyValueStoreRepository keyValueStoreRepository) {
            this.name = name;
            this.isBetterScore = isBetterScore;
            this.kvsRepository = keyValueStoreRepository;
            CoorperateWithUserDataManager = true;
            CoorperateWithAnalyticsManager = true;

            metaDataStore = kvsRepository.Get(name + ".MetaData");
        }

        /// <summary>
        /// Built with the "Normal" name and higher-is-better comparison on first access, then
        /// reused.
        /// </summary>
        public static StageScoreManager Default {
            get {
                if (instance == null) {
                    instance = new StageScoreManager(DefaultKey);
                }
                return instance;
            }
        }

        public string Name {
            get {
                return name;
            }
        }

        public bool CoorperateWithUserDataManager {
            get; set;
        }

        public bool CoorperateWithAnalyticsManager {
            get; set;
        }

        public int LastPlayStageID {
            get {
                return metaDataStore.GetInt(LastPlayStageIDKey, 0);
            }
            set {
                metaDataStore.Set(LastPlayStageIDKey, value);
            }
        }

        public int LastClearStageID {
            get {
                return metaDataStore.GetInt(LastClearStageIDKey, 0);
            }
            set {
                metaDataStore.Set(LastClearStageIDKey, value);
            }
        }

        /// <summary>
        /// Success only raises this value, never lowers it.
        /// </summary>
        public int MaxClearStageID {
            get {
                return metaDataStore.GetInt(MaxClearStageIDKey, 0);
            }
            set {
                metaDataStore.Set(MaxClearStageIDKey, value);
            }
        }


        /// <summary>
        /// Rounds the ID down to its hundred: stage 257 gives "Normal.Til200" and stage 57 gives
        /// "Normal.Til0". Integer division truncates toward zero, so IDs from -99 to 99 all land in
        /// Til0. An override changes how stages are grouped into stores.
        /// </summary>
        protected virtual string ToKVSKey(int stageId) {
            return name + ".Til" + (stageId / 100 * 100);
        }

        private KeyValueStore GetStore(int stageId) {
            var key = ToKVSKey(stageId);
            if (scoreStores.ContainsKey(key)) {
                return scoreStores[key];
            }

            // The repository key repeats the name, so stage 257 of Normal opens the store
            // "Normal.Normal.Til200".
            var newStore = kvsRepository.Get(name + "." + key);
            scoreStores[key] = newStore;
            return newStore;
        }

        private string GetStageName(int stageId) {
            // Pads the ID to six digits, e.g. stage 42 of Normal gives "Normal:000042".
            return string.Format("{0}:{1:000000}", name, stageId);
        }

        public void StartStage(int stageId) {
            var store = GetStore(stageId);
            var key = stageId.ToString();
            ScoreSet scoreSet = null;
            if (store.HasKey(key)) {
                scoreSet = store.Get<ScoreSet>(key);
                // The play is counted here, and the flag tells the following Fail or Success not
                // to count it again.
                scoreSet.playCount++;
                scoreSet.isStartStageCalled = true;
            } else {
                scoreSet = new ScoreSet();
                scoreSet.playCount = 1;
                scoreSet.isStartStageCalled = true;
            }

            // The modified set is written back explicitly after being changed.
            store.SetMultiKeysScope(() => {
                store.Set(key, scoreSet);
            });

            metaDataStore.SetMultiKeysScope(() => {
                LastPlayStageID = stageId;
            });
        }


        public void Fail(int stageId) {
            var store = GetStore(stageId);

            var key = stageId.ToString();
            ScoreSet scoreSet = null;
            if (store.HasKey(key)) {
                scoreSet = store.Get<ScoreSet>(key);
                // Counts a play only if StartStage has not already counted it, then clears the
                // flag so the next attempt starts fresh.
                if (!scoreSet.isStartStageCalled) {
                    scoreSet.playCount++;
                }
                scoreSet.isStartStageCalled = false;
            } else {
                scoreSet = new ScoreSet();
                scoreSet.clearCount = 0;
                scoreSet.playCount = 1;
                scoreSet.isStartStageCalled = false;
            }

            store.SetMultiKeysScope(() => {
                store.Set(key, scoreSet);
            });

            metaDataStore.SetMultiKeysScope(() => {
                LastPlayStageID = stageId;
            });

            // Fail reports the play to the user totals and StartStage does not, so each finished
            // attempt is reported once.
            if (CoorperateWithUserDataManager) {
                SettingsObject<UserDataManager>.Instance.IncrementGamePlayCount(1);
            }
        }

        public bool Success(int stageId, long score, int continueCount) {

            var store = GetStore(stageId);


            bool isNewRecord = false;
            var key = stageId.ToString();
            ScoreSet scoreSet = null;
            if (store.HasKey(key)) {
                scoreSet = store.Get<ScoreSet>(key);
                scoreSet.clearCount++;
                scoreSet.lastScore = score;
                scoreSet.totalScore += score;

                scoreSet.totalContinueCount += continueCount;
                scoreSet.lastContinueCount = continueCount;

                if (!scoreSet.isStartStageCalled) {
                    scoreSet.playCount++;
                }
                scoreSet.isStartStageCalled = false;
                // The first clear always sets the record, replacing whatever bestScore the set
                // held from earlier StartStage or Fail calls. Later clears use the comparator:
                // with the default, a best of 120 and a score of 150 give a new record, and a
                // score of 120 does not.
                if (scoreSet.clearCount == 1 || isBetterScore(scoreSet.bestScore, score)) {
                    scoreSet.bestScore = score;
                    isNewRecord = true;
                }
            } else {
                // A first record created by a clear counts as one play, one clear and a new best.
                scoreSet = new ScoreSet();
                scoreSet.clearCount = 1;
                scoreSet.playCount = 1;
                scoreSet.lastScore = score;
                scoreSet.totalScore = score;
                scoreSet.bestScore = score;
                scoreSet.lastContinueCount = continueCount;
                scoreSet.totalContinueCount = continueCount;
                
                scoreSet.isStartStageCalled = false;
                isNewRecord = true;
            }

            store.SetMultiKeysScope(() => {
                store.Set(key, scoreSet);
            });

            metaDataStore.SetMultiKeysScope(() => {
                LastPlayStageID = stageId;
                LastClearStageID = stageId;
                // Keeps the highest cleared ID: clearing 5 after 8 leaves MaxClearStageID at 8
                // while LastClearStageID becomes 5.
                if (MaxClearStageID < stageId) {
                    MaxClearStageID = stageId;
                }
            });

            if (CoorperateWithUserDataManager) {
                SettingsObject<UserDataManager>.Instance.IncrementGamePlayCount(1);
                // Adds this clear's continues to the user's running total.
                SettingsObject<UserDataManager>.Instance.IncrementContinueCount(continueCount);
            }

            return isNewRecord;
        }

        public bool HasScoreSet(int stageId) {
            var store = GetStore(stageId);
            return store.HasKey(stageId.ToString());
        }

        /// <summary>
        /// Returns null when the stage has no record yet; GetBestScore relies on that.
        /// </summary>
        public ScoreSet GetScoreSet(int stageId) {
            var store = GetStore(stageId);

            if (store.HasKey(stageId.ToString())) {
                return store.Get<ScoreSet>(stageId.ToString());
            }

            return null;
        }

        /// <summary>
        /// defaultValue is used only when no ScoreSet exists. A stage that was started but never
        /// cleared returns whatever bestScore its set holds.
        /// </summary>
        public long GetBestScore(int stageId, long defaultValue = 0) {
            var sc = GetScoreSet(stageId);
            if (sc == null) {
                return defaultValue;
            }
            return sc.bestScore;
        }

        /// <summary>
        /// Written to the same bucket store as the stage's ScoreSet, without a multi-key scope.
        /// </summary>
        public void SaveStageData(int stageId, object data) {
            var store = GetStore(stageId);
            store.Set(stageId + DataSuffix, data);
        }

        public T LoadStageData<T>(int stageId) {
            var store = GetStore(stageId);
            return store.Get<T>(stageId + DataSuffix);
        }

        public void DeleteStageData(int stageId) {
            var store = GetStore(stageId);
            store.Remove(stageId + DataSuffix);
        }


    }


}
