using System;

namespace pumpkin.core.serialization.json
{
	/// <summary>
	/// Thrown by JSON.decode on malformed text; errorIndex is the character position where parsing
	/// failed.
	/// </summary>
	public class JSONParserException : Exception
	{
		public int errorIndex;
		public string json;

		public JSONParserException(string message, int errorIndex, string json)
			: base(message + " at index " + errorIndex)
		{
			this.errorIndex = errorIndex;
			this.json = json;
		}
	}
}
