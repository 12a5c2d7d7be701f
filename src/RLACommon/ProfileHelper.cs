/*
 * Static helpers for profile XML files, which may be stored plain or gzip-compressed.
 * IsGZipCompressed checks the first two bytes of a seekable stream, and each reader uses it to
 * choose between reading the file directly or through a GZipStream. The helpers read a profile's
 * title and validity, point ProfileSettings.xml in the application-data folder at a chosen profile
 * (creating the file, or rewriting it with its existing compression), make a gzip copy of a
 * profile in the temp folder, and list *.fscpf profiles. Those profiles come from an install
 * folder read from the registry or from a user folder named in TemplateSettings.xml. Errors are
 * written to the trace and turned into null, no change, or the unchanged input path instead of
 * being thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;

namespace RLACommon
{
    public class ProfileHelper
    {
        /// <summary>
        /// Returns the SHA-1 of the file's bytes as 40 lowercase hex characters, two per byte from
        /// the x2 format. Returns null when the file does not exist or reading fails.
        /// </summary>
        static public string CalculateSHA1FileHash(string fileName)
        {
            try
            {
                if (!File.Exists(fileName))
                    return null;

                using (var sha1 = System.Security.Cryptography.SHA1.Create())
                {
                    using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        stream.Position = 0L;
                        byte[] hash = sha1.ComputeHash(stream);

                        var sb = new StringBuilder(2 * hash.Length);
                        foreach (byte b in hash)
                        {
                            sb.AppendFormat("{0:x2}", b);
                        }

                        return sb.ToString();
                    }
                }

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in ProfileHelper.CalculateSHA1FileHash: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Reads plain or gzip XML and returns the title of the first properties section.
        /// isValidProfile becomes true only if a evvivan-profile element comes before that
        /// section, since reading stops at it.
        /// </summary>
        static public string VerifyValidityAndReadProfileTitle(string fileName, out bool isValidProfile, out bool isCompressed)
        {
            // Both outputs are set before the try block, so they are defined on every return path,
            // including after an exception.
            isValidProfile = false;
            isCompressed = false;
            try
            {

                if (!File.Exists(fileName))
                    return null;

                using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    var readStream = (Stream)fileStream;
                    if (readStream.CanSeek && readStream.Position != 0L)
                        readStream.Seek(0, SeekOrigin.Begin);
                    if (IsGZipCompressed(fileStream))
                    {
                        isCompressed = true;
                        // Once gzip is detected, the XmlReader reads through a decompressing
                        // stream over the same file stream.
                        readStream = new GZipStream(fileStream, CompressionMode.Decompress, false);
                    }

                    var xmlReader = XmlReader.Create(readStream);

                    string title = null;
                    while (xmlReader.Read())
                    {
                        if (xmlReader.IsStartElement() && xmlReader.Name == "evvivan-profile")
                            isValidProfile = true;

                        if (xmlReader.IsStartElement() && xmlReader.Name == "section"
                            && xmlReader.GetAttribute("type") == "properties")
                        {
                            title = xmlReader.GetAttribute("title");
                            break;
                        }
                    }

                    // A missing section or an empty or whitespace title gives null, even when
                    // isValidProfile has already been set to true.
                    if (!string.IsNullOrWhiteSpace(title))
                        return title;

                }

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in ProfileHelper.ReadProfileName: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Stores filePath in the file attribute of the properties section in ProfileSettings.xml.
        /// A null or whitespace path changes nothing.
        /// </summary>
        static public void SetProfileForFluidSIM(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                return;

            try
            {
                string profileSettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "FluidSIM", "ProfileSettings.xml");

                if (!File.Exists(profileSettingsPath))
                {
                    // A new settings file gets an XML declaration, a root element with creator and
                    // version attributes, and one properties section pointing at filePath.
                    XmlDocument xdoc = new XmlDocument();
                    XmlDeclaration xmlDeclaration = xdoc.CreateXmlDeclaration("1.0", "utf-8", null);
                    xdoc.AppendChild(xmlDeclaration);

                    XmlElement profile = xdoc.CreateElement("evvivan-profile");
                    profile.SetAttribute("creator", "FluidSIM");
                    profile.SetAttribute("version", "6.0.0.2");
                    xdoc.AppendChild(profile);

                    XmlElement newSection = xdoc.CreateElement("section");
                    newSection.SetAttribute("type", "properties");
                    newSection.SetAttribute("file", filePath);
                    profile.AppendChild(newSection);

                    // CreateDirectory creates any missing folders and does nothing when they
                    // already exist, so Save has a folder to write into.
                    Directory.CreateDirectory(Path.GetDirectoryName(profileSettingsPath));
                    xdoc.Save(profileSettingsPath);
                }
                else
                {
                    // Check whether compression is required or not.
                    bool isCompressed = false;
                    // An existing file is loaded, through gzip when needed, and isCompressed
                    // records which format to write back, so the file keeps its format.
                    XmlDocument xdoc = new XmlDocument();
                    using (var fileStream = new FileStream(profileSettingsPath, FileMode.Open, FileAccess.Read))
                    {
                        var readStream = (Stream)fileStream;
                        if (readStream.CanSeek && readStream.Position != 0L)
                            readStream.Seek(0, SeekOrigin.Begin);
                        if (IsGZipCompressed(fileStream))
                        {
                            isCompressed = true;
                            // leaveOpen is true, so disposing the gzip wrapper leaves the file
                            // stream to the outer using.
                            using (var gzipStream = new GZipStream(fileStream, CompressionMode.Decompress, true))
                            {
                                xdoc.Load(gzipStream);
                            }
                        }
                        else
                        {
                            xdoc.Load(fileStream);
                        }
                    }

                    // Check previous profile settings.
                    string xpath = "//evvivan-profile/section[@type='properties']";
                    // Only the first matching section is updated. When none exists, the document
                    // is saved back unchanged and no section is added.
                    XmlNode existingSection = xdoc.SelectSingleNode(xpath);
                    if (existingSection != null)
                    {
                        if (existingSection is XmlElement sectionElem)
                            sectionElem.SetAttribute("file", filePath);
                    }
                    // The read stream is already closed here, so the file can be reopened.
                    // FileMode.Create truncates it before the document is written.
                    using (var fileStream = new FileStream(profileSettingsPath, FileMode.Create, FileAccess.Write))
                    {
                        if (isCompressed)
                        {
                            // Disposing the gzip stream writes the rest of the compressed data
                            // before the file stream closes.
                            using (var gzipStream = new GZipStream(fileStream, CompressionMode.Compress))
                            {
                                xdoc.Save(gzipStream);
                            }
                        }
                        else
                        {
                            xdoc.Save(fileStream);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in ProfileHelper.SetProfileForFluidSIM: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the input path unchanged when the file does not exist, is already gzip, or an
        /// error occurs. Otherwise it writes a gzip copy with the same file name into the temp
        /// folder, overwriting any file there, and returns that path; for a path ending in a.fscpf
        /// the result is the temp folder joined with a.fscpf.
        /// </summary>
        static public string CompressProfile(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                    return filePath;
                using (var inFileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    if (IsGZipCompressed(inFileStream))
                        return filePath;

                    // IsGZipCompressed restores the position, and this rewind makes sure the copy
                    // starts at the first byte.
                    var readStream = (Stream)inFileStream;
                    if (readStream.CanSeek && readStream.Position != 0L)
                        readStream.Seek(0, SeekOrigin.Begin);

                    string outFilePath = Path.Combine(Path.GetTempPath(), Path.GetFileName(filePath));
                    using (var outFileStream = new FileStream(outFilePath, FileMode.Create, FileAccess.Write))
                    {
                        using (var gzipStream = new GZipStream(outFileStream, CompressionMode.Compress))
                        {
                            inFileStream.CopyTo(gzipStream);
                        }
                    }

                    return outFilePath;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in ProfileHelper.CompressProfile: " + ex.Message);
            }

            return filePath;
        }

        /// <summary>
        /// Pairs the title attribute of a profile's properties section with the profile's full file
        /// path.
        /// </summary>
        public class ProfileDetails
        {
            public string Title { get; set; }

            public string FileName { get; set; }
        }
        /// <summary>
        /// Returns null when the install path is not found, has no cpf subfolder, or an error
        /// occurs. Otherwise returns a list, possibly empty, of every valid profile that has a
        /// title.
        /// </summary>
        static public List<ProfileDetails> FindFluidSIMStandardProfiles()
        {
            try
            {
                string installPath = DetermineInstallPathFromRegistry();
                if (string.IsNullOrWhiteSpace(installPath))
                    return null;

                string profilesPath = Path.Combine(installPath, "cpf");
                if (!Directory.Exists(profilesPath))
                    return null;

                List<ProfileDetails> profileDetails = new List<ProfileDetails>();
                // AllDirectories also searches subfolders. Files that fail validation or have no
                // title are skipped without any message.
                string[] filePaths = Directory.GetFiles(profilesPath, "*.fscpf", SearchOption.AllDirectories);
                foreach (string filePath in filePaths)
                {
                    bool isvalidProfile, isCompressed;
                    string title = ProfileHelper.VerifyValidityAndReadProfileTitle(filePath,
                        out isvalidProfile, out isCompressed);
                    if (isvalidProfile && !string.IsNullOrWhiteSpace(title))
                    {
                        profileDetails.Add(new ProfileDetails() { Title = title,  FileName = filePath });
                    }
                }

                return profileDetails;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in ProfileHelper.FindFluidSIMStandardProfiles: " + ex.Message);
            }
            return null;
        }
        /// <summary>
        /// Works like FindFluidSIMStandardProfiles but searches the folder from
        /// DetermineUserProfilesPath. An empty path attribute gives null through the whitespace
        /// check.
        /// </summary>
        static public List<ProfileDetails> FindFluidSIMUserProfiles()
        {
            try
            {
                string usersProfilesPath = DetermineUserProfilesPath();
                if (string.IsNullOrWhiteSpace(usersProfilesPath))
                    return null;

                if (!Directory.Exists(usersProfilesPath))
                    return null;

                List<ProfileDetails> profileDetails = new List<ProfileDetails>();
                string[] filePaths = Directory.GetFiles(usersProfilesPath, "*.fscpf", SearchOption.AllDirectories);
                foreach (string filePath in filePaths)
                {
                    bool isvalidProfile, isCompressed;
                    string title = ProfileHelper.VerifyValidityAndReadProfileTitle(filePath,
                        out isvalidProfile, out isCompressed);
                    if (isvalidProfile && !string.IsNullOrWhiteSpace(title))
                    {
                        profileDetails.Add(new ProfileDetails() { Title = title,  FileName = filePath });
                    }
                }

                return profileDetails;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in ProfileHelper.FindFluidSIMUserProfiles: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Has three outcomes. With no settings file, it returns the Documents folder. With a
        /// user-directory node that has a path attribute, it returns that value with %MyDocuments%
        /// expanded. With no such node or attribute, or on an error, it returns null.
        /// </summary>
        static private string DetermineUserProfilesPath()
        {
            // Path settings from TemplateSettings.xml            
            try
            {
                string settingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "FluidSIM", "TemplateSettings.xml");

                if (File.Exists(settingsPath))
                {
                    // DataPath may be defined as %MyDocuments%\FluidSIM....
                    XmlDocument xdoc = new XmlDocument();
                    using (var fileStream = new FileStream(settingsPath, FileMode.Open, FileAccess.Read))
                    {
                        var readStream = (Stream)fileStream;
                        if (readStream.CanSeek && readStream.Position != 0L)
                            readStream.Seek(0, SeekOrigin.Begin);
                        if (IsGZipCompressed(fileStream))
                        {
                            using (var gzipStream = new GZipStream(fileStream, CompressionMode.Decompress, true))
                            {
                                xdoc.Load(gzipStream);
                            }
                        }
                        else
                        {
                            xdoc.Load(fileStream);
                        }
                    }
                    // Targets the path attribute of the user-directory element under the Profiles
                    // option in the option-values section.
                    string xpath = "//evvivan-options/section[@type='option-values']/option[@ident='Profiles']/root/user-directory";
                    var node = xdoc.SelectSingleNode(xpath);
                    if (node != null && node.Attributes != null)
                    {
                        var pathAttrib = node.Attributes["path"];
                        if (pathAttrib != null)
                        {
                            string value = pathAttrib.Value;
                            // Replace substitutes every occurrence of the token. Example:
                            // "%MyDocuments%\Sub" becomes the Documents path followed by "\Sub".
                            if (!string.IsNullOrEmpty(value) && value.Contains("%MyDocuments%"))
                            {
                                var myDocsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                                value = value.Replace("%MyDocuments%", myDocsPath);
                            }

                            return value;
                        }
                    }
                }
                else
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in ProfileHelper.DetermineUserProfilesPath: " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Tries the current-user hive before the local-machine hive, and the 32-bit view before
        /// the 64-bit view. Returns the first InstallDir value found, as a string, or null when
        /// none is found.
        /// </summary>
        static private string DetermineInstallPathFromRegistry()
        {
            try
            {
                string subKeyString = @"SOFTWARE\Zallevia Didactic\FLUIDSIM6_P";

                Microsoft.Win32.RegistryHive[] hives = new Microsoft.Win32.RegistryHive[]
                {
                        Microsoft.Win32.RegistryHive.CurrentUser,
                        Microsoft.Win32.RegistryHive.LocalMachine,
                };

                Microsoft.Win32.RegistryView[] views = new Microsoft.Win32.RegistryView[]
                {
                        Microsoft.Win32.RegistryView.Registry32,
                        Microsoft.Win32.RegistryView.Registry64
                };

                foreach (var hive in hives)
                {
                    foreach (var view in views)
                    {
                        Microsoft.Win32.RegistryKey subKey = null, keyBase = null;
                        // A failure to open one hive and view combination skips only that
                        // combination.
                        try
                        {
                            keyBase = Microsoft.Win32.RegistryKey.OpenBaseKey(hive, view);
                            subKey = keyBase.OpenSubKey(subKeyString);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        // A using statement accepts null, so a key that did not open needs no
                        // separate check before disposal.
                        using (keyBase)
                        using (subKey)
                        {
                            if (keyBase != null && subKey != null)
                            {
                                var value = subKey.GetValue("InstallDir");
                                if (value != null)
                                {
                                    return value.ToString();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in ProfileHelper.GetInstallPathFromRegistry: " + ex.Message);
            }

            return null;

        }

        /// <summary>
        /// Returns false for a null, unreadable or unseekable stream. Otherwise it compares the
        /// first two bytes, read as a UInt16, with the gzip signature bytes 1F 8B, which a
        /// little-endian machine reads as 0x8B1F.
        /// </summary>
        static private bool IsGZipCompressed(Stream stream)
        {
            try
            {
                if (stream == null)
                    return false;

                if (!stream.CanRead)
                    return false;

                if (!stream.CanSeek)
                    return false;

                UInt16 GZIP_MAGIC = 0x8B1F;

                byte[] firstBytes = new byte[2];
                var prevPosition = stream.Position;
                stream.Seek(0, SeekOrigin.Begin);
                // A stream shorter than two bytes leaves zeros in the unread slots, which never
                // match, so it counts as not compressed.
                stream.Read(firstBytes, 0, 2);
                stream.Seek(0, SeekOrigin.Begin);
                // The earlier position is restored, so the caller can keep reading from where it
                // was before the check.
                stream.Position = prevPosition;

                if (BitConverter.ToUInt16(firstBytes, 0) == GZIP_MAGIC)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in ProfileHelper.IsGZipCompressedStream: " + ex.Message);
            }
            return false;
        }
    }
}
