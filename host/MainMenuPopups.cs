using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.MainMenuScene;
using static Host.Wiring;

namespace Host
{
	// The tutorial popups: PopupDisplayManager and its shared popup view (boot scene), the main menu's
	// MainMenuPopupManager with its popups and the districts page's triggers, the in-mission DialogPopupManager
	// (mission HUD) with its dialogs, and the long-press tooltip's message.
	public static class MainMenuPopups
	{
		// Boot scene: wires PopupDisplayManager (a save holder kept through the game) with the tutorial popup view and
		// the group prerequisites (Resources "PopupGroupPrerequisites").
		public static void SetupPopupDisplayManager(PopupDisplayManager display)
		{
			Set(display, "m_prerequisiteConfig", Resources.Load<PopupGroupPrerequisiteConfig>("PopupGroupPrerequisites"));
			using (Engine.PrefabScope())
			{
				Transform popup = Child<Transform>(new GameObject("TutorialPopup").transform, "Popup");
				Child<Text>(popup, "TitleText");
				Child<Text>(popup, "MessageText");
				Child<Image>(Child<Transform>(popup, "Character"), "Speaker");
				Child<Image>(popup, "BG");
				Child<Button>(popup, "YesButton");
				Child<Button>(popup, "BackButton");
				MenuTransitionerContainer mtc = popup.gameObject.AddComponent<MenuTransitionerContainer>();
				Set(mtc, "m_menuTransitioners", new[] { Transitioner(new TransitionItem[0]), Transitioner(new[] { Item(0f, null, popup.gameObject) }) });
				Swap(display, "m_popupContainerPrefab", popup.parent.gameObject);
			}
		}

		// The main menu's popups: the welcome (on a first visit of the districts page, with the tutorial patrol) and,
		// once the first tutorial call is won, the calls tutorial, which forces the next tutorial call.
		public static void Build(MainMenuManager menu, DistrictsMenuPage home)
		{
			MainMenuPopupManager popups = new GameObject("MainMenuPopupManager").AddComponent<MainMenuPopupManager>();
			Set(popups, "m_mainMenuPopupList", new[]
			{
				Info(MainMenuPopupType.FTUE_Welcome_001, MainMenuPopupType.None, MainMenuGroupType.FTUE_WelcomeGroup_001, true, "", "FTUEPrizeIntroMissionAverage"),
				Info(MainMenuPopupType.FTUE_Calls_001, MainMenuPopupType.FTUE_Calls_002, MainMenuGroupType.FTUE_CallsGroup_001, false, "", ""),
				Info(MainMenuPopupType.FTUE_Calls_002, MainMenuPopupType.None, MainMenuGroupType.FTUE_CallsGroup_001, true, "D1C26", "")
			});
			FTUETriggerContainer triggers = home.gameObject.AddComponent<FTUETriggerContainer>();
			Set(triggers, "m_ftueTriggers", new[]
			{
				Trigger(MainMenuPopupType.FTUE_Welcome_001, home.transform.Find("DistrictInfo/MissionPanel").gameObject,
					Condition(EFTUEConditionType.menuPopupGroupIsCompleted, "FTUE_WelcomeGroup_001", true)),
				Trigger(MainMenuPopupType.FTUE_Calls_001, null, Condition(EFTUEConditionType.menuPopupGroupIsCompleted, "FTUE_WelcomeGroup_001", false),
					Condition(EFTUEConditionType.callCompleted, "D1C25", false))
			});
		}

		private static MainMenuPopupManager.MainMenuPopupInfo Info(MainMenuPopupType type, MainMenuPopupType next, MainMenuGroupType group, bool completeGroup, string mission, string offer)
		{
			MainMenuPopupManager.MainMenuPopupInfo info = new MainMenuPopupManager.MainMenuPopupInfo();
			Set(info, "m_mainMenuPopupType", type);
			Set(info, "m_nextMainMenuPopupType", next);
			Set(info, "m_mainMenuGroupType", group);
			info.popupTitleKeyText = type + "_Title";
			info.popupKeyText = type + "_Text";
			info.showPopupNextButton = true;
			info.showPopupCloseButton = !completeGroup;
			info.completePopupGroup = completeGroup;
			info.callMissionId = mission;
			info.gatchaOfferId = offer;
			info.selectBestCar = true;
			return info;
		}

		private static FTUETriggerContainer.FTUETrigger Trigger(MainMenuPopupType type, GameObject highlight, params FTUECondition[] conditions)
		{
			FTUETriggerContainer.FTUETrigger trigger = new FTUETriggerContainer.FTUETrigger();
			Set(trigger, "m_conditions", conditions);
			Set(trigger, "m_highlightElement", highlight);
			Set(trigger, "m_onEnterMainMenuPopupType", type);
			return trigger;
		}

