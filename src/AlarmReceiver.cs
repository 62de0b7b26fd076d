/*
 * Schedules local notifications from a list of delays supplied by AdSdk, passing each one to
 * NotificationUtil with the app's product name as the title. Init calls SetNotifications, which
 * walks that list and uses each element's position as the notification index. SetNotification and
 * CleanNotification schedule or cancel one notification by index.
 */
using System;
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.UI;

public class AlarmReceiver : Singleton<AlarmReceiver>
{
	public void Init()
	{
		List<int> notificationContent = AdSdk.Instance.GetNotificationContent();
		SetNotifications();
	}

	// Sets notification alerts, each time user exit the application
	public void SetNotification(int index, string content, int hours)
	{
		// Hours are converted to seconds before scheduling, so 2 hours becomes 7200 seconds.
		NotificationUtil.Instance.NotificationMessage(index, content, Application.productName, content, hours * 60 * 60f);
	}

	// Cancels notification alert, each time user open the app
	public void CleanNotification(int index)
	{
		NotificationUtil.Instance.CleanNotification(index);
	}

	public void SetNotifications ()
	{
		// Each element is a delay in hours, and its position in the list becomes the notification
		// index passed on.
		List <int> timespans = AdSdk.Instance.GetNotificationContent();
		Debug.Log("SetNotifications timespan count: " + timespans.Count);
		for (int i = 0; i < timespans.Count; i++)
		{
			// Delays of 120 hours or more always get the new-mode message. Shorter ones get one of
			// four messages picked at random; a delay of 48 hours, for example, is scheduled
			// 172800 seconds ahead.
			if (timespans[i] >=120)
				NotificationUtil.Instance.NotificationMessage(i, "There are new game mode unlocked, come to play it!", Application.productName, "There are new game mode unlocked, come to play it!", timespans[i] * 60 * 60f);
			else
			{
				// The integer overload of Random.Range excludes its upper bound, so the result is
				// 0 to 3 and matches the four cases exactly.
				switch(UnityEngine.Random.Range(0,4))
				{
				case 0:
					NotificationUtil.Instance.NotificationMessage(i, "Long time no see, we miss you.", Application.productName, "Long time no see, we miss you.", timespans[i] * 60 * 60f);
					break;
				case 1:
					NotificationUtil.Instance.NotificationMessage(i, "Got tired? Now is the time to relax!", Application.productName, "Got tired? Now is the time to relax!", timespans[i] * 60 * 60f);
					break;
				case 2:
					NotificationUtil.Instance.NotificationMessage(i, "Boring day,let's kill the time!", Application.productName, "Boring day,let's kill the time!", timespans[i] * 60 * 60f);
					break;
				case 3:
					NotificationUtil.Instance.NotificationMessage(i, "You got a gift, come to check it out.", Application.productName, "You got a gift, come to check it out.", timespans[i] * 60 * 60f);
					break;
				}
				Debug.Log("NotificationMessage i: " + i + ", Application.productName: " + Application.productName + "timespan: " + timespans[i] * 60 * 60f);
			}
		}
	}
	public void NotificationMessage(string title,string message,double sec)
	{
    }
}
