/*
 * Options stored as JSON in the config file; a missing file is replaced by these defaults.
 * FileLanguage names the translation file, and TempLayer defaults to BRCTK_TEMP.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrinoNor.classes
{
    public class Settings
    {

        private string _FileLanguage = "BrinoNor_ES.trn";
        public string TempLayer { get; set; } = "BRCTK_TEMP";
        public Settings()
        {

        }

        public string FileLanguage
        {
            get { return _FileLanguage; }
            set { _FileLanguage = value; }
        }

    }
}
