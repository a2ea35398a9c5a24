using System.Collections;

/// <summary>
/// A child component of the CoreApplication: configured from the config section it names, then
/// started in descending init priority.
/// </summary>
public interface ICoreComponent
{
	/// <summary>
	/// Name of the configuration section whose values applyConfig receives.
	/// </summary>
	string getConfigSectionName();

	/// <summary>
	/// Higher numbers are started first.
	/// </summary>
	int getInitPriority();

	/// <summary>
	/// Applies a config section, where each key names a field of the component.
	/// </summary>
	bool applyConfig(IDictionary config);
}
