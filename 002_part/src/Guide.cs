/*
 * Holds one guide entry read from a hash: its icon, its title and the text under the "info" key,
 * with no handler attached yet.
 */
using Boo.Lang.Runtime;
using UnityScript.Lang;
using System;
using Boo.Lang;
using fortress;
using UnityEngine;

[Serializable]
public class Guide
{
	public string Icon;

	public string Title;

	public string Message;

	public ICallable Handler;

	public Guide(HashObject data) : base()
	{
		this.Icon = (string)data["icon"].Value;
		this.Title = (string)data["title"].Value;
		this.Message = (string)data["info"].Value;
		this.Handler = null;
	}
}
