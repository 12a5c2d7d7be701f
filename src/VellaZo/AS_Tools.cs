namespace AS_Tools {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// One language the wizard offers; langXmlCode is its attribute name in the language file.
    /// </summary>
    public class Language {
        public readonly string nativeName;
        public readonly string langXmlCode;

        public Language( string nativeName, string englishName, string iso2, string unused, string langXmlCode) {
            this.nativeName = nativeName;
            this.langXmlCode = langXmlCode;
        }

        public override string ToString() {
            return nativeName;
        }
    }

    /// <summary>
    /// Tilde key texts per language, read from a language file of the form
    /// /evvivan/prog-strings[@lang-ids-fs] with one child per key: ident="~Key" plus one
    /// attribute per language code. A missing text falls back to English, then to the key.
    /// </summary>
    public class TranslationTable {
        readonly Language[] languages;
        readonly int indexOfEnglish;
        readonly Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>();

        public Language currentLanguage { get; set; }
        public Language[] Languages { get { return languages; } }
        public int IndexOfEnglish { get { return indexOfEnglish; } }

        public TranslationTable( Language[] languages, int indexOfEnglish) {
            this.languages = languages;
            this.indexOfEnglish = indexOfEnglish;
            currentLanguage = languages[indexOfEnglish];
        }

        public void InitTranslations( Stream xml) {
            if( xml == null) {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(xml);
            XmlNode root = doc.SelectSingleNode("/evvivan/prog-strings");
            if( root == null || root.Attributes["lang-ids-fs"] == null) {
                return;
            }
            string[] codes = root.Attributes["lang-ids-fs"].Value.Split(',');
            foreach( XmlNode n in root.ChildNodes) {
                if( n.Attributes == null || n.Attributes["ident"] == null) {
                    continue;
                }
                Dictionary<string, string> byLang = new Dictionary<string, string>();
                foreach( string code in codes) {
                    XmlAttribute a = n.Attributes[code.Trim()];
                    if( a != null && a.Value != "") {
                        byLang[code.Trim()] = a.Value.Replace("|", Environment.NewLine);
                    }
                }
                texts[n.Attributes["ident"].Value] = byLang;
            }
        }

        /// <summary>
        /// An unknown code keeps the current language.
        /// </summary>
        public void SetCurrentLanguage( string code) {
            foreach( Language l in languages) {
                if( String.Equals(l.langXmlCode, code, StringComparison.OrdinalIgnoreCase)) {
                    currentLanguage = l;
                    return;
                }
            }
        }

        public string GetTranslation( string tildeKey) {
            Dictionary<string, string> byLang;
            string text;
            if( tildeKey == null || !texts.TryGetValue(tildeKey, out byLang)) {
                return tildeKey;
            }
            if( currentLanguage != null && byLang.TryGetValue(currentLanguage.langXmlCode, out text)) {
                return text;
            }
            if( byLang.TryGetValue(languages[indexOfEnglish].langXmlCode, out text)) {
                return text;
            }
            return tildeKey;
        }
    }

    public static class Tools {
        /// <summary>
        /// Opens the file embedded as resource "ns.fileName" in this assembly; null if missing.
        /// </summary>
        public static Stream GetEmbeddedFileStream( string fileName, string ns) {
            return typeof(Tools).Assembly.GetManifestResourceStream(ns + "." + fileName);
        }
    }
}
