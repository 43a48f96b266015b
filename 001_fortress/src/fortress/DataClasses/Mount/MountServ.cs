/*
 * Plain containers for mount data exchanged with the server. Each reply type carries an isOk flag
 * alongside the soul count, mount or mount list it returns. MountServ is one mount's server
 * record, and three small types describe troop conversion rows, a mount in a battle report and
 * detail-menu options.
 */
using System.Collections.Generic;

namespace fortress.DataClasses.Mount
{
	public class TroopToConvert
	{
		public TroopToConvert()
			: base()
		{
		}

		public int troopId;
		public string troopIcon;
		public string troopName;
		public long troopOwnNum;
		public int soulPerUnit;
	}

	public class MountBatReport
	{
		public MountBatReport()
			: base()
		{
		}

		public int mountId;
		public int level;
		public int fullDegree;
	}

	public class MountDetailPopMenuData
	{
		public MountDetailPopMenuData()
			: base()
		{
		}

		public int mountUid;
		public bool unEquipWillPopMenu;
	}

	public class MountServ
	{
		public MountServ()
			: base()
		{
		}

		public int uniqueId;
		public int mountId;
		public int lv;
		public int exp;
		public int equipKnightId;
		/// <summary>
		/// A plain list here, with no sorting or padding, unlike what
		/// MountItem.SetFullDegreeEndTime does to its input.
		/// </summary>
		public List<long> fullDegreeTime = new List<long>();

		public bool IsEquiped
		{
			get
			{
				// Same rule as MountItem.IsEquiped: any knight id above zero counts as equipped.
				return equipKnightId > 0;
			}
		}
	}

	public class MountListServ
	{
		public MountListServ()
			: base()
		{
		}

		public bool isOk;
		public long souls;
		/// <summary>
		/// List fields start empty rather than null, so a reply with no mounts iterates zero times.
		/// </summary>
		public List<MountServ> mountList = new List<MountServ>();
	}

	public class ReqEquipMountServ
	{
		public ReqEquipMountServ()
			: base()
		{
		}

		public bool isOk;
		public bool isUnequip;
		public int knightId;
		public int mountUid;
	}

	public class ReqFeedMountServ
	{
		public ReqFeedMountServ()
			: base()
		{
		}

		public bool isOk;
		public long curSoul;
		public MountServ mount;
	}

	public class ReqFeedMountAllServ
	{
		public ReqFeedMountAllServ()
			: base()
		{
		}

		public bool isOk;
		public long curSoul;
		public List<MountServ> mountList = new List<MountServ>();
	}

	public class ReqUseMountItemServ
	{
		public ReqUseMountItemServ()
			: base()
		{
		}

		public bool isOk;
		public List<MountServ> mountList = new List<MountServ>();
	}

	public class ReqSellMountServ
	{
		public ReqSellMountServ()
			: base()
		{
		}

		public bool isOk;
		public int mountUid;
		public long soulNum;
	}

	public class ReqTroopsToSoulServ
	{
		public ReqTroopsToSoulServ()
			: base()
		{
		}

		public bool isOk;
		public long curSoul;
	}

	public class UseMountExpAddItemServ
	{
		public UseMountExpAddItemServ()
			: base()
		{
		}

		public bool isOk;
		public MountServ mount;
	}
}
