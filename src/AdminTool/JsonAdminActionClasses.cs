using System;
using System.Collections.Generic;
using System.Reflection;
using RLACommon;

namespace AdminTool
{
    /// <summary>
    /// represents an admin qury.
    /// Derive from this class to create other query classes
    /// and use an instance of the derived class in RLAWebClient.QueryServer.
    /// This base class provides some common properties such as Version and Action needed anywhere.
    /// </summary>
    public class JsonAdminActionQuery
    {
        /// <summary>
        /// Shared by all query instances once read. A null or empty value makes the next access
        /// read it again.
        /// </summary>
        private static string _appVersion;

        #region public properties

        /// <summary>
        /// the version of current software (= Application Version).
        /// Can be null if something went wrong.
        /// </summary>
        public string AppVersion
        {
            get
            {
                try
                {
                    if (!string.IsNullOrEmpty(_appVersion))
                        return _appVersion;
                    // This is the version of the assembly containing this class.
                    System.Version appVersion = Assembly.GetExecutingAssembly().GetName().Version;
                    return _appVersion = appVersion.ToString();
                }
                catch (Exception)
                {
                    // ignored
                }
                // Returns null on any failure. Nothing is cached, so the next access retries.
                return null;
            }
        }

        /// <summary>
        /// The action to perform
        /// </summary>
        public string Action { get; private set; }

        /// <summary>
        /// the current target language of the application
        /// </summary>
        public string Locale { get { return ASLang.TargetLanguage; } }
        #endregion

        #region constructors

        /// <summary>
        /// Protected, so only derived queries can be created. Each passes its own fixed action
        /// name, which cannot change afterwards. Locale, by contrast, is read from ASLang on every
        /// access and reflects the language at that moment.
        /// </summary>
        protected JsonAdminActionQuery(string action)
        {
            Action = action;
        }

        #endregion
    }

    /// <summary>
    /// represents a query to start a new user session (Login).
    /// </summary>
    public class JsonAdminInitQuery : JsonAdminActionQuery
    {
        public JsonAdminInitQuery() : base("Init")
        {
        }
    }

    /// <summary>
    /// represents a query to register an Admin Token, to gain access to the MTM server.
    /// </summary>
    public class JsonAdminRegisterTokenQuery : JsonAdminActionQuery
    {
        #region public properties

        /// <summary>
        /// The CM-Token ID to register
        /// </summary>
        public string ID { get; private set; }

        /// <summary>
        /// the associated password
        /// </summary>
        public string Password { get; private set; }

        /// <summary>
        /// A hash calculated over all tokens assigned with this admin license
        /// </summary>
        public string Hash { get; private set; }
        #endregion

        #region constructors

        /// <summary>
        /// create an instance and set its corresponding properties.
        /// </summary>
        public JsonAdminRegisterTokenQuery(string id, string idPassword, string hash) : base("RegisterToken")
        {
            this.ID = id;
            Password = idPassword;
            Hash = hash;
        }

        #endregion
    }

    /// <summary>
    /// represents a query to upload a profile.
    /// </summary>
    public class JsonAdminUploadProfileQuery : JsonAdminActionQuery
    {
        #region public properties

        /// <summary>
        /// The title (description) of the profile
        /// </summary>
        public string ProfileTitle { get; set; }

        /// <summary>
        /// The filename (lastpart only, no path) of the profile
        /// </summary>
        public string ProfileFileName { get; set; }

        /// <summary>
        /// The hash over the profile file
        /// </summary>
        public string ProfileFileHash { get; set; }

        /// <summary>
        /// The length of the profile file in bytes
        /// </summary>
        public long ProfileFileSize { get; set; }

        /// <summary>
        /// The Id of the profile in case this uploaded profile should
        /// replace an existing profile with the same ID for the same tokeninfo id
        /// </summary>
        public string ProfileId { get; set; }

        #endregion

        #region constructors

        /// <summary>
        /// create an instance and set its corresponding properties.
        /// </summary>
        public JsonAdminUploadProfileQuery(string profileTitle, string fileName, string fileHash, long fileSize, string profileToReplace)
            : base("UploadProfile")
        {
            // Unlike the other queries, these setters are public, so the values can still change
            // after construction.
            ProfileTitle = profileTitle;
            ProfileFileName = fileName;
            ProfileFileHash = fileHash;
            ProfileFileSize = fileSize;
            ProfileId = profileToReplace;
        }

        #endregion
    }

    /// <summary>
    /// represents a query to delete a profile.
    /// </summary>
    public class JsonAdminDeleteProfileQuery : JsonAdminActionQuery
    {
        #region public properties

        /// <summary>
        /// The Id of the profile
        /// </summary>
        public string ProfileId { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// create an instance and set its corresponding properties.
        /// </summary>
        public JsonAdminDeleteProfileQuery(string profileId)
            : base("DeleteProfile")
        {
            ProfileId = profileId;
        }

        #endregion
    }

    /// <summary>
    /// represents a query to download a profile.
    /// </summary>
    public class JsonAdminDownloadProfileQuery : JsonAdminActionQuery
    {
        #region public properties

        /// <summary>
        /// The Id of the profile
        /// </summary>
        public string ProfileId { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// create an instance and set its corresponding properties.
        /// </summary>
        public JsonAdminDownloadProfileQuery(string profileId)
            : base("DownloadProfile")
        {
            ProfileId = profileId;
        }

        #endregion
    }

    /// <summary>
    /// represents a query to get all profiles for all users for this admin license
    /// </summary>
    public class JsonAdminGetAllProfilesQuery : JsonAdminActionQuery
    {
        public JsonAdminGetAllProfilesQuery()
            : base("GetAllProfiles")
        {
        }
    }

    /// <summary>
    /// represents a query to delete the complete admin account
    /// </summary>
    public class JsonDeleteAdminAccountQuery : JsonAdminActionQuery
    {
        public JsonDeleteAdminAccountQuery() : base("DeleteAccount")
        {
        }
    }

    /// <summary>
    /// represents a query that carries a list of users for the given action.
    /// </summary>
    public class JsonUserListQuery : JsonAdminActionQuery
    {
        #region public properties

        /// <summary>
        /// A list containing the user ids needed to perform an operation with the server.
        /// </summary>
        public List<string> Users { get; private set; }
        #endregion

        #region constructors

        /// <summary>
        /// create an instance and set its corresponding properties.
        /// </summary>
        protected JsonUserListQuery(string action, List<string> users) : base(action)
        {
            // The caller's list is kept by reference, not copied. Later changes to it, or a null,
            // show up in the query as they are.
            Users = users;
        }

        #endregion
    }
}
