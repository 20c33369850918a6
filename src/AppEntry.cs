/*
 * Loads the add-in and exposes its commands. Initialize reads the settings and then the
 * translation file named in them, and only when both succeed does it show the splash and the
 * loaded message. Any failure shows a message box and leaves AppModule.AppIsReady false, so it
 * ends true only when both steps succeed. Each command checks that flag before handing off to
 * AppCommands.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Teigha.Runtime;
using BrinoNor.forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrinoNor.classes
{
    internal class AppEntry : IExtensionApplication
    {
        public void Initialize()
        {
            // Settings come first because the translation file name is read from them.
            if (!GetSettings()) return;
            if (!GetTranslations()) return;
            
            var fSplash = new FrmSplash() 
            {
                NSecs = 5,
                Timer_interval = 1000,
                Timer_enabled = true
            };
            // Modal, so loading waits until the splash closes.
            fSplash.ShowDialog();
            fSplash.Dispose();

            AcFunctions.PrompMsg(AppModule.Translate("BRINONOR_LOADED", "BrinoNor loaded successfully."), true, false);
        }

        public void Terminate()
        {
        }

        /// <summary>
        /// When the config file is missing, writes a default Settings object as indented JSON and
        /// uses it, so later loads read it back from the file. Otherwise deserializes the file, and
        /// a null result counts as an error. It sets AppIsReady true on success, before the
        /// translations are loaded.
        /// </summary>
        private static bool GetSettings()
        {
            try
            {
                var cfgPath = AppModule.AppPath(true) + AppModule.cfgFile;
                if (!File.Exists(cfgPath))
                {
                    var Set = new Settings();
                    var JsonSet = JsonConvert.SerializeObject(Set, Formatting.Indented);
                    File.WriteAllText(cfgPath, JsonSet);
                    AppModule.AppSettings = Set;
                }
                else
                {
                    var JsonSet = File.ReadAllText(cfgPath);
                    var Set = JsonConvert.DeserializeObject<Settings>(JsonSet);
                    if (Set != null) AppModule.AppSettings = Set;
                    else
                    {
                        MessageBox.Show("Error reading settings file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        AppModule.AppIsReady = false;
                        return false;
                    }
                }
                AppModule.AppIsReady = true;
                return true;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                AppModule.AppIsReady = false;
                return false;
            }
        }

        /// <summary>
        /// Loads the file named by AppSettings.FileLanguage from the languages folder next to the
        /// assembly. It sets currentTranslator and HaveTranslations together, which Translate
        /// relies on. A missing file leaves HaveTranslations unchanged.
        /// </summary>
        private static bool GetTranslations()
        {
            try
            {
                var transPath = AppModule.AppPath(true) + "languages\\" + AppModule.AppSettings.FileLanguage;
                if (!File.Exists(transPath))
                {
                    MessageBox.Show(transPath + " not found.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    AppModule.AppIsReady = false;
                    return false;
                }

                var jsonTrans = File.ReadAllText(transPath);
                var Trans = JsonConvert.DeserializeObject<Translator>(jsonTrans);
                if (Trans != null)
                {
                    AppModule.currentTranslator = Trans;
                }
                else
                {
                    MessageBox.Show("Error loading translations file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    AppModule.HaveTranslations = false;
                    AppModule.AppIsReady = false;
                    return false;
                }
                AppModule.HaveTranslations = true;
                return true;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Error loading translations file. " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                AppModule.HaveTranslations = false;
                AppModule.AppIsReady = false;
                return false;
            }
        }
    
        /// <summary>
        /// Unlike the other commands, TK_ABOUT does nothing at all when the add-in is not ready.
        /// </summary>
        [CommandMethod("TK_ABOUT")]
        public void TKAbout()
        {
            if (AppModule.AppIsReady) AppCommands.ShowAbout();
        }

        [CommandMethod("TK_BUFFER")]
        public void TKBuffer()
        {
            if (AppModule.AppIsReady) AppCommands.SetBuffer();
            else AcFunctions.PrompMsg(AppModule.Translate("APP_NOT_READY", "The application did not load correctly."));
        }

        [CommandMethod("TK_PLUNION")]
        public void TKPlUnion()
        {
            if (AppModule.AppIsReady) AppCommands.UnionPolygons();
            else AcFunctions.PrompMsg(AppModule.Translate("APP_NOT_READY", "The application did not load correctly."));
        }

        [CommandMethod("TK_REGION2PLINE")]
        public void TKRegion2Pline()
        {
            if (AppModule.AppIsReady) AppCommands.Region2Pline();
            else AcFunctions.PrompMsg(AppModule.Translate("APP_NOT_READY", "The application did not load correctly."));
        }

        [CommandMethod("TK_CUTPOLYGON")]
        public void TKCutPolygon()
        {
            if (AppModule.AppIsReady) AppCommands.CutPolygon();
            else AcFunctions.PrompMsg(AppModule.Translate("APP_NOT_READY", "The application did not load correctly."));
        }
    }
}
