/*
 * Holds a store purchase payload as a JSON string together with its signature.
 */
namespace HyperCasual.Store.Purchase {
    public class GooglePayload
    {
        public string json;
        public string signature;
    }
}
