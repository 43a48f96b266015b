/*
 * Wraps a list of glory icon settings that starts empty rather than null.
 */
using System.Collections.Generic;

namespace fortress.Models.Glory
{
	public class GloryIconSettingList
	{
		public List<GloryIconSettingVo> list=new List<GloryIconSettingVo>();
	}
}
