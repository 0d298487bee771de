/*
 * Stand-in for the handset's native library coredll (Windows CE / Windows Mobile),
 * so that the terminal runs under Mono on Linux. It is NOT the real coredll: it has
 * only the entry points the project's DllImports name, with their signatures:
 *
 *   001 PowerControl.cs   GetSystemPowerStatusEx, GetSystemPowerStatusEx2,
 *                         SystemIdleTimerReset, SetDevicePower
 *   005 SignalPlayer.cs   PlaySound ("Coredll.dll"), waveOutGetVolume, waveOutSetVolume
 *   003 GradientFill.cs   GradientFill
 *   002 ServerRepresenterForSocket.cs  CloseHandle
 *
 * Behaviour: the battery is always on mains power and full; the volume is kept between
 * calls; PlaySound logs the call and plays the file with $COREDLL_STUB_PLAYER (default
 * "aplay -q") when that program exists; the power calls are logged; GradientFill fails
 * (returns FALSE) so that a caller falls back to GDI+; CloseHandle succeeds.
 *
 * Log: one line per call to the file named by $COREDLL_STUB_LOG (appended), else stderr.
 * Build: build.sh OUTDIR  (gives OUTDIR/libcoredll.so and the symlink OUTDIR/libCoredll.so).
 */
#include <errno.h>
#include <stdarg.h>
#include <spawn.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <time.h>
#include <unistd.h>

extern char **environ;

#define EXPORT __attribute__((visibility("default")))

/* ---- log ---------------------------------------------------------------- */

static void stub_log(const char *fmt, ...) __attribute__((format(printf, 1, 2)));
static void stub_log(const char *fmt, ...)
{
    char line[1200];
    char stamp[32];
    time_t now = time(NULL);
    struct tm tmv;
    va_list ap;
    int n;

    localtime_r(&now, &tmv);
    strftime(stamp, sizeof stamp, "%Y-%m-%d %H:%M:%S", &tmv);
    n = snprintf(line, sizeof line, "coredll-stub %s [%d] ", stamp, (int)getpid());
    va_start(ap, fmt);
    vsnprintf(line + n, sizeof line - n - 1, fmt, ap);
    va_end(ap);
    strcat(line, "\n");

    const char *path = getenv("COREDLL_STUB_LOG");
    FILE *f = (path && *path) ? fopen(path, "a") : NULL;
    if (f) {
        fputs(line, f);
        fclose(f);
    } else {
        fputs(line, stderr);
        fflush(stderr);
    }
}

/* Mono passes a string without CharSet as UTF-8; a UTF-16 one (CharSet.Unicode) is
 * recognised by its second byte being 0 and turned into UTF-8 (BMP only). */
