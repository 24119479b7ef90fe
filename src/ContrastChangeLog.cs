using System;
using System.Collections.Generic;
using BGC.IO.Logging;
using BGC.Utility;
using BGC.Settings;
using BGC.Users;
using BGC.Study;

using LightJson;

/// <summary>
/// One line per change of a stimulus's contrast; the first value of each line is the kind of change
/// and picks which column set in the header applies.
/// </summary>
public class ContrastChangeLog : Logger
{
	public enum Change
	{
		Steady,
		Destroyed,
		Buzzing,
		Lerp,
		Exerp,
		MAX
	}

	public override string Name
	{
		get { return "ContrastChange"; }
	}

	#region Constructors

	public ContrastChangeLog() : base(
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

	public void LogContrastSteady(int id, ObjectType type, float contrast, float duration)
	{
		LogChange(Change.Steady, id, type, contrast, duration);
	}

	public void LogDestroyed(int id, ObjectType type)
	{
		LogChange(Change.Destroyed, id, type);
	}

	public void LogContrastBuzzing(int id, ObjectType type)
	{
		LogChange(Change.Buzzing, id, type);
	}

	public void LogContrastLerp(int id, ObjectType type, float initialContrast, float targetContrast, float duration)
	{
		LogChange(Change.Lerp, id, type, initialContrast, targetContrast, duration);
	}

	public void LogContrastExerp(int id, ObjectType type, float initialContrast, float targetContrast, float duration)
	{
		LogChange(Change.Exerp, id, type, initialContrast, targetContrast, duration);
	}

	#endregion

	#region Private Methods

	/// <summary>
	/// The change, id and type come first, then the change's own values, and the time last.
	/// </summary>
	private void LogChange(Change change, int id, ObjectType type, params IConvertible[] values)
	{
		List<IConvertible> lineContents = new List<IConvertible> { (int)change, id, (int)type };

		lineContents.AddRange(values);
		lineContents.Add(Epoch.Time);

		PushLine(lineContents.ToArray());
	}

	#endregion

	#region Inherited Methods

	protected override JsonObject ConstructColumnMapping()
	{
		JsonObject logInfo = new JsonObject();

		foreach (Change change in EnumUtility.ToEnumerable<Change>(true))
		{
			JsonArray columns = new JsonArray("change", "id", "type");

			// Each case lists its values in the order its Log method passes them.
			switch (change)
			{
				case Change.Steady:
					columns.Add("contrast");
					columns.Add("duration");
					break;
				case Change.Lerp:
				case Change.Exerp:
					columns.Add("initial_contrast");
					columns.Add("target_contrast");
					columns.Add("duration");
					break;
			}

			columns.Add("time");
			logInfo.Add(((int)change).ToString(), columns);
		}

		return logInfo;
	}

	protected override JsonObject ConstructValueMapping()
	{
		JsonObject mappings = new JsonObject();
		mappings.Add("change", EnumUtility.ToJsonObject<Change>("", true));
		mappings.Add("type", EnumUtility.ToJsonObject<ObjectType>("", true));

		return mappings;
	}

	#endregion
}
