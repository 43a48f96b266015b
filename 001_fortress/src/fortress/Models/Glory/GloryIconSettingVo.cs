/*
 * Holds one glory icon setting; arrayIndex defaults to -1 and isDrawSelected to true.
 */
namespace fortress.Models.Glory
{
	public class GloryIconSettingVo
	{
		public int id;
		public string iconName;
		public string gloryTitle;
		public int gloryType;
		public long startTime;
		public bool isSelected;
		public bool isForever;
		public int arrayIndex=-1;
		public bool isDrawSelected=true;
	}
}
