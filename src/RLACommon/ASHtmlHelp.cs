/*
 * Opens a compiled HTML help file in the current help language. A string key is mapped to a
 * numeric topic id through a per-language table, and the id then selects a topic, the index, the
 * search page or the start page. The public OpenHelp resolves the id and supplies a default
 * language. The private overload finds the help file beside the executable, or extracts the
 * embedded copy to the temp folder, before calling Help.ShowHelp. Failures are swallowed, so a
 * missing file or mapping just shows nothing.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace RLACommon
{
	public class ASHtmlHelp
	{
		public static string HelpLanguage { get; set; }

		/// <summary>
		/// id picks the view: 0 is the start page, -1 the index, -2 the search tab, and any other
		/// value the page "fs_&lt;id&gt;.htm". A non-empty anchor is appended after '#', so id 42
		/// with anchor "x" opens "fs_42.htm#x".
		/// </summary>
		static void OpenHelp(Control wnd, int id, string anchor)
		{
			try
			{
				string helpFileName = "LicenseManager" + HelpLanguage + ".chm";

				string helpFilePath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), helpFileName);
				if (!File.Exists(helpFilePath))
				{
					helpFilePath = ExtractEmbeddedHelpFileToTempFolder(helpFileName);
					if (helpFilePath == null || !File.Exists(helpFilePath))
						return;
				}

				if (id == 0)
					Help.ShowHelp(wnd, helpFilePath);
				else if (id == -1)
					Help.ShowHelp(wnd, helpFilePath, HelpNavigator.Index);
				else if (id == -2)
					Help.ShowHelp(wnd, helpFilePath, HelpNavigator.Find, string.Empty);
				else
				{
					string topic = "fs_" + id.ToString() + ".htm";
					if (!string.IsNullOrEmpty(anchor))
						topic += "#" + anchor;
					Help.ShowHelp(wnd, helpFilePath, topic);
				}
			}
			catch { }
		}

		public static bool OpenHelp(Control wnd, string id_str, bool open_default)
		{
			int id = 0;
			try
			{
				// A null language is stored back as ENUS, so the help file name built later in the
				// private overload uses it too.
				if (HelpLanguage == null)
					HelpLanguage = "ENUS";

				switch (HelpLanguage)
				{
					case "DE":
						var helpDEDict = EvviVan.HelpMappingDE.Init();
						if (helpDEDict != null && helpDEDict.ContainsKey(id_str))
							id = helpDEDict[id_str];
						break;
					case "ES":
						var helpESDict = EvviVan.HelpMappingES.Init();
						if (helpESDict != null && helpESDict.ContainsKey(id_str))
							id = helpESDict[id_str];
						break;
					case "FR":
						var helpFRDict = EvviVan.HelpMappingFR.Init();
						if (helpFRDict != null && helpFRDict.ContainsKey(id_str))
							id = helpFRDict[id_str];
						break;
					// Any language other than DE, ES and FR, which are matched case-sensitively,
					// uses the ENUS table.
					default:
						var helpENUSDict = EvviVan.HelpMappingENUS.Init();
						if (helpENUSDict != null && helpENUSDict.ContainsKey(id_str))
							id = helpENUSDict[id_str];
						break;
				}

				// An unmapped key leaves id at 0, so open_default shows the start page while the
				// method still returns false. The key is used as the anchor only when open_default
				// is false.
				if ((id > 0) || open_default)
					OpenHelp(wnd, id, (open_default ? null : id_str));
			}
			catch { }

			return (id > 0);
		}

		private static string ExtractEmbeddedHelpFileToTempFolder(string helpFileName)
		{
			// The temp copy is recreated on every call. If the file is locked, for example by an
			// open help viewer, the IOException branch below reuses the existing file.
			var tmpFilePath = Path.Combine(Path.GetTempPath(), helpFileName);
			try
			{
				Assembly a = Assembly.GetExecutingAssembly();
				using (var fs = File.Create(tmpFilePath))
				{
					using (Stream resource = a.GetManifestResourceStream("RLACommon.Resources." + helpFileName))
					{
						if (resource != null)
							resource.CopyTo(fs);
					}
				}
				return tmpFilePath;
			}
			catch (Exception ex)
			{
				// Ignore resource locking errors if the file already exists
				if (ex is IOException && File.Exists(tmpFilePath))
					return tmpFilePath;
			}
			return null;
		}
	}
}
