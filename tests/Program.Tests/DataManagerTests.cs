// DataManager's rules over the saved record (J2, J8, J13, J23): stars, unlocks, selection,
// rewards and reset (the first purchase: StoreTests).
using UnityEngine;
using Xunit;

namespace Program.Tests {

	public class DataManagerTests {
		readonly DataManager data;

		/// <summary>
		/// Each test gets a fresh engine and cleared singleton slots from InGame.Reset. The
		/// DataManager sits on an inactive object, so none of its messages run, and the test hands
		/// it a new PersistentObjectData to work on directly.
		/// </summary>
		public DataManagerTests () {
			InGame.Reset();
			data = InGame.Asleep<DataManager>();
			((BaseDataManager)data).persistentObject = new PersistentObjectData();
		}

		[Fact]
		public void LevelCompleteKeepsTheBestStarsAndUnlocksTheNextLevel () {
			data.currentPack = 1;
			data.currentLevel = 2;
			// The second, lower result must not replace the first. The asserts read the flat
			// arrays at pack times six plus level: pack 1, level 2 is index 8, the level after it
			// is index 9, and index 10 stays locked.
			data.levelComplete(2);
			data.levelComplete(1);
			Assert.Equal(2, data.persistentObject.starsLevels[8]);
			Assert.True(data.persistentObject.unlockLevels[9]);
			Assert.False(data.persistentObject.unlockLevels[10]);
		}

		[Fact]
		public void OnlyTheFirstLevelIsPlayableUntilOthersAreUnlocked () {
			Assert.True(data.isLevelActive(0, 0));
			Assert.False(data.isLevelActive(0, 1));
			Assert.False(data.isLevelActive(1, 0));
			// Stars are set before the unlock to show that unlockLevel(1, 1) clears index 7 back
			// to 0.
			data.persistentObject.starsLevels[7] = 3;
			data.unlockLevel(1, 1);
			Assert.True(data.isLevelActive(1, 1));
			Assert.Equal(0, data.persistentObject.starsLevels[7]);
		}

		[Fact]
		public void SetLastLevelSelectsTheHighestUnlockedLevelOfTheLastPack () {
			data.persistentObject.unlockLevels[13] = true;
			data.persistentObject.unlockLevels[14] = true;
			data.setLastLevel();
			Assert.Equal(2, data.currentPack);
			Assert.Equal(2, data.currentLevel);
		}

		[Fact]
		public void RewardsGiveACarUntilTheLimitThenDiamonds () {
			data.activateReward(1);
			Assert.True(data.persistentObject.crosspromotionRewards[0]);
			Assert.True(data.persistentObject.boughtCars[2]);
			Assert.Equal(1, data.currentRewardIndex);
			// With currentRewardIndex now 1, the second reward is expected to pay 2000 diamonds
			// instead of car 3.
			data.activateReward(1);
			Assert.Equal(2000, data.persistentObject.diamonds);
			Assert.False(data.persistentObject.boughtCars[3]);
		}

		[Fact]
		public void ResetProgressClearsLevelsCarsAndRewardsButKeepsTheSteering () {
			data.persistentObject.unlockLevels[3] = true;
			data.persistentObject.boughtCars[4] = true;
			data.persistentObject.currentCar = 4;
			data.persistentObject.steerType = 1;
			data.resetProgress();
			Assert.False(data.persistentObject.unlockLevels[3]);
			Assert.False(data.persistentObject.boughtCars[4]);
			Assert.Equal(0, data.persistentObject.currentCar);
			Assert.Equal(1, data.persistentObject.steerType);
		}

	}
}
