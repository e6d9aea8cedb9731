using System;
using System.IO;

namespace Meltazo
{
    /// <summary>
    /// The user's avatar folder, where a profile's avatar picture is kept
    /// </summary>
    public static class AvatarDialog
    {
        /// <summary>
        /// Ends with a separator, so a file name can be appended directly.
        /// </summary>
        public static string UserAvatarFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    @"Creative\" + App.AppID, @"avatar\");
            }
        }

        public static void CheckAndCreateAvatarFolder()
        {
            // CreateDirectory also makes any missing parent folders.
            if (!Directory.Exists(UserAvatarFolder))
                Directory.CreateDirectory(UserAvatarFolder);
        }
    }
}
