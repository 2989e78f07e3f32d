/*
 * winmm.c - a stand-in for the Windows audio device (winmm.dll) under Mono on Linux.
 *
 * Built as libwinmm.so beside Mob.exe, where Mono finds it for the "winmm.dll" DllImports
 * of NAudio.dll and Mob.exe. It plays nothing: it offers one device, remembers the format
 * and volume per open handle, takes each buffer at once (marked done, bytes counted) and
 * reports the bytes written as the position. NAudio's WaveOutEvent waits DesiredLatency ms
 * per round before it refills its buffers, so it hands over its buffers at the format's pace
 * and raises PlaybackStopped when the stream ends, as with a real device.
 * Only the waveOut calls that WaveOutEvent and Mob make are here.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t WORD;
typedef uint32_t DWORD;
typedef uint32_t UINT;
typedef UINT MMRESULT;

#define MMSYSERR_NOERROR     0
#define MMSYSERR_BADDEVICEID 2
#define MMSYSERR_INVALHANDLE 5
#define MMSYSERR_INVALPARAM  11
#define WAVERR_UNPREPARED    34

#define WAVE_MAPPER ((UINT)-1)

#define WHDR_DONE     0x01
#define WHDR_PREPARED 0x02
#define WHDR_INQUEUE  0x10

#define TIME_BYTES   0x04

#define WAVECAPS_VOLUME   0x04
#define WAVECAPS_LRVOLUME 0x08

#pragma pack(push, 2)
typedef struct {
    WORD wFormatTag;
    WORD nChannels;
    DWORD nSamplesPerSec;
    DWORD nAvgBytesPerSec;
    WORD nBlockAlign;
    WORD wBitsPerSample;
    WORD cbSize;
} WAVEFORMATEX;
#pragma pack(pop)

typedef struct wavehdr_tag {
    char *lpData;
    DWORD dwBufferLength;
    DWORD dwBytesRecorded;
    uintptr_t dwUser;
    DWORD dwFlags;
    DWORD dwLoops;
    struct wavehdr_tag *lpNext;
    uintptr_t reserved;
} WAVEHDR;

typedef struct {
    UINT wType;
    union {
        DWORD ms;
        DWORD sample;
        DWORD cb;
    } u;
} MMTIME;

/* WAVEOUTCAPS2A: NAudio's WaveOutCapabilities as Mono marshals it (ANSI name) */
typedef struct {
    WORD wMid;
    WORD wPid;
    UINT vDriverVersion;
    char szPname[32];
    DWORD dwFormats;
    WORD wChannels;
    WORD wReserved1;
    DWORD dwSupport;
    unsigned char ManufacturerGuid[16];
    unsigned char ProductGuid[16];
    unsigned char NameGuid[16];
} WAVEOUTCAPS;

/* One open device: its format, its volume and the bytes written to it. */
typedef struct {
    WAVEFORMATEX format;
    DWORD volume;
    DWORD bytes;
} WAVEOUT;

typedef WAVEOUT *HWAVEOUT;

/* The device's volume, used through a null handle and taken by each new handle. */
static DWORD device_volume = 0xFFFFFFFF;

UINT waveOutGetNumDevs(void)
{
    return 1;
}

MMRESULT waveOutGetDevCaps(uintptr_t uDeviceID, WAVEOUTCAPS *pwoc, UINT cbwoc)
{
    WAVEOUTCAPS caps;
    if ((UINT)uDeviceID != 0 && (UINT)uDeviceID != WAVE_MAPPER)
        return MMSYSERR_BADDEVICEID;
    if (pwoc == NULL)
        return MMSYSERR_INVALPARAM;
    memset(&caps, 0, sizeof(caps));
    caps.vDriverVersion = 0x0100;
    strcpy(caps.szPname, "Stand-in (no sound)");
    caps.dwFormats = 0xFFFFF; /* WAVE_FORMAT_1M08 .. WAVE_FORMAT_96S16 */
    caps.wChannels = 2;
    caps.dwSupport = WAVECAPS_VOLUME | WAVECAPS_LRVOLUME;
    memcpy(pwoc, &caps, cbwoc < sizeof(caps) ? cbwoc : sizeof(caps));
    return MMSYSERR_NOERROR;
}

