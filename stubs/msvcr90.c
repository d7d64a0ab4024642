/* Stand-in for the Windows C runtime (msvcr90.dll): only the functions that the module calls here.
   Built into libmsvcr90.so beside the assemblies, where Mono finds it. abort comes from libc. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <time.h>
#include <unistd.h>

static uintptr_t cookie;

/* The per-process cookie that encoded pointers are XORed with. */
__attribute__((constructor)) static void make_cookie(void)
{
	cookie = ((uintptr_t)getpid() << 20) ^ (uintptr_t)time(NULL) ^ (uintptr_t)&cookie;
}

void *new(unsigned int size)
{
	return malloc(size);
}

void delete(void *p)
{
	free(p);
}

void *_encode_pointer(void *p)
{
	return (void *)((uintptr_t)p ^ cookie);
}

void *_decode_pointer(void *p)
{
	return (void *)((uintptr_t)p ^ cookie);
}

void _cexit(void)
{
	fflush(NULL);
}
