// Stand-in for the host's CALVETIX.Shared.ApplicationSettings: the folders the plug-in asks for.
using System;
using System.IO;

namespace CALVETIX.Shared
{
    public static class ApplicationSettings
    {
        /// <summary>The program's data folder for the given subfolder (under the user's application data).</summary>
        public static string GetApplicationDataDirectory(string subDirectory)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IPEmotion", subDirectory);
        }

        /// <summary>The user's IPEmotion folder for the given subfolder (under the user's documents).</summary>
        public static string GetUserDataDirectory(string subDirectory)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "IPEmotion", subDirectory);
        }
    }
}
