/*
 * Delegate type for handlers that are given the IServiceCall concerned.
 */
namespace pumpkin.core.net
{
	public delegate void ServiceCallback(IServiceCall call);
}
