// Stands in for the maker's platform (Welririx): formulas (event handlers) of a business object's events.
using System.Collections;
using Welririx.Core.Business;

namespace Welririx.Core
{
	public interface IWelririxEvent : IComponent
	{
		string ProductFamilyName { set; }
		string BusinessObjectName { set; }
		string Name { set; }
		IEventHandlerCollection AssociatedEvents { get; }
	}

	public interface IEventHandler : IComponent
	{
		int HandlerKey { get; set; }
		string HandlerDisplayName { get; }
	}

	public interface IEventHandlerCollection : IEnumerable
	{
		Result Load();
		int Count { get; }
		object this[int index] { get; }
	}

	/// <summary>One event (family, business object, event name); its formulas are the EventHandler rows naming it.</summary>
	public class WelririxEvent : Component, IWelririxEvent
	{
		private readonly EventHandlerCollection m_oHandlers = new EventHandlerCollection();

		public string ProductFamilyName { get; set; }
		public string BusinessObjectName { get; set; }
		public string Name { get; set; }

		public IEventHandlerCollection AssociatedEvents
		{
			get
			{
				m_oHandlers.ProductFamilyName = ProductFamilyName;
				m_oHandlers.BusinessObjectName = BusinessObjectName;
				m_oHandlers.EventName = Name;
				m_oHandlers.UserInfo = UserInfo;
				return m_oHandlers;
			}
		}

		/// <summary>Loads the formulas of the event; NoDataFound when it has none.</summary>
		public override Result Load()
		{
			return AssociatedEvents.Load();
		}
	}

	/// <summary>A formula: row of the platform table EventHandler.</summary>
	public class EventHandler : Component, IEventHandler
	{
		public override string KeyProperty { get { return "HandlerKey"; } }

		public int HandlerKey { get; set; }
		public string HandlerDisplayName { get; set; } = "";
		public string ProductFamilyName { get; set; }
		public string BusinessObjectName { get; set; }
		public string EventName { get; set; }
	}

	/// <summary>The formulas of one event, by key.</summary>
	public class EventHandlerCollection : ComponentCollection<EventHandler>, IEventHandlerCollection
	{
		public string ProductFamilyName { get; set; }
		public string BusinessObjectName { get; set; }
		public string EventName { get; set; }

		public override Result Load()
		{
			return LoadWhere("ProductFamilyName = @p0 AND BusinessObjectName = @p1 AND EventName = @p2", ProductFamilyName, BusinessObjectName, EventName);
		}

		object IEventHandlerCollection.this[int index] { get { return this[index]; } }
	}
}
