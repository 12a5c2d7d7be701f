/*
 * Builds a new map from German help topic keys to integer numbers on each call, so callers can
 * change the result without affecting later calls. Keys are case-sensitive under the default
 * comparer, so "Chat" does not find "chat". A key that is not listed makes the indexer throw
 * KeyNotFoundException, while TryGetValue returns false instead.
 */
using System.Collections.Generic;
namespace EvviVan
{
    public static class HelpMappingDE
    {
        /// <summary>
        /// Each value here is distinct. The collection initializer calls Add for every pair, so a
        /// repeated key would throw ArgumentException when Init runs.
        /// </summary>
        public static Dictionary<string,int> Init()
        {
            return new Dictionary<string,int>()
            {
                { "change-group-password", 13 },
                { "group-profile", 21 },
                { "create-schedule", 12 },
                { "delete-group", 14 },
                { "change-admin-name", 31 },
                { "user-profiles", 19 },
                { "user-groups", 8 },
                { "change-admin-password", 30 },
                { "lock-user", 17 },
                { "unlock-user", 18 },
                { "manage-tickets", 33 },
                { "group-management", 9 },
                { "send-file", 26 },
                { "manage-tickets-detail", 7 },
                { "delete-admin-account", 32 },
                { "manage-user-profiles", 20 },
                { "chat", 24 },
                { "add-group", 10 },
                { "message", 23 },
                { "change-expire-date", 11 },
                { "concepts", 6 },
                { "user-management", 15 },
                { "setup", 1 },
                { "communication-with-users", 22 },
                { "preferences", 28 },
                { "create-account", 3 },
                { "chapter-preferences", 27 },
                { "menu", 34 },
                { "first-login", 4 },
                { "create-first-group", 5 },
                { "start-user-chat", 25 },
                { "first-steps", 2 },
                { "create-user", 16 }
            };
        }
    }
}
