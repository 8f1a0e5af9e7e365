/*
 * Tests that LaserController's parameters round-trip through config.xml. A changed admin password
 * is saved without its plain text, and after reloading it checks only against the exact new text.
 * OpenParam falls back to the same built-in passwords whether config.xml is missing or has no
 * laser element.
 */
using System;
using System.IO;
using ralletia;
using Xunit;

namespace ralletia.Tests
{
    /// <summary>
    /// OpenParam and SaveParam use ./config.xml, so each test runs in a folder of its own; the
    /// collection keeps them from changing the working folder at the same time.
    /// </summary>
    [Collection("working folder")]
    public class LaserControllerTests : IDisposable
    {
        private readonly string oldFolder = Directory.GetCurrentDirectory();
        /// <summary>
        /// A random folder under the temp path, so each test starts without a config.xml.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public LaserControllerTests()
        {
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(oldFolder);
            // The recursive delete also removes any config.xml that the test wrote.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ChangedAdminPasswordSurvivesSaveAndOpen()
        {
            var saved = new LaserController();
            saved.OpenParam();
            saved.StrPwdSu = "new-admin";
            saved.SaveParam();
            Assert.DoesNotContain("new-admin", File.ReadAllText("config.xml"));

            var loaded = new LaserController();
            loaded.OpenParam();

            Assert.True(LaserController.CheckPwd(loaded.StrPwdSu, "new-admin"));
            Assert.False(LaserController.CheckPwd(loaded.StrPwdSu, "new-admin2"));
            // The engineer password that was not changed must still check against its saved value.
            Assert.True(LaserController.CheckPwd(loaded.StrPwdEng, saved.StrPwdEng));
        }

        [Fact]
        public void OpenParamFallsBackWithoutConfigOrLaserElement()
        {
            var builtIn = new LaserController();
            builtIn.OpenParam();
            Assert.False(string.IsNullOrEmpty(builtIn.StrPwdSu));

            // A root element with no laser element, which must give the same values as having no
            // file at all.
            File.WriteAllText("config.xml", "<miberen><ver>1.0.18.803</ver></miberen>");
            var noLaser = new LaserController();
            noLaser.OpenParam();

            Assert.Equal(builtIn.StrPwdEng, noLaser.StrPwdEng);
            Assert.Equal(builtIn.StrPwdSu, noLaser.StrPwdSu);
            Assert.Equal(builtIn.StrPwdZero, noLaser.StrPwdZero);
        }
    }
}
