// The remote settings (J3): the worksheet parsers, and the download with its cache of the answers
// in the saved record and its fallback when the service can't be reached or refuses the password.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Program.Tests {

	public class SpreadsheetTests {

		public SpreadsheetTests () {
			// xUnit builds a new instance for each test, so this clears the objects and instances
			// the previous test left behind.
			InGame.Reset();
		}

		[Fact]
		public void StoreSettingsSplitPacksFromPlainValues () {
			LocalDataObject.StoreSettings store = new LocalDataObject.StoreSettings();
			// Each pack row becomes one pack: value1 is the sku index, value2 the amount and
			// value3 the default price, so the diamond row gives skuIndex 3, value 900 and price
			// 2.5, while startCoins sets a plain field.
			GoogleSpreadsheetUtils.parseStoreSettings(store, "[{\"key\":\"startCoins\",\"value1\":\"700\"},"
				+ "{\"key\":\"diamondPacks\",\"value1\":\"3\",\"value2\":\"900\",\"value3\":\"2.5\"},"
				+ "{\"key\":\"coinPacks\",\"value1\":\"1\",\"value2\":\"50\",\"value3\":\"0.5\"}]");
			Assert.Equal(700, store.startCoins);
			Assert.Single(store.diamondPacks);
			Assert.Equal(900, store.diamondPacks[0].value);
			Assert.Equal(3, store.diamondPacks[0].skuIndex);
			Assert.Equal(2.5f, store.diamondPacks[0].defaultPrice);
			Assert.Single(store.coinPacks);
		}

		[Fact]
		public void APriceThatIsNotANumberLeavesTheLocalPricesAsTheyWere () {
			LocalDataObject.LocalItemsSettings.ItemPrices[] prices = new LocalDataObject.LocalItemsSettings().carSkinsPrices;
			// The second row's value2 is not a number, so nothing is applied, not even the valid
			// first row; the array stays as constructed, empty here.
			GoogleSpreadsheetUtils.parseLocalPrices(ref prices, "[{\"key\":\"RedRunner\",\"value1\":\"0\",\"value2\":\"0\"},"
				+ "{\"key\":\"BlueComet\",\"value1\":\"5000\",\"value2\":\"fifty\"}]");
			Assert.Empty(prices);
		}

		[Fact]
		public void GeneralSettingsConvertToTheFieldTypesAndPassOverUnknownKeys () {
			LocalDataObject data = new LocalDataObject();
			// Values arrive as strings and are converted to each field's type ("4" to int, "true"
			// to bool); the key nothing matches no field and is skipped without an error.
			GoogleSpreadsheetUtils.parseGeneralSettings(data, "[{\"key\":\"appName\",\"value\":\"A\"},{\"key\":\"nothing\",\"value\":\"x\"},"
				+ "{\"key\":\"rateThisAppAfterTransitions\",\"value\":\"4\"},{\"key\":\"enableCrosspromotionInterstitial\",\"value\":\"true\"}]");
			Assert.Equal("A", data.appName);
			Assert.Equal(4, data.rateThisAppAfterTransitions);
			Assert.True(data.enableCrosspromotionInterstitial);
		}

		[Fact]
		public void LocalizationRowsFillEachLanguageAndBrokenDataChangesNothing () {
			Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>();
			// The first row has no Key and only names each language; the next row adds its Key's
			// text under each language, giving an English and a Spanish dictionary. The second
			// call gets cut-off JSON and must leave both as they were.
			GoogleSpreadsheetUtils.parseArrayDataToDictionary(texts, "[{\"English\":\"en\",\"Spanish\":\"es\"},{\"Key\":\"Play\",\"English\":\"Play\",\"Spanish\":\"Jugar\"}]");
			GoogleSpreadsheetUtils.parseArrayDataToDictionary(texts, "[{\"English\":\"en\"");
			Assert.Equal("Jugar", texts["Spanish"]["Play"]);
			Assert.Equal("Play", texts["English"]["Play"]);
			Assert.Equal(2, texts.Count);
		}

		[Fact]
		public void CrossPromotionLeavesOutTheGameItselfAndDefaultsMissingLinks () {
			// The parser compares each row with the game's own name taken from the
			// LocalDataManager instance, so that name is set before parsing.
			LocalDataManager local = InGame.Awake<LocalDataManager>();
			local.localData = new LocalDataObject { appName = "Me" };
			List<LocalDataObject.CrossPromotionSettings.GameThumb> thumbs = null;
			// thumbs starts null and is assigned through ref; the row named like the game is
			// dropped, the empty googlePlay link is replaced by a default store link, and the
			// iTunes link is kept.
			GoogleSpreadsheetUtils.parseArrayDataToList(ref thumbs, "[{\"name\":\"Me\",\"thumb\":\"a\"},{\"name\":\"Other\",\"thumb\":\"b\",\"googlePlay\":\"\",\"iTunes\":\"i\"}]");
			Assert.Single(thumbs);
			Assert.Equal("Other", thumbs[0].name);
			Assert.StartsWith("https://play.google.com/", thumbs[0].link.googlePlay);
			Assert.Equal("i", thumbs[0].link.iTunes);
		}

		// Downloads worksheet `index` (GeneralSettings of the game's spreadsheet) and returns what the
		// parser would be handed.
		static string Download (int index, string password, params string[] cached) {
			// Both managers are created asleep, given empty lists and registered as the instances
			// the download code looks up; cached fills the saved record's list before the request.
			InGame.Reset();
			LocalDataManager local = InGame.Asleep<LocalDataManager>();
			local.localDataStrings = new List<string>();
			InGame.SetInstance<LocalDataManager>(local);
			BaseDataManager data = InGame.Asleep<DataManager>();
			data.persistentObject = new PersistentObjectData();
			InGame.SetInstance<BaseDataManager>(data);
			data.persistentObject.localDataStrings.AddRange(cached);
			string answer = null;
			// The callback stores the response string, and one EngineHost frame has to complete
			// the request; if the callback has not run by then, null is returned.
			GoogleSpreadsheetUtils.getDataFromSpreadsheet(InGame.Awake<TweenList>(), index, "GeneralSettings", "local-settings", password, r => answer = r.responseString);
			EngineHost.Frame();
			return answer;
		}

		[Fact]
		public void AnAnswerIsCachedInTheSavedRecordAtItsIndex () {
			new GameProcess();
			using (new Setting("SPREADSHEET_SERVICE_URL", GameProcess.ServiceUrl)) {
				// Index 2 with an empty cache: the list grows to three entries and the answer
				// lands at index 2.
				string answer = Download(2, "local-pass");
				Assert.Contains("appName", answer);
				List<string> cache = DataManager.Instance.persistentObject.localDataStrings;
				Assert.Equal(3, cache.Count);
				Assert.Equal(answer, cache[2]);
			}
		}

		[Fact]
		public void WithoutTheServiceACacheTooShortForTheWorksheetGivesNothing () {
			using (new Setting("SPREADSHEET_SERVICE_URL", "http://127.0.0.1:9/exec")) {
				// Nothing answers at that address, and with only index 0 cached, index 4 has no
				// stored answer, so the result is an empty string.
				Assert.Equal("", Download(4, "local-pass", "cached 0"));
			}
		}

		[Fact]
		public void AWrongPasswordTakesTheErrorPath () {
			new GameProcess();
			using (new Setting("SPREADSHEET_SERVICE_URL", GameProcess.ServiceUrl)) {
				// The service answers but refuses the password, so the cached entry at index 0 is
				// handed back instead.
				Assert.Equal("cached 0", Download(0, "wrong", "cached 0"));
			}
		}

		/// <summary>
		/// Sets an environment variable for the length of a using block; passing null on Dispose
		/// removes it again.
		/// </summary>
		sealed class Setting : IDisposable {
			readonly string name;
			public Setting (string name, string value) {
				this.name = name;
				Environment.SetEnvironmentVariable(name, value);
			}
			public void Dispose () { Environment.SetEnvironmentVariable(name, null); }
		}
	}
}
