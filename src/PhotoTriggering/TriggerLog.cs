using BGC.IO.Logging;
using BGC.Users;
using BGC.Settings;
using Study;
using LightJson;
using BGC.Utility;
using BGC.Study;

namespace PhotoTriggering
{
    /// <summary>
    /// Writes one line per photo trigger, under a column set named "default": event counter,
    /// protocol element, run number, mode, submode and epoch time. The constructor reads the game
    /// name, version, user name, organization, study, session number and push setting when the
    /// object is built, so the logger has to be constructed after those are set.
    /// </summary>
    public class TriggerLog : Logger
    {
        public override string Name
        {
            get { return "TriggerLog"; }
        }

        /// <summary>
        /// Starts at zero for each instance and counts only this logger's triggers.
        /// </summary>
        private int eventNumber;

        public TriggerLog()
            : base(BGCServer.GameName,
                   ApplicationData.Version,
                   PlayerData.UserName,
                   BaseSettingsMenu.GetSettingString("Organization"),
                   BaseSettingsMenu.GetSettingString("Study"),
                   ProtocolManager.SessionNumber,
                   null, BaseSettingsMenu.GetSettingBool("PushLogs"),
                   "|")
        { }

        public void LogTrigger(string mode, string subMode)
        {
            // The post-increment logs 0 for the first trigger and then 1, 2 and so on; the
            // argument order has to match the column names in ConstructColumnMapping.
            PushLine(eventNumber++, ProtocolManager.ElementNumber, GameModeCoordinator.RunNumber, mode, subMode, Epoch.Time);
        }

        protected override JsonObject ConstructColumnMapping()
        {

            return new JsonObject()
            {
                { "default", new JsonArray("EventNumber", "Element", "Run", "Mode", "SubMode", "OnsetTime") }
            };
        }

        protected override JsonObject ConstructValueMapping()
        {
            // No value mappings are defined, so the values are written as given.
            return new JsonObject()
            {
            };
        }
    }
}
