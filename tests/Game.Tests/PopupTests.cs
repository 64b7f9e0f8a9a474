using System.Reflection;
using Xunit;

namespace Game.Tests
{
	// The tutorial popups and the generic OK / cancel popups, from the host's start.
	public class PopupTests
	{
		[Fact]
		public void TheWelcomePopupShowsOnAFreshStartItsYesClosesItAndItDoesNotComeBack()
		{
			Play play = new Play();
			string output = play.Run("wait 5", "screen TutorialPopup(Clone)", "tap YesButton", "wait 1", "screen TutorialPopup(Clone)");
			string welcome = Play.At(output, "screen TutorialPopup(Clone)");
			Assert.Contains("TitleText \"FTUE_WELCOME_001_TITLE\"", welcome);
			Assert.Contains("YesButton [button]", welcome);
			Assert.Contains("[Swrve] FTUE.welcome_tally.step_001", Play.At(output, "tap YesButton"));
			Assert.DoesNotContain("TitleText", Play.At(output, "screen TutorialPopup(Clone)", 1));
			Assert.DoesNotContain("FTUE_WELCOME_001_TITLE", play.Run("wait 5", "screen"));
		}

		// Back from the first won call, the calls tutorial shows in the kept popup view; its Yes launches the forced
		// call, in which no tutorial popup is left.
		[Fact]
		public void TheCallsTutorialAfterAWonCallLaunchesTheForcedCallWithNoPopupLeftOver()
		{
			string output = new Play().Run("wait 5", "tap YesButton", "call DriveMissionManager.ForceDriveMission D1C25 true", "wait 8", "tap OK", "call MissionHandler.MissionCompleted",
				"wait 6", "tap OK", "tap Continue", "wait 2", "tap GatchaOK", "wait 7", "tap YesButton", "wait 1", "screen TutorialPopup(Clone)", "tap YesButton", "wait 8",
				"screen TutorialPopup(Clone)", "screen D1C26(Clone)");
			Assert.Contains("TitleText \"FTUE_CALLS_002_TITLE\"", Play.At(output, "screen TutorialPopup(Clone)"));
			Assert.Equal("TutorialPopup(Clone)\n", Play.At(output, "screen TutorialPopup(Clone)", 1));
			Assert.Contains("<MissionHandler>", Play.At(output, "screen D1C26(Clone)"));
			Assert.DoesNotContain("error", output);
		}

		[Fact]
		public void APurchaseWithoutMoneyShowsNotEnoughMoneyAndBackOnHomeAsksToQuit()
		{
			string output = new Play().Run("wait 5", "tap YesButton", "tap DistrictRight", "tap Unlock", "screen StorePopup", "tap OK", "screen StorePopup",
				"key Escape", "screen StorePopup", "tap Cancel", "screen StorePopup");
			string money = Play.At(output, "screen StorePopup");
			Assert.Contains("Title \"NotEnoughMoneyTitleKey\"", money);
			Assert.Contains("Description \"NotEnoughMoneyDescriptionKey\"", money);
			Assert.DoesNotContain("Cancel", money);
			Assert.Equal("", Play.At(output, "screen StorePopup", 1));
			string quit = Play.At(output, "screen StorePopup", 2);
			Assert.Contains("Description \"AppQuitConfirmationDescriptionKey\"", quit);
			Assert.Contains("Cancel [button]", quit);
			Assert.Equal("", Play.At(output, "screen StorePopup", 3));
			Assert.DoesNotContain("Application.Quit", output);
		}

		[Fact]
		public void APopupAddedWhileAnotherIsShownWaitsAndChainsItsNext()
		{
			string output = new Play().Run("wait 5", "call MainMenuPopupManager.AddPopup 2", "screen TutorialPopup(Clone)", "tap YesButton", "wait 1", "screen TutorialPopup(Clone)",
				"tap BackButton", "wait 1", "screen TutorialPopup(Clone)", "call MainMenuPopupManager.GetPopupGroupState 1");
			Assert.Contains("= True", Play.At(output, "call MainMenuPopupManager.AddPopup 2"));
			Assert.Contains("FTUE_WELCOME_001_TITLE", Play.At(output, "screen TutorialPopup(Clone)"));
			string calls1 = Play.At(output, "screen TutorialPopup(Clone)", 1);
			Assert.Contains("TitleText \"FTUE_CALLS_001_TITLE\"", calls1);
			Assert.Contains("BackButton [button]", calls1);
			Assert.Contains("TitleText \"FTUE_CALLS_002_TITLE\"", Play.At(output, "screen TutorialPopup(Clone)", 2));
			Assert.Contains("= False", Play.At(output, "call MainMenuPopupManager.GetPopupGroupState 1"));
		}

		[Fact]
		public void BackOnTheWelcomeCompletesItsGroupWhichIsSavedAndNotShownAgain()
		{
			Play play = new Play();
			string output = play.Run("wait 5", "key Escape", "wait 1", "screen TutorialPopup(Clone)", "call MainMenuPopupManager.GetPopupGroupState 0", "call MainMenuPopupManager.AddPopup 1", "screen StorePopup");
			Assert.DoesNotContain("TitleText", Play.At(output, "screen TutorialPopup(Clone)"));
			Assert.Contains("= True", Play.At(output, "call MainMenuPopupManager.GetPopupGroupState 0"));
			Assert.Contains("= False", Play.At(output, "call MainMenuPopupManager.AddPopup 1"));
			Assert.Equal("", Play.At(output, "screen StorePopup"));
			string restart = play.Run("wait 5", "call MainMenuPopupManager.GetPopupGroupState 0", "screen");
			Assert.Contains("= True", Play.At(restart, "call MainMenuPopupManager.GetPopupGroupState 0"));
			Assert.DoesNotContain("FTUE_WELCOME_001_TITLE", restart);
		}
	}

