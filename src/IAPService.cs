/*
 * Wraps the billing plugin. Init asks the store for details of the products listed in settings,
 * and Purchase starts a buy and listens for a transaction report. When that report arrives the
 * listener removes itself. Each purchased transaction credits the currency mapped to the stored
 * product id and broadcasts UpdateCurrency. _productId holds the last id passed to Purchase, so
 * only that purchase is tracked.
 */
using com.ootii.Messages;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class MSProductId {
	public const string Coins1 = "com.ixlabex.monkeyshowdown.bagofcoins";
	public const string Coins2 = "com.ixlabex.monkeyshowdown.sackofcoins";
	public const string Coins3 = "com.ixlabex.monkeyshowdown.coveofcoins";
	public const string Gems1 = "com.ixlabex.monkeyshowdown.pileofgems";
	public const string Gems2 = "com.ixlabex.monkeyshowdown.chestofgems";
	public const string Gems3 = "com.ixlabex.monkeyshowdown.roomofgems";
}

public class IAPService : Singleton<IAPService> {
	private BillingProduct[] _products;
	/// <summary>
	/// Set by Purchase and read by PurchaseSuccess to choose the amount to grant.
	/// </summary>
	private string _productId;

	public void Init() {
		// Gets the list of billing products available in Settings
		_products = NPSettings.Billing.Products;
		
		// Register for billing request completion event
		Billing.DidFinishProductsRequestEvent += BillingProductsRequestFinishedEvent;
		
		// Requests for product details from server
		NPBinding.Billing.RequestForBillingProducts(_products);
	}

	public void Purchase(string productId) {
		Debug.Log("Purchasing " + productId);
		_productId = productId;
		// The handler is added for each purchase and removed on the first transaction event, so
		// one report is consumed per Purchase call.
		Billing.DidReceiveTransactionInfoEvent += TransactionFinishedEvent;
		NPBinding.Billing.BuyProduct(productId);
	}

	private void PurchaseSuccess() {
		Singleton<PopupController>.Instance.Notify ("Notification", "Purchase successful!");
		
		// An id not in MSProductId grants nothing, but the success message and UpdateCurrency
		// still go out.
		switch(_productId) {
			case MSProductId.Coins1:
				UserData.AddCurrency(MSCurrency.Credits, 7500);
			break;
			case MSProductId.Coins2:
				UserData.AddCurrency(MSCurrency.Credits, 15000);
			break;
			case MSProductId.Coins3:
				UserData.AddCurrency(MSCurrency.Credits, 60000);
			break;
			case MSProductId.Gems1:
				UserData.AddCurrency(MSCurrency.Gems, 25);
			break;
			case MSProductId.Gems2:
				UserData.AddCurrency(MSCurrency.Gems, 130);
			break;
			case MSProductId.Gems3:
				UserData.AddCurrency(MSCurrency.Gems, 75);
			break;
		}
		
		MessageDispatcher.SendMessage("UpdateCurrency");
	}

	private void PurchaseFail() {
		Singleton<PopupController>.Instance.Notify ("Notification", "Purchase cancelled!");
	}

	// Billing transaction event received, check with product id if required
	private void TransactionFinishedEvent(BillingTransaction[] finishedTransactions, string error){
		//Remove the listener
		Billing.DidReceiveTransactionInfoEvent -= TransactionFinishedEvent;

		// States other than PURCHASED and FAILED are ignored; a report holding several purchased
		// transactions credits _productId once for each.
		foreach (BillingTransaction _transaction in finishedTransactions) {
			if (_transaction.TransactionState == eBillingTransactionState.PURCHASED) {
				PurchaseSuccess();
			} else if (_transaction.TransactionState == eBillingTransactionState.FAILED) {
				PurchaseFail();
			}
		}
	}
	
	// Billing product request completion event, fetch your product details using productList
	private void BillingProductsRequestFinishedEvent(BillingProduct[] productList, string error) {
		//Remove the listener
		Billing.DidFinishProductsRequestEvent -= BillingProductsRequestFinishedEvent;
		
		// Replaces the list read from settings with the store's answer.
		_products = productList;
	}
}
