// Stand-in for UnityEngine.Purchasing.IAPButton: a click on its Button tries to buy productId. There is no
// store here, so billing answers unpaid: the attempt fails with PurchasingUnavailable. Only a test's own
// call to SimulatePurchase completes a purchase.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    public class IAPButton : MonoBehaviour
    {
        public ButtonType buttonType;
        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        private void Start()
        {
            var button = GetComponent<Button>();
            if (button != null) button.onClick.AddListener(PurchaseProduct);
        }

        private void PurchaseProduct()
        {
            if (buttonType != ButtonType.Consumable) return;
            onPurchaseFailed.Invoke(new Product(), PurchaseFailureReason.PurchasingUnavailable);
        }

        public void SimulatePurchase()
        {
            onPurchaseComplete.Invoke(new Product());
        }

        public enum ButtonType
        {
            Unknown,
            Consumable
        }

        [Serializable]
        public class OnPurchaseCompletedEvent : UnityEvent<Product>
        {
        }

        [Serializable]
        public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason>
        {
        }
    }
}
