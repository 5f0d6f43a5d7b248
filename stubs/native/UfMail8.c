/* U8 邮件组件 UfMail8.dll 的替身：把收到的邮件记入环境变量 U8_NATIVE_LOG 指定的文件，并回答成功。 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static void record(const char *what, const char *a, const char *b, const char *c)
{
    const char *path = getenv("U8_NATIVE_LOG");
    FILE *f = path ? fopen(path, "a") : NULL;
    if (!f) return;
    fprintf(f, "%s|%s|%s|%s\n", what, a ? a : "", b ? b : "", c ? c : "");
    fclose(f);
}

int IniSend(void) { return 1; }

int CloseSend(void) { return 1; }

int GetSetupInfo(void *info) { return 0; }

int Warn_NoFile(int sendType, const char *address, const char *contentType, const char *content, const char *topic, char **error)
{
    record("mail", address, topic, content);
    *error = strdup("");
    return 1;
}
