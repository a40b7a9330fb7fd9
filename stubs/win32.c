/*
 * Stand-in for the Windows functions that the library calls from kernel32.dll and user32.dll,
 * for Linux, where neither exists. stubs.targets builds it with gcc into libkernel32.dll.so and
 * libuser32.dll.so, the names .NET's loader tries for those DLLs. It keeps its own state: whether
 * the process has a console (from the start when standard output is a terminal) and one console
 * window with a shown state and two style values. Failures set errno, which .NET reads as the
 * last error on Linux.
 */
#include <errno.h>
#include <stdint.h>
#include <unistd.h>

#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define GWL_STYLE (-16)
#define GWL_EXSTYLE (-20)
#define SW_HIDE 0

static int has_console = -1;
static int window_shown = 1;
static uint32_t window_style;
static uint32_t window_exstyle;

static int console_present(void)
{
    if (has_console < 0)
        has_console = isatty(STDOUT_FILENO);
    return has_console;
}

int AttachConsole(uint32_t process_id)
{
    (void)process_id;
    errno = console_present() ? ERROR_ACCESS_DENIED : ERROR_INVALID_HANDLE;
    return 0;
}

int AllocConsole(void)
{
    if (console_present()) {
        errno = ERROR_ACCESS_DENIED;
        return 0;
    }
    has_console = 1;
    return 1;
}

int FreeConsole(void)
{
    if (!console_present()) {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    has_console = 0;
    return 1;
}

void *GetConsoleWindow(void)
{
    return console_present() ? (void *)&window_style : 0;
}

int ShowWindow(void *window, int command)
{
    int was_shown = window_shown;
    (void)window;
    window_shown = command != SW_HIDE;
    return was_shown;
}

static uint32_t *window_long(int index)
{
    if (index == GWL_STYLE)
        return &window_style;
    if (index == GWL_EXSTYLE)
        return &window_exstyle;
    errno = ERROR_INVALID_HANDLE;
    return 0;
}

uint32_t GetWindowLong(void *window, int index)
{
    uint32_t *value = window_long(index);
    (void)window;
    return value ? *value : 0;
}

uint32_t SetWindowLong(void *window, int index, uint32_t new_value)
{
    uint32_t *value = window_long(index);
    uint32_t old_value;
    (void)window;
    if (!value)
        return 0;
    old_value = *value;
    *value = new_value;
    return old_value;
}
