// Stand-in for Elnedor.Unity.Notifications.LocalNotificationManager (outside notification library,
// over the device's local notifications): keeps the scheduled notifications and prints one line
// per schedule and per clear.
using System;
using System.Collections.Generic;

namespace Elnedor.Unity.Notifications
{
    /// <summary>The device's local notifications: kept in a list and printed, none is shown.</summary>
    public class LocalNotificationManager
    {
        /// <summary>A notification waiting to be shown.</summary>
        public class Notification
        {
            /// <summary>The title.</summary>
            public string Title { get; internal set; }

            /// <summary>The text.</summary>
            public string Content { get; internal set; }

            /// <summary>When it would be shown (UTC).</summary>
            public DateTime Time { get; internal set; }
        }

        private readonly List<Notification> scheduled = new List<Notification>();

        /// <summary>The notifications scheduled and not cleared, in the order they were scheduled.</summary>
        public IList<Notification> Scheduled { get { return scheduled.AsReadOnly(); } }

        /// <summary>Schedules a notification the given seconds from now; prints "notification-schedule SECONDS TITLE: CONTENT".</summary>
        public void Schedule(string title, string content, int seconds)
        {
            scheduled.Add(new Notification { Title = title, Content = content, Time = DateTime.UtcNow.AddSeconds(seconds) });
            Console.WriteLine("notification-schedule " + seconds + " " + title + ": " + content);
        }

        /// <summary>Cancels every scheduled notification; prints "notification-clear COUNT".</summary>
        public void Clear()
        {
            Console.WriteLine("notification-clear " + scheduled.Count);
            scheduled.Clear();
        }
    }
}
