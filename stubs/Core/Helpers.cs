// Stands in for the maker's platform (Welririx): view context base, value conversion and moniker parts.
using System;
using System.Globalization;

namespace Welririx.Core
{
	public class Context
	{
		public string InstanceId { get; } = Guid.NewGuid().ToString("N");
	}

	public static class Converter
	{
		/// <summary>The value as an int; null, "" or unparsable give 0.</summary>
		public static int CastToInt(object value)
		{
			return (int)Math.Round(ConvertToDecimal(value), 0);
		}

		/// <summary>The value as a decimal; null, "" or unparsable give 0.</summary>
		public static decimal ConvertToDecimal(object value)
		{
			string s = value as string;
			if (s == null) return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
			decimal d;
			return decimal.TryParse(s.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out d) ? d : 0m;
		}

		public static string CastToString(object value)
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}

	public static class Moniker
	{
		/// <summary>"Welririx.Cashiering.ChargeSetup" gives "Cashiering".</summary>
		public static string GetFamilyName(string moniker)
		{
			string[] parts = moniker.Split('.');
			return parts[parts.Length - 2];
		}

		/// <summary>"Welririx.Cashiering.ChargeSetup" gives "ChargeSetup".</summary>
		public static string GetCompName(string moniker)
		{
			return moniker.Substring(moniker.LastIndexOf('.') + 1);
		}
	}
}
