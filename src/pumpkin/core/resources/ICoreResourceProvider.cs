using System;

namespace pumpkin.core.resources
{
	/// <summary>
	/// A source of resources that CoreResources asks before the built-in Resources folder, e.g.
	/// downloaded manifest content.
	/// </summary>
	public interface ICoreResourceProvider
	{
		bool hasResource(string resourceName, Type ofType = null);

		object loadResource(string resourceName, Type ofType = null);

		bool unloadResource(string resourceName, object resObject);
	}
}
