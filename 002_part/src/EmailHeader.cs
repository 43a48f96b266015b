/*
 * Serializable record pairing a message id and time value with a HashObject payload.
 */
using System;
using UnityEngine;


[Serializable]
public class EmailHeader
{
	public long messageId;
	public long unixTime;
	public HashObject data;
}
