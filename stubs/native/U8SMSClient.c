/* U8 短信客户端 U8SMSClient.DLL 的替身：把收到的短信记入环境变量 U8_NATIVE_LOG 指定的文件，并回答成功。 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

unsigned long long SMSCall(const char *server, char *out, const char *in)
{
    const char *path = getenv("U8_NATIVE_LOG");
    FILE *f = path ? fopen(path, "a") : NULL;
    if (f) {
        fprintf(f, "sms|%s|%s\n", server ? server : "", in ? in : "");
        fclose(f);
    }
    strcpy(out, "OK");
    return 1;
}
