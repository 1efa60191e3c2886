/* Stand-in for the Service Control Manager calls of Windows' advapi32.dll that src/NativeServiceManager.cs makes,
   built as libadvapi32.so. A service is the file $STANDIN_STATE/services/<name>, holding "<start type> <status>";
   a service handle is that file's path. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct
{
    uint32_t serviceType, startType, errorControl;
    void *binaryPathName, *loadOrderGroup;
    uint32_t tagId;
    void *dependencies, *serviceStartName, *displayName;
} QueryServiceConfigStruct;

static char manager;

static int read_service(const char *path, uint32_t *startType, uint32_t *status)
{
    FILE *f = fopen(path, "r");
    int read = f ? fscanf(f, "%u %u", startType, status) : 0;
    if (f)
        fclose(f);
    return read == 2;
}

void *OpenSCManagerW(const void *machineName, const void *databaseName, uint32_t access)
{
    return &manager;
}

void *OpenService(void *scManager, const char *serviceName, uint32_t access)
{
    const char *dir = getenv("STANDIN_STATE") ? getenv("STANDIN_STATE") : ".";
    char *path = malloc(strlen(dir) + strlen(serviceName) + 11);
    uint32_t startType, status;
    sprintf(path, "%s/services/%s", dir, serviceName);
    if (!read_service(path, &startType, &status))
    {
        free(path);
        errno = 1060;
        return NULL;
    }
    return path;
}

int QueryServiceConfig(void *service, QueryServiceConfigStruct *config, uint32_t size, uint32_t *needed)
{
    uint32_t status;
    *needed = sizeof *config;
    if (size < sizeof *config)
    {
        errno = 122;
        return 0;
    }
    memset(config, 0, sizeof *config);
    return read_service(service, &config->startType, &status);
}

int ChangeServiceConfig(void *service, uint32_t serviceType, uint32_t startType, uint32_t errorControl,
                        const void *binaryPathName, const void *loadOrderGroup, void *tagId, const void *dependencies,
                        const void *serviceStartName, const void *password, const void *displayName)
{
    uint32_t oldStartType, status;
    FILE *f;
    if (!read_service(service, &oldStartType, &status))
        return 0;
    if (startType == 0xFFFFFFFF)
        return 1;
    if (!(f = fopen(service, "w")))
        return 0;
    fprintf(f, "%u %u\n", startType, status);
    return fclose(f) == 0;
}

int CloseServiceHandle(void *handle)
{
    if (handle != &manager)
        free(handle);
    return 1;
}
