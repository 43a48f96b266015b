/*
 * Base for jewel combining: it binds to a single container model and keeps a de-duplicated
 * observer list, while subclasses implement OnJewelCombine and report the outcome through
 * NotifyCombineSucceed or NotifyCombineFailed, which call each observer in registration order.
 */
using System;
using System.Collections.Generic;

namespace fortress.Models.Jewel
{
	public abstract class JewelCombineModelBase : IJewelCombineModel
	{
		protected IJewelContainerModel containerModel { get; set; }

		List<IJewelCombineModelObserver> observerList=new List<IJewelCombineModelObserver>();

		/// <summary>
		/// Registering the same provider again is a no-op; a different provider while one is held
		/// throws, so the old one must be unregistered first.
		/// </summary>
		public void RegisterContainerModel(IJewelContainerModel provider)
		{
			if (containerModel != null && containerModel != provider)
				throw new Exception("More than one provider registered");
			containerModel=provider;
		}

		public void UnRegisterContainerModel(IJewelContainerModel provider)
		{
			if (containerModel == provider)
				containerModel=null;
		}

		public abstract void OnJewelCombine(JewelData data, int count);

		public void RegisterObserver(IJewelCombineModelObserver observer)
		{
			if (!observerList.Contains(observer))
				observerList.Add(observer);
		}

		public void RemoveObserver(IJewelCombineModelObserver observer)
		{
			observerList.Remove(observer);
		}

		protected void NotifyCombineSucceed(JewelData data, int count)
		{
			foreach (IJewelCombineModelObserver observer in observerList)
				observer.OnJewelCombineSucceed(data, count);
		}

		protected void NotifyCombineFailed(JewelData data, int count)
		{
			foreach (IJewelCombineModelObserver observer in observerList)
				observer.OnJewelCombineFailed(data, count);
		}
	}
}
