using System.Collections.Generic;

namespace Quaritix
{
	/// <summary>
	/// Values kept by name for the whole run, so a page can leave and find them again.
	/// </summary>
	public class DataCenter
	{
		static DataCenter _defaultCenter;

		Dictionary<string, object> _data = new Dictionary<string, object>();

		public static DataCenter DefaultCenter()
		{
			if (_defaultCenter == null)
			{
				_defaultCenter = new DataCenter();
			}
			return _defaultCenter;
		}

		public object getData(string key)
		{
			return getData(key, null);
		}

		/// <summary>
		/// The value kept under key, else defaultValue.
		/// </summary>
		public object getData(string key, object defaultValue)
		{
			object value;
			return _data.TryGetValue(key, out value) ? value : defaultValue;
		}

		public void setData(string key, object value)
		{
			_data[key] = value;
		}
	}
}
