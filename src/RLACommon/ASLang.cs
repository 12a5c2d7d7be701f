/*
 * Translates UI texts keyed by tilde-prefixed identifiers such as "~Downloading_file_0_0_". The
 * first Translate call loads a static table from lang.xml in the working directory or, failing
 * that, from an embedded gzip resource. Each entry holds one string per language, in the order of
 * the comma-separated list stored under the lang-ids-fs key. Language indexes are resolved after
 * loading and again when TargetLanguage changes. Each lookup falls back from the target language
 * to ENUS and then to the key itself. The Control, ToolStripItem and ColumnHeader overloads walk a
 * form, keep each key in Tag and write its translation into Text, so the form can be translated
 * again later.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

namespace RLACommon
{
	public static class ASLang
	{
		#region Public things
		
		/// <summary>
		/// Wraps an ISO language code so that wherever the item is displayed through ToString it
		/// shows the translation of that code, which is used as the key.
		/// </summary>
		public class LanguageItem
		{
			public string ISO_lang;

			public LanguageItem(string lang)
			{
				ISO_lang = lang;
			}

			public override string ToString()
			{
				return ASLang.Translate(ISO_lang);
			}
		}

		public static string TargetLanguage
		{
			set
			{
				// Resetting the index makes the next Translate look up the new language. An
				// unknown name falls back to the default language's column.
				m_TargetLanguageIndex = -1;
				m_TargetLanguage = value;
			}
			get
			{
				return m_TargetLanguage;
			}
		}

		/// <summary>
		/// With translateSubStrings, each "~word" token inside a longer text is translated on its
		/// own. Otherwise the whole text is treated as one key.
		/// </summary>
		public static string Translate(string text, bool translateSubStrings)
		{
			if (translateSubStrings && !string.IsNullOrEmpty(text))
				return ReplacePartText(text);
			return Translate(text);
		}

		public static string Translate(string tildeText)
		{
			// Once loading has failed, this flag stays set, and every call returns its input
			// unchanged without retrying the load.
			if (m_InternalError)
				return tildeText;
			if (m_TildeTextsLoaded == false)
				ReadLanguageXML();
			DetermineLanguageIndexes();

			try
			{
				if (m_TildeTextDictionary.ContainsKey(tildeText))
				{
					string textTrans = m_TildeTextDictionary[tildeText][m_TargetLanguageIndex];
					if (!string.IsNullOrEmpty(textTrans))
						return textTrans;
					// In this case no translation of required Lang_ID exists for this string
					// -> maybe using default language lang "english" would help
					textTrans = m_TildeTextDictionary[tildeText][m_DefaultLanguageIndex];
					if (!string.IsNullOrEmpty(textTrans))
						return textTrans;
					// We end here if there is a complete lack of translation for this string.
					Trace.WriteLine("Completely missing translation for '" + tildeText + "'");
				}
				else Trace.WriteLine("TildeText '" + tildeText + "' not found!");

			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Translate(string) for '" + tildeText + "' : " + ex.Message);
			}
			// In this case there was NO translation at all but help using which we can recognize missing ones.
			return tildeText;
		}

		public static void Translate(Control control)
		{
			try
			{
				// Set the text if the control has tilde-text
				string tt = null;
				if (control.Tag != null && (control.Tag is string))
				{
					string tag = control.Tag as string;
					if (tag.StartsWith("~"))
						tt = tag;
				}
				if (string.IsNullOrEmpty(tt))
				{
					if (!string.IsNullOrEmpty(control.Text) && control.Text.StartsWith("~"))
						tt = control.Text;
				}
				if (!string.IsNullOrEmpty(tt))
				{
					control.Tag = tt;
					control.Text = Translate(tt);
				}

				// Set tt of context menu strip
				if (control.ContextMenuStrip != null)
					Translate(control.ContextMenuStrip);

				// Strips have their items translated instead of child controls, and list views
				// have their column headers translated. Every other control recurses into its
				// Controls.
				if (control is ToolStrip)
				{
					ToolStrip ts = (ToolStrip)control;
					foreach (ToolStripItem o in ts.Items)
						Translate(o);
				}
				else if (control is MenuStrip)
				{
					MenuStrip ms = (MenuStrip)control;
					foreach (ToolStripMenuItem o in ms.Items)
						Translate(o);
				}
				else if (control is ContextMenuStrip)
				{
					ContextMenuStrip ms = (ContextMenuStrip)control;
					foreach (ToolStripMenuItem o in ms.Items)
						Translate(o);
				}
				else if (control is ListView)
				{
					ListView lv = (ListView)control;
					foreach (ColumnHeader ch in lv.Columns)
						Translate(ch);
				}
				else
				{
					foreach (Control c in control.Controls)
						Translate(c);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Translate(Control) for '" + control.Name + "' : " + ex.Message);
			}
		}

		public static void Translate(ToolStripItem item)
		{
			try
			{
				// Set the text if the control has tilde-text
				string[] tilde_text = new string[] { "", "" };
				if (item.Tag != null)
				{
					if (item.Tag is string[])
					{
						var tag_arr = item.Tag as string[];
						if (!string.IsNullOrEmpty(tag_arr[0]) && tag_arr[0].StartsWith("~"))
							tilde_text[0] = tag_arr[0];
						if (!string.IsNullOrEmpty(tag_arr[1]) && tag_arr[1].StartsWith("~"))
							tilde_text[1] = tag_arr[1];
					}
					if (item.Tag is string)
					{
						string tag = item.Tag as string;
						if (!string.IsNullOrEmpty(tag) && tag.StartsWith("~"))
							tilde_text[0] = tag;
					}
				}
				if (string.IsNullOrEmpty(tilde_text[0]))
				{
					if (!string.IsNullOrEmpty(item.Text) && item.Text.StartsWith("~"))
						tilde_text[0] = item.Text;
				}
				if (string.IsNullOrEmpty(tilde_text[1]))
				{
					if (!string.IsNullOrEmpty(item.ToolTipText) && item.ToolTipText.StartsWith("~"))
						tilde_text[1] = item.ToolTipText;
				}

				if (!string.IsNullOrEmpty(tilde_text[0]))
					item.Text = Translate(tilde_text[0]);
				if (!string.IsNullOrEmpty(tilde_text[1]))
					item.ToolTipText = Translate(tilde_text[1]);
				if (!string.IsNullOrEmpty(tilde_text[0]) || !string.IsNullOrEmpty(tilde_text[1]))
					item.Tag = tilde_text;

				if (item is ToolStripMenuItem)
				{
					ToolStripMenuItem tmi = (ToolStripMenuItem)item;
					// Only menu items in the drop-down are descended into; other item types are
					// not translated.
					foreach (ToolStripItem o in tmi.DropDownItems)
					{
						if (o is ToolStripMenuItem)
							Translate(o);
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Translate(ToolStripItem) for '" + item.Name + "' : " + ex.Message);
			}
		}

		public static void Translate(ColumnHeader header)
		{
			try
			{
				// Set the text if the control has tilde-text
				string tt = null;
				if (header.Tag != null && (header.Tag is string))
				{
					string tag = header.Tag as string;
					if (tag.StartsWith("~"))
						tt = tag;
				}
				if (string.IsNullOrEmpty(tt))
				{
					if (!string.IsNullOrEmpty(header.Text) && header.Text.StartsWith("~"))
						tt = header.Text;
				}
				if (!string.IsNullOrEmpty(tt))
				{
					header.Tag = tt;
					header.Text = Translate(tt);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Translate(ColumnHeader) for '" + header.Name + "' : " + ex.Message);
			}
		}
		#endregion

		#region Private things

		/// <summary>
		/// This is the length of every value array in m_TildeTextDictionary.
		/// </summary>
		static byte m_NumberOfLanguages;
		/// <summary>
		/// Maps each key to its per-language strings. The extra entry under m_LanguageStringsID
		/// holds the language codes themselves and so gives the column order.
		/// </summary>
		static Dictionary<string, string[]> m_TildeTextDictionary;
		static bool m_TildeTextsLoaded;
		static bool m_InternalError;

		const string m_LanguageStringsID = "lang-ids-fs";
		const string m_DefaultLanguage = "ENUS";

		static ASLang()
		{
			m_TildeTextDictionary = new Dictionary<string, string[]>();
			m_DefaultLanguageIndex = -1;
			m_TargetLanguageIndex = -1;
			m_TargetLanguage = m_DefaultLanguage;
		}

		private static void ReadLanguageXML()
		{
			var xmlFileName = "lang.xml";
			try
			{
				// The lock and the Count check keep two threads from filling the table twice.
				// Translate itself reads the table without locking.
				lock (m_TildeTextDictionary)
				{
					if (m_TildeTextDictionary.Count > 0)
						return;
					var xdoc = new XmlDocument();
					using (var stream = GetEmbeddedFileStream(xmlFileName))
						xdoc.Load(stream);

					var languageIds = GetAttributeValue(xdoc.SelectSingleNode("/evvivan/prog-strings"), m_LanguageStringsID);
					// For example, "ENUS,DE" gives two columns: ENUS at index 0 and DE at index 1.
					var l_supportedLanguages = languageIds.Split(',');
					m_NumberOfLanguages = (byte)l_supportedLanguages.Length;
					m_TildeTextDictionary.Add(m_LanguageStringsID, l_supportedLanguages);

					var texts = xdoc.SelectNodes("/evvivan/dki-lang-strings/*|/evvivan/prog-strings/*");
					foreach (XmlNode n in texts)
					{
						string _ident = GetAttributeValue(n, "ident");
						string[] _vals = new string[m_NumberOfLanguages];
						for (int i = 0; i < l_supportedLanguages.Length; i++)
						{
							// "|" becomes a line break, and #0# to #2# become string.Format
							// placeholders, so a text can take up to three arguments.
							_vals[i] = GetAttributeValue(n, l_supportedLanguages[i])
								.Replace("|", Environment.NewLine)
								.Replace("#0#", "{0}")
								.Replace("#1#", "{1}")
								.Replace("#2#", "{2}");
						}

						// A duplicate ident makes Add throw. The catch then marks an internal
						// error, so every later translation returns its key.
						m_TildeTextDictionary.Add(_ident, _vals);
					}
				}
				m_TildeTextsLoaded = true;
				m_InternalError = false;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("ReadLanguageXML failed with exception " + ex.Message);
				m_TildeTextsLoaded = false;
				m_InternalError = true;
			}
		}

		/// <summary>
		/// A lang.xml in the working directory is read as plain XML. Otherwise the embedded
		/// resource with the same base name and a .db extension is decompressed with GZip. Returns
		/// null when that resource cannot be opened.
		/// </summary>
		private static Stream GetEmbeddedFileStream(string full_path)
		{
			if (File.Exists(full_path))
			{
				return new FileStream(full_path, FileMode.Open, FileAccess.Read);
			}
			try
			{
				var resource_name = Path.GetFileNameWithoutExtension(full_path);
				resource_name += ".db";
				return new GZipStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("RLACommon.Resources." + resource_name), CompressionMode.Decompress);
			}
			catch { }

			return null;
		}

		/// <summary>
		/// The default index is fixed once and falls back to column 0 if ENUS is not listed. The
		/// target index falls back to the default index.
		/// </summary>
		private static void DetermineLanguageIndexes()
		{
			if (m_DefaultLanguageIndex == -1)
			{
				int idx = GetLanguageIndex(m_DefaultLanguage);
				if (idx != -1)
					m_DefaultLanguageIndex = idx;
				else
					m_DefaultLanguageIndex = 0;
			}

			if (m_TargetLanguageIndex == -1)
			{
				int idx = GetLanguageIndex(TargetLanguage);
				if (idx != -1)
					m_TargetLanguageIndex = idx;
				else
					m_TargetLanguageIndex = m_DefaultLanguageIndex;
			}
		}

		/// <summary>
		/// The comparison ignores case, so "de" matches "DE". Returns -1 when the table is empty or
		/// the code is not listed.
		/// </summary>
		private static int GetLanguageIndex(string language)
		{
			try
			{
				if ((m_TildeTextDictionary != null) && (m_TildeTextDictionary.Count > 0))
				{
					//Select from tildeText_Dictionary the correct output_Language
					for (int lv = 0; lv < m_TildeTextDictionary[m_LanguageStringsID].Length; lv++)
					{
						if (string.Equals(language, m_TildeTextDictionary[m_LanguageStringsID][lv], StringComparison.CurrentCultureIgnoreCase))
							return lv;
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in GetLanguageIndex for '" + language + "' : " + ex.Message);
			}

			return -1;
		}

		private static string ReplacePartText(string text)
		{
			try
			{
				// For example, "Size (~Bytes)" matches l="(", m="~Bytes" and r=")", and only
				// "~Bytes" is translated. The one-character l and r groups are optional, so a
				// token matches without delimiters too; any delimiters are copied back unchanged.
				return Regex.Replace(text, @"(?<l>[\t \(']{0,1})(?<m>~\w+)(?<r>[\t \)']{0,1})", m =>
				{
					return m.Groups["l"].Value + Translate(m.Groups["m"].Value) + m.Groups["r"].Value;
				});
			}
			catch
			{ }
			// If the regex throws, the whole text is tried as a single key instead.
			return Translate(text);
		}

		/// <summary>
		/// Returns "" for a null node, a missing attribute list or a missing attribute, so absent
		/// translations become empty entries that Translate skips over.
		/// </summary>
		private static string GetAttributeValue(XmlNode node, string attribute)
		{
			try
			{
				if (node.Attributes != null)
				{
					XmlAttribute att = node.Attributes[attribute];
					if (att != null)
						return att.Value;
				}
			}
			catch
			{ }
			return ("");
		}

		private static string m_TargetLanguage;
		/// <summary>
		/// A value of -1 in either index means it is not resolved yet; DetermineLanguageIndexes
		/// fills it in.
		/// </summary>
		private static int m_DefaultLanguageIndex;	// language index = DEFAULT_LANGUAGE
		private static int m_TargetLanguageIndex;	// language index = USER_LANGUAGE
		#endregion
	}
}
