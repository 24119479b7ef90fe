/*
 * Contour-task clicks go to a log named ContourClick, one pipe-separated line per click, headed by
 * a column list and a mapping for the type column.
 */
using System;
using BGC.IO.Logging;
using BGC.Utility;
using BGC.Settings;
using BGC.Users;
using BGC.Study;

using LightJson;

/// <summary>
/// Writes one line per click in the contour task.
/// </summary>
public class ContourClickLog : Logger
{
	public override string Name
	{
		get { return "ContourClick"; }
	}

	#region Constructors

	/// <summary>
	/// User, study, session, element and run numbers are read once here, when the log is made, not
	/// for each line.
	/// </summary>
	public ContourClickLog() : base(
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

	public void LogClick(int trial, ObjectType type, float x, float y, bool validClick, double time)
	{
		// The time comes from the caller, unlike the contrast click log, which stamps Epoch.Time
		// itself; the values follow the column order below.
		PushLine(new IConvertible[] { trial, (int)type, x, y, validClick, time });
	}

	#endregion

	#region Inherited Methods

	protected override JsonObject ConstructColumnMapping()
	{
		JsonObject logInfo = new JsonObject();

		logInfo.Add("default", new JsonArray("trial", "type", "x", "y", "valid_click", "time"));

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
