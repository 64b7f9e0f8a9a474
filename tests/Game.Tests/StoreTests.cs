using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using CardSystem;
using Xunit;

namespace Game.Tests
{
	// The store tab (daily deals, power-ups, packs, boosts, redeem codes, inventory), from the host's start.
	public class StoreTests
	{
		private static readonly string[] Store = { "wait 5", "tap YesButton", "tap StoreTab", "wait 1" };

		// The deals of the day change weekly (the first is a bronze patrol with 20 % off): prices are read from the screen.
		[Fact]
		public void ADailyDealIsBoughtAtItsPriceAgainAtTheRepeatPriceUntilMaxedAndKept()
		{
			Play play = new Play();
			string output = play.Run(Play.Then(Store, "screen DailyDeals", "tap DailyDeals/Items/PatrolOffer(Clone)", "wait 1", "screen MultiPurchaseConfirm",
				"tap MultiPurchaseConfirm/Confirm", "wait 1", "screen MultiPurchaseConfirm", "screen PrecintBadge", "tap MultiPurchaseConfirm/Confirm", "wait 1",
				"screen MultiPurchaseConfirm", "tap MultiPurchaseConfirm/Back", "wait 1", "screen DailyDeals", "screen Maxed", "screen TopBar"));
			string deals = Play.At(output, "screen DailyDeals");
			Assert.Equal(3, Regex.Matches(deals, "PatrolOffer\\(Clone\\) \\[button\\]").Count);
			Assert.Matches("m_countdownText \"(\\d+:)?\\d\\d:\\d\\d:\\d\\d\"", deals);
			string name = Regex.Match(deals, "m_vehicleNameText \"(VEH_\\w+)\"").Groups[1].Value;
			int shown = int.Parse(Regex.Match(deals, "m_priceText \"(\\d+)\"").Groups[1].Value);
			int first = StoreSteps.Number(Play.At(output, "screen MultiPurchaseConfirm"), "Price");
			string again = Play.At(output, "screen MultiPurchaseConfirm", 1);
			int repeat = StoreSteps.Number(again, "Price");
			Assert.Equal(shown, first);
			Assert.Contains("m_productName \"" + name + "\"", again);
			Assert.True(repeat < first);
			Assert.Equal("PrecintBadge\n", Play.At(output, "screen PrecintBadge"));
			Assert.Contains("Confirm [button, disabled]", Play.At(output, "screen MultiPurchaseConfirm", 2));
			Assert.Equal("Maxed\n", Play.At(output, "screen Maxed"));
			Assert.DoesNotContain("AmountBox", StoreSteps.FirstOffer(Play.At(output, "screen DailyDeals", 1)));
			Assert.Contains("Money \"" + (500 - first - repeat) + "\"", Play.At(output, "screen TopBar"));

			string restart = play.Run("wait 5", "tap StoreTab", "wait 1", "screen DailyDeals", "screen Maxed", "screen TopBar", "tap PrecinctTab", "wait 1", "screen Precinct");
			Assert.Contains("m_vehicleNameText \"" + name + "\"", StoreSteps.FirstOffer(Play.At(restart, "screen DailyDeals")));
			Assert.DoesNotContain("AmountBox", StoreSteps.FirstOffer(Play.At(restart, "screen DailyDeals")));
			Assert.Equal("Maxed\n", Play.At(restart, "screen Maxed"));
			Assert.Contains("Money \"" + (500 - first - repeat) + "\"", Play.At(restart, "screen TopBar"));
			Assert.Matches("m_vehicleName \"" + name + "\"\\s+m_vehicleLevel \"\\d\"[^>]+m_updText \"\\d+ / 3\"", Play.At(restart, "screen Precinct"));
		}

