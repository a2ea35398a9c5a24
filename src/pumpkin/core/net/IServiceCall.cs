namespace pumpkin.core.net
{
	/// <summary>
	/// A remote call as the ServiceManager queues and runs it, one at a time.
	/// </summary>
	public interface IServiceCall
	{
		bool isComplete { get; }

		object result { get; }

		string errorString { get; }

		/// <summary>
		/// Called by the manager when the call is queued, with its new id.
		/// </summary>
		void internalAddedToQueue(ServiceManager manager, int id);

		/// <summary>
		/// Called once when the call is taken off the queue.
		/// </summary>
		void run();

		/// <summary>
		/// Called every network update while the call runs and is not complete.
		/// </summary>
		void internalUpdate();
	}
}
