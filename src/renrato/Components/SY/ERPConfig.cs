using System;
using System.Configuration;

namespace renrato.Components.SY
{
	/// <summary>Texts from the application's settings (appSettings of web.config).</summary>
	public sealed class ERPConfig
	{
		private ERPConfig() {}

		public static string GetString(string key)
		{
			return ConfigurationManager.AppSettings[key] ?? "";
		}
	}
}
