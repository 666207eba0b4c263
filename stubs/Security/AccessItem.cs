// Stands in for the maker's platform (Welririx): access groups and items (platform tables AccessGroup, AccessItem).
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Core.AccessControl
{
	public interface IAccessItem : IComponent
	{
		int AccessId { get; set; }
		int GroupKey { get; }
		string AccessName { set; }
		AccessGroup AccessGroup { get; }
	}

	/// <summary>A right (AccessId) named AccessName inside a group; loaded by key, or by AccessId when it has no key.</summary>
	public class AccessItem : Component, IAccessItem
	{
		private const int FIRST_ACCESS_ID = 100000;
		private readonly AccessGroup m_oGroup = new AccessGroup();

		public int AccessItemKey { get; set; }
		public int AccessId { get; set; }
		public string AccessName { get; set; }
		public int GroupKey { get; set; }

		public override string IDProperty { get { return "AccessId"; } }

		/// <summary>The group of GroupKey (call LoadByKey on it to read it).</summary>
		public AccessGroup AccessGroup
		{
			get
			{
				if (GroupKey > 1 && m_oGroup.AccessGroupKey != GroupKey) m_oGroup.AccessGroupKey = GroupKey;
				return m_oGroup;
			}
		}

		public override Result LoadByKey()
		{
			return AccessItemKey > 1 ? base.LoadByKey() : LoadByID();
		}

		/// <summary>Adds the item; takes the group's key when the group was added, and a new AccessId when it has none.</summary>
		public override Result Add()
		{
			if (m_oGroup.AccessGroupKey > 1) GroupKey = m_oGroup.AccessGroupKey;
			if (AccessId <= 0)
				AccessId = System.Math.Max(FIRST_ACCESS_ID - 1, Converter.CastToInt(Database.Scalar("SELECT MAX(AccessId) FROM AccessItem"))) + 1;
			return base.Add();
		}
	}

	/// <summary>A group of access items; AccessGroupName is its path, e.g. "Cashiering/Register Groups/North".</summary>
	public class AccessGroup : Component
	{
		public int AccessGroupKey { get; set; }
		public string AccessGroupName { get; set; }

		/// <summary>Stores the group; a name without "/" renames the last segment of the stored path.</summary>
		public override Result Update()
		{
			string name = AccessGroupName ?? "";
			if (name.Length > 0 && name.IndexOf('/') < 0)
			{
				string stored = Database.Scalar("SELECT AccessGroupName FROM AccessGroup WHERE AccessGroupKey = @p0", AccessGroupKey) as string;
				if (stored != null && stored.IndexOf('/') >= 0) AccessGroupName = stored.Substring(0, stored.LastIndexOf('/') + 1) + name;
			}
			return base.Update();
		}
	}
}
