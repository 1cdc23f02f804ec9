// A plain stand-in for the device notification plug-in. The device is not rebuilt: each scheduled
// notification is kept here for the host to show, and CancelAll clears them.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum NotificationIcon {
	Message
}

public static class NotificationManager {
	public static List<(TimeSpan delay, string title, string message)> Scheduled = new List<(TimeSpan, string, string)>();

	public static void SendWithAppIcon(TimeSpan delay, string title, string message, Color color, NotificationIcon icon) {
		Scheduled.Add((delay, title, message));
	}

	public static void CancelAll() {
		Scheduled.Clear();
	}
}
