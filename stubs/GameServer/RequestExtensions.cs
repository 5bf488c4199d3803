// Stands in for the game servers' request parameter parsing: typed reads of a request map.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
	/// <summary>
	/// Typed reads of request values, whatever number or string type the packer produced.
	/// </summary>
	public static class RequestExtensions
	{
		public static string GetString(this Dictionary<string, object> _request, string _key, string _default = null)
		{
			object value;
			if (_request == null || !_request.TryGetValue(_key, out value) || value == null) {
				return _default;
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public static long GetLong(this Dictionary<string, object> _request, string _key, long _default = 0)
		{
			object value;
			if (_request == null || !_request.TryGetValue(_key, out value) || value == null) {
				return _default;
			}
			long result;
			if (long.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out result)) {
				return result;
			}
			return _default;
		}

		public static int GetInt(this Dictionary<string, object> _request, string _key, int _default = 0)
		{
			return (int)_request.GetLong(_key, _default);
		}
	}
}