/* The callback (with WaveOutEvent an event handle) is never signalled: WaveOutEvent's wait times out instead. */
MMRESULT waveOutOpen(HWAVEOUT *phwo, UINT uDeviceID, const WAVEFORMATEX *pwfx,
                     uintptr_t dwCallback, uintptr_t dwInstance, DWORD fdwOpen)
{
    WAVEOUT *wo;
    (void)dwCallback; (void)dwInstance; (void)fdwOpen;
    if (uDeviceID != 0 && uDeviceID != WAVE_MAPPER)
        return MMSYSERR_BADDEVICEID;
    if (phwo == NULL || pwfx == NULL)
        return MMSYSERR_INVALPARAM;
    wo = malloc(sizeof(WAVEOUT));
    wo->format = *pwfx;
    wo->volume = device_volume;
    wo->bytes = 0;
    *phwo = wo;
    return MMSYSERR_NOERROR;
}

MMRESULT waveOutClose(HWAVEOUT hwo)
{
    if (hwo == NULL)
        return MMSYSERR_INVALHANDLE;
    free(hwo);
    return MMSYSERR_NOERROR;
}

MMRESULT waveOutPrepareHeader(HWAVEOUT hwo, WAVEHDR *pwh, UINT cbwh)
{
    (void)hwo; (void)cbwh;
    pwh->dwFlags |= WHDR_PREPARED;
    return MMSYSERR_NOERROR;
}

MMRESULT waveOutUnprepareHeader(HWAVEOUT hwo, WAVEHDR *pwh, UINT cbwh)
{
    (void)hwo; (void)cbwh;
    pwh->dwFlags &= ~WHDR_PREPARED;
    return MMSYSERR_NOERROR;
}

/* The buffer is taken at once: done, never left in the queue. */
MMRESULT waveOutWrite(HWAVEOUT hwo, WAVEHDR *pwh, UINT cbwh)
{
    (void)cbwh;
    if (hwo == NULL)
        return MMSYSERR_INVALHANDLE;
    if (!(pwh->dwFlags & WHDR_PREPARED))
        return WAVERR_UNPREPARED;
    pwh->dwFlags = (pwh->dwFlags & ~WHDR_INQUEUE) | WHDR_DONE;
    hwo->bytes += pwh->dwBufferLength;
    return MMSYSERR_NOERROR;
}

/* Nothing is queued, so pausing and restarting have nothing to hold back. */
MMRESULT waveOutPause(HWAVEOUT hwo)
{
    return hwo == NULL ? MMSYSERR_INVALHANDLE : MMSYSERR_NOERROR;
}

MMRESULT waveOutRestart(HWAVEOUT hwo)
{
    return hwo == NULL ? MMSYSERR_INVALHANDLE : MMSYSERR_NOERROR;
}

/* Stops and sets the position back to zero. */
MMRESULT waveOutReset(HWAVEOUT hwo)
{
    if (hwo == NULL)
        return MMSYSERR_INVALHANDLE;
    hwo->bytes = 0;
    return MMSYSERR_NOERROR;
}

/* Bytes written (TIME_BYTES, what NAudio asks for). */
MMRESULT waveOutGetPosition(HWAVEOUT hwo, MMTIME *pmmt, UINT cbmmt)
{
    (void)cbmmt;
    if (hwo == NULL)
        return MMSYSERR_INVALHANDLE;
    if (pmmt == NULL)
        return MMSYSERR_INVALPARAM;
    pmmt->wType = TIME_BYTES;
    pmmt->u.cb = hwo->bytes;
    return MMSYSERR_NOERROR;
}

/* Low word left, high word right. A null handle means the device. */
MMRESULT waveOutSetVolume(HWAVEOUT hwo, DWORD dwVolume)
{
    if (hwo == NULL)
        device_volume = dwVolume;
    else
        hwo->volume = dwVolume;
    return MMSYSERR_NOERROR;
}

MMRESULT waveOutGetVolume(HWAVEOUT hwo, DWORD *pdwVolume)
{
    if (pdwVolume == NULL)
        return MMSYSERR_INVALPARAM;
    *pdwVolume = hwo == NULL ? device_volume : hwo->volume;
    return MMSYSERR_NOERROR;
}
