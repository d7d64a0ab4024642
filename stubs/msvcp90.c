/* Stand-in for the Windows C++ library (msvcp90.dll): only the lock functions that the module calls
   here. Built into libmsvcp90.so beside the assemblies, where Mono finds it. */
#define _GNU_SOURCE
#include <pthread.h>

/* One lock per lock number; a thread may take its own lock again. */
static pthread_mutex_t locks[8] = {
	PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP, PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP,
	PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP, PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP,
	PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP, PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP,
	PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP, PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP
};

void EnterLockit(int kind)
{
	pthread_mutex_lock(&locks[kind]);
}

void ExitLockit(int kind)
{
	pthread_mutex_unlock(&locks[kind]);
}
