// Stand-in for Steamworks.NET's SteamManager and SteamFriends (Steam client API, not available here): Steam is never initialized.
using System;

public static class SteamManager
{
    public static bool Initialized => false;
}

namespace Steamworks
{
    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            throw new InvalidOperationException("Steamworks is not initialized: there is no Steam client here.");
        }
    }
}
