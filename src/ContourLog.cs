/*
 * Contour stimuli go to a log named Contour, one pipe-separated line of ten values per stimulus,
 * with the same identifying numbers as the contour click log, read when the log is made.
 */
using System;
using BGC.IO.Logging;
using BGC.Utility;
using BGC.Settings;
using BGC.Users;
using BGC.Study;

using LightJson;

/// <summary>
/// Writes one line per contour stimulus shown in the contour task.
/// </summary>
public class ContourLog : Logger
{
	public override string Name
	{
		get { return "Contour"; }
	}

	#region Constructors

	public ContourLog() : base(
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

	public void LogContour(
		int trial,
		ObjectType type,
		int inducers,
		float orientationJitter,
		float spatialJitter,
		float x,
		float y,
		float w,
		float h,
		double time
	)
	{
		// Values follow the column order in ConstructColumnMapping; the type is written as its
		// enum number, which the value mapping covers.
		PushLine(new IConvertible[] { trial, (int)type, inducers, orientationJitter, spatialJitter, x, y, w, h, time });
	}

	#endregion

	#region Inherited Methods

	protected override JsonObject ConstructColumnMapping()
	{
		JsonObject logInfo = new JsonObject();

		logInfo.Add("default", new JsonArray("trial", "type", "inducers", "orientation_jitter", "spatial_jitter", "x", "y", "w", "h", "time"));

		return logInfo;
	}

	protected override JsonObject ConstructValueMapping()
	{
		JsonObject mappings = new JsonObject();
		// Only the type column has a value mapping; the other columns are plain numbers.
		mappings.Add("type", EnumUtility.ToJsonObject<ObjectType>("", true));

		return mappings;
	}

	#endregion
}
