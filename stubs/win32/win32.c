/*
 * Stand-in for the few user32.dll and gdi32.dll calls that src/Win32.cs declares, for running the
 * library under Mono on Linux, where there is no Windows. It is not Windows: its windows are the
 * lines of the text file named by WIN32_WINDOWS, read on every call, one window a line with four
 * tab-separated fields: handle, parent handle (0 for the desktop), class name and picture file (a
 * relative path is taken from the windows file's folder). A window's client area is its picture.
 * Bitmaps are libgdiplus bitmaps, which is what Mono's Image.FromHbitmap expects. PostMessage and
 * SendMessage append "hwnd msg wParam lParam" as a line to the file named by WIN32_MESSAGES.
 * AssistGameHelper.dll.config maps user32.dll and gdi32.dll to this library.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { int left, top, right, bottom; } RECT;
typedef struct { unsigned int version; void *callback; int suppress_thread; int suppress_codecs; } StartupInput;

int GdiplusStartup(uintptr_t *token, const StartupInput *input, void *output);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
int GdipLoadImageFromFile(const uint16_t *file, void **image);
int GdipGetImageWidth(void *image, unsigned int *width);
int GdipGetImageHeight(void *image, unsigned int *height);
int GdipGetImageGraphicsContext(void *image, void **graphics);
int GdipDrawImageRectI(void *graphics, void *image, int x, int y, int width, int height);
int GdipDeleteGraphics(void *graphics);
int GdipDisposeImage(void *image);

#define PIXEL_FORMAT_32BPP_ARGB 0x26200A

struct window { intptr_t handle, parent; char cls[128], picture[512]; };
#define MAX_WINDOWS 64
/* A memory DC: the bitmap selected into it. A window DC is the window's handle itself. */
struct memdc { void *bitmap; };

/* Reads the windows file into w, at most max windows, and gives how many it read. */
static int read_windows(struct window *w, int max)
{
    const char *path = getenv("WIN32_WINDOWS");
    FILE *f = path ? fopen(path, "r") : NULL;
    const char *slash = path ? strrchr(path, '/') : NULL;
    char line[1024];
    int n = 0;
    if (!f)
        return 0;
    while (n < max && fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        char *handle = strtok(line, "\t"), *parent = strtok(NULL, "\t");
        char *cls = strtok(NULL, "\t"), *file = strtok(NULL, "\t");
        if (!handle || !parent || !cls)
            continue;
        if (!file)
            file = "";
        w[n].handle = (intptr_t)strtoll(handle, NULL, 0);
        w[n].parent = (intptr_t)strtoll(parent, NULL, 0);
        snprintf(w[n].cls, sizeof w[n].cls, "%s", cls);
        if (file[0] && file[0] != '/' && slash)
            snprintf(w[n].picture, sizeof w[n].picture, "%.*s/%s", (int)(slash - path), path, file);
        else
            snprintf(w[n].picture, sizeof w[n].picture, "%s", file);
        n++;
    }
    fclose(f);
    return n;
}

static int find_window(intptr_t hwnd, struct window *out)
{
    struct window w[MAX_WINDOWS];
    int n = read_windows(w, MAX_WINDOWS);
    for (int i = 0; i < n; i++) {
        if (hwnd && w[i].handle == hwnd) {
            *out = w[i];
            return 1;
        }
    }
    return 0;
}

static void start_gdiplus(void)
{
    static int started;
    uintptr_t token;
    StartupInput input = { 1, NULL, 0, 0 };
    if (!started)
        started = GdiplusStartup(&token, &input, NULL) == 0;
}

/* Loads the window's picture, or gives NULL. */
static void *load_picture(intptr_t hwnd)
{
    struct window w;
    uint16_t name[512];
    void *image = NULL;
    int i;
    if (!find_window(hwnd, &w))
        return NULL;
    for (i = 0; w.picture[i] && i < 511; i++)
        name[i] = (unsigned char)w.picture[i];
    name[i] = 0;
    start_gdiplus();
    if (GdipLoadImageFromFile(name, &image) != 0)
        return NULL;
    return image;
}

int GetClientRect(intptr_t hwnd, RECT *rect)
{
    unsigned int width = 0, height = 0;
    void *image = load_picture(hwnd);
    memset(rect, 0, sizeof *rect);
    if (!image)
        return 0;
    GdipGetImageWidth(image, &width);
    GdipGetImageHeight(image, &height);
    GdipDisposeImage(image);
    rect->right = (int)width;
    rect->bottom = (int)height;
    return 1;
}

intptr_t GetWindowDC(intptr_t hwnd)
{
    struct window w;
    return find_window(hwnd, &w) ? hwnd : 0;
}

int ReleaseDC(intptr_t hwnd, intptr_t hdc)
{
    return 1;
}

void *CreateCompatibleDC(intptr_t hdc)
{
    return calloc(1, sizeof(struct memdc));
}

int DeleteDC(struct memdc *hdc)
{
    free(hdc);
    return 1;
}

void *CreateCompatibleBitmap(intptr_t hdc, int width, int height)
{
    void *bitmap = NULL;
    start_gdiplus();
    if (GdipCreateBitmapFromScan0(width, height, 0, PIXEL_FORMAT_32BPP_ARGB, NULL, &bitmap) != 0)
        return NULL;
    return bitmap;
}

void *SelectObject(struct memdc *hdc, void *object)
{
    void *old;
    if (!hdc)
        return NULL;
    old = hdc->bitmap;
    hdc->bitmap = object;
    return old;
}

int DeleteObject(void *object)
{
    return object && GdipDisposeImage(object) == 0;
}

int PrintWindow(intptr_t hwnd, struct memdc *hdc, unsigned int flags)
{
    void *image, *graphics = NULL;
    unsigned int width = 0, height = 0;
    if (!hdc || !hdc->bitmap || !(image = load_picture(hwnd)))
        return 0;
    GdipGetImageWidth(image, &width);
    GdipGetImageHeight(image, &height);
    if (GdipGetImageGraphicsContext(hdc->bitmap, &graphics) == 0) {
        GdipDrawImageRectI(graphics, image, 0, 0, (int)width, (int)height);
        GdipDeleteGraphics(graphics);
    }
    GdipDisposeImage(image);
    return graphics != NULL;
}

intptr_t FindWindowEx(intptr_t parent, intptr_t after, const char *cls, intptr_t title)
{
    struct window w[MAX_WINDOWS];
    int n = read_windows(w, MAX_WINDOWS), i = 0;
    if (after) {
        while (i < n && w[i].handle != after)
            i++;
        i++;
    }
    for (; i < n; i++) {
        if (w[i].parent == parent && (!cls || strcmp(w[i].cls, cls) == 0))
            return w[i].handle;
    }
    return 0;
}

static int message(intptr_t hwnd, int msg, int wparam, int lparam)
{
    const char *path = getenv("WIN32_MESSAGES");
    FILE *f = path ? fopen(path, "a") : NULL;
    if (!f)
        return 0;
    fprintf(f, "%ld %d %d %d\n", (long)hwnd, msg, wparam, lparam);
    fclose(f);
    return 1;
}

int PostMessage(intptr_t hwnd, int msg, int wparam, int lparam)
{
    return message(hwnd, msg, wparam, lparam);
}

int SendMessage(intptr_t hwnd, int msg, int wparam, int lparam)
{
    message(hwnd, msg, wparam, lparam);
    return 0;
}
