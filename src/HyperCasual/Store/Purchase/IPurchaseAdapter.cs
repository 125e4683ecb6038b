/*
 * A store behind PurchaseManager: loads product information, purchases and restores, answering
 * through the callbacks.
 */
using System;

namespace HyperCasual.Store.Purchase
{
    public interface IPurchaseAdapter
    {
        /// <summary>
        /// The catalog's information of a product, or null when the catalog has none.
        /// </summary>
        ProductInfo GetProductInfo(string unityProductId);

        void LoadProductInfo(string unityProductId, Action<ProductInfo> onSuccess, Action<ProductInfo, PurchaseManager.Error> onFailure);

        void LoadProductsInfo(Action<ProductInfo[]> onSuccess, Action<PurchaseManager.Error> onFailure);

        void Purchase(string unityProductId, Action<ProductInfo> onSuccess, Action<ProductInfo, PurchaseManager.Error> onFailure);

        void RestorePurchases(Action onSuccess, Action<PurchaseManager.Error> onFailure);
    }
}
