/* Stand-in for the platform's native client kernel ClientKernel3D: it keeps the callbacks the game
 * registers, logs what the client sends (one line each, to stdout or to the file named by
 * KERNEL_OUT), and reads the nickname out of a user record. It talks to no server. */
#include <string.h>
#include "emit.h"

/* Byte offset of szNickName in CMD.TagUserData (Sequential, Pack = 4), as Marshal.OffsetOf gives. */
#define NICKNAME_OFFSET 64
#define NAME_LEN 32

typedef struct { unsigned short wMainCmdID, wSubCmdID; } CMD_Command;

typedef void (*CloseGameFrameFn)(void);
typedef int (*SceneFn)(unsigned char cbGameStatus, const void *data, unsigned short size);
typedef int (*MessageFn)(CMD_Command cmd, const void *data, unsigned short size);
typedef void (*UserEventFn)(const void *userData, unsigned short wChairID, int bLookonUser);

static CloseGameFrameFn on_close;
static SceneFn on_scene;
static MessageFn on_message;
static UserEventFn on_user_enter, on_user_leave, on_user_status, on_user_score;

EXPORT void GameKernInit(void *winID) { (void)winID; }

EXPORT int InitClientKernel(const char *comLine)
{
    const char *s = comLine ? comLine : "";
    char *line = malloc(strlen(s) + 32);
    if (!line) return 0;
    sprintf(line, "kernel: InitClientKernel %s", s);
    emit(line);
    free(line);
    return *s != '\0';
}

EXPORT int DestroyClientKernel(void)
{
    emit("kernel: DestroyClientKernel");
    return 1;
}

EXPORT void SendReady(void) { emit("kernel: SendReady"); }

EXPORT int SendNullData(unsigned short sub)
{
    char line[48];
    sprintf(line, "kernel: SendNullData sub=%u", (unsigned)sub);
    emit(line);
    return 1;
}

EXPORT int SendData(unsigned short sub, const void *data, unsigned short size)
{
    const unsigned char *p = data;
    unsigned n = p ? size : 0;
    char *line = malloc(64 + 3 * (size_t)n);
    char *w;
    unsigned i;
    if (!line) return 0;
    w = line + sprintf(line, "kernel: SendData sub=%u size=%u data=", (unsigned)sub, (unsigned)size);
    for (i = 0; i < n; i++)
        w += sprintf(w, i ? " %02x" : "%02x", p[i]);
    emit(line);
    free(line);
    return 1;
}

EXPORT void SetWindowsHTCaption(int bMove)
{
    char line[48];
    sprintf(line, "kernel: SetWindowsHTCaption %d", bMove ? 1 : 0);
    emit(line);
}

EXPORT void SetCallCloseGameFrame(CloseGameFrameFn fn) { on_close = fn; }
EXPORT void SetCallScenebackTemp(SceneFn fn) { on_scene = fn; }
EXPORT void SetCallMessageback(MessageFn fn) { on_message = fn; }
EXPORT void SetEventUserEnter(UserEventFn fn) { on_user_enter = fn; }
EXPORT void SetEventUserLeave(UserEventFn fn) { on_user_leave = fn; }
EXPORT void SetEventUserStatus(UserEventFn fn) { on_user_status = fn; }
EXPORT void SetEventUserScore(UserEventFn fn) { on_user_score = fn; }

/* Decodes szNickName (UTF-8, zero-terminated, at most 32 bytes) into a static zero-terminated
 * UTF-16 buffer. Handles 1-3 byte sequences; anything else becomes U+FFFD. */
EXPORT const unsigned short *GetNickName(const void *userData)
{
    static unsigned short out[NAME_LEN + 1];
    const unsigned char *s = userData ? (const unsigned char *)userData + NICKNAME_OFFSET : NULL;
    int len = 0, i = 0, k = 0;
    while (s && len < NAME_LEN && s[len]) len++;
    while (i < len) {
        unsigned c = s[i], need, cp;
        if (c < 0x80) { need = 0; cp = c; }
        else if ((c & 0xE0) == 0xC0) { need = 1; cp = c & 0x1F; }
        else if ((c & 0xF0) == 0xE0) { need = 2; cp = c & 0x0F; }
        else { out[k++] = 0xFFFD; i++; continue; }
        i++;
        while (need && i < len && (s[i] & 0xC0) == 0x80) { cp = (cp << 6) | (s[i] & 0x3F); i++; need--; }
        out[k++] = need ? 0xFFFD : (unsigned short)cp;
    }
    out[k] = 0;
    return out;
}

EXPORT unsigned short GetLevelIndex(unsigned int dwScore) { (void)dwScore; return 0; }
