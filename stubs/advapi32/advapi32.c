/*
 * STAND-IN for the Windows logon calls that the web logon page makes through advapi32.dll and
 * kernel32.dll (mapped here by Mono's dllmap in AuthAnvilWebLogon.dll.config).
 * LogonUserA succeeds only when the name and password are right for an account of this machine
 * (checked against its shadow password database, so the host must run as root), and hands back the
 * account's uid, which is the token Mono's WindowsIdentity(IntPtr) and Impersonate() take on Unix.
 * DuplicateToken copies a token, RevertToSelf ends an impersonation, CloseHandle has nothing to free.
 */
#define _GNU_SOURCE
#include <crypt.h>
#include <pwd.h>
#include <shadow.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

int LogonUserA(const char *userName, const char *domain, const char *password,
               int logonType, int logonProvider, intptr_t *token)
{
    struct passwd *account = getpwnam(userName);
    struct spwd *shadow = getspnam(userName);
    const char *hash = shadow != NULL ? shadow->sp_pwdp : (account != NULL ? account->pw_passwd : NULL);
    const char *typed;

    if (account == NULL || hash == NULL || password == NULL || hash[0] == '!' || hash[0] == '*') {
        return 0;
    }
    typed = crypt(password, hash);
    if (typed == NULL || strcmp(typed, hash) != 0) {
        return 0;
    }
    *token = (intptr_t)account->pw_uid;
    return 1;
}

int DuplicateToken(intptr_t token, int impersonationLevel, intptr_t *newToken)
{
    *newToken = token;
    return 1;
}

int RevertToSelf(void)
{
    uid_t real, effective, saved;

    if (getresuid(&real, &effective, &saved) != 0) {
        return 0;
    }
    return effective == real || seteuid(real) == 0;
}

int CloseHandle(intptr_t handle)
{
    return 1;
}
