/*
 * Static helper that records memory use around method calls and keeps per-type object counts.
 * OnEnterMethod pushes a snapshot of mono and Unity heap usage. OnExitMethod pops it and logs the
 * growth in megabytes. Each exit must pair with the latest unmatched enter. The counts are keyed
 * by full type name and only change through the add and reduce calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace fortress {
public static class SELSARENProfiler
{
	/// <summary>
	/// The stack matches exits to enters in last-in, first-out order, so nested calls each get
	/// their own snapshot.
	/// </summary>
	static Stack<ProfilingEvent> events = new Stack<ProfilingEvent> ();
	
	static Dictionary<string, int> objectCounts = new Dictionary<string, int> ();
		
	public static void OnEnterMethod(string methodName)
	{
		// Both sizes are narrowed to int, so the snapshots are kept as ints.
		int monoUsedMemory = (int)Profiler.GetMonoUsedSize();
		int unityHeapSize = (int)Profiler.usedHeapSize;
		
		ProfilingEvent pEvent = new ProfilingEvent
		{
			monoUsedMemory = monoUsedMemory,
			unityHeapSize = unityHeapSize
		};
		
		events.Push (pEvent);
	}
	
	public static void OnExitMethod(string methodName)
	{
		// Pop expects a matching earlier OnEnterMethod; on an empty stack it throws.
		ProfilingEvent pEvent = events.Pop ();
		
		int exitmonoUsedMemory = (int)Profiler.GetMonoUsedSize();
		int exitunityHeapSize = (int)Profiler.usedHeapSize;
		
		int memoryIncrement = exitmonoUsedMemory - pEvent.monoUsedMemory;
		int heapIncrement = exitunityHeapSize - pEvent.unityHeapSize;
		
		// log only when memory grew
		if (memoryIncrement > 0 || heapIncrement > 0) {
			// Bytes are converted to megabytes; for example, a growth of 1048576 bytes logs as 1.
			float monoMbs = memoryIncrement / 1024f / 1024f;
			float unityMbs = heapIncrement / 1024f / 1024f;
			
			Log(methodName, monoMbs, unityMbs);
		}
	}
	
	public static void AddObjectCount(System.Object obj)
	{
		int count = 0;
		string typeName = obj.GetType ().FullName;
		// A type not yet seen starts from 0, so its first add stores 1.
		objectCounts.TryGetValue (typeName, out count);
		count ++;
		objectCounts[typeName] = count;
	}
	
	public static void ReduceObjectCount(System.Object obj)
	{
		int count = 0;
		string typeName = obj.GetType ().FullName;
		// Reducing a type never added stores -1, because the missing entry is read as 0.
		objectCounts.TryGetValue (typeName, out count);
		count --;
		objectCounts[typeName] = count;
	}
	
	private static void Log(string methodName, float monoMbs, float unityMbs) {
		Debug.Log ("<PROFILING>~" + methodName + " MONO:" + monoMbs + " UNITY:" + unityMbs);
	}
	
	private class ProfilingEvent
	{
		public int monoUsedMemory;
		public int unityHeapSize;
	}
}
}
