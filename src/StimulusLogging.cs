/*
 * Records each spawned stimulus as one row whose first value, a StimulusLogType number, selects
 * the column layout for the rest of the row. All five Log methods share an eight-value prefix:
 * stimulus type, id, block, trial, object type, position, and spawn time from Epoch.Time. Each
 * method then adds its type-specific fields. ConstructColumnMapping builds one layout per enum
 * value through GetColumns, so each method's value order must stay in step with the matching
 * switch case there.
 */
using System;
using BGC.IO.Logging;
using BGC.Utility;
using BGC.Settings;
using BGC.Users;
using BGC.Study;
using BGC.Localization;

using LightJson;

public class SpawnLog : Logger
{
	public override string Name
	{
		get { return "StimSpawn"; }
	}

	#region Members

	#endregion

	#region Constructors

	public SpawnLog() : base(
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

	public void LogSpawnedGabor(
		int id,
		int block,
		int trial,
		ObjectType type,
		float posX,
		float posY,
		float spatialFrequency,
		float contrast,
		float orientation,
		float offset
	)
	{
		// Only the Gabor variant takes its ObjectType from the caller; the other methods hard-code
		// theirs.
		PushLine(new IConvertible[]
		{
			(int)StimulusLogType.Gabor,
			id,
			block,
			trial,
			(int)type,
			posX,
			posY,
			Epoch.Time,
			spatialFrequency,
			contrast,
			orientation,
			offset
		});
	}

	public void LogSpawnedShape(
		int id,
		int block,
		int trial,
		float posX,
		float posY,
		float contrast,
		float orientation,
		bool positivePolarity,
		int shapeNumber
	)
	{
		PushLine(new IConvertible[]
		{
			(int)StimulusLogType.Shape,
			id,
			block,
			trial,
			(int)ObjectType.Polygon,
			posX,
			posY,
			Epoch.Time,
			contrast,
			orientation,
			positivePolarity,
			shapeNumber
		});
	}

	public void LogSpawnedGaussian(
		int id,
		int block,
		int trial,
		float posX,
		float posY,
		float contrast,
		bool positivePolarity
	)
	{
		// A Gaussian row has ten values: the eight shared ones plus contrast and positive
		// polarity.
		PushLine(new IConvertible[]
		{
			(int)StimulusLogType.Gaussian,
			id,
			block,
			trial,
			(int)ObjectType.Gauss,
			posX,
			posY,
			Epoch.Time,
			contrast,
			positivePolarity
		});
	}

	public void LogSpawnedScratchyNoise(
		int id,
		int block,
		int trial,
		float posX,
		float posY,
		float contrast,
		float orientation
	)
	{
		PushLine(new IConvertible[]
		{
			(int)StimulusLogType.ScratchyNoise,
			id,
			block,
			trial,
			(int)ObjectType.ScratchyNoise,
			posX,
			posY,
			Epoch.Time,
			contrast,
			orientation
		});
	}

	public void LogSpawnedNoise(
		int id,
		int block,
		int trial,
		float posX,
		float posY,
		float spatialFrequency,
		float contrast
	)
	{
		PushLine(new IConvertible[]
		{
			(int)StimulusLogType.Noise,
			id,
			block,
			trial,
			(int)ObjectType.Noise,
			posX,
			posY,
			Epoch.Time,
			spatialFrequency,
			contrast
		});
	}

	#endregion

	#region Inherited Methods

	protected override JsonObject ConstructColumnMapping()
	{
		JsonObject logInfo = new JsonObject();

		// Keys are the enum's integer written as text, which is what the first value of each
		// pushed row holds.
		foreach (StimulusLogType type in EnumUtility.ToEnumerable<StimulusLogType>(true))
		{
			logInfo.Add(((int)type).ToString(), type.GetColumns());
		}

		return logInfo;
	}

	protected override JsonObject ConstructValueMapping()
	{
		JsonObject mappings = new JsonObject();
		// Both enum-valued columns, stimulus_type and type, get name lookups because the rows
		// store them as integers.
		mappings.Add("stimulus_type", EnumUtility.ToJsonObject<StimulusLogType>("", true));
		mappings.Add("type", EnumUtility.ToJsonObject<ObjectType>("", true));

		return mappings;
	}

	#endregion
}

public static class StimulusLogTypeUtility
{
	/// <summary>
	/// Starts from the shared eight-column prefix, in the order every Log method in SpawnLog pushes
	/// it, then appends the fields for the given type.
	/// </summary>
	public static JsonArray GetColumns(this StimulusLogType type)
	{
		JsonArray columns = new JsonArray
		(
			"stimulus_type",
			"id",
			"block",
			"trial",
			"type",
			"x",
			"y",
			"spawn_time"
		);

		switch (type)
		{
			case StimulusLogType.Gabor:
			{
				columns.Add("spatial_frequency");
				columns.Add("contrast");
				columns.Add("orientation");
				columns.Add("offset");

				break;
			}
			case StimulusLogType.Shape:
			{
				columns.Add("contrast");
				columns.Add("orientation");
				columns.Add("positive_polarity");
				columns.Add("shape_number");

				break;
			}
			case StimulusLogType.Gaussian:
			{
				columns.Add("contrast");
				columns.Add("positive_polarity");
				break;
			}
			case StimulusLogType.Noise:
			{
				columns.Add("spatial_frequency");
				columns.Add("contrast");
				break;
			}
			case StimulusLogType.ScratchyNoise:
			{
				columns.Add("contrast");
				columns.Add("orientation");
				break;
			}
			// An unknown type is reported to the Unity console and still gets the eight shared
			// columns, so building the mapping continues.
			default:
			{
				UnityEngine.Debug.LogError(string.Format("Unrecognized StimulusLogType: {0}", type));
				break;
			}
		}

		return columns;
	}
}
