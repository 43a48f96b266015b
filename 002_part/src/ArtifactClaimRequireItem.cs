/*
 * Serializable record pairing a requirement string with its completion flag.
 */
using System;

[Serializable]
public class ArtifactClaimRequireItem
{
	public string require;

	public bool completed;
}
