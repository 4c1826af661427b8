// Stand-in for the plugin's cross-platform billing: UM_InAppPurchaseManager, UM_InAppProduct and the
// results it hands on (UM_BaseResult, UM_PurchaseResult). It is a store that is never reached and
// ALWAYS answers unpaid:
// - Init: the connection fails (OnBillingConnectFinishedAction gets a failed result).
// - Purchase(id): OnPurchaseFlowFinishedAction gets a failed result for that product, at once.
// - RestorePurchases: nothing is restored; OnRestoreFinishedAction gets a failed result, at once.
// - GetProductById(id): the product with that id from InAppProducts, added on first ask (the
//   plugin's product list holds every id the game names); it has no price from the store
//   (LocalizedPrice and CurrencyCode empty, ActualPrice 0). An empty id gives null.
// Nothing here makes a purchase succeed; a test that needs one raises the event itself.
using System;
using System.Collections.Generic;

public class UM_InAppProduct {
	public UM_InAppProduct (string id) { this.id = id; }

	public string id { get; private set; }
	public string LocalizedPrice { get { return string.Empty; } }
	public float ActualPrice { get { return 0f; } }
	public string CurrencyCode { get { return string.Empty; } }
}

public class UM_BaseResult {
	public UM_BaseResult (bool isSuccess) { this.isSuccess = isSuccess; }

	public bool isSuccess { get; private set; }
}

public class UM_PurchaseResult : UM_BaseResult {
	public UM_PurchaseResult (UM_InAppProduct product, bool isSuccess) : base(isSuccess) { this.product = product; }

	public UM_InAppProduct product { get; private set; }
}

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager> {
	public event Action<UM_BaseResult> OnBillingConnectFinishedAction;
	public event Action<UM_PurchaseResult> OnPurchaseFlowFinishedAction;
	public event Action<UM_BaseResult> OnRestoreFinishedAction;

	public readonly List<UM_InAppProduct> InAppProducts = new List<UM_InAppProduct>();

	public void Init () {
		if (OnBillingConnectFinishedAction != null) OnBillingConnectFinishedAction(new UM_BaseResult(false));
	}

	public UM_InAppProduct GetProductById (string id) {
		if (string.IsNullOrEmpty(id)) return null;
		foreach (UM_InAppProduct p in InAppProducts) if (p.id == id) return p;
		UM_InAppProduct product = new UM_InAppProduct(id);
		InAppProducts.Add(product);
		return product;
	}

	public void Purchase (string productId) {
		UM_PurchaseResult result = new UM_PurchaseResult(GetProductById(productId), false);
		if (OnPurchaseFlowFinishedAction != null) OnPurchaseFlowFinishedAction(result);
	}

	public void RestorePurchases () {
		if (OnRestoreFinishedAction != null) OnRestoreFinishedAction(new UM_BaseResult(false));
	}
}
