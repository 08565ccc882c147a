/* Stand-in for Windows' wintrust.dll, which can't be had here. It answers as a machine that
 * trusts no Authenticode signature: every file is reported as unsigned. */
#include <stdint.h>

#define TRUST_E_NOSIGNATURE 0x800B0100u

uint32_t WinVerifyTrust(void *hwnd, void *action_id, void *data)
{
    (void)hwnd;
    (void)action_id;
    (void)data;
    return TRUST_E_NOSIGNATURE;
}
