/*
 * Tests the rules that need no drawing: text lookup through Translator and AppModule.Translate,
 * the filter strings of SelectionParams and the key filter AppModule.OnlyNumbers. The translation
 * test changes AppModule's static translator state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BrinoNor.classes;
using Xunit;

namespace BrinoNor.Tests
{
    public class RuleTests
    {
        [Fact]
        public void Translate_falls_back_to_the_default_or_the_code_ignores_braces_and_breaks_lines_at_ampersands()
        {
            var translator = new Translator();
            // An empty code or a blank text is refused with -1.
            Assert.Equal(-1, translator.AddTranslation("", "x"));
            Assert.Equal(-1, translator.AddTranslation("A", " "));
            translator.AddTranslation("A", "uno&dos");
            translator.AddTranslation("A", "otro");
            AppModule.currentTranslator = translator;
            AppModule.HaveTranslations = true;
            // The first text given for A is the one found, the braces around the code are dropped,
            // and & becomes a line break.
            Assert.Equal("uno" + Environment.NewLine + "dos", AppModule.Translate("{A}", "one"));
            Assert.Equal("fallback", AppModule.Translate("B", "fallback"));
            Assert.Equal("{B}", translator.GetTranslation("{B}"));
            AppModule.HaveTranslations = false;
            // Without translations, a blank default gives back the code itself.
            Assert.Equal("B", AppModule.Translate("B", " "));
            // After a removal that is not the last entry, a new id must not repeat a kept one.
            translator.AddTranslation("C", "tres");
            translator.RemoveTranslation(1);
            // If the new id were the one C holds, this update would overwrite C and the check
            // below would fail.
            translator.UpdTranslation(translator.AddTranslation("D", "cuatro"), "D", "cinco");
            Assert.Equal("tres", translator.GetTranslation("C"));
        }

        [Fact]
        public void SelectionParams_builds_the_type_and_layer_filters()
        {
            var types = new List<ObjType> { new ObjType { code = 2 }, new ObjType { code = 99 }, new ObjType { code = 4 }, new ObjType { code = 5 } };
            // Code 99 adds no type, and the empty layer name is dropped.
            var selection = new SelectionParams(0, false, types, new List<string> { "", "A", "B" });
            Assert.Equal("LINE,POLYLINE,LWPOLYLINE,CIRCLE", selection.CadTypes());
            Assert.Equal("A,B", selection.CadLayers());
            Assert.Equal("", new SelectionParams(0, false, new List<ObjType>(), new List<string>()).CadTypes());
        }

        [Fact]
        public void OnlyNumbers_lets_digits_through_and_adds_one_decimal_separator_itself()
        {
            var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            var text = "12";
            // False lets the key through: digits and backspace pass, and any other key is
            // swallowed.
            Assert.False(AppModule.OnlyNumbers("7", true, ref text));
            Assert.False(AppModule.OnlyNumbers("\b", true, ref text));
            Assert.True(AppModule.OnlyNumbers("x", true, ref text));
            Assert.True(AppModule.OnlyNumbers(",", true, ref text));
            Assert.True(AppModule.OnlyNumbers(".", true, ref text));
            // The ',' and the '.' are both swallowed, and between them they add the culture's
            // separator only once.
            Assert.Equal("12" + separator, text);
            text = "12";
            Assert.True(AppModule.OnlyNumbers(".", false, ref text));
            Assert.Equal("12", text);
        }
    }
}