	// The rules that need the live game objects: group prerequisites, queue abort, the FTUE conditions.
	[Collection("in-process")]
	public class PopupRuleTests
	{
		[Fact]
		public void TheCallsGroupIsResetWhileTheInMissionRewardGroupIsIncomplete()
		{
			InProcessPlay play = new InProcessPlay();
			play.Run("wait 5", "tap YesButton");
			Assert.True(PopupDisplayManager.Instance.ApplyPrerequisites(new[] { true, true, true, true })[1]);
			play.Run(Menu.LaunchCall);
			Assert.Equal(new[] { true, false, true, true }, PopupDisplayManager.Instance.ApplyPrerequisites(new[] { true, true, true, true }));
			play.Run("call DialogPopupManager.AddPopup 3", "wait 1", "tap OK", "wait 1");
			Assert.True(PopupDisplayManager.Instance.ApplyPrerequisites(new[] { true, true, true, true })[1]);
		}

		[Fact]
		public void APopupThatAbortsThePreviousOnesClearsTheQueueAndClosesTheShownOne()
		{
			InProcessPlay play = new InProcessPlay();
			play.Run("wait 5");
			object[] infos = (object[])typeof(MainMenuPopupManager).GetField("m_mainMenuPopupList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MainMenuPopupManager.Instance);
			((MainMenuPopupManager.MainMenuPopupInfo)infos[1]).abortPreviousPopups = true;
			string output = play.Run("call MainMenuPopupManager.AddPopup 3", "call MainMenuPopupManager.AddPopup 2", "wait 1", "screen TutorialPopup(Clone)", "tap BackButton", "wait 1", "screen TutorialPopup(Clone)");
			Assert.Contains("TitleText \"FTUE_CALLS_001_TITLE\"", Play.At(output, "screen TutorialPopup(Clone)"));
			Assert.Contains("TitleText \"FTUE_CALLS_002_TITLE\"", Play.At(output, "screen TutorialPopup(Clone)", 1));
		}

		[Fact]
		public void TheFtueConditionsReadTheLiveGame()
		{
			InProcessPlay play = new InProcessPlay();
			play.Run("wait 5", "tap YesButton", "wait 1");
			EFTUEConditionType[] stocks = { EFTUEConditionType.cleanUpCrewPowerUpStockIsAvailable, EFTUEConditionType.helicopterPowerUpStockIsAvailable, EFTUEConditionType.trafficHackPowerUpStockIsAvailable };
			string wrong = Wrong(
				(EFTUEConditionType.softCurrency, "500", false, null, true), (EFTUEConditionType.softCurrency, "501", false, null, false),
				(EFTUEConditionType.softCurrency, "500", true, null, false), (EFTUEConditionType.starsCollected, "0", false, null, true),
				(EFTUEConditionType.starsCollected, "1", false, null, false), (EFTUEConditionType.rankReached, "1", false, null, true),
				(EFTUEConditionType.rankReached, "2", false, null, false), (EFTUEConditionType.callCompleted, "D1C25", false, null, false),
				(EFTUEConditionType.menuPopupGroupIsCompleted, "FTUE_WelcomeGroup_001", false, null, true),
				(EFTUEConditionType.menuPopupGroupIsCompleted, "FTUE_CallsGroup_001", false, null, false),
				(EFTUEConditionType.menuPageVisitedTimes, "1", false, "DistrictsMenuPage", true), (EFTUEConditionType.menuPageVisitedTimes, "2", false, "DistrictsMenuPage", false),
				(EFTUEConditionType.existsUpgradablePatrol, null, false, null, false), (EFTUEConditionType.secondPowerUpIsAvailable, null, false, null, true),
				(EFTUEConditionType.vehicleIsRecommended, "Cruiser", false, null, false),
				(stocks[0], null, false, null, false), (stocks[1], null, false, null, false), (stocks[2], null, false, null, false));
			foreach (EEnhancerItemId item in new[] { EEnhancerItemId.PuPreCleanUpCrew, EEnhancerItemId.PuInCallHelicopter, EEnhancerItemId.PuInCallTrafficLightHack })
			{
				EnhancerItemStock.Instance.Add(item, 1f);
			}
			wrong += Wrong((stocks[0], null, false, null, true), (stocks[1], null, false, null, true), (stocks[2], null, false, null, true));
			Assert.Equal("", wrong);
		}

		// The cases whose condition does not evaluate as expected.
		private static string Wrong(params (EFTUEConditionType type, string value, bool negate, string context, bool expected)[] cases)
		{
			string wrong = "";
			foreach (var c in cases)
			{
				if (Eval(c.type, c.value, c.negate, c.context) != c.expected)
				{
					wrong += c.type + " " + c.value + (c.negate ? " negated" : "") + " is not " + c.expected + "; ";
				}
			}
			return wrong;
		}

		private static bool Eval(EFTUEConditionType type, string value, bool negate = false, string context = null)
		{
			FTUECondition condition = new FTUECondition();
			foreach ((string field, object v) in new (string, object)[] { ("m_conditionType", type), ("m_conditionValue", value), ("m_negate", negate) })
			{
				typeof(FTUECondition).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(condition, v);
			}
			return condition.Eval(context);
		}
	}
}
