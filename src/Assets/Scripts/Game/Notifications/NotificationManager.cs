/*
 * Shows notifications one at a time from a queue. MakeNotification appends a request and starts it
 * only when nothing is showing. CheckNotification turns on every child whose GameObject name
 * equals the queued name, passes it the parameters, and starts a three-second timer.
 * RemoveNotifications hides everything, drops the front entry and checks the queue again, so each
 * close chains to the next entry until the queue is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NotificationManager : Singleton<NotificationManager>
{
	public GameObject background;
	public GameObject[] allNotifications;
	private Coroutine currentNot;

	public List<NotificationContainer> notificationQueue;

	/// <summary>
	/// True while a notification is on screen; it stops new requests from interrupting the current
	/// one.
	/// </summary>
	bool buisy = false;

	private void Awake()
	{
		notificationQueue = new List<NotificationContainer>();
		// At start the queue is empty, so nothing is removed; the call hides every panel and
		// clears the busy flag through CheckNotification.
		RemoveNotifications();
	}


	public void MakeNotification(string pName, string[] pParameters = null)
	{
		NotificationContainer newNot = new NotificationContainer();

		newNot.name = pName;
		newNot.parameters = pParameters;

		notificationQueue.Add(newNot);
		if (!buisy)
			CheckNotification();
	}

	private void CheckNotification()
	{
		if (notificationQueue.Count > 0)
		{
			buisy = true;
			for (int i = 0; i < allNotifications.Length; i++)
			{
				// Queue entries match panels by GameObject name, so a panel's object name must
				// equal the string given to MakeNotification.
				if (allNotifications[i].name.Equals(notificationQueue[0].name))
				{
					allNotifications[i].SetActive(true);
					if (allNotifications[i].GetComponent<INotifications>() != null)
					{
						allNotifications[i].GetComponent<INotifications>().Init(notificationQueue[0].parameters);
					}
					background.SetActive(true);
					// The handle is kept so that CancelNotification can stop the timer before
					// closing early.
					currentNot = StartCoroutine(AutoClose());
				}
			}
		}
		else
		{
			buisy = false;
		}
	}

	public void CancelNotification()
	{
		if (currentNot != null)
			StopCoroutine(currentNot);
		RemoveNotifications();
	}

	IEnumerator AutoClose()
	{
		yield return new WaitForSeconds(3);
		RemoveNotifications();
	}

	public void RemoveNotifications()
	{
		background.SetActive(false);
		for (int i = 0; i < allNotifications.Length; i++)
		{
			allNotifications[i].SetActive(false);
		}

		// The front entry is the one just shown; removing it and checking again moves on to the
		// next queued request.
		if (notificationQueue.Count > 0)
			notificationQueue.RemoveAt(0);

		CheckNotification();
	}
}
