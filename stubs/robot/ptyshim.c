/* Stand-in helper for the robot's serial line: a pseudo-terminal has no modem lines, so the
 * kernel refuses TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC on it with ENOTTY, and Mono's SerialPort
 * fails to open it. Loaded with LD_PRELOAD, this answers those four requests on a pty as if the
 * lines were there; every other call goes to the real ioctl. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, void *);
	va_list ap;
	void *arg;
	int ret;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
	ret = real_ioctl(fd, request, arg);
	if (ret < 0 && errno == ENOTTY
	    && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
		if (request == TIOCMGET)
			*(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
		errno = 0;
		return 0;
	}
	return ret;
}
