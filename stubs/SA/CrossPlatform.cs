// Stand-in for the cross-platform SDK (SA.Foundation.Templates, SA.CrossPlatform.InApp,
// SA.CrossPlatform.Notifications, SA.CrossPlatform.UI). The store connects and lists its product
// with a price and answers every payment and restore as failed, unless a test's own call to
// UM_InAppService.AnswerPaid says otherwise. Notification permission is granted, requests are kept,
// and no app was opened from one; review requests are counted.
using System;
using System.Collections.Generic;

namespace SA.Foundation.Templates
{
    public class SA_Error
    {
        public int Code { get; }
        public string Message { get; }
        public SA_Error(int code, string message) { Code = code; Message = message; }
        public string FullMessage => Code + "::" + Message;
    }

    public class SA_Result
    {
        public SA_Error Error { get; }
        public SA_Result() { }
        public SA_Result(SA_Error error) { Error = error; }
        public bool IsSucceeded => Error == null;
    }
}

namespace SA.CrossPlatform.InApp
{
    using SA.Foundation.Templates;

    public enum UM_TransactionState { Purchased, Restored, Deferred, Failed }
    public enum UM_ProductType { Consumable, NonConsumable, Subscription }

    public interface UM_iTransaction
    {
        string Id { get; }
        string ProductId { get; }
        UM_TransactionState State { get; }
        long Timestamp { get; }
        SA_Error Error { get; }
    }

    public interface UM_iTransactionObserver
    {
        void OnTransactionUpdated(UM_iTransaction transaction);
        void OnRestoreTransactionsComplete(SA_Result result);
    }

    public class UM_iProduct
    {
        public string Id { get; internal set; }
        public string Price { get; internal set; }
        public long PriceInMicros { get; internal set; }
        public string Title { get; internal set; }
        public string Description { get; internal set; }
        public string PriceCurrencyCode { get; internal set; }
        public object Icon { get; internal set; }
        public UM_ProductType Type { get; internal set; }
        public bool IsActive { get; internal set; }
    }

    public class UM_InAppClient
    {
        class Transaction : UM_iTransaction
        {
            public string Id { get; set; }
            public string ProductId { get; set; }
            public UM_TransactionState State { get; set; }
            public long Timestamp { get; set; }
            public SA_Error Error { get; set; }
        }

        UM_iTransactionObserver m_observer;
        int m_next;
        public List<UM_iProduct> Products { get; } = new List<UM_iProduct>();
        /// <summary>Transactions the game has finished, for a test to read.</summary>
        public List<UM_iTransaction> Finished { get; } = new List<UM_iTransaction>();
        public bool IsConnected { get; private set; }

        public void Connect(Action<SA_Result> callback)
        {
            // Connect adds one fixed product when the list is empty, whereas the library fills the
            // list from the store's products.
            if (Products.Count == 0)
                Products.Add(new UM_iProduct { Id = "buy_all_chapters", Price = "2.99", PriceInMicros = 2990000, Title = "All chapters", Description = "Unlocks every chapter", PriceCurrencyCode = "USD", Type = UM_ProductType.NonConsumable, IsActive = true });
            IsConnected = true;
            callback(new SA_Result());
        }
        public void SetTransactionObserver(UM_iTransactionObserver observer) => m_observer = observer;
        public void AddPayment(string productId) =>
            Answer(productId, UM_InAppService.Paid ? UM_TransactionState.Purchased : UM_TransactionState.Failed);
        public void RestoreCompletedTransactions()
        {
            if (UM_InAppService.Paid) foreach (UM_iProduct p in Products) Answer(p.Id, UM_TransactionState.Restored);
            m_observer?.OnRestoreTransactionsComplete(UM_InAppService.Paid ? new SA_Result() : new SA_Result(new SA_Error(2, "Nothing to restore")));
        }
        public void FinishTransaction(UM_iTransaction transaction) => Finished.Add(transaction);
        void Answer(string productId, UM_TransactionState state) =>
            m_observer?.OnTransactionUpdated(new Transaction
            {
                Id = (++m_next).ToString(), ProductId = productId, State = state, Timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                Error = state == UM_TransactionState.Failed ? new SA_Error(1, "Payment declined") : null,
            });
    }

    public static class UM_InAppService
    {
        public static UM_InAppClient Client { get; private set; } = new UM_InAppClient();
        internal static bool Paid { get; private set; }
        /// <summary>Test side: a fresh store, answering paid or not.</summary>
        public static void ResetForTest(bool answerPaid) { Client = new UM_InAppClient(); Paid = answerPaid; }
    }
}

namespace SA.CrossPlatform.Notifications
{
    using SA.Foundation.Templates;

    public class UM_Notification
    {
        public string Title { get; private set; }
        public string Body { get; private set; }
        public string SmallIconName { get; private set; }
        public string SoundName { get; private set; }
        public void SetTitle(string title) => Title = title;
        public void SetBody(string body) => Body = body;
        public void SetSmallIconName(string name) => SmallIconName = name;
        public void SetSoundName(string name) => SoundName = name;
    }

    public class UM_TimeIntervalNotificationTrigger
    {
        public long Interval { get; }
        public bool Repeating { get; private set; }
        public UM_TimeIntervalNotificationTrigger(long seconds) { Interval = seconds; }
        public void SerRepeating(bool repeating) => Repeating = repeating;
    }

    public class UM_NotificationRequest
    {
        public int Identifier { get; }
        public UM_Notification Content { get; }
        public UM_TimeIntervalNotificationTrigger Trigger { get; }
        public UM_NotificationRequest(int id, UM_Notification content, UM_TimeIntervalNotificationTrigger trigger) { Identifier = id; Content = content; Trigger = trigger; }
    }

    public interface UM_iNotificationsClient
    {
        void RequestAuthorization(Action<SA_Result> callback);
        UM_NotificationRequest LastOpenedNotification { get; }
        void AddNotificationRequest(UM_NotificationRequest request, Action<SA_Result> callback);
    }

    public class UM_NotificationsClient : UM_iNotificationsClient
    {
        /// <summary>The requests scheduled, for a test to read.</summary>
        public List<UM_NotificationRequest> Requests { get; } = new List<UM_NotificationRequest>();
        public UM_NotificationRequest LastOpenedNotification { get; set; }
        /// <summary>
        /// Grants at once without asking anyone; the library asks the device's user for
        /// notification permission.
        /// </summary>
        public void RequestAuthorization(Action<SA_Result> callback) => callback(new SA_Result());
        public void AddNotificationRequest(UM_NotificationRequest request, Action<SA_Result> callback)
        {
            Requests.Add(request);
            callback(new SA_Result());
        }
    }

    public static class UM_NotificationCenter
    {
        public static UM_NotificationsClient Client { get; set; } = new UM_NotificationsClient();
    }
}

namespace SA.CrossPlatform.UI
{
    public static class UM_ReviewController
    {
        /// <summary>How many reviews the game has asked for.</summary>
        public static int RequestCount { get; set; }
        /// <summary>
        /// Only counts the request; the library asks the platform to show its review prompt.
        /// </summary>
        public static void RequestReview() => RequestCount++;
    }
}
