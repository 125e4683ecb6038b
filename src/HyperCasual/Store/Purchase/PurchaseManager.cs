/*
 * Coordinates in-app purchases. It forwards purchase, restore and product-info calls to a
 * UnityIapPurchaseAdapter and keeps a list of registered purchase buttons. It disables those
 * buttons while a purchase or restore is in flight and re-enables them when the adapter calls
 * back. A successful purchase or restore also re-runs UpdateButton on every button. Non-consumable
 * product ids are kept in a list persisted through IOUtility.PlayerPrefs' encrypted object calls
 * under a fixed key, and HasProduct reads that list. Init must run before the other members, since
 * the adapter is only assigned there and data only there or in ResetData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using HyperCasual.Store.Purchase.Adapters;

namespace HyperCasual.Store.Purchase
{
	public class PurchaseManager : SettingsObject<PurchaseManager>, IInitializable, IPurchaseAdapter
    {
        /// <summary>
        /// Created in Init; every store call goes through it.
        /// </summary>
        IPurchaseAdapter adapter;

        public enum Error
        {
            Processing,            // 処理中
            FailedToInitalize,     // 初期化失敗
            InvalidItem,           // 無効なアイテム
            NetworkUnavailable,    // ネットワーク未接続
            NotSupported,          // サポート対象外
            DeviceSettingsUnavailable,  // 端末の設定が制限されている
            StoreError,            // ストアエラー
            UserCancelled,         // ユーザーまたはシステムによりトランザクション中断
            Unknown
        }

        // ==============================================================
        // Initialize
        // ==============================================================
        public void Init()
        {
            // Repeated Init calls are ignored, so data is loaded and the adapter created only on
            // the first call.
            if (this.IsInitialized)
            {
                return;
            }
            this.IsInitialized = true;

            this.LoadData();

            this.adapter = new UnityIapPurchaseAdapter();
        }
        // ==============================================================

        // ==============================================================
        // Button
        // ==============================================================
        [NonSerialized]
        private List<IPurchaseButton> buttons = new List<IPurchaseButton>();
        /// <summary>
        /// Remembers the last enable or disable, so a button that registers mid-purchase starts
        /// disabled too.
        /// </summary>
        [NonSerialized]
        private bool isAvailableButton = true;

        public void AddButton(IPurchaseButton button)
        {
            // Duplicates are not added, but EnableButton still runs, so a re-registered button
            // picks up the current flag.
            if (!this.buttons.Contains(button))
            {
                this.buttons.Add(button);
            }
            button.EnableButton(this.isAvailableButton);
        }

        public bool RemoveButton(IPurchaseButton button)
        {
            // Returns false if the button was not registered.
            return this.buttons.Remove(button);
        }

        private void UpdateAllButtons()
        {
            foreach (var button in this.buttons)
            {
                // Each button reloads its product info and recomputes its state in
                // PurchaseButton.UpdateButton.
                button.UpdateButton();
            }
        }

        private void EnableAllButtons()
        {
            this.isAvailableButton = true;
            foreach (var button in this.buttons)
            {
                button.EnableButton(this.isAvailableButton);
            }
        }

        private void DisableAllButtons()
        {
            this.isAvailableButton = false;
            foreach (var button in this.buttons)
            {
                button.EnableButton(this.isAvailableButton);
            }
        }
        // ==============================================================

        // ==============================================================
        // Interface
        // ==============================================================
        bool IInitializable.IsInitialized { get { return this.IsInitialized; } }

        /// <summary>
        /// 処理中に連続でpurchaseを呼ぶと不具合の元になるので、すべてのボタンを無効化しておくこと
        /// </summary>
        public void Purchase(string unityProductId, Action<ProductInfo> onSuccess, Action<ProductInfo, Error> onFailure)
        {
            // Both callbacks are required; a null one throws before any button is disabled.
            if (onSuccess == null) { throw new ArgumentNullException("onSuccess"); }
            if (onFailure == null) { throw new ArgumentNullException("onFailure"); }

            // 処理中に連続でpurchaseを呼ぶと不具合の元になるので、すべてのボタンを無効化
            this.DisableAllButtons();

            // Buttons are re-enabled before the refresh, so each button's own SetState decides its
            // final interactability; the caller's onSuccess runs last.
            Action<ProductInfo> successWrapper = (p) =>
            {
                // 購入ボタンを有効化
                this.EnableAllButtons();
                this.UpdateAllButtons();

                if (onSuccess != null) { onSuccess(p); }
            };

            // On failure buttons are only re-enabled, not refreshed; restoring each button's state
            // is left to the caller's onFailure.
            Action<ProductInfo, Error> failedWrapper = (p, err) =>
            {
                // 購入ボタンを有効化
                this.EnableAllButtons();

                if (onFailure != null) { onFailure(p, err); }
            };

            // The caller's callbacks are reached only through these wrappers, so buttons are
            // re-enabled before either of them runs.
            this.adapter.Purchase(unityProductId, successWrapper, failedWrapper);
        }

        /// <summary>
        /// 処理中に連続でrestoreを呼ぶと不具合の元になるので、すべてのボタンを無効化しておくこと
        /// </summary>
        public void RestorePurchases(Action onSuccess, Action<Error> onFailure)
        {
            // A null callback throws before any button is touched.
            if (onSuccess == null) { throw new ArgumentNullException("onSuccess"); }
            if (onFailure == null) { throw new ArgumentNullException("onFailure"); }

            this.DisableAllButtons();

            // An unsupported platform or a missing network fails synchronously, after re-enabling
            // buttons, without calling the adapter.
            if (!PurchaseManager.IsPlatformToRestore())
            {
                this.EnableAllButtons();
                onFailure(Error.NotSupported);
                return;
            }

            if (!ApplicationStatusDetector.HasNetworkConnection())
            {
                this.EnableAllButtons();
                onFailure(Error.NetworkUnavailable);
                return;
            }

            // Mirrors Purchase: re-enable, refresh every button, then report success.
            Action succeesWrapper = () =>
            {
                // ボタンを有効化
                this.EnableAllButtons();
                this.UpdateAllButtons();

                // 成功
                onSuccess();
            };

            Action<Error> failedWrapper = (err) =>
            {
                this.EnableAllButtons();

                // 失敗
                onFailure(err);
            };

            this.adapter.RestorePurchases(succeesWrapper, failedWrapper);
        }
        // ==============================================================

        // ==============================================================
        // Method
        // ==============================================================
        public static bool IsPlatformToRestore()
        {
            // Restore is offered only on iPhone and macOS players; every other platform gets
            // NotSupported from RestorePurchases.
            return (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer);
        }
        // ==============================================================

        // ==============================================================
        // User Data
        // ==============================================================
        [Serializable]
        private class PurchaseData
        {
            /// <summary>
            /// Ids of owned non-consumables, kept unique by the check in RegisterPurchasedProduct.
            /// </summary>
            public List<String> PurchasedProducts = new List<String>();
        }

        [NonSerialized]
        private PurchaseData data;

        /// <summary>
        /// Reads only the local list, with no store call; Init must have run so that data is set.
        /// </summary>
        public bool HasProduct(string unityProductId)
        {
            return this.data.PurchasedProducts.Contains(unityProductId);
        }

        public void RegisterPurchasedProduct(ProductInfo product)
        {
            // Consumables are never recorded, so HasProduct stays false for them and their buttons
            // return to Unpurchased.
            if (product.Type == ProductType.Consumable)
            {
                return;
            }
            var productId = product.UnityProductId;
            // An id already recorded returns early, so storage is written only when the list
            // actually grows.
            if (this.data.PurchasedProducts.Contains(productId))
            {
                return;
            }
            this.data.PurchasedProducts.Add(productId);
            this.SaveData();
        }

        private const string PurchaseDataKey = "PurchaseDataKey";
        private void LoadData()
        {
            this.data = IOUtility.PlayerPrefs.LoadEncryptedObject<PurchaseData>(PurchaseDataKey);
            // A null load result starts from an empty list.
            if (this.data == null)
            {
                this.data = new PurchaseData();
            }
        }

        private void SaveData()
        {
            IOUtility.PlayerPrefs.SaveEncryptedObject(PurchaseDataKey, this.data);
        }

        /// <summary>
        /// The ContextMenu attribute lets this run from the Inspector. It deletes the stored key
        /// and clears the in-memory list without refreshing any button.
        /// </summary>
        [ContextMenu("Reset PurchasedData")]
        public void ResetData()
        {
            IOUtility.PlayerPrefs.DeleteEncryptedKey(PurchaseDataKey);
            this.data = new PurchaseData();
        }

        public ProductInfo GetProductInfo(string unityProductId)
        {
            // PurchaseButton treats a null result as an id missing from the catalog.
            return this.adapter.GetProductInfo(unityProductId);
        }

        public void LoadProductInfo(string unityProductId, Action<ProductInfo> onSuccess, Action<ProductInfo, Error> onFailure)
        {
            // Checked here so the adapter is not handed null callbacks through this method.
            if (onSuccess == null) { throw new ArgumentNullException("onSuccess"); }
            if (onFailure == null) { throw new ArgumentNullException("onFailure"); }

            adapter.LoadProductInfo(unityProductId, onSuccess, onFailure);
        }

        public void LoadProductsInfo(Action<ProductInfo[]> onSuccess, Action<Error> onFailure)
        {
            if (onSuccess == null) { throw new ArgumentNullException("onSuccess"); }
            if (onFailure == null) { throw new ArgumentNullException("onFailure"); }

            adapter.LoadProductsInfo(onSuccess, onFailure);
        }
        // ==============================================================
    }
}
