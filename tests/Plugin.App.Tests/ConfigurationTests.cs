/*
 * Checks where the configuration service takes its settings from: defaults when no file exists,
 * the base file when only it exists, and the main file once one is saved. Every read goes through
 * a newly created service on the same front, so each step sees the files on disk left by the step
 * before.
 */
using System.Collections.Generic;
using System.IO;
using Plugin.App.Models;
using Xunit;

namespace Plugin.App.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void Get_reads_saved_file_else_base_file_else_defaults()
        {
            // The front starts with no settings files, so Get falls through both paths to
            // GetDefaultConfig.
            var front = TestHost.NewFront();
            var defaults = TestHost.NewConfigService(front).Get();
            Assert.True(defaults.HallEnabled && defaults.DeliveryEnabled && !defaults.AutoIpsEnabled);
            Assert.Empty(defaults.ManualIps);

            TestHost.NewConfigService(front).Save(new IssueAreaConfig
            {
                HallEnabled = false, DeliveryEnabled = true, ManualIps = new List<string> { "127.0.0.9" }, AutoIps = new List<string>()
            });
            var configs = front.GetConfigsDirectoryPath();
            // Renaming the saved main file to the base name leaves only the base file, so the next
            // Get has to read it.
            File.Move(Path.Combine(configs, "issue_area_config.xml"), Path.Combine(configs, "base.issue_area_config.xml"));
            var fromBase = TestHost.NewConfigService(front).Get();
            Assert.False(fromBase.HallEnabled);
            Assert.Equal(new[] { "127.0.0.9" }, fromBase.ManualIps);

            // The base file is still on disk when this main file is written; since Load tries the
            // main path first, the read below expects these values and not the base ones.
            TestHost.NewConfigService(front).Save(new IssueAreaConfig
            {
                HallEnabled = true, DeliveryEnabled = false, AutoIpsEnabled = true,
                ManualIps = new List<string>(), AutoIps = new List<string> { "127.0.0.8" }
            });
            var saved = TestHost.NewConfigService(front).Get();
            Assert.True(saved.HallEnabled && !saved.DeliveryEnabled && saved.AutoIpsEnabled);
            Assert.Equal(new[] { "127.0.0.8" }, saved.AutoIps);
        }
    }
}
