/*
 * Drives one store purchase button. On click it marks itself Processing, asks the purchase manager
 * to buy its product, then moves to Purchased or back to Unpurchased from the result and fires the
 * matching UnityEvent. On Start it registers with the manager, which can disable every registered
 * button through EnableButton and re-run UpdateButton after a purchase or restore. UpdateButton
 * looks the product up and shows Purchased at once for an owned non-consumable; otherwise it waits
 * in Initializing until store info loads. Whether it can be clicked is the AND of two flags, one
 * set by SetState and one by the manager, so either side can block a click.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using HyperCasual.Attributes;

namespace HyperCasual.Store.Purchase
{
    [RequireComponent(typeof(Button))]
    public class PurchaseButton : MonoBehaviour, IPurchaseButton
    {
        /// <summary>
        /// Set only through serialization and hidden in the Inspector; UpdateButton puts the button
        /// in Error when it is null or empty.
        /// </summary>
        [SerializeField, HideInInspector]
        protected string unityProductId;

        /// <summary>
        /// Shown read-only in the Inspector and changed only through SetState, so the interactable
        /// flag and onChangeButtonState stay in step with it.
        /// </summary>
        [SerializeField, Disable]
        private ButtonState state = ButtonState.Initializing;

        [Header("UI (Optional)")]
        [Tooltip("[Optional] Displays the localized title from the app store"), SerializeField]
        protected Text titleLabel;
        [Tooltip("[Optional] Displays the localized description from the app store"), SerializeField]
        protected Text descriptionLabel;
        [Tooltip("[Optional] Displays the localized price from the app store"), SerializeField]
        protected Text priceLabel;

        public string UnityProductId
        {
            get
            {
                return this.unityProductId;
            }
        }

        public ButtonState State
        {
            get
            {
                return this.state;
            }
        }

        /// <summary>
        /// True only while state is Unpurchased; UpdateAvailable combines it with
        /// isAvailableByManager.
        /// </summary>
        protected bool isAvailableByState;
        private Button _button = null;
        /// <summary>
        /// Written by EnableButton; starts true, and AddButton overwrites it with the manager's
        /// current flag when the button registers.
        /// </summary>
        protected bool isAvailableByManager = true;

        protected Button button
        {
            get
            {
                // Caches the Button on first use; RequireComponent guarantees one exists on this
                // GameObject.
                if (this._button == null)
                {
                    this._button = GetComponent<Button>();
                }
                return this._button;
            }
        }

        public enum ButtonState
        {
            Initializing, // Initializing
            Unpurchased,  // Purchasable
            Processing,   // Purchasing
            Purchased,    // Purchased
            Error         // Failed to confirm that actual item
        }

        [Tooltip("Event fired after a successful purchase of this product"), SerializeField]
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();

        [Tooltip("Event fired after a failed purchase of this product"), SerializeField]
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        [Tooltip("Event fired after a failed purchase of this product"), SerializeField]
        public OnChangeButtonState onChangeButtonState = new OnChangeButtonState();

        [Serializable]
        public class OnPurchaseCompletedEvent : UnityEvent<ProductInfo> { }

        [Serializable]
        public class OnPurchaseFailedEvent : UnityEvent<ProductInfo, PurchaseManager.Error> { }

        [Serializable]
        public class OnChangeButtonState : UnityEvent<ButtonState> { }

        void Start()
        {
            this.button.onClick.AddListener(delegate
            {
                this.SetState(ButtonState.Processing);

                // The manager disables all registered buttons while the purchase runs. On success
                // it re-enables them and re-runs UpdateButton on every registered button before
                // calling this success callback.
                SettingsObject<PurchaseManager>.Instance.Purchase(
                    this.unityProductId,
                    // onSuccess
                    (p) => {
                        // Switch the button state.
                        if (p.Type == ProductType.Consumable)
                        {
                            // Consumables can be bought again, so the button returns to
                            // Unpurchased; any other type goes to Purchased, which leaves it
                            // unclickable.
                            this.SetState(ButtonState.Unpurchased);
                        }
                        else
                        {
                            this.SetState(ButtonState.Purchased);
                        }
                        // Fire event
                        this.onPurchaseComplete.Invoke(p);
                    },
                    // onFailure
                    (p, err) => {
                        // Switch the button state.
                        this.SetState(ButtonState.Unpurchased);
                        // Fire event
                        this.onPurchaseFailed.Invoke(p, err);
                    }
                );
            });

            // Runs before AddButton, so the first state and labels come from this call; AddButton
            // then applies the manager's enable flag.
            this.UpdateButton();

            // Register this button.
            SettingsObject<PurchaseManager>.Instance.AddButton(this);
        }

        private void OnDestroy()
        {
            // Unregisters so the manager's loops no longer call EnableButton or UpdateButton on a
            // destroyed button.
            SettingsObject<PurchaseManager>.Instance.RemoveButton(this);
        }

        // ==============================================================
        // Interface
        // ==============================================================
        public void UpdateButton()
        {
            // An unset id is a configuration error; the button ends in Error and no store lookup
            // is made.
            if (string.IsNullOrEmpty(this.unityProductId))
            {
                Debug.LogError("UnityProductId is empty.");
                this.SetState(ButtonState.Error);
                return;
            }

            var product = SettingsObject<PurchaseManager>.Instance.GetProductInfo(this.unityProductId);

            // A null result from GetProductInfo is treated as an id missing from the catalog.
            if (product == null)
            {
                Debug.LogErrorFormat("Catalog has no item with id: {0}", this.unityProductId);
                this.SetState(ButtonState.Error);
                return;
            }

            // Consumables never count as owned, so only a non-consumable that HasProduct reports
            // shows Purchased before the store responds.
            var purchased = product.Type != ProductType.Consumable && SettingsObject<PurchaseManager>.Instance.HasProduct(this.unityProductId);
            if (purchased)
            {
                this.SetState(ButtonState.Purchased);
            }
            else
            {
                this.SetState(ButtonState.Initializing);
            }

            // Labels are filled on success even when the product is already purchased. Only an
            // unowned product moves from Initializing to Unpurchased, and a load failure ends in
            // Error.
            SettingsObject<PurchaseManager>.Instance.LoadProductInfo(this.unityProductId,
                onSuccess: (p) =>
                {
                    this.UpdateUI(p);

                    if (!purchased)
                    {
                        this.SetState(ButtonState.Unpurchased);
                    }
                },
                onFailure: (p, err) =>
                {
                    this.SetState(ButtonState.Error);
                }
            );
        }

        public void EnableButton(bool enable)
        {
            // Disabling here leaves state untouched. The button becomes clickable again as soon as
            // the manager re-enables it, provided the state is Unpurchased.
            this.isAvailableByManager = enable;
            this.UpdateAvailable();
        }
        // ==============================================================

        // ==============================================================
        // Protected Method
        // ==============================================================
        protected void SetState(ButtonState state)
        {
            this.state = state;
            // Only Unpurchased allows a click; every other state, Error included, blocks it.
            switch (state)
            {
                case ButtonState.Initializing:
                case ButtonState.Processing:
                case ButtonState.Purchased:
                case ButtonState.Error:
                    this.isAvailableByState = false;
                    break;
                default:
                    this.isAvailableByState = true;
                    break;
            }
            this.UpdateAvailable();
            // Fires after interactable is updated, so listeners see the button already enabled or
            // disabled.
            this.onChangeButtonState.Invoke(state);
        }

        protected void UpdateAvailable()
        {
            // Example: state Unpurchased while the manager is mid-purchase (false) gives false;
            // both flags true gives true.
            this.button.interactable = (this.isAvailableByState && this.isAvailableByManager);
        }

        protected void UpdateUI(ProductInfo product)
        {
            // Each label is optional; a missing reference is skipped rather than written.
            if (this.titleLabel) { this.titleLabel.text = product.LocalizedTitle; }
            if (this.descriptionLabel) { this.descriptionLabel.text = product.LocalizedDescription; }
            if (this.priceLabel) { this.priceLabel.text = product.LocalizedPriceString; }
        }
        // ==============================================================
    }
}
