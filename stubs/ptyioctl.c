/* Stand-in for a USB serial port's modem lines, preloaded (LD_PRELOAD) into Mono: a pseudo-terminal has none, and Mono's SerialPort.Open fails when it sets RTS. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

/* The modem lines as last set; a pseudo-terminal keeps them nowhere else. */
static int lines;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (real_ioctl == NULL)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && isatty(fd))
    {
        switch (request)
        {
            case TIOCMGET:
                *(int *)arg = lines;
                return 0;
            case TIOCMSET:
                lines = *(int *)arg;
                return 0;
            case TIOCMBIS:
                lines |= *(int *)arg;
                return 0;
            case TIOCMBIC:
                lines &= ~*(int *)arg;
                return 0;
        }
    }
    return result;
}