		[Fact]
		public void APowerUpIsBoughtThroughTheConfirmPageAndKept()
		{
			Play play = new Play();
			string output = play.Run(Play.Then(Store, "tap Helicopter", "wait 1", "screen MultiPurchaseConfirm", "tap MultiPurchaseConfirm/Confirm", "wait 1",
				"screen MultiPurchaseConfirm", "tap MultiPurchaseConfirm/Back", "wait 1", "screen TopBar"));
			string confirm = Play.At(output, "screen MultiPurchaseConfirm");
			Assert.Contains("m_productName \"PPU_Helicopter\"", confirm);
			Assert.Contains("Price \"80\"", confirm);
			Assert.Contains("m_countLabel \"0\"", confirm);
			Assert.Contains("powerup_id=PuInCallHelicopter, powerup_amount=1, purchase_place=Store", output);
			Assert.Contains("m_countLabel \"1\"", Play.At(output, "screen MultiPurchaseConfirm", 1));
			Assert.Contains("Money \"420\"", Play.At(output, "screen TopBar"));

			string restart = play.Run("wait 5", "screen TopBar", "tap StoreTab", "wait 1", "tap Helicopter", "wait 1", "screen MultiPurchaseConfirm");
			Assert.Contains("Money \"420\"", Play.At(restart, "screen TopBar"));
			Assert.Contains("m_countLabel \"1\"", Play.At(restart, "screen MultiPurchaseConfirm"));
		}

		[Fact]
		public void ARedeemCodeTypedOnTheKeyboardGrantsItsOffer()
		{
			string output = new Play().Run(Play.Then(Store, "tap EnterCode", "type POLICEPATROL", "screen Redeem", "tap RedeemCode", "wait 1",
				"screen GatchaAnimationManager", "tap GatchaOK", "wait 1", "screen TopBar"));
			Assert.Contains("typed on the keyboard", output);
			Assert.Contains("m_codeLabel \"POLICEPATROL\"", Play.At(output, "screen Redeem"));
			Assert.Matches("Content \"eRegularBox(\\\\nPu\\w+: [12] [01] > [12]){2}\\\\neW: 100 500 > 600\"", Play.At(output, "screen GatchaAnimationManager"));
			Assert.Contains("Money \"600\"", Play.At(output, "screen TopBar"));
		}

		[Fact]
		public void TheInventoryShowsThePowerUpCountsAfterARestart()
		{
			Play play = new Play();
			play.Run(Play.Then(Store, "tap Spikes", "wait 1", "tap MultiPurchaseConfirm/Confirm", "tap MultiPurchaseConfirm/Confirm", "tap MultiPurchaseConfirm/Back", "wait 1"));
			string output = play.Run("wait 5", "tap StoreTab", "wait 1", "tap InventoryButton", "wait 1", "screen Inventory");
			Assert.Matches("Spikes\\s+On\\s+Amount \"2\"", output);
			Assert.Matches("Helicopter\\s+Off\\s+Amount \"0\"", output);
			Assert.Matches("GoldWatch\\s+Off\\s+Amount \"0\"", output);
		}

		// A deal, a power-up and the premium pack costing more than the player holds: the popup, nothing spent.
		[Fact]
		public void NotEnoughMoneyShowsThePopupAndSpendsNothing()
		{
			string output = new Play().Run(Play.Then(Store, "tap DailyDeals/Items/PatrolOffer(Clone)#2", "wait 1", "screen StorePopup", "screen MultiPurchaseConfirm", "tap OK",
				"tap PackOffer(Clone)", "wait 1", "screen StorePopup", "screen PurchaseConfirm", "tap OK", "screen TopBar"));
			foreach (int i in new[] { 0, 1 })
			{
				Assert.Contains("Title \"NotEnoughMoneyTitleKey\"", Play.At(output, "screen StorePopup", i));
			}
			Assert.Equal("", Play.At(output, "screen MultiPurchaseConfirm"));
			Assert.Equal("", Play.At(output, "screen PurchaseConfirm"));
			Assert.Contains("Money \"500\"\n  Premium \"0\"", Play.At(output, "screen TopBar"));
		}

