/*
 * Checks how the plug-in loads from its settings file. With no file, default settings are written
 * and the Spanish texts are read. With a language file that is absent, an error box shows and each
 * command only prints the not-ready message.
 */
using System.IO;
using System.Text.RegularExpressions;
using BrinoNor.classes;
using Newtonsoft.Json;
using Xunit;

namespace BrinoNor.Tests
{
    public class LoadingTests
    {
        [Fact]
        public void Loading_writes_the_default_settings_and_reads_the_spanish_texts()
        {
            // Removing the settings makes loading write them again with default values.
            File.Delete(Host.CfgPath);
            var output = Host.Run("");
            var settings = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(Host.CfgPath));
            Assert.Equal("BRCTK_TEMP", settings.TempLayer);
            Assert.Equal("BrinoNor_ES.trn", settings.FileLanguage);
            Assert.True(AppModule.AppIsReady);
            Assert.Contains("\nBrinoNor cargado correctamente.", output);
            Assert.Equal("Proceso terminado", AppModule.Translate("PROCESS_ENDED", "Process ended"));
        }

        [Fact]
        public void A_missing_language_file_shows_an_error_and_the_commands_are_not_ready()
        {
            File.WriteAllText(Host.CfgPath, "{ \"FileLanguage\": \"XX.trn\" }");
            try
            {
                string box = null;
                // The callback keeps the title of the window that opens, the error box, and closes
                // it.
                var output = Host.Run("TK_BUFFER\nTK_PLUNION\nTK_REGION2PLINE\nTK_CUTPOLYGON\n", f => { box = f.Text; f.Close(); });
                Assert.Equal("Error", box);
                Assert.False(AppModule.AppIsReady);
                var notReady = AppModule.Translate("APP_NOT_READY", "The application did not load correctly.");
                Assert.Equal(4, Regex.Matches(output, Regex.Escape(notReady)).Count);
            }
            finally
            {
                // Removed again so that later runs load the default settings.
                File.Delete(Host.CfgPath);
            }
        }
    }
}
