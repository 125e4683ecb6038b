/*
 * What the kit knows of one store product: its catalog id and type, and, once the store has
 * loaded it, the transaction, receipt and localized texts and price.
 */
using UnityEngine.Purchasing;

namespace HyperCasual.Store.Purchase
{
    public class ProductInfo
    {
        public string UnityProductId { get; }
        public ProductType Type { get; }
        public string TransactionID { get; }
        public string Receipt { get; }
        public string LocalizedTitle { get; }
        public string LocalizedDescription { get; }
        public string IsoCurrencyCode { get; }
        public decimal LocalizedPrice { get; }
        public string LocalizedPriceString { get; }

        /// <summary>
        /// A product known from the catalog only.
        /// </summary>
        public ProductInfo(string unityProductId, ProductType type)
        {
            UnityProductId = unityProductId;
            Type = type;
        }

        public ProductInfo(string unityProductId, ProductType type, string transactionID, string receipt,
            string localizedTitle, string localizedDescription, string isoCurrencyCode, decimal localizedPrice,
            string localizedPriceString) : this(unityProductId, type)
        {
            TransactionID = transactionID;
            Receipt = receipt;
            LocalizedTitle = localizedTitle;
            LocalizedDescription = localizedDescription;
            IsoCurrencyCode = isoCurrencyCode;
            LocalizedPrice = localizedPrice;
            LocalizedPriceString = localizedPriceString;
        }
    }
}
