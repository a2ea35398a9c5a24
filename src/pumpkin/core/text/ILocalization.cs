using System.Collections.Generic;

using pumpkin.core.net;

namespace pumpkin.core.text
{
	/// <summary>
	/// The string table behind Localization: ids to text in the current locale.
	/// </summary>
	public interface ILocalization
	{
		string getLocale();

		bool setLocale(string lang);

		string getString(string id, string defaultValue);

		string plural(string id, int count);

		string translate(string stringId, Dictionary<string, object> formatValues);

		string translate(string stringId, ValueObject formatValues);
	}
}
