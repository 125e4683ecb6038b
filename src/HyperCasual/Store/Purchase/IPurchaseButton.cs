/*
 * A button that PurchaseManager refreshes after a purchase and enables or disables while a
 * purchase or restore is running.
 */
namespace HyperCasual.Store.Purchase
{
    public interface IPurchaseButton
    {
        void UpdateButton();

        void EnableButton(bool enable);
    }
}
