// Stand-in for VoxelBusters NativePlugins: notifications (a device token, a list of local ones) and a billing store that answers unpaid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace VoxelBusters.NativePlugins {
	[Flags] public enum NotificationType { Badge = 1, Sound = 2, Alert = 4 }
	public enum eNotificationRepeatInterval { NONE }
	public enum eBillingTransactionState { PURCHASED, FAILED }

	public class CrossPlatformNotification {
		public string AlertBody;
		public DateTime FireDate;
		public eNotificationRepeatInterval RepeatInterval;
		public IDictionary UserInfo;
		public iOSSpecificProperties iOSProperties;
		public AndroidSpecificProperties AndroidProperties;

		public class iOSSpecificProperties { public bool HasAction; }
		public class AndroidSpecificProperties { public string ContentTitle; }

		public override string ToString() { return "Notification \"" + AlertBody + "\" at " + FireDate.ToString("yyyy-MM-dd HH:mm"); }
	}

	public class BillingProduct {
		public string ProductIdentifier;
	}

	public class BillingTransaction {
		public string ProductIdentifier;
		public eBillingTransactionState TransactionState;
	}

	public delegate void RegisterForRemoteNotificationCompletion(string deviceToken, string error);
	public delegate void ReceivedNotificationResponse(CrossPlatformNotification notification);
	public delegate void RequestForBillingProductsCompletion(BillingProduct[] products, string error);
	public delegate void TransactionCompletion(BillingTransaction[] transactions, string error);

	public class NotificationService {
		public static event RegisterForRemoteNotificationCompletion DidFinishRegisterForRemoteNotificationEvent;
		public static event ReceivedNotificationResponse DidReceiveRemoteNotificationEvent;
		public NotificationType registeredTypes;
		// The scheduled local notifications by id.
		public List<KeyValuePair<string, CrossPlatformNotification>> localNotifications = new List<KeyValuePair<string, CrossPlatformNotification>>();
		int lastId;

		internal static void Reset() { DidFinishRegisterForRemoteNotificationEvent = null; DidReceiveRemoteNotificationEvent = null; }

		public void RegisterNotificationTypes(NotificationType types) { registeredTypes = types; }

		// The token is derived from the device's id, so one device always gets the same.
		public void RegisterForRemoteNotifications() {
			NPBinding.Answer(() => {
				var hash = SHA256.HashData(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));
				string token = string.Concat(hash.Select(b => b.ToString("x2")));
				if (DidFinishRegisterForRemoteNotificationEvent != null) DidFinishRegisterForRemoteNotificationEvent(token, null);
			});
		}

		/// <summary>
		/// Scheduling here only adds the notification to localNotifications under ids 1, 2, 3 and
		/// so on, and logs it. The plugin hands it to the device's notification system, so nothing
		/// is ever shown.
		/// </summary>
		public string ScheduleLocalNotification(CrossPlatformNotification notification) {
			string id = (++lastId).ToString();
			localNotifications.Add(new KeyValuePair<string, CrossPlatformNotification>(id, notification));
			Debug.Log("[notifications] scheduled " + id + ": " + notification);
			return id;
		}

		public void CancelAllLocalNotification() { localNotifications.Clear(); }
	}

	public class Billing {
		public static event RequestForBillingProductsCompletion DidFinishProductsRequestEvent;
		public static event TransactionCompletion DidReceiveTransactionInfoEvent;

		internal static void Reset() { DidFinishProductsRequestEvent = null; DidReceiveTransactionInfoEvent = null; }

		public void RequestForBillingProducts(BillingProduct[] products) {
			NPBinding.Answer(() => { if (DidFinishProductsRequestEvent != null) DidFinishProductsRequestEvent(products, null); });
		}

		// The store answers unpaid: a failed transaction, always.
		public void BuyProduct(string productId) {
			NPBinding.Answer(() => {
				Debug.Log("[billing] " + productId + ": not paid");
				var transaction = new BillingTransaction { ProductIdentifier = productId, TransactionState = eBillingTransactionState.FAILED };
				if (DidReceiveTransactionInfoEvent != null) DidReceiveTransactionInfoEvent(new[] { transaction }, "not paid");
			});
		}
	}

	// The products set up in the plug-in's settings (a project asset; empty unless the host fills it).
	public static class NPSettings {
		public static BillingSettings Billing = new BillingSettings();
	}
	public class BillingSettings {
		public BillingProduct[] Products = new BillingProduct[0];
	}

	public static class NPBinding {
		public static NotificationService NotificationService { get; private set; }
		public static Billing Billing { get; private set; }
		static List<KeyValuePair<int, Action>> answers = new List<KeyValuePair<int, Action>>();

		static NPBinding() {
			NotificationService = new NotificationService();
			Billing = new Billing();
			Engine.Tick += () => {
				foreach (var a in answers.ToArray()) {
					if (a.Key >= Time.frameCount || !answers.Remove(a)) continue;
					try { a.Value(); }
					catch (Exception e) { Debug.LogException(e); }
				}
			};
			Engine.WorldReset += () => {
				answers.Clear();
				NotificationService = new NotificationService();
				Billing = new Billing();
				VoxelBusters.NativePlugins.NotificationService.Reset();
				VoxelBusters.NativePlugins.Billing.Reset();
			};
		}

		// Answers come on the next frame, as the device's do.
		internal static void Answer(Action answer) { answers.Add(new KeyValuePair<int, Action>(Time.frameCount, answer)); }
	}
}
