/*
 * Stand-in for the mouse's native HID driver (MOJO7/Api/hidDriver.dll and hidDriver_dongle.dll),
 * which can't be had: it exports the functions DriverApi.cs imports and holds an in-memory mouse
 * (five profiles of rate, sensor, light, keys and Fn keys; the current profile; macros by record
 * id; the wake mode; the firmware version). Send* store what they get and return 1; Query* answer
 * what is held, after a 2-byte prefix, in the layouts Device.cs reads.
 * HIDDRIVER_FW_VERSION (e.g. "1.18") sets the firmware version; it is 1.19 otherwise.
 * Built with -DHIDDRIVER_DONGLE it is the receiver's driver. On Windows, Open_DevMonitor posts
 * the plug-in message to the window so the program sees a mouse.
 */
#include <stddef.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#include <windows.h>
#define EXPORT __declspec(dllexport)
static SRWLOCK lock = SRWLOCK_INIT;
#define LOCK() AcquireSRWLockExclusive(&lock)
#define UNLOCK() ReleaseSRWLockExclusive(&lock)
#else
#include <pthread.h>
#define EXPORT __attribute__((visibility("default")))
#define WINAPI
typedef int BOOL;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
#define LOCK() pthread_mutex_lock(&lock)
#define UNLOCK() pthread_mutex_unlock(&lock)
#endif

#define PROFILES 5
#define SENSOR_SIZE 48
#define LIGHT_SIZE 9
#define KEYS_SIZE 91
#define MACRO_SIZE 127

typedef struct {
    uint8_t rate; /* the rate ordinal: 0=125, 1=250, 2=500, 3=1000 Hz */
    uint8_t sensor[SENSOR_SIZE];
    uint8_t light[LIGHT_SIZE];
    uint8_t keys[KEYS_SIZE];
    uint8_t keys_fn[KEYS_SIZE];
} profile_t;

static profile_t profiles[PROFILES];
static uint8_t current_profile = 1;
static uint8_t macros[256][MACRO_SIZE];
static uint8_t macro_known[256];
static uint8_t wake_mode;
static void *monitor_window;
static uint32_t monitor_dev_msg, monitor_btn_msg;

/* The profile of a 1-based id, or NULL. */
static profile_t *profile_of(int id)
{
    return id >= 1 && id <= PROFILES ? &profiles[id - 1] : NULL;
}

/* Stores a Send* buffer whose byte 0 is the 1-based profile id into the given part. */
static int store(const uint8_t *buffer, uint32_t length, size_t offset, size_t size)
{
    profile_t *profile;
    LOCK();
    profile = buffer ? profile_of(buffer[0]) : NULL;
    if (profile) {
        memcpy((uint8_t *)profile + offset, buffer, length < size ? length : size);
    }
    UNLOCK();
    return profile ? 1 : 0;
}

/* Writes the 2-byte prefix and a part of a profile into a Query* buffer. */
static BOOL answer(uint8_t *buffer, int id, size_t offset, size_t size)
{
    profile_t *profile;
    LOCK();
    profile = buffer ? profile_of(id) : NULL;
    if (profile) {
        buffer[0] = 0;
        buffer[1] = (uint8_t)size;
        memcpy(buffer + 2, (uint8_t *)profile + offset, size);
        buffer[2] = (uint8_t)id;
    }
    UNLOCK();
    return profile != NULL;
}

/* The interval code the device reports for a rate ordinal. */
static uint8_t interval_code(uint8_t rate)
{
    static const uint8_t codes[] = { 8, 4, 2, 1 };
    return rate < sizeof codes ? codes[rate] : 0;
}

EXPORT BOOL WINAPI Set_VIDPID(uint32_t vid, uint32_t pid) { return vid != 0 && pid != 0; }

EXPORT BOOL WINAPI Open_DevMonitor(void *handle, uint32_t btnMsg, uint32_t devMsg)
{
    LOCK();
    monitor_window = handle;
    monitor_btn_msg = btnMsg;
    monitor_dev_msg = devMsg;
    UNLOCK();
#ifdef _WIN32
    PostMessage((HWND)handle, devMsg, 1, 0);
#ifdef HIDDRIVER_DONGLE
    PostMessage((HWND)handle, btnMsg, 0x4010, 0x0A00);
#endif
#endif
    return 1;
}

/* Fails where no monitor is open. */
EXPORT BOOL WINAPI Close_DevMonitor(void)
{
    BOOL ok;
    LOCK();
    ok = monitor_dev_msg != 0;
    monitor_window = NULL;
    monitor_btn_msg = monitor_dev_msg = 0;
    UNLOCK();
    return ok;
}

EXPORT BOOL WINAPI Open_FeatureDevice(void) { return 1; }
EXPORT BOOL WINAPI Close_FeatureDevice(void) { return 1; }

EXPORT int WINAPI SendProfileId(uint8_t *buffer, uint32_t length)
{
    int ok;
    LOCK();
    ok = buffer && length > 0 && profile_of(buffer[0]);
    if (ok) current_profile = buffer[0];
    UNLOCK();
    return ok;
}