		// The billing stand-in answers unpaid: the purchase-failed popup, no money, also after a restart.
		[Fact]
		public void UnpaidBillingGrantsNothing()
		{
			Play play = new Play();
			string output = play.Run(Play.Then(Store, "screen Packs", "tap PackOffer(Clone)#2", "wait 1", "screen StorePopup", "tap OK", "tap PackOffer(Clone)#3", "wait 1",
				"screen StorePopup", "tap OK", "screen TopBar", "tap DistrictsTab", "wait 1"));
			Assert.Matches("m_nameText \"GATCHA_TicketsPack\"(?s).+m_nameText \"GATCHA_ShieldsSmall\".+m_nameText \"GATCHA_ShieldsBig\"", Play.At(output, "screen Packs"));
			Assert.Contains("Title \"PurchaseFailedTitleKey\"", Play.At(output, "screen StorePopup"));
			Assert.Contains("Title \"PurchaseFailedTitleKey\"", Play.At(output, "screen StorePopup", 1));
			Assert.Contains("Money \"500\"", Play.At(output, "screen TopBar"));
			Assert.Contains("Money \"500\"", play.Run("wait 5", "screen TopBar"));
		}

		// A code works once per player, in any case; an unknown one fails; the used codes are saved.
		[Fact]
		public void ACodeUsedTwiceOrUnknownShowsRedeemFail()
		{
			Play play = new Play();
			string output = play.Run(Play.Then(Store, "tap EnterCode", "type POLICEPATROL", "tap RedeemCode", "wait 1", "tap GatchaOK", "wait 1", "tap EnterCode",
				"type policepatrol", "tap RedeemCode", "wait 1", "screen StorePopup", "tap OK", "tap EnterCode", "type NOSUCHCODE", "tap RedeemCode", "wait 1",
				"screen StorePopup", "tap OK", "screen TopBar", "tap DistrictsTab", "wait 1"));
			Assert.Contains("Title \"store_RedeemFail_title\"", Play.At(output, "screen StorePopup"));
			Assert.Contains("Title \"store_RedeemFail_title\"", Play.At(output, "screen StorePopup", 1));
			Assert.Contains("Money \"600\"", Play.At(output, "screen TopBar"));

			string restart = play.Run("wait 5", "tap StoreTab", "wait 1", "tap EnterCode", "type POLICEPATROL", "tap RedeemCode", "wait 1", "screen StorePopup",
				"screen GatchaAnimationManager", "screen TopBar");
			Assert.Contains("Title \"store_RedeemFail_title\"", Play.At(restart, "screen StorePopup"));
			Assert.DoesNotContain("Content", Play.At(restart, "screen GatchaAnimationManager"));
			Assert.Contains("Money \"600\"", Play.At(restart, "screen TopBar"));
		}

		// A fresh player's tap on a boost with none in stock grants nothing: no timer, no banner, the boost stays off.
		[Fact]
		public void ABoostWithNoneInStockIsNotActivated()
		{
			string output = new Play().Run(Play.Then(Store, "tap BoostsButton", "wait 1", "tap XP/ActivateButton", "wait 1", "screen XP", "screen InUseBanner",
				"call EnhancerItemStateManager.IsActive BstBadgeOfHonor"));
			Assert.DoesNotContain("error:", output);
			Assert.Contains("TimeLeft \"--:--:--\"\n  Stock \"0\"", Play.At(output, "screen XP"));
			Assert.Equal("", Play.At(output, "screen InUseBanner"));
			Assert.Contains("= False", Play.At(output, "call EnhancerItemStateManager.IsActive BstBadgeOfHonor"));
		}
	}

	// The jobs and rules that need a precondition no typed path gives (premium currency, a boost in stock)
	// or the billing stand-in answering paid: the game runs in-process for them.
	[Collection("in-process")]
	public class StoreInProcessTests
	{
		// No offer of the data grants premium currency: the save gets 5 through the player stats, then the typed purchase.
		[Fact]
		public void TheSoftPackIsPaidInPremiumAndGrantsItsTickets()
		{
			Play play = StoreSteps.Prepared(() => PlayerStatsManager.Instance.AddCurrencyAmount((int)ECurrencyType.eSW, 5f));
			string output = play.Run("wait 5", "tap StoreTab", "wait 1", "screen TopBar", "tap PackOffer(Clone)", "wait 1", "screen PurchaseConfirm",
				"tap PurchaseConfirm/Confirm", "wait 1", "screen PurchaseConfirm", "screen TopBar", "call PlayerStatsManager.GetCurrencyAmount 3", "tap DistrictsTab", "wait 1");
			Assert.Contains("Premium \"5\"", Play.At(output, "screen TopBar"));
			string confirm = Play.At(output, "screen PurchaseConfirm");
			Assert.Contains("m_productName \"GATCHA_TicketsPack\"", confirm);
			Assert.Contains("Price \"5\"", confirm);
			Assert.Equal("", Play.At(output, "screen PurchaseConfirm", 1));
			Assert.Contains("Money \"500\"\n  Premium \"0\"", Play.At(output, "screen TopBar", 1));
			Assert.Contains("= 10", Play.At(output, "call PlayerStatsManager.GetCurrencyAmount 3"));
			Assert.Contains("= 10", play.Run("wait 5", "call PlayerStatsManager.GetCurrencyAmount 3"));
		}

