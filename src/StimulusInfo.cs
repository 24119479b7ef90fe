/*
 * Logs one row per Gabor stimulus description with six columns under a single "default" layout and
 * no value lookups. The constructor fixes the session identity the same way the other loggers do.
 */
using BGC.IO.Logging;
using BGC.Settings;
using BGC.Users;
using BGC.Study;

using LightJson;

public class StimulusInfo : Logger
{
	public override string Name
	{
		get { return "StimulusInfo"; }
	}

	#region Members

	#endregion

	#region Constructors

	public StimulusInfo() : base
	(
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

	public void LogGaborInfo
	(
		int id,
		int block,
		float spatialFrequency,
		float contrast,
		float orientation,
		float offset
	)
	{
		// The order must match ConstructColumnMapping, where spatialFrequency appears under the
		// shorter heading "frequency".
		PushLine(new System.IConvertible[] { id, block, spatialFrequency, contrast, orientation, offset });
	}

	#endregion

	#region Inherited Methods

	protected override JsonObject ConstructColumnMapping()
	{
		JsonObject logInfo = new JsonObject();

		logInfo.Add("default", new JsonArray("id", "block", "frequency", "contrast", "orientation", "offset"));

		return logInfo;
	}

	protected override JsonObject ConstructValueMapping()
	{
		// Left empty because every logged column is a plain number, with no enum to translate.
		JsonObject mappings = new JsonObject();

		return mappings;
	}

	#endregion
}
