// What a paid purchase does (J10). The billing stand-in always answers unpaid; only this test pays,
// by turning the answer the stand-in's purchase-finished event carries to StoreManager paid.
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Program.Tests {

	public class StoreTests {

		[Fact]
		public void APaidPackAddsItsDiamondsAndOnlyTheFirstPurchaseMarksASpender () {
			// Only the managers a purchase needs are built, without a scene: loaded local
			// settings, an empty saved record, the analytics managers and the store; the frame
			// lets them start.
			InGame.Reset();
			LocalDataManager local = InGame.Asleep<LocalDataManager>();
			local.localData = new LocalDataObject();
			local.isDataLoaded = true;
			InGame.SetInstance<LocalDataManager>(local);
			BaseDataManager data = InGame.Asleep<DataManager>();
			data.persistentObject = new PersistentObjectData();
			InGame.SetInstance<BaseDataManager>(data);
			InGame.Awake<AnalyticsManager>();
			InGame.Awake<SeltetorGoogleAnalytics>();
			StoreManager store = InGame.Awake<StoreManager>();
			EngineHost.Frame();
			UM_InAppPurchaseManager billing = SA_Singleton<UM_InAppPurchaseManager>.Instance;
			// The purchase-finished delegate is private, so reflection swaps it for one that hands
			// every result to the handlers already registered, marked as paid.
			FieldInfo finished = typeof(UM_InAppPurchaseManager).GetField("OnPurchaseFlowFinishedAction", BindingFlags.Instance | BindingFlags.NonPublic);
			Action<UM_PurchaseResult> handlers = (Action<UM_PurchaseResult>)finished.GetValue(billing);
			finished.SetValue(billing, (Action<UM_PurchaseResult>)(r => handlers(new UM_PurchaseResult(r.product, true))));
			GoogleUniversalAnalytics gua = GoogleUniversalAnalytics.Instance;
			int before = gua.sentHits.Count;
			// Two purchases of 3000 diamonds add up to 6000.
			store.buyDiamondPack(1, 3000);
			store.buyDiamondPack(1, 3000);
			Assert.Equal(6000, data.persistentObject.diamonds);
			Assert.True(data.persistentObject.analyticsUserType);
			string hits = string.Join("\n", gua.sentHits.GetRange(before, gua.sentHits.Count - before));
			// The spender event is sent once, on the first purchase, while each purchase sends its
			// own transaction hit.
			Assert.Single(Regex.Matches(hits, "ec=Spender"));
			Assert.Equal(2, Regex.Matches(hits, "t=transaction").Count);
			Assert.Contains("tr=4.99", hits);
		}
	}
}
