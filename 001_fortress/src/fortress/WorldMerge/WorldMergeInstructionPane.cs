/*
 * Shows a static merge-instructions pane whose back-button handler returns true and does nothing
 * else.
 */
using UnityEngine;
using JsonFx.Json;
using fortress.Views.Common;

namespace fortress.WorldMerge
{
	public class WorldMergeInstructionPane : NGUIMenuPane
	{
		public override void Init ()
		{
			base.Init ();
		}
		
		public override bool OnBackButton ()
		{
			return true;
		}
	}
}
