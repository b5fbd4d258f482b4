/* Stand-in for Windows' user32.dll under Mono: the device-notification registration that UsbDetector calls. */
#include <stdint.h>
#include <stdlib.h>

/* A registration: the window that is to receive device notices. */
struct registration
{
    void *recipient;
};

void *RegisterDeviceNotification(void *hRecipient, void *notificationFilter, uint32_t flags)
{
    struct registration *r;

    if (hRecipient == NULL || notificationFilter == NULL)
        return NULL;
    r = malloc(sizeof *r);
    if (r == NULL)
        return NULL;
    r->recipient = hRecipient;
    return r;
}

uint32_t UnregisterDeviceNotification(void *hHandle)
{
    if (hHandle == NULL)
        return 0;
    free(hHandle);
    return 1;
}
