// Stand-in for UnityEngine.Purchasing.PurchaseFailureReason: why a purchase failed.
namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
    }
}
