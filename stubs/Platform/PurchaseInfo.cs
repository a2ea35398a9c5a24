// Stand-in for the billing plugin's order description (no store here).
namespace pumpkin.platform
{
	public class PurchaseInfo
	{
		public string sku;

		/// <summary>
		/// The second argument (whether the product is consumable) changes nothing here.
		/// </summary>
		public PurchaseInfo(string sku, bool consumable)
		{
			this.sku = sku;
		}
	}
}
