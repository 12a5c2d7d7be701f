/*
 * Builds a new map from US English help topic keys to integer numbers on each call, so callers can
 * change the result without affecting later calls. It has 34 entries, and the numbers 1 through 34
 * each appear once. Keys are case-sensitive under the default comparer, so "Menu" does not find
 * "menu".
 */
using System.Collections.Generic;
namespace EvviVan
{
    public static class HelpMappingENUS
    {
        /// <summary>
        /// The initializer calls Add for every pair, so a duplicated key would throw
        /// ArgumentException here. A lookup of an unlisted key with the indexer throws
        /// KeyNotFoundException, while TryGetValue returns false instead.
        /// </summary>
        public static Dictionary<string,int> Init()
        {
            return new Dictionary<string,int>()
            {
                { "change-expire-date", 11 },
                { "send-file", 26 },
                { "first-steps", 2 },
                { "delete-admin-account", 32 },
                { "group-management", 9 },
                { "create-schedule", 12 },
                { "manage-admin-account", 29 },
                { "delete-group", 14 },
                { "message", 23 },
                { "communication-with-users", 22 },
                { "lock-user", 17 },
                { "change-admin-name", 31 },
                { "change-group-password", 13 },
                { "add-group", 10 },
                { "chapter-preferences", 27 },
                { "manage-user-profiles", 20 },
                { "create-account", 3 },
                { "create-first-group", 5 },
                { "setup", 1 },
                { "user-groups", 8 },
                { "group-profile", 21 },
                { "unlock-user", 18 },
                { "create-user", 16 },
                { "start-user-chat", 25 },
                { "user-profiles", 19 },
                { "manage-tickets", 33 },
                { "change-admin-password", 30 },
                { "first-login", 4 },
                { "user-management", 15 },
                { "chat", 24 },
                { "preferences", 28 },
                { "manage-tickets-detail", 7 },
                { "menu", 34 },
                { "concepts", 6 }
            };
        }
    }
}
