/*
 * Records one row per orientation-matching trial to a "|"-delimited log, using a single "default"
 * column layout and a lookup that turns the logged phase number back into its enum name. The
 * constructor captures the user, study and session identity, and LogTrial must push its values in
 * exactly the column order declared in ConstructColumnMapping.
 */
using System;
using BGC.IO.Logging;
using BGC.Utility;
using BGC.Users;
using BGC.Settings;
using BGC.Study;
using BGC.Localization;

using LightJson;

public class OrientationMatchLog : Logger
{
	public override string Name
	{
		get {
			return "OrientationMatch";
		}
	}

	#region Members

	#endregion

	#region Constructors

	/// <summary>
	/// Settings and session values are evaluated when the logger is constructed and passed to the
	/// base; the two-element array carries the protocol element number and the run number.
	/// </summary>
	public OrientationMatchLog() :
	base(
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

	public void LogTrial(
		int pass,
		AlternateContrastTask.Phase phase,
		int block,
		int trial,
		float spatialFrequency,
		float targetOrientation,
		int correctPosition,
		int responsePosition,
		bool isCorrect,
		float responseContrast,
		float targetContrast,
		double reactionTime
	)
	{
		// The twelve values line up one-to-one with the "default" columns, and phase is stored as
		// its integer so ConstructValueMapping can label it.
		PushLine(new IConvertible[] {pass, (int)phase, block, trial, spatialFrequency, targetOrientation, correctPosition, responsePosition, isCorrect, responseContrast, targetContrast, reactionTime});
	}

	#endregion

	#region Inherited Methods

	protected override JsonObject ConstructColumnMapping()
	{
		JsonObject logInfo = new JsonObject();

		logInfo.Add("default", new JsonArray
		(
			"pass",
			"phase",
			"block",
			"trial",
			"spatialFrequency",
			"targetOrientation",
			"correctPosition",
			"responsePosition",
			"isCorrect",
			"responseContrast",
			"targetContrast",
			"reactionTime"
		));

		return logInfo;
	}

	protected override JsonObject ConstructValueMapping()
	{
		JsonObject mappings = new JsonObject();
		// Maps the integer "phase" column to AlternateContrastTask.Phase names.
		mappings.Add("phase", EnumUtility.ToJsonObject<AlternateContrastTask.Phase>("", true));

		return mappings;
	}

	#endregion
}
