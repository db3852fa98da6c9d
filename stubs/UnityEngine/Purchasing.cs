// Stand-in for UnityEngine.Purchasing's IAPButton (the app store is not on this machine): every purchase fails as unpaid; only a test's own call completes one.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductDefinition(string id) { this.id = id; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public Product(string id) { definition = new ProductDefinition(id); }
    }

    public class IAPButton : MonoBehaviour
    {
        [Serializable]
        public class OnPurchaseCompletedEvent : UnityEvent<Product> { }

        [Serializable]
        public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        public class IAPButtonStoreManager
        {
            static IAPButtonStoreManager instance;

            public static IAPButtonStoreManager Instance { get { return instance ?? (instance = new IAPButtonStoreManager()); } }

            static IAPButton[] Buttons(string productID)
            {
                return PlayerLoop.live.OfType<IAPButton>().Where(b => !b.destroyed && b.productId == productID).ToArray();
            }

            // The store answers unpaid: the buttons for the product report a failed purchase.
            public void InitiatePurchase(string productID)
            {
                foreach (IAPButton button in Buttons(productID))
                    button.onPurchaseFailed.Invoke(new Product(productID), PurchaseFailureReason.PaymentDeclined);
            }

            // Test hook (not in the engine): the buttons for the product report a completed purchase.
            public void CompletePurchaseForTest(string productID)
            {
                foreach (IAPButton button in Buttons(productID))
                    button.onPurchaseComplete.Invoke(new Product(productID));
            }
        }
    }
}
