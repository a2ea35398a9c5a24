// Stand-in for the billing plugin (no store here): every purchase completes unpaid, unless a test set the next one to succeed.
using System;
using UnityEngine;

namespace pumpkin.platform
{
	public class PumpkinPayments
	{
		private static PumpkinPayments _instance;

		private static bool s_NextPurchasePaid;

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
		/// For tests only: makes the next purchaseProduct call succeed (once) when paid is true.
		/// </summary>
		public static void setNextPurchaseResultForTests(bool paid)
		{
			s_NextPurchasePaid = paid;
		}

		/// <summary>
		/// Answers at once through onFail (not paid), or through onSuccess when a test asked for it.
		/// </summary>
		public void purchaseProduct(PurchaseInfo info, Action<PurchaseResult> onSuccess, Action<PurchaseResult> onFail)
		{
			bool paid = s_NextPurchasePaid;
			s_NextPurchasePaid = false;
			PurchaseResult result = new PurchaseResult(info);
			if (paid)
			{
				Debug.Log("PumpkinPayments: purchase of '" + info.sku + "' paid (set by a test)");
				if (onSuccess != null) onSuccess(result);
			}
			else
			{
				Debug.Log("PumpkinPayments: purchase of '" + info.sku + "' not paid (no store)");
				if (onFail != null) onFail(result);
			}
		}
	}
}
