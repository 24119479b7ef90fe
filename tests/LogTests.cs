/*
 * Writes sample entries through the contrast, contour, score, stimulus and trigger loggers. It
 * then reads the pipe-delimited files back through World to check each line's field order and the
 * Summary header's column sets and value mappings. It also checks that element logs start new
 * files after ClearElementLogs. Fields written as * are times, which LogAssert skips.
 */
using System.Linq;
using LightJson;
using Xunit;
using static ContourGameCoordinator;

public class LogTests
{
    [Fact]
    public void SummaryLinesFollowTheColumnSetsTheHeaderHolds()
    {
        World.Start();

        ContrastLogger.LogTutorial(true);
        ContrastLogger.LogSFTest(3, false);
        ContrastLogger.LogOrientationMatchStart(1, 4f);
        ContrastLogger.LogOrientationMatchEnd(1, 4f, 0.125f, 2f);
        ContrastLogger.LogStandardContrast(ContrastGameType.Static, DistractorType.BroadGabor, 2f, 0.25f, true);
        ContrastLogger.LogStandardContrast(ContrastGameType.DynamicThresholdTest, DistractorType.None, 2f, 0.25f, true);
        ContrastLogger.LogDynamicThreshold(8f, 0.5f, false);
        ContourLogger.LogSummary(ContourMode.ContourTask, ContourClass.Blob_2, ContourRegeneration.Orientation, ContourAdaptiveParameter.SpatialJitter);
        new SummaryLog().LogScore(GameType.Contrast, Medal.Silver, 2f, 7);

        // Header parses the JSON first line of the newest Summary file. Its Columns object maps
        // each line's first field to that line's column list.
        JsonObject header = World.Header("Summary");
        JsonObject columns = header["Columns"].AsJsonObject;
        string[] modes = { "Tutorial", "SFTest", "OrientationMatch", "Dynamic", "Static", "DynamicThresholdTest" };
        // Each contrast mode needs a start and an end column set, plus one set each for Score and
        // Contour; the key order is ignored.
        Assert.Equal(new[] { "Score", "Contour" }.Concat(modes.SelectMany(m => new[] { $"contrast_{m}_start", $"contrast_{m}_end" })).OrderBy(k => k),
            columns.Select(c => c.Key).OrderBy(k => k));
        // Unlike the column keys, the ValueMapping keys are compared in the order they are
        // written.
        Assert.Equal(new[] { "game_mode", "medal", "distractor_type", "contour_mode", "contour_class", "contour_regen", "contour_parameter" },
            header["ValueMapping"].AsJsonObject.Select(m => m.Key));
        Assert.Equal("Default", header["ProtocolSet"].AsString);

        var lines = World.Lines("Summary");
        // Nine calls are expected to give eight lines. The standard-contrast call for
        // DynamicThresholdTest writes nothing, and LogDynamicThreshold writes that mode's end
        // line.
        string[] expected =
        {
            "contrast_Tutorial_start|0|0|*", "contrast_SFTest_end|0|0|3|*", "contrast_OrientationMatch_start|0|0|1|4|*",
            "contrast_OrientationMatch_end|0|0|1|4|0.125|2|*", "contrast_Static_start|0|0|14|2|0.25|*",
            "contrast_DynamicThresholdTest_end|0|0|8|0.5|*", "Contour|0|0|2|8|1|2|*", "Score|0|2|2|7|*"
        };
        Assert.Equal(expected.Length, lines.Count);
        for (int i = 0; i < lines.Count; i++)
        {
            LogAssert.Line(expected[i], lines[i]);
            // Each line must have exactly as many fields as the column set named by its first
            // field, so a logger and its header cannot drift apart.
            Assert.Equal(columns[lines[i][0]].AsJsonArray.Count, lines[i].Length);
        }
    }

    [Fact]
    public void ElementLogsWriteTheirArgumentsInOrderAndCloseBetweenElements()
    {
        World.Start();

        ContrastLogger.SpawnLog.LogSpawnedGabor(5, 1, 2, ObjectType.Distractor, 10f, 20f, 4f, 0.5f, 0.25f, 0.75f);
        ContrastLogger.LogClick(5, ObjectType.Distractor, 10f, 20f, 0.5f, true);
        ContrastLogger.LogContrastLerp(5, ObjectType.Target, 0.5f, 0f, 0.25f);
        ContrastLogger.LogContrastSteady(5, ObjectType.Target, 0.5f, 2f);
        ContrastLogger.LogStimDestroyed(5, ObjectType.Target);
        ContrastLogger.LogOrientationMatchTrial(1, AlternateContrastTask.Phase.StaticScan, 2, 3, 4f, 0.5f, 1, 2, false, 0.25f, 0.125f, 1.5);
        ContourLogger.LogContour(7, ObjectType.Target, 12, 0.5f, 0.25f, 1f, 2f, 3f, 4f);
        ContourLogger.LogClick(7, ObjectType.Distractor, 1f, 2f, false);
        LogManager.LogTrigger("Contrast", "Test");
        new StimulusInfo().LogGaborInfo(5, 1, 4f, 0.5f, 0.25f, 0.75f);

        // The time sits in the middle of a StimSpawn line rather than at its end. The leading 0 is
        // not one of the arguments passed.
        LogAssert.Line("0|5|1|2|1|10|20|*|4|0.5|0.25|0.75", World.Lines("StimSpawn").Single());
        // ObjectType.Distractor is written as 1 here, and Target as 0 in the lines below.
        LogAssert.Line("5|1|10|20|0.5|True|*", World.Lines("ContrastClick").Single());
        // The first field tells the change kind apart: 3 for a lerp, 0 for a steady contrast, 1
        // for a destroyed stimulus. The check below ties the lerp line's length to header column
        // set "3".
        var changes = World.Lines("ContrastChange");
        LogAssert.Line("3|5|0|0.5|0|0.25|*", changes[0]);
        LogAssert.Line("0|5|0|0.5|2|*", changes[1]);
        LogAssert.Line("1|5|0|*", changes[2]);
        Assert.Equal(World.Header("ContrastChange")["Columns"].AsJsonObject["3"].AsJsonArray.Count, changes[0].Length);
        LogAssert.Line("1|5|2|3|4|0.5|1|2|False|0.25|0.125|1.5", World.Lines("OrientationMatch").Single());
        LogAssert.Line("7|0|12|0.5|0.25|1|2|3|4|*", World.Lines("Contour").Single());
        LogAssert.Line("7|1|1|2|False|*", World.Lines("ContourClick").Single());
        LogAssert.Line("0|0|0|Contrast|Test|*", World.Lines("TriggerLog").Single());
        LogAssert.Line("5|1|4|0.5|0.25|0.75", World.Lines("StimulusInfo").Single());

        // After this clear, each click log opens a second file. TriggerLog keeps a single file,
        // and its first field goes on from 0 to 1.
        LogManager.ClearElementLogs();
        ContrastLogger.LogClick(6, ObjectType.Target, 1f, 2f, 0.5f, false);
        ContourLogger.LogClick(8, ObjectType.Target, 1f, 2f, true);
        LogManager.LogTrigger("Contrast", "Again");

        Assert.Equal((2, 2), (World.Files("ContrastClick").Length, World.Files("ContourClick").Length));
        Assert.Single(World.Files("TriggerLog"));
        LogAssert.Line("1|0|0|Contrast|Again|*", World.Lines("TriggerLog").Last());
    }
}