		// The repair boost, granted as the daily boost pack's card, runs an hour from the boosts page, also across a restart.
		[Fact]
		public void ABoostActivatedOnTheBoostsPageRunsForAnHour()
		{
			Play play = StoreSteps.Prepared(() => StoreSteps.Grant("Boost_GoodHealth"));
			string output = play.Run("wait 5", "tap StoreTab", "wait 1", "tap BoostsButton", "wait 1", "screen Repair", "tap Repair/ActivateButton", "wait 1",
				"screen Repair", "screen InUseBanner", "call EnhancerItemStateManager.IsActive BstGoodHealth", "call EnhancerItemStateManager.IsActive BstBankroll");
			Assert.Contains("TimeLeft \"--:--:--\"\n  Stock \"1\"", Play.At(output, "screen Repair"));
			Assert.Matches("TimeLeft \"00:59:5\\d\"\\n  Stock \"0\"", Play.At(output, "screen Repair", 1));
			Assert.Equal("InUseBanner\n", Play.At(output, "screen InUseBanner"));
			Assert.Contains("= True", Play.At(output, "call EnhancerItemStateManager.IsActive BstGoodHealth"));
			Assert.Contains("= False", Play.At(output, "call EnhancerItemStateManager.IsActive BstBankroll"));

			string restart = play.Run("wait 5", "call EnhancerItemStateManager.IsActive BstGoodHealth", "tap StoreTab", "wait 1", "tap BoostsButton", "wait 1",
				"screen Repair", "call TimeMgr._SkipHour", "wait 1", "screen Repair", "screen InUseBanner", "call EnhancerItemStateManager.IsActive BstGoodHealth");
			Assert.Contains("= True", Play.At(restart, "call EnhancerItemStateManager.IsActive BstGoodHealth"));
			Assert.Matches("TimeLeft \"00:59:\\d\\d\"", Play.At(restart, "screen Repair"));
			Assert.Contains("TimeLeft \"--:--:--\"", Play.At(restart, "screen Repair", 1));
			Assert.Equal("", Play.At(restart, "screen InUseBanner"));
			Assert.Contains("= False", Play.At(restart, "call EnhancerItemStateManager.IsActive BstGoodHealth", 1));
		}

