/* Stand-in for Windows' ole32.dll, which can't be had here. It answers as a machine with no COM
 * classes registered (no Office): every ProgID is unknown and its CLSID is GUID_NULL. */
#include <stdint.h>
#include <string.h>

#define CO_E_CLASSSTRING 0x800401F3u

uint32_t CLSIDFromProgID(const uint16_t *prog_id, unsigned char *clsid)
{
    (void)prog_id;
    memset(clsid, 0, 16);
    return CO_E_CLASSSTRING;
}
