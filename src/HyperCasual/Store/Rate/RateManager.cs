/*
 * Decides when to show a rating dialog and records the player's answer. Stored data holds a state
 * (Unrated, Rated, Refusal), a score, a counter and the time of the last state change.
 * ShowRateDialog compares the time since that change with an interval chosen by state. The dialog
 * calls Rate or Postpone, which go through SetState and persist the data encrypted via
 * IOUtility.PlayerPrefs. Rate then sends low scores to a feedback email and high scores to the
 * store review page. Init must run first, since data is only created in Init or ResetData.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace HyperCasual.Store.Rate
{
    public class RateManager : SettingsObject<RateManager>, IInitializable
    {
        [SerializeField]
        private GameObject rateDialogPrefab = null;

        [NonSerialized]
        private RateDialog dialog;

        [Header("iOS")]
        [SerializeField]
        private int appStoreId = DefaultAppStoreId;
        private const int DefaultAppStoreId = 0;

        [Header("Android")]
        [SerializeField]
        private string emailAdress = DefaultEmailAdress;
        private const string DefaultEmailAdress = "hc+demo@studio.example";

        [Space]
        [SerializeField]
        private string titleLabelText = "Like our game?";
        /// <summary>
        /// Minimum wait between showings while still Unrated, that is after a postpone; the default
        /// is 12 hours.
        /// </summary>
        [SerializeField]
        private UnityTimeSpan intervalOnPostponed = UnityTimeSpan.CreateFromTotalHours(12);
        /// <summary>
        /// Wait before asking again once the state is Refusal.
        /// </summary>
        [SerializeField]
        private UnityTimeSpan intervalOnRefused = UnityTimeSpan.OneYear;
        [SerializeField]
        private string rateLabelText = "Rate now";
        [SerializeField]
        private string refuseLabelText = "No, thanks";
        [SerializeField]
        private string postponeLabelText = "Remind me later";

        private enum RateState
        {
            Unrated,
            Rated,
            Refusal
        }

        [Serializable]
        private class RateData
        {
            public RateState State = RateState.Unrated;
            public int RateScore = 0;
            /// <summary>
            /// Incremented on every SetState, so it counts answers given, not dialog openings.
            /// </summary>
            public int CountToShow = 0;

            [SerializeField]
            private string changedStateDateTime = DateTime.MinValue.ToString(CultureInfo.InvariantCulture);
            public DateTime ChangedStateDateTime
            {
                get
                {
                    return DateTime.Parse(this.changedStateDateTime, CultureInfo.InvariantCulture);
                }
                set
                {
                    this.changedStateDateTime = value.ToString(CultureInfo.InvariantCulture);
                }
            }

            public bool IsAfterFromRateAction(UnityTimeSpan interval)
            {
                // Uses local time. Example: postponed at 08:00 with a 12-hour interval, this turns
                // true at 20:00.
                var span = DateTime.Now - this.ChangedStateDateTime;
                return (span >= interval.ToTimeSpan());
            }
        }

        [NonSerialized]
        private RateData data;
        public int CountToShow => this.data.CountToShow;
        public int RateScore => this.data.RateScore;

        public void Init()
        {
            if (this.IsInitialized)
            {
                return;
            }
            this.IsInitialized = true;

            this.LoadData();
        }

        public bool ShowRateDialog()
        {
            // Example: fresh data is Unrated with a MinValue timestamp, so the first call shows
            // the dialog; after Postpone it stays hidden for intervalOnPostponed.
            switch (this.data.State)
            {
                case RateState.Unrated:
                    if (!this.data.IsAfterFromRateAction(this.intervalOnPostponed))
                    {
                        return false;
                    }
                    break;
                case RateState.Refusal:
                    if (!this.data.IsAfterFromRateAction(this.intervalOnRefused))
                    {
                        return false;
                    }
                    break;
                // A player who has rated is not asked again.
                case RateState.Rated:
                    // No Operation
                    return false;
            }

            // Reached only for Unrated or Refusal once their interval has passed.
            this.dialog = this.GetDialog();
            this.dialog.Show(this.titleLabelText);
            
            return true;
        }

        private RateDialog GetDialog()
        {
            // Unity's null comparison is also true after the previous dialog destroyed itself in
            // Hide, so a fresh prefab instance is made.
            if (this.dialog == null)
            {
                var obj = Instantiate(this.rateDialogPrefab);
                this.dialog = obj.GetComponent<RateDialog>();
            }
            return this.dialog;
        }

        public void OpenReviewPage()
        {
            // On iPhone this opens the review page for appStoreId; every other platform opens the
            // store listing for Application.identifier.
            var url = Application.platform == RuntimePlatform.IPhonePlayer
                ? string.Format("itms-apps://itunes.apple.com/app/id{0}?action=write-review", this.appStoreId)
                : string.Format("market://details?id={0}", Application.identifier);
            Application.OpenURL(url);
        }

        public void OpenMailer(string subject, string body)
        {
            // Subject and body go through Uri.EscapeDataString so spaces, & or ? in them stay
            // inside their own query parameter.
            var url = string.Format("mailto:{0}?subject={1}&body={2}", emailAdress, Uri.EscapeDataString(subject), Uri.EscapeDataString(body));
            Application.OpenURL(url);
        }

        public void Rate(int score)
        {
            this.SetState(RateState.Rated, score);
            // Scores 1–3 open a feedback email whose subject carries the product name and version;
            // 4 and 5 go to the review page. The state is saved before either opens.
            if (score < 4)
            {
                var subject = string.Format("{0}({1}) Feedback", Application.productName, Application.version);
                this.OpenMailer(subject, "Please tell us what you didn't like: ");
            }
            else
            {
                this.OpenReviewPage();
            }
        }

        public void Postpone()
        {
            // The state stays Unrated, but the fresh timestamp restarts the postpone interval.
            this.SetState(RateState.Unrated, 0);
        }

        private void SetState(RateState state, int score = 0)
        {
            this.data.State = state;
            this.data.RateScore = score;
            this.data.CountToShow++;
            this.data.ChangedStateDateTime = DateTime.Now;
            
            this.SaveData();
        }

        private void _RequestReview()
        {
        }

        public bool IsValid()
        {
            // Either field still at its default constant makes the settings invalid and logs an
            // error; the first failing check returns.
            if(this.appStoreId == DefaultAppStoreId)
            {
                Debug.LogError("You must set a vaild App ID in AppStore.");
                return false;                
            }
            if(this.emailAdress == DefaultEmailAdress)
            {
                Debug.LogError("You must set a vaild Email Adress.");
                return false;                
            }
            return true;
        }

        // ==============================================================
        // User Data
        // ==============================================================
        private const string RateDataKey = "RateData";

        private void LoadData()
        {
            this.data = IOUtility.PlayerPrefs.LoadEncryptedObject<RateData>(RateDataKey);
            // With no saved record the defaults apply: Unrated, score 0, counter 0.
            if (this.data == null)
            {
                this.data = new RateData();
            }
        }

        private void SaveData()
        {
            IOUtility.PlayerPrefs.SaveEncryptedObject(RateDataKey, this.data);
        }

        /// <summary>
        /// Inspector context-menu action; it deletes the stored record and returns to defaults, so
        /// the dialog can show again at once.
        /// </summary>
        [ContextMenu("Reset UserData")]
        public void ResetData()
        {
            IOUtility.PlayerPrefs.DeleteEncryptedKey(RateDataKey);
            this.data = new RateData();
        }
        // ==============================================================

        // ==============================================================
        // Interface
        // ==============================================================
        bool IInitializable.IsInitialized => this.IsInitialized;
        // ==============================================================
    }
}
