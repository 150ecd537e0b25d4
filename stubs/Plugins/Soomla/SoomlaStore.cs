// Stand-in for the Soomla store (in-app billing): no store is reached. It answers unpaid: every
// purchase fails and a restore finds nothing. Only a test's own call to AnswerPaidForTest (the
// test assembly alone sees it) makes a purchase succeed at once, and a restore find the
// non-consumables bought in that run.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soomla.Store
{
    public static class SoomlaStore
    {
        static bool answersPaidForTest;

        /// <summary>For a test's own call only; no run of the game can reach it.</summary>
        internal static void AnswerPaidForTest() { answersPaidForTest = true; }

        static readonly HashSet<string> products = new HashSet<string>(), owned = new HashSet<string>();

        public static event Action<string> OnMarketPurchase;
        public static event Action<string, string> OnMarketPurchaseFailed;
        public static event Action<string[]> OnRestoreTransactionsFinished;

        /// <summary>The product ids on sale.</summary>
        public static void Initialize(IEnumerable<string> productIds) { products.UnionWith(productIds); }

        public static void BuyMarketItem(string productId, bool consumable)
        {
            if (!products.Contains(productId ?? "")) { if (OnMarketPurchaseFailed != null) OnMarketPurchaseFailed(productId, "unknown product"); return; }
            if (!answersPaidForTest) { if (OnMarketPurchaseFailed != null) OnMarketPurchaseFailed(productId, "unpaid"); return; }
            if (!consumable) owned.Add(productId);
            if (OnMarketPurchase != null) OnMarketPurchase(productId);
        }

        public static void RestoreTransactions()
        {
            if (OnRestoreTransactionsFinished != null) OnRestoreTransactionsFinished(answersPaidForTest ? owned.ToArray() : new string[0]);
        }
    }
}
