using SA.CrossPlatform.Notifications;
using System;
using UnityEngine;

/// <summary>
/// Schedules one reminder per install; once the app is opened from a notification, a saved flag
/// stops further scheduling.
/// </summary>
public class NotificationControl : MonoBehaviour
{
    private const string m_notificationID = "KrystopiaNote";
    private const string notificationDeliveredSave = "Delivered";

    private void Start()
    {
        UM_iNotificationsClient client = UM_NotificationCenter.Client;
        // requesting authorization
        client.RequestAuthorization(authResult =>
        {
            // if we accepted notifications
            if (authResult.IsSucceeded)
            {
                // if app is open because of notification
                if (client.LastOpenedNotification != null)
                {
                    // The key is the two constants joined; GetInt gives 0 when unset, so a fresh
                    // install schedules the reminder.
                    PlayerPrefs.SetInt(m_notificationID + notificationDeliveredSave, 1); //the app delivered the notifcation message once, we wont show it again
                }
                else
                {
                    // Until the flag is set, every start with permission schedules the reminder
                    // again.
                    if (PlayerPrefs.GetInt(m_notificationID + notificationDeliveredSave) == 1)
                    {
                        return; //the message has been delivered already
                    }
                    else
                    {
                        CreateNotification();
                    }
                }
            }
            else
            {
                Debug.Log("User declined: " + authResult.Error.FullMessage);
            }
        });
    }


    /// <summary>
    /// Schedules a reminder notification two days from now
    /// </summary>
    public void CreateNotification()
    {

        UM_iNotificationsClient client = UM_NotificationCenter.Client;
        // The trigger delay is 2 days, 172800 seconds, counted from when the request is added.
        var notification = new UM_Notification();

        // customizing notification appearance
        notification.SetTitle("Krystopia");
        notification.SetBody("Nova is waiting for you in Krystopia!");

        notification.SetSmallIconName("notificationicon.png");
        notification.SetSoundName("notificationsound.wav");

        // ids should be unique, you need it if you want to cancel this notification
        var id = 1;

        // setting to trigger after 2 days
        var trigger = new UM_TimeIntervalNotificationTrigger((long)TimeSpan.FromDays(2).TotalSeconds);

        //disable repeat for this notification
        trigger.SerRepeating(false);


        // building a request
        var request = new UM_NotificationRequest(id, notification, trigger);

        // adding request to the notification manager
        client.AddNotificationRequest(request, result =>
        {
            if (!result.IsSucceeded)
            {
                Debug.Log(result.Error.FullMessage);
            }
        });
    }
}
