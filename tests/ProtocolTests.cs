/*
 * Loads a protocol that holds every element type with nested task, contour and parameter lists. It
 * writes each element back to JSON and compares the result with the input, minus the entries whose
 * names are unknown.
 */
using System.Linq;
using BGC.Study;
using LightJson;
using Xunit;

public class ProtocolTests
{
    /// <summary>
    /// The markers {0} to {3} show where an unknown task, parameter, contour and element type go.
    /// They are replaced with those entries to build the input and with nothing to build the
    /// expected output. Single quotes become double quotes before parsing.
    /// </summary>
    private const string Elements =
        "{'Type':'Message','Message':'Hello','ButtonText':'Go','EnforceTimer':true,'TimeLimit':5,'ShowTimer':true}," +
        "{'Type':'Contrast','Timer':600,'ScoreScreen':false," +
            "'Initial':[{'Task':'OrientationMatch'},{'Task':'Static','Distractor':'BroadGabor','CyclesPerDegreeList':[1,2],'TaskDuration':20}]," +
            "'Repeated':[{'Task':'Dynamic'}{0}],'Final':[{'Task':'DynamicThresholdTest'}]}," +
        "{'Type':'Contour','Timer':300,'Tutorial':true,'Regeneration':'Orientation','PreTest':[{'Contour':'Circle_General'}]," +
            "'Initial':[{'Contour':'Blob_1','Regeneration':'Contour','Distractors':true,'Parameters':['SpatialJitter'{1}]}]," +
            "'Repeated':[{'Contour':'Line_H'}{2}],'PostTest':[{'Contour':'Letter_P'}],'Parameters':['OrientationJitter']}," +
        "{3}{'Type':'End','Instructions':'Bye','ShowScore':false}";

    [Fact]
    public void ProtocolElementsRoundTripAndUnknownNamesAreLeftOut()
    {
        World.Start();

        string protocol = "[" + Elements.Replace("{0}", ",{'Task':'Bogus'}").Replace("{1}", ",'Bogus'")
            .Replace("{2}", ",{'Contour':'Bogus'}").Replace("{3}", "{'Type':'Bogus'},") + "]";
        string expected = "[" + Elements.Replace("{0}", "").Replace("{1}", "").Replace("{2}", "").Replace("{3}", "") + "]";

        var elements = ProtocolManager.LoadProtocol(protocol.Replace('\'', '"'));

        var written = new JsonArray(elements.Select(e => (JsonValue)e.ToJsonObject()).ToArray());
        // Both sides are parsed and printed by LightJson, so spacing does not count but key and
        // element order do.
        Assert.Equal(JsonValue.Parse(expected.Replace('\'', '"')).ToString(), written.ToString());
    }
}
