using ProductUpdater.Model;
using Xunit;

namespace ProductUpdater.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ReadsTheTraySettingsFromJson()
        {
            // The JSON key FakeUpdateFistShowInDays is the one read into
            // FakeUpdateFirstShowInDays.
            var settings = new Settings(@"{""Real_Update_Tray"": {""CycleIntervalInHours"": 24, ""ShowRepeatedly"": true, ""Enabled"": true},
                ""Fake_Update_Tray"": {""FakeUpdateFistShowInDays"": 3, ""CycleIntervalInDays"": 7, ""Enabled"": true,
                ""FakeUpdateTrayTimeShownInSec"": 30, ""UpdateDayOfWeek"": 2}}");

            Assert.Equal(24, settings.RealUpdateTray.CycleIntervalInHours);
            Assert.True(settings.RealUpdateTray.ShowRepeatedly);
            Assert.Equal(3, settings.FakeUpdateTray.FakeUpdateFirstShowInDays);
            Assert.Equal(7, settings.FakeUpdateTray.CycleIntervalInDays);
            Assert.Equal(30, settings.FakeUpdateTray.FakeUpdateTrayTimeShownInSec);
            Assert.Equal(2, settings.FakeUpdateTray.UpdateDayOfWeek);
        }

        [Fact]
        public void UpdateDayOfWeekIsMinusOneWhenAbsent()
        {
            // Only Enabled is given, so every other value comes from the defaults.
            var settings = new Settings(@"{""Fake_Update_Tray"": {""Enabled"": true}}");

            Assert.Equal(-1, settings.FakeUpdateTray.UpdateDayOfWeek);
        }
    }
}
