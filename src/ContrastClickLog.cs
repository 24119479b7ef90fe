/*
 * Contrast-task clicks go to a log named ContrastClick, a pipe-separated line each with the
 * stimulus id, type, position, contrast and validity, carrying the session, element and run
 * numbers read when the log is made.
 */
using System;
using BGC.IO.Logging;
using BGC.Utility;
using BGC.Settings;
using BGC.Users;
using BGC.Study;

using LightJson;

/// <summary>
/// Writes one line per click on a contrast-task stimulus, with the click time last.
/// </summary>
public class ContrastClickLog : Logger
{
	public override string Name
	{
		get { return "ContrastClick"; }
	}

	#region Constructors

	public ContrastClickLog() : base(
		BGCServer.GameName,
		ApplicationData.Version,
		PlayerData.UserName,
		BaseSettingsMenu.GetSettingString("Organization"),
		BaseSettingsMenu.GetSettingString("Study"),
		ProtocolManager.SessionNumber,
		new int[] { ProtocolManager.ElementNumber, GameModeCoordinator.RunNumber },
		BaseSettingsMenu.GetSettingBool("PushLogs"),
		"|"
	)
	{

	}

	#endregion

	#region Public Methods

	public void LogClick(int id, ObjectType type, float x, float y, float contrast, bool validClick)
	{
		// Epoch.Time is read at the moment of logging, so the time recorded is when LogClick runs.
		PushLine(new IConvertible[] { id, (int)type, x, y, contrast, validClick, Epoch.Time });
	}

	#endregion

	#region Inherited Methods

	protected override JsonObject ConstructColumnMapping()
	{
		JsonObject logInfo = new JsonObject();

		// Seven columns in the order PushLine writes them; a change to one must change the other.
		logInfo.Add("default", new JsonArray("id", "type", "x", "y", "contrast", "valid_click", "time"));

		return logInfo;
	}

	protected override JsonObject ConstructValueMapping()
	{
		JsonObject mappings = new JsonObject();
		mappings.Add("type", EnumUtility.ToJsonObject<ObjectType>("", true));

		return mappings;
	}

	#endregion
}