		// A deal's button for given offers: the first purchase price until owned, then the offer's amount (capped by the
		// cards still needed for the top evolution) at the later price less the discount; maxed once no card is needed.
		[Fact]
		public void ADealsPriceFollowsOwnershipQuantityDiscountAndStock()
		{
			InProcessPlay game = new InProcessPlay();
			game.Run(Play.Then(new[] { "wait 5", "tap YesButton", "tap StoreTab", "wait 1" }));
			PatrolBuyPageContributor deals = UnityEngine.Object.FindObjectOfType<PatrolBuyPageContributor>();
			PatrolBuyButton button = deals.transform.Find("Items").GetChild(0).GetComponent<PatrolBuyButton>();
			(string patrol, int amount, float discount, int grants, string price, string quantity, string off)[] cases =
			{
				("Sedan", 5, 0.2f, 0, "400", "1", null),
				("Sedan", 5, 0.2f, 1, "64", "2", "-20%"),
				("Cruiser", 5, 0.2f, 0, "160", "5", "-20%"),
				("Cruiser", 3, 0.1f, 0, "108", "3", "-10%"),
				("Cruiser", 5, 0.2f, 6, "64", "2", "-20%"),
				("Interceptor", 2, 0.25f, 1, "120", "2", "-25%"),
				("Sedan", 5, 0.2f, 2, null, null, null)
			};
			foreach ((string patrol, int amount, float discount, int grants, string price, string quantity, string off) in cases)
			{
				StoreSteps.Grant(patrol, grants);
				button.Setup(deals, new StoreOffer { PatrolID = patrol, PatrolAmount = amount, PatrolDiscountPartsPerUnit = discount });
				string offer = StoreSteps.FirstOffer(game.Run("screen DailyDeals"));
				string expected = price == null ? "m_levelText \"1\"\n" : "m_priceText \"" + price + "\"\n      AmountBox\n        Amount \"x " + quantity + "\"\n" + (off == null ? "" : "      DiscountBox\n        Discount \"" + off + "\"\n");
				Assert.True(offer.Contains(expected) && (price != null || !offer.Contains("AmountBox")), patrol + " " + amount + " " + discount + ":\n" + offer);
			}
		}

		// Only the test's own call makes billing answer paid: the pack's content is granted once, then unpaid again.
		[Fact]
		public void PaidBillingGrantsThePackOnce()
		{
			GoogleIABStandIn.Reset();
			InProcessPlay game = new InProcessPlay();
			try
			{
				game.Run("wait 5", "tap YesButton", "tap StoreTab", "wait 1");
				GoogleIABStandIn.AnswerPaid(true);
				string paid = game.Run("tap PackOffer(Clone)#2", "wait 1", "screen StorePopup", "screen TopBar");
				GoogleIABStandIn.AnswerPaid(false);
				string unpaid = game.Run("tap PackOffer(Clone)#2", "wait 1", "screen StorePopup", "tap OK", "screen TopBar");
				Assert.Equal("", Play.At(paid, "screen StorePopup"));
				Assert.Contains("Money \"1000\"", Play.At(paid, "screen TopBar"));
				Assert.Contains("Title \"PurchaseFailedTitleKey\"", Play.At(unpaid, "screen StorePopup"));
				Assert.Contains("Money \"1000\"", Play.At(unpaid, "screen TopBar"));
			}
			finally
			{
				GoogleIABStandIn.Reset();
			}
		}
	}

	internal static class StoreSteps
	{
		// The first deal in a screen of the daily deals.
		public static string FirstOffer(string screen)
		{
			string[] offers = screen.Split("PatrolOffer(Clone) [button]");
			Assert.True(offers.Length > 1, "no deal in:\n" + screen);
			return offers[1];
		}

		// The number a line NAME "N" shows.
		public static int Number(string screen, string name)
		{
			Match m = Regex.Match(screen, "\\b" + name + " \"(\\d+)\"");
			Assert.True(m.Success, name + " in:\n" + screen);
			return int.Parse(m.Groups[1].Value);
		}

		// Grants the card ID (a patrol, a power-up or boost, a prize) TIMES, as a pack holding it does.
		public static void Grant(string id, int times = 1)
		{
			for (int i = 0; i < times; i++)
			{
				CardDatabase.Instance.GetCardByID(id).Grant(new List<CardDefinition>(), SwrveEventsManager.EPurchasePlace.eFromStore);
			}
		}

		// A Play whose save the game wrote in-process after the welcome popup and CHANGE made through its own code.
		public static Play Prepared(Action change, params string[] commands)
		{
			DriveMissionManager.s_missionsBeaten.Clear();
			Play play = new Play();
			InProcessPlay game = new InProcessPlay();
			game.Run(Play.Then(new[] { "wait 5", "tap YesButton" }, commands));
			change();
			PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
			game.Run("wait 0.1");
			Directory.CreateDirectory(play.DataDir);
			File.Copy(Path.Combine(game.DataDir, "Save.dat"), Path.Combine(play.DataDir, "Save.dat"));
			DriveMissionManager.s_missionsBeaten.Clear();
			return play;
		}
	}
}
