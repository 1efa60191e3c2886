/* Stand-in for GetExtendedTcpTable of Windows' iphlpapi.dll, as src/IpHelper.cs declares it, built as libiphlpapi.so:
   the IPv4 listeners (TCP_TABLE_OWNER_PID_LISTENER) of /proc/net/tcp, each with the process that owns its socket. */
#include <arpa/inet.h>
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef struct
{
    uint32_t state, localAddr, localPort, remoteAddr, remotePort, owningPid;
} TcpRow;

static uint32_t owner(unsigned long inode)
{
    char socket[64], path[600], target[64];
    struct dirent *process, *fd;
    DIR *processes = opendir("/proc"), *fds;
    uint32_t pid = 0;
    snprintf(socket, sizeof socket, "socket:[%lu]", inode);
    while (!pid && processes && (process = readdir(processes)))
    {
        snprintf(path, sizeof path, "/proc/%s/fd", process->d_name);
        if (atoi(process->d_name) <= 0 || !(fds = opendir(path)))
            continue;
        while (!pid && (fd = readdir(fds)))
        {
            ssize_t length;
            snprintf(path, sizeof path, "/proc/%s/fd/%s", process->d_name, fd->d_name);
            length = readlink(path, target, sizeof target - 1);
            if (length > 0 && (target[length] = 0, strcmp(target, socket) == 0))
                pid = atoi(process->d_name);
        }
        closedir(fds);
    }
    if (processes)
        closedir(processes);
    return pid;
}

static int compare(const void *a, const void *b)
{
    const TcpRow *x = a, *y = b;
    uint64_t xKey = (uint64_t)ntohl(x->localAddr) << 16 | ntohs(x->localPort);
    uint64_t yKey = (uint64_t)ntohl(y->localAddr) << 16 | ntohs(y->localPort);
    return xKey < yKey ? -1 : xKey > yKey;
}

uint32_t GetExtendedTcpTable(void *table, int *size, int sort, uint32_t ipVersion, int tableClass, uint32_t reserved)
{
    FILE *f = fopen("/proc/net/tcp", "r");
    char line[512];
    TcpRow *rows = NULL;
    uint32_t count = 0;
    int needed;
    while (f && fgets(line, sizeof line, f))
    {
        unsigned localAddr, localPort, remoteAddr, remotePort, state;
        unsigned long inode;
        if (sscanf(line, " %*d: %x:%x %x:%x %x %*x:%*x %*x:%*x %*x %*u %*u %lu",
                   &localAddr, &localPort, &remoteAddr, &remotePort, &state, &inode) != 6 || state != 0x0A)
            continue;
        rows = realloc(rows, ++count * sizeof *rows);
        rows[count - 1] = (TcpRow){ 2, localAddr, htons(localPort), remoteAddr, htons(remotePort), owner(inode) };
    }
    if (f)
        fclose(f);
    needed = sizeof count + count * sizeof *rows;
    if (table == NULL || *size < needed)
    {
        *size = needed;
        free(rows);
        return 122;
    }
    if (sort)
        qsort(rows, count, sizeof *rows, compare);
    memcpy(table, &count, sizeof count);
    memcpy((char *)table + sizeof count, rows, count * sizeof *rows);
    free(rows);
    return 0;
}
