/*
 * Keeps a list of code and value pairs with numeric ids and looks values up by code. Because
 * Translation is a struct, entries are changed by replacing the list element rather than editing
 * it in place. Codes are kept unique by AddTranslation, but UpdTranslation and a loaded file do
 * not check for duplicates, and GetTranslation returns the first match.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Windows.Forms;

namespace BrinoNor.classes
{
    public class Translator
    {
        public struct Translation
        {
            public int id;
            public string code;
            public string value;
            /// <summary>
            /// True when the code is blank, whatever the value holds.
            /// </summary>
            public bool IsNull()
            {
                if (string.IsNullOrWhiteSpace(code))
                    return true;
                else
                    return false;
            }
            public Translation(string _code, string _value, int _id)
            {
                id = _id;
                code = _code;
                value = _value;
            }

            public override string ToString()
            {
                return code + ": " + value;
            }
        }

        private readonly List<Translation> _translations = new List<Translation>();

        public Translator()
        {
        }

        public List<Translation> Translations
        {
            get { return _translations; }
        }

        /// <summary>
        /// Returns -1 for a blank code or value. Otherwise it returns one more than the highest id,
        /// for example 4 when the ids are 0 and 3. That id is returned even when the code already
        /// exists and nothing is added.
        /// </summary>
        public int AddTranslation(string code, string value)
        {
            var result = -1;
            if (string.IsNullOrWhiteSpace(code)) return result;
            if (string.IsNullOrWhiteSpace(value)) return result;

            // One more than the highest id, so a new id never equals one still in the list.
            result = _translations.Select(x => x.id).DefaultIfEmpty(0).Max() + 1;

            var newtrans = new Translation(code, value, result);

            var fExist = _translations.Any(x => x.code == newtrans.code);
            if (!fExist) _translations.Add(newtrans);

            return result;
        }

        /// <summary>
        /// An id that matches no entry changes nothing; the code is not checked for duplicates.
        /// </summary>
        public void UpdTranslation(int id, string code, string value)
        {
            for (var i = 0; i < _translations.Count; i++)
            {
                if (_translations[i].id == id)
                {
                    _translations[i] = new Translation(code, value, id);
                    return;
                }
            }
        }

        public void RemoveTranslation(int id)
        {
            var fExist = _translations.Any(x => x.id == id);
            // List.Remove compares structs by value, so it removes the first entry equal to the
            // one found.
            if (fExist) _translations.Remove(_translations.FirstOrDefault(k => k.id == id));
        }

        /// <summary>
        /// Braces are stripped before the lookup, so "{ABC}" finds "ABC". A missing code returns
        /// the argument unchanged, braces included, and Translate treats that as "not found".
        /// </summary>
        public string GetTranslation(string code)
        {
            var _code = code.Replace("{", "");
            _code = _code.Replace("}", "");
            var fExist = _translations.Any(x => x.code == _code);
            if (fExist) return _translations.FirstOrDefault(x => x.code == _code).value;
            return code;
        }

        public bool ExistCode(string code)
        {
            var fExist = _translations.Any(x => x.code == code);
            return fExist;
        }

        /// <summary>
        /// Renumbers the entries 0 to Count-1 in list order; ids 5, 2 and 9 become 0, 1 and 2.
        /// </summary>
        public void ResumeIds()
        {
            for (var i = 0; i < _translations.Count; i++)
            {
                _translations[i] = new Translation(_translations[i].code, _translations[i].value, i);
            }
        }

    }

}
