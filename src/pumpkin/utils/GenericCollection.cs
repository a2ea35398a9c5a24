using System.Collections.Generic;

namespace pumpkin.utils
{
	/// <summary>
	/// A JSON object as decoded: property names to values, in document order.
	/// </summary>
	public class GenericCollection : Dictionary<string, object>
	{
		public GenericCollection()
		{
		}
	}
}
