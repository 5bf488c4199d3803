// The project's own device description for the login and support pages: device ids from UnityEngine.SystemInfo, time zone and locale from .NET.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// Describes the device to the auth server and to the web pages.
	/// </summary>
	public static class DeviceInfo
	{
		/// <summary>
		/// Keys: timeZone, deviceUniqueIdentifier, operatingSystem, deviceModel, language.
		/// </summary>
		public static Dictionary<string, string> GetDeviceInfo()
		{
			return new Dictionary<string, string> {
				{ "timeZone", GetTimeZone() },
				{ "deviceUniqueIdentifier", SystemInfo.deviceUniqueIdentifier },
				{ "operatingSystem", SystemInfo.operatingSystem },
				{ "deviceModel", SystemInfo.deviceModel },
				{ "language", GetLocale() },
			};
		}

		/// <summary>
		/// The device's time zone as an IANA id, for example "Asia/Tokyo".
		/// </summary>
		public static string GetTimeZone()
		{
			string id = TimeZoneInfo.Local.Id;
			string iana;
			if (TimeZoneInfo.TryConvertWindowsIdToIanaId(id, out iana)) {
				return iana;
			}
			return id;
		}

		/// <summary>
		/// The device's language as a culture name, for example "ja-JP"; "en" when the culture is
		/// the invariant one.
		/// </summary>
		public static string GetLocale()
		{
			string name = CultureInfo.CurrentUICulture.Name;
			return string.IsNullOrEmpty(name) ? "en" : name;
		}
	}
}