		private static FTUECondition Condition(EFTUEConditionType type, string value, bool negate)
		{
			FTUECondition condition = new FTUECondition();
			Set(condition, "m_conditionType", type);
			Set(condition, "m_conditionValue", value);
			Set(condition, "m_negate", negate);
			return condition;
		}

		// A mission's DialogPopupManager (under PARENT, with the HUD): its dialog list, the dialog view and, for the
		// first two (hand tutorials, closed by touching the screen), the info view; the image part prefab.
		public static DialogPopupManager BuildDialogPopupManager(Transform parent)
		{
			DialogPopupManager dialogs = Child<DialogPopupManager>(parent, "DialogPopupManager");
			using (Engine.PrefabScope())
			{
				Set(dialogs, "m_popupConfigPrefab", DialogView("DialogPopup", new Vector2(400f, 120f)));
				Set(dialogs, "m_infoPopupConfigPrefab", DialogView("InfoPopup", new Vector2(1920f, 1080f)));
				AnimationPopupPartConfig animationPart = new GameObject("PitAnimation").AddComponent<AnimationPopupPartConfig>();
				animationPart.gameObject.AddComponent<Animation>();
				Set(dialogs, "m_dialogPopupList", new[]
				{
					Dialog(DialogPopupType.Training_Start_001, DialogGroupType.InMissionTips, false, true),
					Dialog(DialogPopupType.Training_Restart_001, DialogGroupType.InMissionTips, false, true),
					Dialog(DialogPopupType.FTUE_Reward_001, DialogGroupType.FTUE_RewardGroup_001, true, false),
					Dialog(DialogPopupType.TemeraryDriving_001, DialogGroupType.InMissionTips, false, false),
					Dialog(DialogPopupType.ExplainSpikesPU_001, DialogGroupType.InMissionTips, false, false),
					Dialog(DialogPopupType.ExplainPitManeuverPU_001, DialogGroupType.InMissionTips, false, false),
					Dialog(DialogPopupType.ExplainHonorArmorPU_001, DialogGroupType.InMissionTips, false, false),
					Dialog(DialogPopupType.ExplainGoldWatchPU_001, DialogGroupType.InMissionTips, false, false),
					Dialog(DialogPopupType.IntimidateTraining_001, DialogGroupType.InMissionTips, false, true)
				});
				DialogPopupManager.DialogPopupInfo spikes = ((DialogPopupManager.DialogPopupInfo[])Get(dialogs, "m_dialogPopupList"))[4];
				spikes.m_popupImageSprite = new Sprite();
				spikes.m_popupImageSprite.name = "Spikes";
				DialogPopupManager.DialogPopupInfo pit = ((DialogPopupManager.DialogPopupInfo[])Get(dialogs, "m_dialogPopupList"))[5];
				pit.m_animationPopupPartPrefab = animationPart.gameObject;
				pit.m_animationClipName = "PitManeuver";
			}
			Engine.RegisterPrefab("PopupParts/PopupImagePanel", go =>
			{
				((RectTransform)go.transform).sizeDelta = new Vector2(400f, 200f);
				Child<Image>(go.transform, "Image");
				go.AddComponent<ImagePopupPartConfig>();
			});
			return dialogs;
		}

		private static DialogPopupManager.DialogPopupInfo Dialog(DialogPopupType type, DialogGroupType group, bool completeGroup, bool blockCarInput)
		{
			DialogPopupManager.DialogPopupInfo info = new DialogPopupManager.DialogPopupInfo();
			Set(info, "dialogPopupType", type);
			Set(info, "dialogGroupType", group);
			info.popupTitleKeyText = type + "_Title";
			info.popupKeyText = type + "_Text";
			info.completePopupGroup = completeGroup;
			info.blockPlayerCarInput = blockCarInput;
			info.m_animationClipName = "";
			return info;
		}

		// A dialog view (FTUEPopupConfig): child 0 holds the animation parts, child 1 the title, image parts, text,
		// speaker and the OK button (with its EventTrigger, for hand tutorials) of the given size, centred on the screen.
		private static FTUEPopupConfig DialogView(string name, Vector2 buttonSize)
		{
			GameObject go = new GameObject(name);
			Child<Transform>(go.transform, "AnimationParts");
			Transform parts = Child<Transform>(go.transform, "Parts");
			FTUEPopupConfig view = go.AddComponent<FTUEPopupConfig>();
			Part(view, "m_titleText", "Title", parts);
			Part(view, "m_descriptionText", "Description", parts);
			Part(view, "m_speakerImage", "Speaker", parts);
			Button ok = Child<Button>(parts, "OK");
			ok.gameObject.AddComponent<Image>();
			ok.gameObject.AddComponent<EventTrigger>();
			((RectTransform)ok.transform).sizeDelta = buttonSize;
			((RectTransform)ok.transform).anchoredPosition = new Vector2(960f, 540f);
			Part(view, "m_buttonLabelText", "Label", ok.transform);
			return view;
		}
	}
}
