// Stand-in for the app store's billing service and its in-app review prompt (the vendor side behind PurchasePlugin and StoreReviewManager).
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Sdk
{
    /// <summary>
    /// Nothing is bought unless a test's own call says so: SetPurchase records that the user has
    /// paid for a product. The store lists its own catalogue (the products set up in the store's
    /// console, with their display prices); SetProduct lists another or changes a price.
    /// </summary>
    public static class StoreService
    {
        /// <summary>Error code of a purchase the user did not pay for.</summary>
        public const int ERROR_USER_CANCELLED = 1;

        private class Purchase
        {
            public string ProductId;
            public string OrderId;
            public string Token;
            public string AccountId = "";
            public bool Finished;
        }

        // The store's own catalogue: product id → display price.
        private static readonly Dictionary<string, string> catalogue = new Dictionary<string, string>
        {
            { "points_100", "¥120" },
            { "points_550", "¥600" },
            { "points_5000", "¥5,800" },
            { "hearts_10", "¥120" },
            { "hearts_60", "¥600" },
            { "story_pass_monthly", "¥480" },
            { "story_pass_plus", "¥980" },
            { "ticket_24h", "¥360" },
            { "ticket_72h", "¥800" },
        };

        private static readonly Dictionary<string, string> products = new Dictionary<string, string>(catalogue);
        private static readonly Dictionary<string, Purchase> owned = new Dictionary<string, Purchase>();
        private static int orderNumber = 0;

        public static int ReviewRequestCount { get; private set; }

        /// <summary>Lists a product with its display price (e.g. "¥480").</summary>
        public static void SetProduct(string productId, string price)
        {
            products[productId] = price;
        }

        /// <summary>A test's own call: the user has paid for productId; the purchase waits to be finished.</summary>
        public static void SetPurchase(string productId)
        {
            orderNumber++;
            owned[productId] = new Purchase
            {
                ProductId = productId,
                OrderId = "ORDER." + orderNumber,
                Token = "token." + orderNumber + "." + productId,
            };
        }

        /// <summary>Back to the store's own catalogue; forgets purchases and review requests.</summary>
        public static void Reset()
        {
            products.Clear();
            foreach (KeyValuePair<string, string> product in catalogue)
            {
                products[product.Key] = product.Value;
            }
            owned.Clear();
            orderNumber = 0;
            ReviewRequestCount = 0;
        }

        /// <summary>The listed products among productIds, id → price.</summary>
        public static Dictionary<string, string> GetProducts(IEnumerable<string> productIds)
        {
            Dictionary<string, string> found = new Dictionary<string, string>();
            foreach (string id in productIds)
            {
                if (products.ContainsKey(id))
                {
                    found[id] = products[id];
                }
            }
            return found;
        }

        /// <summary>True when productId was paid for and the purchase is not finished yet.</summary>
        public static bool IsUnfinished(string productId)
        {
            return owned.ContainsKey(productId) && !owned[productId].Finished;
        }

        /// <summary>
        /// The receipt (JSON: productId, orderId, purchaseToken, accountId) of an unfinished paid
        /// purchase of productId, or null when the user has not paid for it.
        /// </summary>
        public static string StartPurchase(string productId, string accountId)
        {
            if (!IsUnfinished(productId))
            {
                return null;
            }
            owned[productId].AccountId = accountId ?? "";
            return Receipt(owned[productId]);
        }

        /// <summary>Consumed purchases are gone; others stay owned, marked finished.</summary>
        public static void FinishPurchase(string productId, bool consume)
        {
            if (!owned.ContainsKey(productId))
            {
                return;
            }
            if (consume)
            {
                owned.Remove(productId);
            }
            else
            {
                owned[productId].Finished = true;
            }
        }

        /// <summary>The receipts of every owned purchase.</summary>
        public static List<string> RestorePurchases()
        {
            List<string> receipts = new List<string>();
            foreach (Purchase purchase in owned.Values)
            {
                receipts.Add(Receipt(purchase));
            }
            return receipts;
        }

        public static void RequestReview()
        {
            ReviewRequestCount++;
            Console.WriteLine("[store] in-app review requested");
        }

        private static string Receipt(Purchase purchase)
        {
            return JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "productId", purchase.ProductId },
                { "orderId", purchase.OrderId },
                { "purchaseToken", purchase.Token },
                { "accountId", purchase.AccountId },
            });
        }
    }
}
