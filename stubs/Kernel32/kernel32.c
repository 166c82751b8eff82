/* Stand-in for Windows' Kernel32: only the two calls the server makes, QueryPerformanceCounter and
   QueryPerformanceFrequency, on the monotonic clock (ticks of one nanosecond). Mono finds it as
   libKernel32.so beside the assemblies that import "Kernel32". */
#include <time.h>

short QueryPerformanceCounter(long long *count)
{
	struct timespec now;
	clock_gettime(CLOCK_MONOTONIC, &now);
	*count = now.tv_sec * 1000000000LL + now.tv_nsec;
	return 1;
}

short QueryPerformanceFrequency(long long *frequency)
{
	*frequency = 1000000000LL;
	return 1;
}
