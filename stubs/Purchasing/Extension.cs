// Stands in for Unity IAP's store extensions (UnityEngine.Purchasing.Extension): the provider and
// the Apple extension that restores purchases.
using System;

namespace UnityEngine.Purchasing.Extension
{
    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        /// <summary>Restores earlier purchases, then calls back whether restoring succeeded.</summary>
        void RestoreTransactions(Action<bool> callback);
    }
}
