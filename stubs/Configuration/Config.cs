// Stands in for the maker's platform (Welririx): settings files (AppBase/Settings/<NAME>.xml) read into config objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Welririx.Core.Configuration
{
	public class ConfigContext
	{
		/// <summary>The config of AppBase/Settings/&lt;name&gt;.xml: root &lt;config type="..."&gt; made into that type; null when missing.</summary>
		public object GetConfig(string name)
		{
			string file = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings"), name + ".xml");
			if (!File.Exists(file)) return null;
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			Type t = ServerApplication.FindType(doc.DocumentElement.GetAttribute("type"));
			if (t == null) return null;
			object config = Activator.CreateInstance(t);
			MethodInfo load = t.GetMethod("Load", new[] { typeof(XmlElement) });
			if (load != null) load.Invoke(config, new object[] { doc.DocumentElement });
			return config;
		}
	}
}

namespace Welririx.Core.ConfigurationNew.Derived.PaymentGatewayProvider
{
	/// <summary>The payment gateway providers setting (&lt;provider name=".." providerName=".."/&gt; elements).</summary>
	public class PaymentGatewayProviderConfig
	{
		private readonly ProviderConfigCollection m_oConfig = new ProviderConfigCollection();

		public ProviderConfigCollection Config { get { return m_oConfig; } }

		public Result Load(XmlElement root)
		{
			foreach (XmlElement e in root.SelectNodes("provider"))
				m_oConfig.Add(new ProviderConfigElement { Name = e.GetAttribute("name"), ProviderName = e.GetAttribute("providerName") });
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
			ProviderConfigElement e = m_lstProviders.Find(p => string.Equals(p.Name, providerName, StringComparison.OrdinalIgnoreCase));
			return e ?? new ProviderConfigElement { Name = providerName ?? "", ProviderName = "" };
		}
	}

	public class ProviderConfigElement
	{
		public string Name { get; set; }
		public string ProviderName { get; set; }
	}
}