static const char *as_utf8(const void *p, char *buf, size_t size)
{
    const unsigned char *b = p;
    size_t o = 0;

    if (!p)
        return NULL;
    if (!(b[0] && !b[1]))
        return p;
    for (const uint16_t *w = p; *w && o + 4 < size; w++) {
        uint16_t c = *w;
        if (c < 0x80) {
            buf[o++] = (char)c;
        } else if (c < 0x800) {
            buf[o++] = (char)(0xC0 | (c >> 6));
            buf[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            buf[o++] = (char)(0xE0 | (c >> 12));
            buf[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            buf[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    buf[o] = 0;
    return buf;
}

/* ---- power (PowerControl.cs) -------------------------------------------- */

/* Same fields and order as PowerControl.PowerInfo.SYSTEM_POWER_STATUS_EX(2). */
typedef struct {
    uint8_t ACLineStatus;
    uint8_t BatteryFlag;
    uint8_t BatteryLifePercent;
    uint8_t Reserved1;
    uint32_t BatteryLifeTime;
    uint32_t BatteryFullLifeTime;
    uint8_t Reserved2;
    uint8_t BackupBatteryFlag;
    uint8_t BackupBatteryLifePercent;
    uint8_t Reserved3;
    uint32_t BackupBatteryLifeTime;
    uint32_t BackupBatteryFullLifeTime;
} SYSTEM_POWER_STATUS_EX;

typedef struct {
    SYSTEM_POWER_STATUS_EX ex;
    uint32_t BatteryVoltage;
    uint32_t BatteryCurrent;
    uint32_t BatteryAverageCurrent;
    uint32_t BatteryAverageInterval;
    uint32_t BatterymAHourConsumed;
    uint32_t BatteryTemperature;
    uint32_t BackupBatteryVoltage;
    uint8_t BatteryChemistry;
} SYSTEM_POWER_STATUS_EX2;

_Static_assert(sizeof(SYSTEM_POWER_STATUS_EX) == 24, "EX layout");
_Static_assert(offsetof(SYSTEM_POWER_STATUS_EX2, BatteryChemistry) == 52, "EX2 layout");
_Static_assert(sizeof(SYSTEM_POWER_STATUS_EX2) == 56, "EX2 size");

#define AC_LINE_ONLINE 1
#define BATTERY_FLAG_HIGH 1
#define BATTERY_LIFE_UNKNOWN 0xFFFFFFFFu
#define BATTERY_CHEMISTRY_LION 4

static void fill_status(SYSTEM_POWER_STATUS_EX2 *s)
{
    memset(s, 0, sizeof *s);
    s->ex.ACLineStatus = AC_LINE_ONLINE;
    s->ex.BatteryFlag = BATTERY_FLAG_HIGH;
    s->ex.BatteryLifePercent = 100;
    s->ex.BatteryLifeTime = BATTERY_LIFE_UNKNOWN;
    s->ex.BatteryFullLifeTime = BATTERY_LIFE_UNKNOWN;
    s->ex.BackupBatteryFlag = BATTERY_FLAG_HIGH;
    s->ex.BackupBatteryLifePercent = 100;
    s->ex.BackupBatteryLifeTime = BATTERY_LIFE_UNKNOWN;
    s->ex.BackupBatteryFullLifeTime = BATTERY_LIFE_UNKNOWN;
    s->BatteryVoltage = 4200;   /* mV */
    s->BatteryTemperature = 250; /* 0.1 degree C */
    s->BackupBatteryVoltage = 3000;
    s->BatteryChemistry = BATTERY_CHEMISTRY_LION;
}

EXPORT uint32_t GetSystemPowerStatusEx(SYSTEM_POWER_STATUS_EX *status, int fUpdate)
{
    SYSTEM_POWER_STATUS_EX2 s;
    (void)fUpdate;
    if (!status)
        return 0;
    fill_status(&s);
    *status = s.ex;
    return 1;
}

EXPORT uint32_t GetSystemPowerStatusEx2(SYSTEM_POWER_STATUS_EX2 *status, uint32_t dwLen, int fUpdate)
{
    SYSTEM_POWER_STATUS_EX2 s;
    (void)fUpdate;
    if (!status)
        return 0;
    fill_status(&s);
    if (dwLen > sizeof s)
        dwLen = sizeof s;
    memcpy(status, &s, dwLen);
    return dwLen;
}

EXPORT void SystemIdleTimerReset(void)
{
    stub_log("SystemIdleTimerReset()");
}

EXPORT int SetDevicePower(const void *pvDevice, int dwDeviceFlags, int deviceState)
{
    char buf[256];
    const char *dev = as_utf8(pvDevice, buf, sizeof buf);
    stub_log("SetDevicePower(\"%s\", 0x%x, %s%d)", dev ? dev : "(null)", dwDeviceFlags,
             deviceState < 0 ? "PwrDeviceUnspecified " : "D", deviceState);
    return 0; /* ERROR_SUCCESS */
}

/* ---- sound (SignalPlayer.cs) -------------------------------------------- */

#define SND_ASYNC 0x0001
#define SND_LOOP 0x0008
#define SND_FILENAME 0x00020000

static volatile uint32_t wave_volume = 0xFFFFFFFFu;

EXPORT int waveOutGetVolume(void *hwo, uint32_t *pdwVolume)
{
    (void)hwo;
    if (!pdwVolume)
        return 11; /* MMSYSERR_INVALPARAM */
    *pdwVolume = wave_volume;
    return 0; /* MMSYSERR_NOERROR */
}

EXPORT int waveOutSetVolume(void *hwo, uint32_t dwVolume)
{
    (void)hwo;
    wave_volume = dwVolume;
    stub_log("waveOutSetVolume(0x%08X)", dwVolume);
    return 0;
}

/* Plays through a shell so that the asynchronous player is not our child for long:
 * "sh -c '... &'" returns at once and the player is left to init. */
EXPORT int PlaySound(const void *pszSound, void *hmod, int fdwSound)
{
    char buf[1024];
    const char *name = as_utf8(pszSound, buf, sizeof buf);
    const char *player = getenv("COREDLL_STUB_PLAYER");
    int async = (fdwSound & SND_ASYNC) != 0;
    (void)hmod;

    if (!player)
        player = "aplay -q";
    if (!name) {
        stub_log("PlaySound(NULL, 0x%x): stop", fdwSound);
        return 1;
    }
    int exists = access(name, R_OK) == 0;
    stub_log("PlaySound(\"%s\", 0x%x%s%s%s) volume 0x%08X%s", name, fdwSound,
             async ? " ASYNC" : " SYNC", (fdwSound & SND_FILENAME) ? " FILENAME" : "",
             (fdwSound & SND_LOOP) ? " LOOP(played once)" : "", wave_volume,
             exists ? "" : ": no such file");
    if (!exists)
        return 0;
    if (!*player)
        return 1;

    char script[512];
    snprintf(script, sizeof script,
             "command -v %.*s >/dev/null 2>&1 || exit 127; %s \"$1\" >/dev/null 2>&1 %s",
             (int)strcspn(player, " "), player, player, async ? "&" : "");
    char *argv[] = {"sh", "-c", script, "sh", (char *)name, NULL};
    pid_t pid;
    int st = 0;
    if (posix_spawn(&pid, "/bin/sh", NULL, NULL, argv, environ) != 0) {
        stub_log("PlaySound: cannot start /bin/sh (%s); only logged", strerror(errno));
        return 1;
    }
    while (waitpid(pid, &st, 0) < 0 && errno == EINTR)
        ;
    if (WIFEXITED(st) && WEXITSTATUS(st) == 127)
        stub_log("PlaySound: player \"%s\" not found; only logged", player);
    else if (!async && !(WIFEXITED(st) && WEXITSTATUS(st) == 0))
        stub_log("PlaySound: player \"%s\" failed (status %d)", player, st);
    return 1;
}

/* ---- drawing (GradientFill.cs) ------------------------------------------ */

/* Under Mono an HDC from Graphics.GetHdc is libgdiplus's own handle, which cannot be
 * drawn on here; fail, as coredll does on a bad HDC, so that GDI+ is used instead. */
EXPORT int GradientFill(void *hdc, void *pVertex, uint32_t nVertex, void *pMesh,
                        uint32_t nMesh, uint32_t ulMode)
{
    static int logged;
    (void)hdc; (void)pVertex; (void)pMesh;
    if (!logged++)
        stub_log("GradientFill(%u vertices, %u rects, mode %u): not supported, returns FALSE"
                 " (logged once)", nVertex, nMesh, ulMode);
    errno = 120; /* ERROR_CALL_NOT_IMPLEMENTED, read by Marshal.GetLastWin32Error */
    return 0;
}

/* ---- handles (ServerRepresenterForSocket.cs) ---------------------------- */

EXPORT int CloseHandle(void *hObject)
{
    (void)hObject;
    return 1;
}
