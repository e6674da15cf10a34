/* Stands in for the native voice client library afv_native (ATCClient_* calls): keeps the state the
   program sets and reads back (audio APIs and devices, frequencies with their RX/TX/XC, PTT, gains,
   connection) with no audio. Connect reaches the voice server URL over TCP on a worker thread and
   reports connected, or an API connection error when it cannot be reached. Each change of state
   is written as a line to the log file given to Create. */
#include <netdb.h>
#include <stdarg.h>
#include <poll.h>
#include <pthread.h>
#include <stdbool.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>
#include <fcntl.h>

#define CONNECT_TIMEOUT_MS 5000

enum
{
    EV_API_CONNECTED = 0,
    EV_API_DISCONNECTED = 1,
    EV_API_ERROR = 2,
    EV_VOICE_CONNECTED = 3,
    EV_VOICE_DISCONNECTED = 4
};
enum { API_CONNECTION_ERROR = 1 };

typedef void (*EventCallback)(int type, void *data1, void *data2);
typedef void (*AudioApiCallback)(unsigned int id, const char *name);
typedef void (*AudioInterfaceCallback)(const char *id, const char *name, bool isDefault);

typedef struct
{
    const char *Id;
    const char *Name;
    double LatDeg, LonDeg, HeightMslM, HeightAglM;
} StationTransceiver;

typedef struct
{
    unsigned int freq;
    bool rx, tx, xc, xca, onHeadset;
    float gain;
    int channel;
    int transceiverCount;
    char *station;
} Radio;

typedef struct
{
    pthread_mutex_t lock;
    int refs;
    bool destroyed;
    char *baseUrl;
    char *username, *password, *callsign;
    double lat, lon, altMsl, altAgl;
    bool apiConnected, voiceConnected, connecting;
    unsigned int attempt;
    unsigned int audioApi;
    char *inputDevice, *outputDevice, *speakerDevice;
    bool inputFilters, outputEffects, audioRunning, ptt;
    int hardware;
    float gainAll;
    int channelAll;
    EventCallback callback;
    Radio *radios;
    int radioCount;
    FILE *log;
} Client;

static const char *INPUT_DEVICES[][2] = { { "standin-mic", "Stand-in microphone" } };
static const char *OUTPUT_DEVICES[][2] = { { "standin-headset", "Stand-in headset" },
                                           { "standin-speaker", "Stand-in speaker" } };

static char *copy(const char *s)
{
    return strdup(s ? s : "");
}

static void replace(char **field, const char *value)
{
    free(*field);
    *field = copy(value);
}

static void release(Client *c)
{
    pthread_mutex_lock(&c->lock);
    bool last = --c->refs == 0;
    pthread_mutex_unlock(&c->lock);
    if (!last)
    {
        return;
    }
    for (int i = 0; i < c->radioCount; i++)
    {
        free(c->radios[i].station);
    }
    free(c->radios);
    free(c->baseUrl);
    free(c->username);
    free(c->password);
    free(c->callsign);
    free(c->inputDevice);
    free(c->outputDevice);
    free(c->speakerDevice);
    if (c->log)
    {
        fclose(c->log);
    }
    pthread_mutex_destroy(&c->lock);
    free(c);
}

static void notify(EventCallback cb, int type, void *data1)
{
    if (cb)
    {
        cb(type, data1, NULL);
    }
}

static void note(Client *c, const char *format, ...)
{
    if (!c->log)
    {
        return;
    }
    va_list args;
    va_start(args, format);
    vfprintf(c->log, format, args);
    va_end(args);
    fputc('\n', c->log);
    fflush(c->log);
}

static Radio *find(Client *c, unsigned int freq)
{
    for (int i = 0; i < c->radioCount; i++)
    {
        if (c->radios[i].freq == freq)
        {
            return &c->radios[i];
        }
    }
    return NULL;
}

