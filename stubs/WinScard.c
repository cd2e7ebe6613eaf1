/* Stand-in for WinScard.dll, the Windows smart-card service (PC/SC). A reader is a sub-folder of
   the folder named by SELDELOR_READERS; the folder holds the files of the card lying on it. */
#include <dirent.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define SCARD_E_INSUFFICIENT_BUFFER 0x80100008
#define SCARD_E_NO_SERVICE 0x8010001D
#define SCARD_E_NO_READERS_AVAILABLE 0x8010002E

int32_t SCardEstablishContext(uint32_t scope, void *reserved1, void *reserved2, uint32_t *context)
{
    const char *folder = getenv("SELDELOR_READERS");
    DIR *dir = folder ? opendir(folder) : NULL;

    if (!dir)
        return (int32_t)SCARD_E_NO_SERVICE;
    closedir(dir);
    *context = 1;
    return 0;
}

/* The stand-in's context holds nothing, so there is nothing to release. */
int32_t SCardReleaseContext(uint32_t context)
{
    return 0;
}

int32_t SCardListReaders(uint32_t context, void *groups, char *readers, uint32_t *length)
{
    const char *folder = getenv("SELDELOR_READERS");
    DIR *dir = folder ? opendir(folder) : NULL;
    struct dirent *e;
    char list[4096];
    uint32_t n = 0;

    if (!dir)
        return (int32_t)SCARD_E_NO_SERVICE;
    while ((e = readdir(dir)) != NULL)
    {
        size_t len = strlen(e->d_name) + 1;
        if (e->d_type != DT_DIR || e->d_name[0] == '.' || n + len + 1 > sizeof list)
            continue;
        memcpy(list + n, e->d_name, len);
        n += len;
    }
    closedir(dir);
    if (n == 0)
        return (int32_t)SCARD_E_NO_READERS_AVAILABLE;
    list[n++] = '\0';
    if (readers != NULL && *length < n)
        return (int32_t)SCARD_E_INSUFFICIENT_BUFFER;
    if (readers != NULL)
        memcpy(readers, list, n);
    *length = n;
    return 0;
}
