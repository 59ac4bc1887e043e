/*
 * Stand-in for the Windows shell's shell32.dll: only SHChangeNotify, which
 * Functions.InstallFile calls after it writes file associations. There is no
 * shell here to refresh, so it names the event and flags on stderr and returns.
 * Built by src/QuaroNex.csproj as libshell32.so beside QuaroNex.exe.
 */
#include <stdio.h>

void SHChangeNotify(unsigned int wEventId, unsigned int uFlags, void *dwItem1, void *dwItem2)
{
    fprintf(stderr, "shell32 stand-in: SHChangeNotify event 0x%08x flags 0x%x\n", wEventId, uFlags);
}
