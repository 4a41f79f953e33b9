/* Stand-in for the one Windows call the library makes, kernel32's GetPrivateProfileString:
   a plain ini read. Section and key match without regard to case; the value is trimmed. */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *Trim(char *text)
{
    while (isspace((unsigned char)*text))
    {
        text++;
    }
    char *end = text + strlen(text);
    while (end > text && isspace((unsigned char)end[-1]))
    {
        end--;
    }
    *end = '\0';
    return text;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *retVal, int size, const char *filePath)
{
    char line[1024];
    const char *value = def != NULL ? def : "";
    int inSection = 0;
    int found = 0;
    FILE *file = fopen(filePath, "r");
    while (file != NULL && !found && fgets(line, sizeof(line), file) != NULL)
    {
        char *text = Trim(line);
        char *equals = strchr(text, '=');
        char *close = strchr(text, ']');
        if (*text == '[' && close != NULL)
        {
            *close = '\0';
            inSection = strcasecmp(Trim(text + 1), section) == 0;
        }
        else if (inSection && equals != NULL)
        {
            *equals = '\0';
            found = strcasecmp(Trim(text), key) == 0;
            if (found)
            {
                value = Trim(equals + 1);
            }
        }
    }
    if (file != NULL)
    {
        fclose(file);
    }
    if (size <= 0)
    {
        return 0;
    }
    snprintf(retVal, size, "%s", value);
    return (int)strlen(retVal);
}
