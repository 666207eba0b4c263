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
				if (GroupKey > 1) m_oGroup.AccessGroupKey = GroupKey;
				return m_oGroup;
			}
		}

		public override Result LoadByKey()
		{
			return AccessItemKey > 1 ? base.LoadByKey() : LoadByID();
		}

		/// <summary>Adds the item in its (added) group with a new AccessId.</summary>
		public override Result Add()
		{
			GroupKey = m_oGroup.AccessGroupKey;
			AccessId = System.Math.Max(99999, Converter.CastToInt(Database.Scalar("SELECT MAX(AccessId) FROM AccessItem"))) + 1;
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
			if (AccessGroupName.IndexOf('/') < 0)
			{
				string stored = (string)Database.Scalar("SELECT AccessGroupName FROM AccessGroup WHERE AccessGroupKey = @p0", AccessGroupKey);
				AccessGroupName = stored.Substring(0, stored.LastIndexOf('/') + 1) + AccessGroupName;
			}
			return base.Update();
		}
	}
}
