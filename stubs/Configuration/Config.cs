// Stands in for the maker's platform (Welririx): settings files (AppBase/Settings/<NAME>.xml) read into config objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Welririx.Core.Configuration
{
	public class ConfigContext
	{
		/// <summary>The config of AppBase/Settings/&lt;name&gt;.xml: root &lt;config type="..."&gt; made into that type.</summary>
		public object GetConfig(string name)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings", name + ".xml"));
			object config = Activator.CreateInstance(ServerApplication.FindType(doc.DocumentElement.GetAttribute("type")));
			config.GetType().GetMethod("Load").Invoke(config, new object[] { doc.DocumentElement });
			return config;
		}
	}
}

namespace Welririx.Core.ConfigurationNew.Derived.PaymentGatewayProvider
{
	/// <summary>The payment gateway providers setting (&lt;provider name=".." providerName=".."/&gt; elements).</summary>
	public class PaymentGatewayProviderConfig
	{
		public ProviderConfigCollection Config { get; } = new ProviderConfigCollection();

		public Result Load(XmlElement root)
		{
			foreach (XmlElement e in root.SelectNodes("provider"))
				Config.Add(new ProviderConfigElement { Name = e.GetAttribute("name"), ProviderName = e.GetAttribute("providerName") });
			return Result.Success;
		}
	}

	public class ProviderConfigCollection
	{
		private readonly List<ProviderConfigElement> m_lstProviders = new List<ProviderConfigElement>();

		internal void Add(ProviderConfigElement e) { m_lstProviders.Add(e); }

		public IList<string> GetAllConfigGatewayProviderName()
		{
			return m_lstProviders.ConvertAll(p => p.Name);
		}

		/// <summary>The provider of that name; one with ProviderName "" when unknown.</summary>
		public ProviderConfigElement GetProvider(string providerName)
		{
			return m_lstProviders.Find(p => p.Name == providerName) ?? new ProviderConfigElement { ProviderName = "" };
		}
	}

	public class ProviderConfigElement
	{
		public string Name { get; set; }
		public string ProviderName { get; set; }
	}
}
