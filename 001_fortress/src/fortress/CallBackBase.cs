using UnityEngine;

namespace fortress{
	/// <summary>
	/// Base for queued callbacks; subclasses override CallBackMethodForQueue and read
	/// CallbackParams, which starts null.
	/// </summary>
	public class CallBackBase
	{
		private object callbackParams;
		public CallBackBase ()
		{
		}
		// 队列中调用的方法
		public virtual void CallBackMethodForQueue()
		{
			
		}

		// Takes a downloaded table to save; SaveGdsToLocal writes it to disk.
		public virtual void SaveGds(GdsInfo gdsInfo)
		{
		}

		// Stops the thread that a subclass runs.
		public virtual void QuitThread()
		{
		}
		
		/// <summary>
		/// 回调函数的参数
		/// </summary>
		/// <value>The callback params.</value>
		public object CallbackParams
		{
			get
			{
				return this.callbackParams;
			}
			set
			{
				this.callbackParams = value;
			}
		}
	}
}
