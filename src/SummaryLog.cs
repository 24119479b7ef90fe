/*
 * Writes session summary rows of several kinds into one log, and each row starts with a string key
 * that picks its column layout. Score rows have their layout declared here, while ContrastLogger
 * and ContourLogger add the contrast and contour layouts and value lookups. The file header also
 * carries the protocol set and ID read from settings.
 */
using System;
using System.Collections.Generic;
using BGC.Localization;
using BGC.Settings;
using BGC.Study;
using BGC.IO.Logging;
using BGC.Utility;
using BGC.Users;

using LightJson;

public class SummaryLog : Logger
{
	public override string Name
	{
		get
		{
			return "Summary";
		}
	}

	#region Members

	#endregion

	#region Constructors

	/// <summary>
	/// Passes null where the other loggers pass element and run numbers, because the summary rows
	/// carry those values in each row instead.
	/// </summary>
	public SummaryLog() : base(
		BGCServer.GameName,
		ApplicationData.Version,
		PlayerData.UserName,
		BaseSettingsMenu.GetSettingString("Organization"),
		BaseSettingsMenu.GetSettingString("Study"),
		ProtocolManager.SessionNumber,
		null,
		BaseSettingsMenu.GetSettingBool("PushLogs"),
		"|"
	)
	{

	}

	#endregion

	#region Public Methods

	public void LogScore(
		GameType mode,
		Medal medal,
		float newLevel,
		int newScore
	)
	{
		// Unlike the summary rows, score rows carry no element or run number, which matches the
		// six Score columns.
		PushLine(new IConvertible[] { GameType.Score.ToString(), (int)mode, (int)medal, newLevel, newScore, Epoch.Time });
	}

	public void LogSummary(
		ContourGameCoordinator.ContourMode contourMode,
		ContourClass contourClass,
		ContourRegeneration contourRegen,
		ContourAdaptiveParameter contourParameter
	)
	{
		PushLine(new IConvertible[] { GameType.Contour.ToString(), ProtocolManager.ElementNumber, GameModeCoordinator.RunNumber, (int)contourMode, (int)contourClass, (int)contourRegen, (int)contourParameter, Epoch.Time });
	}

	public void LogSummary(
		string gameTypeKey,
		params IConvertible[] values
	)
	{
		// Builds a prefix of key, element number and run number, then adds the caller's values and
		// then the time; for example, LogSummary(key, 0.5f, 3) pushes six values.
		List<IConvertible> lineContents = new List<IConvertible>
		{
			gameTypeKey,
			ProtocolManager.ElementNumber,
			GameModeCoordinator.RunNumber
		};

		lineContents.AddRange(values);
		lineContents.Add(Epoch.Time);

		PushLine(lineContents.ToArray());
	}

	#endregion

	#region Inherited Methods

	protected override JsonObject ConstructColumnMapping()
	{
		JsonObject logInfo = new JsonObject();

		logInfo.Add(GameType.Score.ToString(), new JsonArray
		(
			"game_type",
			"game_mode",
			"medal",
			"level",
			"score",
			"time"
		));

		ContrastLogger.AddColumnHeader(logInfo);
		ContourLogger.AddColumnHeader(logInfo);

		return logInfo;
	}

	protected override JsonObject ConstructValueMapping()
	{
		JsonObject mappings = new JsonObject();
		mappings.Add("game_mode", EnumUtility.ToJsonObject<GameType>("", true));
		mappings.Add("medal", EnumUtility.ToJsonObject<Medal>("", true));

		ContrastLogger.AddValueMappings(mappings);
		ContourLogger.AddValueMappings(mappings);

		return mappings;
	}

	protected override JsonObject ConstructAdditionalHeaders()
	{
		JsonObject mappings = new JsonObject();

		mappings.Add("ProtocolSet", BaseSettingsMenu.GetSettingString("SM_ProtocolSet"));
		mappings.Add("ProtocolID", BaseSettingsMenu.GetSettingInt("SM_ProtocolID"));

		return mappings;
	}

	#endregion
}
