/* Stand-in for WNetGetConnection of Windows' mpr.dll, as src/WebDavMountHelper.cs declares it, built as libmpr.so:
   looks the local name up in $STANDIN_STATE/connections, one a line: <local name> TAB <remote name>. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

int WNetGetConnection(const char *localName, char *remoteName, int *length)
{
    const char *dir = getenv("STANDIN_STATE") ? getenv("STANDIN_STATE") : ".";
    char path[4096], line[4096], *remote;
    FILE *f;
    snprintf(path, sizeof path, "%s/connections", dir);
    if (!(f = fopen(path, "r")))
        return 2250;
    while (fgets(line, sizeof line, f))
    {
        if (!(remote = strchr(line, '\t')))
            continue;
        *remote++ = 0;
        remote[strcspn(remote, "\r\n")] = 0;
        if (strcmp(line, localName) != 0)
            continue;
        fclose(f);
        if ((int)strlen(remote) >= *length)
        {
            *length = strlen(remote) + 1;
            return 234;
        }
        strcpy(remoteName, remote);
        return 0;
    }
    fclose(f);
    return 2250;
}
