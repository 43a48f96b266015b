/*
 * Plain data record holding current and maximum values, a level and a chest id.
 */
namespace Models.Payments
{
	public class BlueLightVo
    {
        public long currentValue;
        public long maxValue;
        public int level;
        public int chestId;

        public BlueLightVo() { }
    }
}
