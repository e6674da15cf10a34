/* Stands in for the native sound player library audioplayer: keeps each player's file, volume and
   playing/looping state with no audio. A one-shot play "finishes" after PLAY_MS on a worker thread and
   calls the player's done callback; a loop plays until stopped; stop cancels a pending finish.
   Each change of a player's state is reported as a line on standard error. */
#include <pthread.h>
#include <stdbool.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define PLAY_MS 200

typedef void (*DoneCallback)(void);

typedef struct
{
    char *path;
    float volume;
    bool playing, looping;
    unsigned int generation;
    DoneCallback callback;
} Player;

static pthread_mutex_t sLock = PTHREAD_MUTEX_INITIALIZER;
static Player *sPlayers;
static unsigned int sCount;

static void report(unsigned int index, const char *state)
{
    fprintf(stderr, "audioplayer: %u %s %s\n", index, state, sPlayers[index].path);
}

static Player *get(unsigned int index)
{
    return index < sCount ? &sPlayers[index] : NULL;
}

unsigned int createPlayer(const char *path)
{
    pthread_mutex_lock(&sLock);
    sPlayers = realloc(sPlayers, (sCount + 1) * sizeof(Player));
    sPlayers[sCount] = (Player){ .path = strdup(path ? path : ""), .volume = 1.0f };
    unsigned int index = sCount++;
    report(index, "created");
    pthread_mutex_unlock(&sLock);
    return index;
}

typedef struct
{
    unsigned int index, generation;
} Pending;

static void *finish(void *arg)
{
    Pending p = *(Pending *)arg;
    free(arg);
    usleep(PLAY_MS * 1000);

    pthread_mutex_lock(&sLock);
    Player *player = get(p.index);
    DoneCallback callback = NULL;
    if (player->generation == p.generation && player->playing)
    {
        player->playing = false;
        callback = player->callback;
        report(p.index, "done");
    }
    pthread_mutex_unlock(&sLock);

    if (callback)
    {
        callback();
    }
    return NULL;
}

static void start(unsigned int index, bool looping)
{
    pthread_mutex_lock(&sLock);
    Player *player = get(index);
    Pending *pending = NULL;
    if (player)
    {
        player->playing = true;
        player->looping = looping;
        player->generation++;
        report(index, looping ? "looping" : "playing");
        if (!looping)
        {
            pending = malloc(sizeof(Pending));
            *pending = (Pending){ index, player->generation };
        }
    }
    pthread_mutex_unlock(&sLock);

    pthread_t thread;
    if (pending && pthread_create(&thread, NULL, finish, pending) == 0)
    {
        pthread_detach(thread);
    }
    else
    {
        free(pending);
    }
}

void play(unsigned int index)
{
    start(index, false);
}

void loop(unsigned int index)
{
    start(index, true);
}

void stop(unsigned int index)
{
    pthread_mutex_lock(&sLock);
    Player *player = get(index);
    if (player)
    {
        player->playing = false;
        player->looping = false;
        player->generation++;
        report(index, "stopped");
    }
    pthread_mutex_unlock(&sLock);
}

void setVolume(unsigned int index, float volume)
{
    pthread_mutex_lock(&sLock);
    Player *player = get(index);
    if (player)
    {
        player->volume = volume;
    }
    pthread_mutex_unlock(&sLock);
}

void setCallback(unsigned int index, DoneCallback callback)
{
    pthread_mutex_lock(&sLock);
    Player *player = get(index);
    if (player)
    {
        player->callback = callback;
    }
    pthread_mutex_unlock(&sLock);
}