/* Splits http(s)://host[:port][/path] and opens a TCP connection within CONNECT_TIMEOUT_MS. */
static bool reachable(const char *url)
{
    const char *port = strncmp(url, "https://", 8) == 0 ? "443" : "80";
    const char *p = strstr(url, "://");
    p = p ? p + 3 : url;
    char host[256];
    size_t n = strcspn(p, ":/");
    if (n == 0 || n >= sizeof(host))
    {
        return false;
    }
    memcpy(host, p, n);
    host[n] = 0;
    char portBuf[8];
    if (p[n] == ':')
    {
        size_t m = strcspn(p + n + 1, "/");
        if (m == 0 || m >= sizeof(portBuf))
        {
            return false;
        }
        memcpy(portBuf, p + n + 1, m);
        portBuf[m] = 0;
        port = portBuf;
    }

    struct addrinfo hints = { 0 }, *res, *ai;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(host, port, &hints, &res) != 0)
    {
        return false;
    }
    bool ok = false;
    for (ai = res; ai && !ok; ai = ai->ai_next)
    {
        int fd = socket(ai->ai_family, ai->ai_socktype, ai->ai_protocol);
        if (fd < 0)
        {
            continue;
        }
        fcntl(fd, F_SETFL, O_NONBLOCK);
        if (connect(fd, ai->ai_addr, ai->ai_addrlen) == 0)
        {
            ok = true;
        }
        else
        {
            struct pollfd pfd = { fd, POLLOUT, 0 };
            int err = 0;
            socklen_t len = sizeof(err);
            ok = poll(&pfd, 1, CONNECT_TIMEOUT_MS) == 1 &&
                 getsockopt(fd, SOL_SOCKET, SO_ERROR, &err, &len) == 0 && err == 0;
        }
        close(fd);
    }
    freeaddrinfo(res);
    return ok;
}

typedef struct
{
    Client *client;
    unsigned int attempt;
    char *url;
} Attempt;

static void *connectWorker(void *arg)
{
    Attempt *a = arg;
    Client *c = a->client;
    bool ok = reachable(a->url);

    pthread_mutex_lock(&c->lock);
    bool current = !c->destroyed && c->connecting && c->attempt == a->attempt;
    EventCallback cb = c->callback;
    if (current)
    {
        c->connecting = false;
        c->apiConnected = ok;
        c->voiceConnected = ok;
        note(c, "connect %s: %s", a->url, ok ? "connected" : "unreachable");
    }
    pthread_mutex_unlock(&c->lock);

    if (current && ok)
    {
        notify(cb, EV_API_CONNECTED, NULL);
        notify(cb, EV_VOICE_CONNECTED, NULL);
    }
    else if (current)
    {
        int error = API_CONNECTION_ERROR;
        notify(cb, EV_API_ERROR, &error);
    }
    free(a->url);
    free(a);
    release(c);
    return NULL;
}

void *ATCClient_Create(const char *clientName, const char *resourcePath, const char *baseUrl,
                       const char *logFilePath)
{
    Client *c = calloc(1, sizeof(Client));
    pthread_mutex_init(&c->lock, NULL);
    c->refs = 1;
    c->baseUrl = copy(baseUrl);
    c->gainAll = 1.0f;
    c->log = logFilePath ? fopen(logFilePath, "a") : NULL;
    note(c, "created %s for %s", clientName ? clientName : "", c->baseUrl);
    return c;
}

void ATCClient_Destroy(void *h)
{
    Client *c = h;
    if (!c)
    {
        return;
    }
    pthread_mutex_lock(&c->lock);
    c->destroyed = true;
    c->callback = NULL;
    pthread_mutex_unlock(&c->lock);
    release(c);
}

#define LOCKED(c, body)                   \
    do                                    \
    {                                     \
        pthread_mutex_lock(&(c)->lock);   \
        body;                             \
        pthread_mutex_unlock(&(c)->lock); \
    } while (0)

