/*
 * Stand-in for the Windows file system's path separator, for running the program under Mono.
 * The program builds its folders with backslashes (Paths.cs). Mono 6.8 honours MONO_IOMAP=all
 * only in part (FileStream and Path, not stat, mkdir, opendir or rename), so this library,
 * loaded with LD_PRELOAD, turns every '\' in the path arguments of the C library's file calls
 * into '/'. Like Windows' CreateDirectory, mkdir of such a path creates the missing folders
 * along it. Build: gcc -shared -fPIC -O2 -o libwinpaths.so winpaths.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <dirent.h>
#include <unistd.h>
#include <utime.h>
#include <sys/stat.h>
#include <sys/statfs.h>
#include <sys/statvfs.h>
#include <sys/time.h>

/* Copies path into buf with '\' turned into '/'; returns path itself when it has none. */
static const char *map(const char *path, char *buf)
{
    if (path == NULL || strchr(path, '\\') == NULL || strlen(path) >= PATH_MAX)
        return path;
    size_t i = 0;
    for (; path[i]; i++)
        buf[i] = path[i] == '\\' ? '/' : path[i];
    buf[i] = 0;
    return buf;
}

#define NEXT(name) static __typeof__(name) *next; if (!next) next = dlsym(RTLD_NEXT, #name)
#define WRAP1(ret, name, params, args) \
    ret name params { char b[PATH_MAX]; NEXT(name); path = map(path, b); return next args; }

WRAP1(int, access, (const char *path, int mode), (path, mode))
WRAP1(int, chdir, (const char *path), (path))
WRAP1(int, chmod, (const char *path, mode_t mode), (path, mode))
WRAP1(int, stat, (const char *path, struct stat *st), (path, st))
WRAP1(int, lstat, (const char *path, struct stat *st), (path, st))
WRAP1(int, rmdir, (const char *path), (path))
WRAP1(int, unlink, (const char *path), (path))
WRAP1(DIR *, opendir, (const char *path), (path))
WRAP1(FILE *, fopen, (const char *path, const char *mode), (path, mode))
WRAP1(int, utime, (const char *path, const struct utimbuf *t), (path, t))
WRAP1(int, utimes, (const char *path, const struct timeval t[2]), (path, t))
WRAP1(ssize_t, readlink, (const char *path, char *out, size_t size), (path, out, size))
WRAP1(char *, realpath, (const char *path, char *out), (path, out))
WRAP1(int, statfs, (const char *path, struct statfs *st), (path, st))
WRAP1(int, statvfs, (const char *path, struct statvfs *st), (path, st))

int open(const char *path, int flags, ...)
{
    char b[PATH_MAX];
    mode_t mode = 0;
    NEXT(open);
    if ((flags & O_CREAT) || (flags & O_TMPFILE) == O_TMPFILE) {
        va_list ap;
        va_start(ap, flags);
        mode = va_arg(ap, mode_t);
        va_end(ap);
    }
    return next(map(path, b), flags, mode);
}

int mkdir(const char *path, mode_t mode)
{
    char b[PATH_MAX];
    const char *mapped = map(path, b);
    NEXT(mkdir);
    if (mapped != path) {
        for (char *p = b + 1; *p; p++) {
            if (*p != '/')
                continue;
            *p = 0;
            next(b, mode);
            *p = '/';
        }
    }
    return next(mapped, mode);
}

int rename(const char *from, const char *to)
{
    char b1[PATH_MAX], b2[PATH_MAX];
    NEXT(rename);
    return next(map(from, b1), map(to, b2));
}

int link(const char *from, const char *to)
{
    char b1[PATH_MAX], b2[PATH_MAX];
    NEXT(link);
    return next(map(from, b1), map(to, b2));
}

int symlink(const char *from, const char *to)
{
    char b1[PATH_MAX], b2[PATH_MAX];
    NEXT(symlink);
    return next(map(from, b1), map(to, b2));
}
