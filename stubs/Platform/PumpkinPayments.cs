// Stand-in for the billing plugin (no store here): every purchase completes unpaid.
using System;
using UnityEngine;

namespace pumpkin.platform
{
	public class PumpkinPayments
	{
		private static PumpkinPayments _instance;

		public static PumpkinPayments instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new PumpkinPayments();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Answers at once through onFail (not paid); onSuccess is never called.
		/// </summary>
		public void purchaseProduct(PurchaseInfo info, Action<PurchaseResult> onSuccess, Action<PurchaseResult> onFail)
		{
			Debug.Log("PumpkinPayments: purchase of '" + info.sku + "' not paid (no store)");
			if (onFail != null) onFail(new PurchaseResult(info));
		}
	}
}
