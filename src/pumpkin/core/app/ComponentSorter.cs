using System.Collections;

namespace pumpkin.core.app
{
	/// <summary>
	/// Sorts ICoreComponents by descending init priority, so priority 10 comes before 5 and equal
	/// priorities compare as 0. Every element must implement ICoreComponent, since a failed cast
	/// leaves null and the priority call then throws.
	/// </summary>
	internal class ComponentSorter : IComparer
	{
		public int Compare(object aIn, object bIn)
		{
			ICoreComponent coreComponent = aIn as ICoreComponent;
			ICoreComponent coreComponent2 = bIn as ICoreComponent;
			if (coreComponent.getInitPriority() > coreComponent2.getInitPriority())
			{
				return -1;
			}
			if (coreComponent.getInitPriority() < coreComponent2.getInitPriority())
			{
				return 1;
			}
			return 0;
		}
	}
}
