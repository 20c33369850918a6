/*
 * Holds the shared state of the add-in: file names, the loaded settings and translator, and the
 * flags that AppEntry sets and the commands read. It also offers a geometric tolerance, the
 * assembly folder, translation lookup with fallbacks, and a keystroke filter for numeric input.
 */
using Teigha.Geometry;
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Globalization;

namespace BrinoNor.classes
{
    public static class AppModule
    {
        public static string cfgFile                    = "BrinoNor.cfg";
        public static string DefaultTransFile           = "BrinoNor_ES.trn";

        public static Translator currentTranslator      = null;
        public static bool HaveTranslations             = false;
        public static Settings AppSettings              = null;
        public static bool AppIsReady                   = false;
        public static string AppName                    = "BRINONOR";
        /// <summary>
        /// Both tolerance values are 0.00001.
        /// </summary>
        public static Tolerance AppTolerance            = new Tolerance(0.00001, 0.00001);

        /// <summary>
        /// Folder of the running assembly; BackSlash appends "\" so that a file name can be
        /// concatenated directly, as AppEntry does.
        /// </summary>
        public static string AppPath(bool BackSlash = false)
        {
            var LocPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            if (BackSlash) LocPath += "\\";
            return LocPath;
        }
               
        /// <summary>
        /// GetTranslation returns the code itself when the code is missing, and that is the cue to
        /// use defaultValue; a blank default falls back to the code. Any "&amp;" becomes a newline,
        /// so without translations Translate("X", "Hello&amp;bye") gives "Hello" and "bye" on two
        /// lines.
        /// </summary>
        public static string Translate(string transCode, string defaultValue = "")
        {
            string result;
            if (HaveTranslations)
            {
                // currentTranslator must be set whenever HaveTranslations is true.
                var _translate = currentTranslator.GetTranslation(transCode);
                if (_translate == transCode)
                    result = string.IsNullOrWhiteSpace(defaultValue) ? _translate : defaultValue;
                else
                    result = _translate;
            }
            else
            {
                result = string.IsNullOrWhiteSpace(defaultValue) ? transCode : defaultValue;
            }
            if (result.Contains("&")) result = result.Replace("&", Environment.NewLine);
            return result;
        }

        /// <summary>
        /// Returns true when the keystroke should be suppressed and false when it should pass. A
        /// "." or "," is always suppressed; when decimals are allowed and cad has no separator yet,
        /// the culture's separator is appended to cad instead. For example, with "," as separator,
        /// cad "12" and key "." becomes "12,". Control characters and digits pass, and anything
        /// else is suppressed. c must hold exactly one character, or Convert.ToChar throws.
        /// </summary>
        public static bool OnlyNumbers(string c, bool AllowDecimals, ref string cad)
        {
            System.Globalization.NumberFormatInfo formatoNumeros = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
            string strCaracterDecimal = formatoNumeros.NumberDecimalSeparator;
            
            if (c == "." || c == ",")
            {
                c = strCaracterDecimal;
                if (AllowDecimals)
                {
                    if (cad.IndexOf(strCaracterDecimal) > -1) return true; // Este carácter ya esta en la cadena, se omite
                    cad = cad + c;
                    return true;
                }
                else return true;
            }
            
            if (char.IsControl(System.Convert.ToChar(c))) return false;
            if (!char.IsDigit(System.Convert.ToChar(c))) return true;
            return false;
        }

    }
}
