// Stand-in for the local-notification plugin (Models.NotificationUtil): each call is recorded in NotificationUtil.Records and logged.
using System.Collections.Generic;
using UnityEngine;

namespace Models
{
    public class NotificationRecord
    {
        public string action;
        public int id;
        public string ticker;
        public string title;
        public string content;
        public float delaySeconds;

        public override string ToString()
        {
            return action == "clean" ? "clean " + id : string.Format("set {0} in {1}s: {2} | {3} | {4}", id, delaySeconds, ticker, title, content);
        }
    }

    public class NotificationUtil
    {
        static readonly NotificationUtil instance = new NotificationUtil();
        public static readonly List<NotificationRecord> Records = new List<NotificationRecord>();

        public static NotificationUtil Instance { get { return instance; } }

        public void NotificationMessage(int id, string ticker, string title, string content, float delaySeconds)
        {
            Add(new NotificationRecord { action = "set", id = id, ticker = ticker, title = title, content = content, delaySeconds = delaySeconds });
        }

        public void CleanNotification(int id)
        {
            Add(new NotificationRecord { action = "clean", id = id });
        }

        static void Add(NotificationRecord r)
        {
            lock (Records) Records.Add(r);
            Debug.Log("NotificationUtil: " + r);
        }
    }
}
