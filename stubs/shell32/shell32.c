/* Stand-in for Windows' shell32.dll on Linux: only SHGetSpecialFolderPath, which the
   UninstallHelper calls for the desktop and start-menu programs folders. Each folder comes
   from this machine's settings: the environment variable named after its CSIDL, else the
   XDG user folder (common folders fall back to the user's own). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

static int from_xdg(char *path, const char *xdgVariable, const char *homeSubFolder)
{
    const char *xdg = getenv(xdgVariable);
    const char *home = getenv("HOME");
    if (xdg != NULL && *xdg != '\0')
        return snprintf(path, 260, "%s%s", xdg, strcmp(xdgVariable, "XDG_DATA_HOME") == 0 ? "/applications" : "");
    if (home == NULL)
        return -1;
    return snprintf(path, 260, "%s/%s", home, homeSubFolder);
}

int SHGetSpecialFolderPath(void *hwndOwner, char *path, int folder, int create)
{
    const char *setting;
    int written;
    (void)hwndOwner;
    switch (folder)
    {
    case 0x10: setting = "CSIDL_DESKTOPDIRECTORY"; break;
    case 0x19: setting = "CSIDL_COMMON_DESKTOPDIRECTORY"; break;
    case 0x02: setting = "CSIDL_PROGRAMS"; break;
    case 0x17: setting = "CSIDL_COMMON_PROGRAMS"; break;
    default: path[0] = '\0'; return 0;
    }
    if (getenv(setting) != NULL)
        written = snprintf(path, 260, "%s", getenv(setting));
    else if (folder == 0x10 || folder == 0x19)
        written = from_xdg(path, "XDG_DESKTOP_DIR", "Desktop");
    else
        written = from_xdg(path, "XDG_DATA_HOME", ".local/share/applications");
    if (written < 0 || written >= 260)
    {
        path[0] = '\0';
        return 0;
    }
    if (create)
        mkdir(path, 0755);
    return 1;
}
