// Stand-in for ootii's MessageDispatcher: listeners by message type; messages delivered at once, on the next frame or after a delay of engine time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.ootii.Messages {
	public delegate void MessageHandler(IMessage message);

	/// <summary>
	/// Messages here carry only a type, a sender and data; ootii's messages also carry a recipient
	/// and a delay, and can be marked handled.
	/// </summary>
	public interface IMessage {
		string Type { get; }
		object Sender { get; }
		object Data { get; }
	}

	class Message : IMessage {
		public string Type { get; set; }
		public object Sender { get; set; }
		public object Data { get; set; }
		internal float at;
		internal int frame;
	}

	public static class MessageDispatcher {
		static Dictionary<string, List<MessageHandler>> listeners = new Dictionary<string, List<MessageHandler>>();
		static List<Message> pending = new List<Message>();

		static MessageDispatcher() {
			Engine.Tick += Tick;
			Engine.WorldReset += () => { listeners.Clear(); pending.Clear(); };
		}

		public static void AddListener(string type, MessageHandler handler) {
			List<MessageHandler> list;
			if (!listeners.TryGetValue(type, out list)) listeners[type] = list = new List<MessageHandler>();
			list.Add(handler);
		}

		public static void RemoveListener(string type, MessageHandler handler) {
			List<MessageHandler> list;
			if (listeners.TryGetValue(type, out list)) list.Remove(handler);
		}

		// Without a delay or with one below 0: at once; 0: on the next frame; above 0: after that many seconds.
		public static void SendMessage(string type, float delay = -1) { SendMessage(null, type, null, delay); }

		public static void SendMessage(object sender, string type, object data = null, float delay = -1) {
			var m = new Message { Type = type, Sender = sender, Data = data };
			if (delay < 0) { Deliver(m); return; }
			m.at = Time.time + delay;
			m.frame = Time.frameCount;
			pending.Add(m);
		}

		static void Deliver(Message m) {
			List<MessageHandler> list;
			if (!listeners.TryGetValue(m.Type, out list)) return;
			foreach (var handler in list.ToArray()) {
				try { handler(m); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		static void Tick() {
			foreach (var m in pending.ToArray()) {
				if (m.frame >= Time.frameCount || m.at > Time.time || !pending.Remove(m)) continue;
				Deliver(m);
			}
		}
	}
}
