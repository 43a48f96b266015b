/*
 * Feeds the world boss panel's text list one chat line at a time from a queue that ReceiveMessages
 * refills. Update drives a timer: the first line appears after 30 seconds, then one every
 * existTime seconds, each coloured by its message type. When the queue runs out, or nothing has
 * been received yet, the RegisterAllMessageUsed callback fires once. It stays silent until the
 * next ReceiveMessages re-arms it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using fortress.WorldBoss.VO;
using fortress.WorldBoss.NET;

namespace fortress.WorldBoss
{
	public class BossMessage : MonoBehaviour
	{
		public UITextList textList;
		public Color msgColor_boss;
		public Color msgColor_system;
		public Color msgColor_topPlayer;
		private float spanedTime;
		private const float existTime = 10;

		private List<BossMessageData> allMessages = new List<BossMessageData> ();
		private int currentMessageIndex = -1;
		private Action onAllMessagesUsed;
		private bool hasRequired = false;
		
		private float nextRequireTime = 30;

		// Use this for initialization
		void Start ()
		{
		
		}
		// Update is called once per frame
		void Update ()
		{
			LoopRequireMessage ();
		}
		internal void ClearMessages ()
		{
			allMessages.Clear ();
		}

		internal void ReceiveMessages (List<BossMessageData> newMessages)
		{
			hasRequired = false;
			allMessages.Clear ();
			allMessages.AddRange (newMessages);
			// Pads the queue to 30 lines with random keys WorldBoss.Dialogue1 to
			// WorldBoss.Dialogue10, since the int Random.Range excludes 11. For example, 12
			// received lines get 18 added.
			if (allMessages.Count < 30) {
				int msgCount = 30 - allMessages.Count;
				for (int i = 0; i < msgCount; i++) {
					int msgIndex = UnityEngine.Random.Range (1, 11);
					BossMessageData msgData = new BossMessageData ();
					msgData.msgType = (int)BossMessageType.Boss;
					msgData.msgContent = Data.getArString ("WorldBoss.Dialogue" + msgIndex.ToString ());
					allMessages.Add (msgData);
				}
			}
			currentMessageIndex = 0;
		}

		/// <summary>
		/// Builds a [RRGGBB] colour prefix from the channels, each scaled to 0–255 and floored: r
		/// 1, g 0.5, b 0 gives 255, 127, 0 and "[FF7F00]".
		/// </summary>
		private string ConvertToHexColor (Color color)
		{
			float r = color.r * 255;
			float g = color.g * 255;
			float b = color.b * 255;
			return string.Format ("[{0}{1}{2}]", ConvertFloatToHex (r), ConvertFloatToHex (g), ConvertFloatToHex (b));
		}
	
		private string ConvertFloatToHex (float f)
		{
			return string.Format ("{0:X2}", Mathf.FloorToInt (f));
		}

		private void LoopRequireMessage ()
		{
			// The timer restarts on every tick. An index of -1 (nothing received) or one past the
			// end takes the callback branch, and hasRequired limits it to one call.
			if (spanedTime < nextRequireTime) {
				spanedTime += Time.deltaTime;
			} else {
				spanedTime = 0;
				nextRequireTime = existTime;
				if (currentMessageIndex < allMessages.Count && currentMessageIndex >= 0) {
					BossMessageData data = allMessages [currentMessageIndex];
					string msgContent = data.msgContent;
					AutoPopMessage (msgContent, data.msgType);
					currentMessageIndex++;
				} else if (!hasRequired && onAllMessagesUsed != null) {
					onAllMessagesUsed ();
					hasRequired = true;
				}
			}
		
		}

		
		private void AutoPopMessage (string msgContent, int msgType)
		{
			Color color;
			switch (msgType) {
			case (int)BossMessageType.Boss:
				color = msgColor_boss;
				break;
			case (int)BossMessageType.System:
				color = msgColor_system;
				break;
			case (int)BossMessageType.TopPlayer:
				color = msgColor_topPlayer;
				break;
			default:
				color = msgColor_system;
				break;
		}
		// Without a text list nothing is shown, yet the caller still advances the index.
		if (textList != null) {
			string msgShowed = string.Format ("{0}{1}\r\n", ConvertToHexColor (color), msgContent);
			textList.Add (msgShowed);
		}
	}

	private float GetRandomRequireTime ()
	{
	float randomValue = UnityEngine.Random.Range (5, 15);
	return randomValue;

}

	
		/// <summary>
		/// Replaces any earlier callback rather than adding to it.
		/// </summary>
		internal void RegisterAllMessageUsed (Action action)
		{
			onAllMessagesUsed = action;
		}
	}
}