EXPORT int WINAPI SendPRate(uint8_t *buffer, uint32_t length)
{
    int ok;
    LOCK();
    ok = buffer && length > 1 && profile_of(buffer[0]);
    if (ok) profile_of(buffer[0])->rate = buffer[1];
    UNLOCK();
    return ok;
}

EXPORT int WINAPI SendSensorSetting(uint8_t *buffer, uint32_t length) { return store(buffer, length, offsetof(profile_t, sensor), SENSOR_SIZE); }
EXPORT int WINAPI SendLight(uint8_t *buffer, uint32_t length) { return store(buffer, length, offsetof(profile_t, light), LIGHT_SIZE); }
EXPORT int WINAPI SendKeys(uint8_t *buffer, uint32_t length) { return store(buffer, length, offsetof(profile_t, keys), KEYS_SIZE); }
EXPORT int WINAPI SendKeys_Fn(uint8_t *buffer, uint32_t length) { return store(buffer, length, offsetof(profile_t, keys_fn), KEYS_SIZE); }

EXPORT int WINAPI SendMacro(uint8_t *buffer, uint64_t length)
{
    if (!buffer || length == 0) return 0;
    LOCK();
    memcpy(macros[buffer[0]], buffer, length < MACRO_SIZE ? (size_t)length : MACRO_SIZE);
    macro_known[buffer[0]] = 1;
    UNLOCK();
    return 1;
}

EXPORT int WINAPI SendWakeMode(int mode)
{
    LOCK();
    wake_mode = (uint8_t)mode;
    UNLOCK();
    return 1;
}

EXPORT BOOL WINAPI QueryProfileId(uint8_t *buffer)
{
    if (!buffer) return 0;
    LOCK();
    buffer[0] = 0;
    buffer[1] = 2;
    buffer[2] = current_profile;
    buffer[3] = PROFILES;
    UNLOCK();
    return 1;
}

EXPORT BOOL WINAPI QueryPRate(uint8_t *buffer, int id)
{
    BOOL ok = answer(buffer, id, 0, 2);
    if (ok) {
        LOCK();
        buffer[3] = interval_code(profile_of(id)->rate);
        UNLOCK();
    }
    return ok;
}

EXPORT BOOL WINAPI QuerySensorSetting(uint8_t *buffer, int id) { return answer(buffer, id, offsetof(profile_t, sensor), SENSOR_SIZE); }
EXPORT BOOL WINAPI QueryLight(uint8_t *buffer, int id) { return answer(buffer, id, offsetof(profile_t, light), LIGHT_SIZE); }
EXPORT BOOL WINAPI QueryKeys(uint8_t *buffer, int id) { return answer(buffer, id, offsetof(profile_t, keys), KEYS_SIZE); }
EXPORT BOOL WINAPI QueryKeys_Fn(uint8_t *buffer, int id) { return answer(buffer, id, offsetof(profile_t, keys_fn), KEYS_SIZE); }

EXPORT BOOL WINAPI QueryMacro(uint8_t *buffer, int index)
{
    BOOL ok;
    if (!buffer || index < 0 || index > 255) return 0;
    LOCK();
    ok = macro_known[index];
    if (ok) {
        buffer[0] = 0;
        buffer[1] = MACRO_SIZE;
        memcpy(buffer + 2, macros[index], MACRO_SIZE);
    }
    UNLOCK();
    return ok;
}

EXPORT BOOL WINAPI QueryWakeMode(uint8_t *buffer)
{
    if (!buffer) return 0;
    LOCK();
    buffer[0] = 0;
    buffer[1] = 1;
    buffer[2] = wake_mode;
    UNLOCK();
    return 1;
}

/* "1.19" reads as the bytes 0x01 and 0x19, which Device.cs prints in hex. */
EXPORT BOOL WINAPI QueryFWVersion(uint8_t *buffer)
{
    const char *version = getenv("HIDDRIVER_FW_VERSION");
    const char *dot;
    if (!buffer) return 0;
    if (!version || !(dot = strchr(version, '.'))) version = "1.19", dot = version + 1;
    buffer[0] = 0;
    buffer[1] = 2;
    buffer[2] = (uint8_t)strtoul(version, NULL, 16);
    buffer[3] = (uint8_t)strtoul(dot + 1, NULL, 16);
    return 1;
}

/* The bulk reply: [2] id, [3] rate code, sensor bytes 1-47 at 5, light bytes 1-8 at 55, keys
 * bytes 1-90 at 65, Fn keys bytes 1-90 at 157. */
EXPORT BOOL WINAPI QueryOneProfileData(uint8_t *buffer, int id)
{
    profile_t *profile;
    if (!buffer) return 0;
    LOCK();
    profile = profile_of(id);
    if (profile) {
        memset(buffer, 0, 300);
        buffer[2] = (uint8_t)id;
        buffer[3] = interval_code(profile->rate);
        memcpy(buffer + 5, profile->sensor + 1, SENSOR_SIZE - 1);
        memcpy(buffer + 55, profile->light + 1, LIGHT_SIZE - 1);
        memcpy(buffer + 65, profile->keys + 1, KEYS_SIZE - 1);
        memcpy(buffer + 157, profile->keys_fn + 1, KEYS_SIZE - 1);
    }
    UNLOCK();
    return profile != NULL;
}
