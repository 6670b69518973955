/*
 * Describes one language for display. The constructor maps a language code to an English and a
 * native name, using a built-in table or, for codes not in it, .NET culture data; if that lookup
 * fails, both names are left empty. The display properties then combine those names, the code and
 * the CanListen flag into short and full labels. They also choose a font: the static Hindi font
 * for the exact code "hi", otherwise the phone's normal font, read from application resources. The
 * static IsHindi and IsRTL helpers test raw codes with exact, case-sensitive comparisons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Text;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;

namespace VelnoNo
{
    public class MyCultureInfo
    {
        /// <summary>
        /// Loaded from a font file bundled with the app; the part after '#' names the family inside
        /// that file. It is static and public, so assigning it changes the font for every Hindi
        /// entry.
        /// </summary>
        public static FontFamily HindiFont = new FontFamily("fonts/myfont.TTF#MANGAL");
        /// <summary>
        /// Cache for DefaultFont; stays null until the first successful resource lookup.
        /// </summary>
        static FontFamily _defaultFont;

        public static FontFamily DefaultFont
        {
            get
            {
                // Lazy lookup, so App.Current must exist when this is first read. If the resource
                // is missing or is not a FontFamily, 'as' yields null and the lookup repeats on
                // the next read.
                if (_defaultFont == null)
                {
                    _defaultFont = App.Current.Resources["PhoneFontFamilyNormal"] as FontFamily;
                }
                return _defaultFont;
            }
        }

        public static bool IsHindi( string name )
        {
            // Case-sensitive: "HI" returns false even though the constructor matches it.
            return name == "hi";
        }

        public static bool IsRTL(string name)
        {
            // Only these two codes count, compared exactly, so "AR" returns false.
            return ( name == "ar" || name == "he" );
        }

        public String DisplayShort
        {
            get
            {
                // Falls back to the raw code when no native name is known, e.g. an unrecognised
                // code whose culture lookup failed shows its Name. NativeName must be non-null,
                // which the string constructor ensures.
                return ( ( NativeName.Length == 0 ) ?  Name : NativeName );
            }
        }

        public String DisplayFull
        {
            get
            {
                // Listenable entries get the prefix "* "; the rest get padding, one space for "hi"
                // and two for every other code.
                String header = CanListen ? "* " : ( Name == "hi" ? " " : "  ");
                // Example: Name "fr" with CanListen false gives "  French (français)"; an unknown
                // code "xx" with empty names gives "  xx".
                return (EnglishName.Length == 0) ? header + Name : header + EnglishName + " (" + NativeName + ")";
            }
        }
        public FontFamily DisplayFontFamily
        {
            get
            {
                // Uses the exact, case-sensitive code test, so a Name of "HI" gets the default
                // font.
                return MyCultureInfo.IsHindi( this.Name ) ? MyCultureInfo.HindiFont : MyCultureInfo.DefaultFont;
            }
        }


        /// <summary>
        /// The lookup never sets this; the string constructor sets it to false, and callers set it
        /// afterwards.
        /// </summary>
        public bool CanListen { get; set; }
        public string EnglishName { get; set; }
        public string NativeName { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Leaves the names null, so they must be assigned before DisplayShort or DisplayFull is
        /// read.
        /// </summary>
        public MyCultureInfo()
        {
        }

        public MyCultureInfo( String item )
        {
            // Name keeps the caller's casing while the switch below matches a lowercased copy; a
            // null item throws at ToLower.
            Name = item;
            CanListen = false;

            // Matching ignores case, so "DE" and "de" get the same names.
            switch (item.ToLower())
            {
                case "ar":
                    EnglishName = "Arabic";
                    NativeName = "العربية";
                    break;
                case "bg":
                    EnglishName = "Bulgarian";
                    NativeName = "български";
                    break;
                case "ca":
                    EnglishName = "Catalan";
                    NativeName = "català";
                    break;
                case "zh-chs" :
                    EnglishName = "Chinese Simplified";
                    NativeName = "简体中文";
                    break;
                case "zh-cht":
                    EnglishName = "Chinese Traditional";
                    NativeName = "繁體中文";
                    break;
                case "cs" :
                    EnglishName = "Czech";
                    NativeName = "čeština";
                    break;
                case "da":
                    EnglishName = "Danish";
                    NativeName = "dansk";
                    break;
                case "nl":
                    EnglishName = "Dutch";
                    NativeName = "Nederlands";
                    break;
                case "en":
                    EnglishName = "English";
                    NativeName = "English";
                    break;
                case "et":
                    EnglishName = "Estonian";
                    NativeName = "eesti";
                    break;
                case "fi":
                    EnglishName = "Finnish";
                    NativeName = "suomi";
                    break;
                case "fr":
                    EnglishName = "French";
                    NativeName = "français";
                    break;
                case "de":
                    EnglishName = "German";
                    NativeName = "Deutsch";
                    break;
                case "el":
                    EnglishName = "Greek";
                    NativeName = "ελληνικά";
                    break;
                case "ht":
                    EnglishName = "Haitian Creole";
                    NativeName = "Kreyòl Ayisyen";
                    break;
                case "he":
                    EnglishName = "Hebrew";
                    NativeName = "עברית";
                    break;
                case "hi":
                    EnglishName = "Hindi";
                    NativeName = "हिंदी";
                    break;
                case "hu":
                    EnglishName = "Hungarian";
                    NativeName = "magyar";
                    break;
                case "id":
                    EnglishName = "Indonesian";
                    NativeName = "Bahasa Indonesia";
                    break;
                case "it":
                    EnglishName = "Italian";
                    NativeName = "italiano";
                    break;
                case "ja":
                    EnglishName = "Japanese";
                    NativeName = "日本語";
                    break;
                case "ko":
                    EnglishName = "Korean";
                    NativeName = "한국어";
                    break;
                case "lv":
                    EnglishName = "Latvian";
                    NativeName = "latviešu";
                    break;
                case "lt":
                    EnglishName = "Lithuanian";
                    NativeName = "lietuvių";
                    break;
                case "no":
                    EnglishName = "Norwegian";
                    NativeName = "norsk";
                    break;
                case "pl":
                    EnglishName = "Polish";
                    NativeName = "polski";
                    break;
                case "pt":
                    EnglishName = "Portuguese";
                    NativeName = "Português";
                    break;
                case "ro":
                    EnglishName = "Romanian";
                    NativeName = "română";
                    break;
                case "ru":
                    EnglishName = "Russian";
                    NativeName = "русский";
                    break;
                case "sk":
                    EnglishName = "Slovak";
                    NativeName = "slovenčina";
                    break;
                case "sl":
                    EnglishName = "Slovenian";
                    NativeName = "slovenski";
                    break;
                case "es":
                    EnglishName = "Spanish";
                    NativeName = "español";
                    break;
                case "sv":
                    EnglishName = "Swedish";
                    NativeName = "svenska";
                    break;
                case "th":
                    EnglishName = "Thai";
                    NativeName = "ไทย";
                    break;
                case "tr":
                    EnglishName = "Turkish";
                    NativeName = "Türkçe";
                    break;
                case "uk":
                    EnglishName = "Ukrainian";
                    NativeName = "україньска";
                    break;
                case "vi":
                    EnglishName = "Vietnamese";
                    // Decodes 20 UTF-16 little-endian bytes into a 10-character string.
                    NativeName = Encoding.Unicode.GetString(
  new byte[] { 0x54, 0x00, 0x69, 0x00, 0xbf, 0x1e, 0x6e, 0x00, 0x67, 0x00,
           0x20, 0x00, 0x56, 0x00, 0x69, 0x00, 0xc7, 0x1e, 0x74, 0x00 },
  0,
  20);

                    break;
 
                default:
                    try
                    {
                        // Codes outside the table are passed to the .NET culture data with their
                        // original casing.
                        var ci = new System.Globalization.CultureInfo(item);
                        EnglishName = ci.EnglishName;
                        NativeName = ci.NativeName;
                    }
                    catch
                    {
                        // Any failure, such as an unknown culture name, leaves empty names, so
                        // DisplayShort shows the code and DisplayFull shows the padded code.
                        EnglishName = string.Empty;
                        NativeName = string.Empty;
                    }
                    break;
            }
        }
    }
}
