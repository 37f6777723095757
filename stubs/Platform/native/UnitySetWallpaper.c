/*
 * Stand-in for the native wallpaper plugin UnitySetWallpaper, which 002_part/src/SetWallpapers.cs
 * reaches by [DllImport("UnitySetWallpaper")]. There is no desktop here: SetDesktopWallpaper records
 * the path it was given, and a test reads it back through its own DllImport of
 * GetDesktopWallpaper (returns a pointer to a UTF-8 string owned by this library; declare the
 * return as IntPtr and read it with Marshal.PtrToStringUTF8; NULL before the first call) and
 * GetDesktopWallpaperCount (how many times SetDesktopWallpaper was called).
 */
#include <stdlib.h>
#include <string.h>

static char *s_wallpaper = NULL;
static int s_count = 0;

/* The DllImport's default charset (Ansi) passes the string as UTF-8 on Linux. */
void SetDesktopWallpaper(const char *path)
{
	size_t length = path ? strlen(path) : 0;
	char *copy = malloc(length + 1);

	if (copy == NULL)
		return;
	memcpy(copy, path ? path : "", length + 1);
	free(s_wallpaper);
	s_wallpaper = copy;
	++s_count;
}

const char *GetDesktopWallpaper(void)
{
	return s_wallpaper;
}

int GetDesktopWallpaperCount(void)
{
	return s_count;
}