#define RADIO_SET(name, field)                                      \
    void ATCClient_##name(void *h, unsigned int freq, bool active) \
    {                                                               \
        Client *c = h;                                              \
        LOCKED(c, Radio *r = find(c, freq); if (r) { r->field = active;  \
            note(c, #name " %u %s", freq, active ? "on" : "off"); });  \
    }

#define RADIO_GET(name, expr)                                  \
    bool ATCClient_##name(void *h, unsigned int freq)         \
    {                                                          \
        Client *c = h;                                         \
        bool v = false;                                        \
        LOCKED(c, Radio *r = find(c, freq); v = r && (expr)); \
        return v;                                              \
    }

#define BOOL_GET(name, expr)        \
    bool ATCClient_##name(void *h)  \
    {                               \
        Client *c = h;              \
        bool v;                     \
        LOCKED(c, v = (expr));      \
        return v;                   \
    }

bool ATCClient_IsInitialized(void *h)
{
    return h != NULL;
}

void ATCClient_SetCredentials(void *h, const char *username, const char *password)
{
    Client *c = h;
    LOCKED(c, replace(&c->username, username); replace(&c->password, password));
}

void ATCClient_SetCallsign(void *h, const char *callsign)
{
    Client *c = h;
    LOCKED(c, replace(&c->callsign, callsign));
}

void ATCClient_SetClientPosition(void *h, double lat, double lon, double altMsl, double altAgl)
{
    Client *c = h;
    LOCKED(c, c->lat = lat; c->lon = lon; c->altMsl = altMsl; c->altAgl = altAgl);
}

BOOL_GET(IsVoiceConnected, c->voiceConnected)
BOOL_GET(IsAPIConnected, c->apiConnected)
BOOL_GET(GetEnableInputFilters, c->inputFilters)
BOOL_GET(IsAudioRunning, c->audioRunning)

bool ATCClient_Connect(void *h)
{
    Client *c = h;
    pthread_mutex_lock(&c->lock);
    if (c->connecting || c->voiceConnected)
    {
        pthread_mutex_unlock(&c->lock);
        return false;
    }
    Attempt *a = malloc(sizeof(Attempt));
    a->client = c;
    a->attempt = ++c->attempt;
    a->url = copy(c->baseUrl);
    c->connecting = true;
    c->refs++;
    pthread_mutex_unlock(&c->lock);

    pthread_t thread;
    if (pthread_create(&thread, NULL, connectWorker, a) != 0)
    {
        LOCKED(c, c->connecting = false);
        free(a->url);
        free(a);
        release(c);
        return false;
    }
    pthread_detach(thread);
    return true;
}

/* Drops a pending attempt; a live connection reports voice then API disconnected on the caller's thread. */
void ATCClient_Disconnect(void *h)
{
    Client *c = h;
    pthread_mutex_lock(&c->lock);
    bool wasConnected = c->voiceConnected || c->apiConnected;
    c->connecting = false;
    c->attempt++;
    c->voiceConnected = false;
    c->apiConnected = false;
    c->ptt = false;
    EventCallback cb = c->callback;
    note(c, "disconnect");
    pthread_mutex_unlock(&c->lock);
    if (wasConnected)
    {
        notify(cb, EV_VOICE_DISCONNECTED, NULL);
        notify(cb, EV_API_DISCONNECTED, NULL);
    }
}

void ATCClient_SetAudioApi(void *h, unsigned int api)
{
    Client *c = h;
    LOCKED(c, c->audioApi = api);
}

void ATCClient_GetAudioApis(void *h, AudioApiCallback callback)
{
    callback(0, "Stand-in audio");
}

void ATCClient_SetAudioInputDevice(void *h, const char *device)
{
    Client *c = h;
    LOCKED(c, replace(&c->inputDevice, device); note(c, "inputDevice %s", c->inputDevice));
}

void ATCClient_GetAudioInputDevices(void *h, unsigned int api, AudioInterfaceCallback callback)
{
    callback(INPUT_DEVICES[0][0], INPUT_DEVICES[0][1], true);
}

char *ATCClient_GetDefaultAudioInputDevice(void *h, unsigned int api)
{
    return copy(INPUT_DEVICES[0][0]);
}

void ATCClient_SetAudioOutputDevice(void *h, const char *device)
{
    Client *c = h;
    LOCKED(c, replace(&c->outputDevice, device); note(c, "outputDevice %s", c->outputDevice));
}

void ATCClient_SetAudioSpeakersOutputDevice(void *h, const char *device)
{
    Client *c = h;
    LOCKED(c, replace(&c->speakerDevice, device); note(c, "speakerDevice %s", c->speakerDevice));
}

void ATCClient_GetAudioOutputDevices(void *h, unsigned int api, AudioInterfaceCallback callback)
{
    callback(OUTPUT_DEVICES[0][0], OUTPUT_DEVICES[0][1], true);
    callback(OUTPUT_DEVICES[1][0], OUTPUT_DEVICES[1][1], false);
}

char *ATCClient_GetDefaultAudioOutputDevice(void *h, unsigned int api)
{
    return copy(OUTPUT_DEVICES[0][0]);
}

double ATCClient_GetInputPeak(void *h)
{
    return 0.0;
}

double ATCClient_GetInputVu(void *h)
{
    return 0.0;
}

void ATCClient_SetEnableInputFilters(void *h, bool enable)
{
    Client *c = h;
    LOCKED(c, c->inputFilters = enable);
}

void ATCClient_SetEnableOutputEffects(void *h, bool enable)
{
    Client *c = h;
    LOCKED(c, c->outputEffects = enable);
}

void ATCClient_StartAudio(void *h)
{
    Client *c = h;
    LOCKED(c, c->audioRunning = true);
}

void ATCClient_StopAudio(void *h)
{
    Client *c = h;
    LOCKED(c, c->audioRunning = false);
}

RADIO_SET(SetTx, tx)
RADIO_SET(SetRx, rx)
RADIO_SET(SetXc, xc)
RADIO_SET(SetCrossCoupleAcross, xca)
RADIO_SET(SetOnHeadset, onHeadset)

/* Active means live on air: transmitting while PTT is down; nothing is ever received. */
RADIO_GET(GetTxActive, r->tx && c->ptt && c->voiceConnected)
RADIO_GET(GetRxActive, false)
RADIO_GET(GetOnHeadset, r->onHeadset)
RADIO_GET(GetTxState, r->tx)
RADIO_GET(GetRxState, r->rx)
RADIO_GET(GetXcState, r->xc)
RADIO_GET(GetCrossCoupleAcrossState, r->xca)
RADIO_GET(IsFrequencyActive, true)

void ATCClient_SetTransceivers(void *h, unsigned int freq, int count, const StationTransceiver *transceivers)
{
    Client *c = h;
    LOCKED(c, Radio *r = find(c, freq); if (r) r->transceiverCount = count);
}

void ATCClient_UseTransceiversFromStation(void *h, const char *station, unsigned int freq)
{
    Client *c = h;
    LOCKED(c, Radio *r = find(c, freq); if (r) replace(&r->station, station));
}

/* Station data comes from the voice network, which this stand-in does not have. */
void ATCClient_FetchTransceiverInfo(void *h, const char *station)
{
}

void ATCClient_FetchStationVccs(void *h, const char *station)
{
}

void ATCClient_GetStation(void *h, const char *station)
{
}

int ATCClient_GetTransceiverCountForStation(void *h, const char *station)
{
    Client *c = h;
    int n = 0;
    LOCKED(c, for (int i = 0; i < c->radioCount; i++) if (strcmp(c->radios[i].station, station) == 0)
        n += c->radios[i].transceiverCount);
    return n;
}

int ATCClient_GetTransceiverCountForFrequency(void *h, unsigned int freq)
{
    Client *c = h;
    int n = 0;
    LOCKED(c, Radio *r = find(c, freq); if (r) n = r->transceiverCount);
    return n;
}

void ATCClient_SetPtt(void *h, bool ptt)
{
    Client *c = h;
    LOCKED(c, c->ptt = ptt; note(c, "ptt %s", ptt ? "down" : "up"));
}

char *ATCClient_LastTransmitOnFreq(void *h, unsigned int freq)
{
    return copy("");
}

void ATCClient_SetRadioGainAll(void *h, float gain)
{
    Client *c = h;
    LOCKED(c, c->gainAll = gain; for (int i = 0; i < c->radioCount; i++) c->radios[i].gain = gain);
}

void ATCClient_SetRadioGain(void *h, unsigned int freq, float gain)
{
    Client *c = h;
    LOCKED(c, Radio *r = find(c, freq); if (r) r->gain = gain);
}

void ATCClient_SetPlaybackChannelAll(void *h, int channel)
{
    Client *c = h;
    LOCKED(c, c->channelAll = channel; for (int i = 0; i < c->radioCount; i++) c->radios[i].channel = channel);
}

void ATCClient_SetPlaybackChannel(void *h, unsigned int freq, int channel)
{
    Client *c = h;
    LOCKED(c, Radio *r = find(c, freq); if (r) r->channel = channel);
}

int ATCClient_GetPlaybackChannel(void *h, unsigned int freq)
{
    Client *c = h;
    int v = 0;
    LOCKED(c, Radio *r = find(c, freq); v = r ? r->channel : c->channelAll);
    return v;
}

/* A frequency is added listening (RX on); adding one already there is refused. */
bool ATCClient_AddFrequency(void *h, unsigned int freq, const char *station)
{
    Client *c = h;
    bool added = false;
    pthread_mutex_lock(&c->lock);
    if (!find(c, freq))
    {
        c->radios = realloc(c->radios, (c->radioCount + 1) * sizeof(Radio));
        c->radios[c->radioCount++] = (Radio){ .freq = freq, .rx = true, .onHeadset = true, .gain = c->gainAll,
                                              .channel = c->channelAll, .station = copy(station) };
        added = true;
        note(c, "add %u %s", freq, station ? station : "");
    }
    pthread_mutex_unlock(&c->lock);
    return added;
}

void ATCClient_RemoveFrequency(void *h, unsigned int freq)
{
    Client *c = h;
    LOCKED(c, Radio *r = find(c, freq); if (r) {
        free(r->station);
        *r = c->radios[--c->radioCount];
        note(c, "remove %u", freq);
    });
}

void ATCClient_Reset(void *h)
{
    Client *c = h;
    LOCKED(c, for (int i = 0; i < c->radioCount; i++) free(c->radios[i].station); c->radioCount = 0; c->ptt = false);
}

void ATCClient_FreeString(void *h, char *str)
{
    free(str);
}

void ATCClient_SetHardware(void *h, int hardware)
{
    Client *c = h;
    LOCKED(c, c->hardware = hardware);
}

void ATCClient_RaiseClientEvent(void *h, EventCallback callback)
{
    Client *c = h;
    LOCKED(c, c->callback = callback);
}
