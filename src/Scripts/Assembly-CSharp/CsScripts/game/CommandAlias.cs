/*
 * Maps short console words to the Class.Method paths that InGameConsole resolves and invokes
 * through reflection.
 */
using System.Collections.Generic;

public class CommandAlias
{
	/// <summary>
	/// Keys must be lower case, because ParseAlias lowercases the typed word before lookup. Values
	/// may carry a namespace prefix, as in TimeManagement.TimeMgr._SkipDay. Example: typed
	/// SetRank(5) becomes PlayerStatsManager.SetRank(5).
	/// </summary>
	public static Dictionary<string, string> s_aliasMap = new Dictionary<string, string>()
	{
        { "help", "CommandAlias.ShowCommands" },
		{ "savedata", "SaveDataManager.Save" },
        { "loaddata", "SaveDataManager.Load" },
        { "deletedata", "SaveDataManager.DeleteSaveFile" },
        { "forcecrash", "InGameConsole.ForceAppCrash" },
        { "setdistrict", "MainMenuManager.SetDistrict" },
        { "setrank", "PlayerStatsManager.SetRank" },
        { "setcrimerate", "PlayerStatsManager.SetCrimerate" },
        { "gotowarning", "CheckModeObjective.GoToWarning" },
        { "gotoquestion", "CheckModeObjective.GoToQuestion" },
        { "gotoarrest", "CheckModeObjective.GoToArrest" },
        { "gototazer", "CheckModeObjective.GoToTazer" },
        { "skipday", "TimeManagement.TimeMgr._SkipDay" },
        { "skiphour", "TimeManagement.TimeMgr._SkipHour" },
        { "addpatrol", "CallSetupPage.AddPatrol" },
        { "removepatrol", "CallSetupPage.RemovePatrol" },

        { "clearroster", "RosterManager.ClearRoster" },
        { "buypowerups", "EnhancerItemsDatabase.buyPowerups" },

        { "fblogin", "FacebookManager.FBLogIn" },
        { "fblogout", "FacebookManager.FBLogOut" },
        { "fbfriends", "FacebookManager.FBRequestFriends" },
    };

    public static void ShowCommands()
    {
        // Builds one line per key, such as "- help()", in the dictionary's enumeration order.
        string allCommands = "Current Aliases:\n";
        foreach (string command in s_aliasMap.Keys)
        {
            allCommands += "- " + command + "()\n";
        }
    }
}
