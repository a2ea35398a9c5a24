// Stand-in for the billing plugin's purchase answer (no store here).
namespace pumpkin.platform
{
	public class PurchaseResult
	{
		public PurchaseInfo purchaseInfo;

		public PurchaseResult(PurchaseInfo purchaseInfo)
		{
			this.purchaseInfo = purchaseInfo;
		}
	}
}
