/* Stand-in for the host's native bridge FeaturesBridge.DLL. The current folder is the host's
   data folder; QB_COMPANY_GUID holds the open company's GUID. */
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

char *GetQBDataFolder(void)
{
    char folder[PATH_MAX];
    if (getcwd(folder, sizeof(folder)) == NULL)
    {
        return NULL;
    }
    char *result = malloc(strlen(folder) + 2);
    sprintf(result, "%s/", folder);
    return result;
}

void TrackLoginSync(const char *code)
{
    FILE *log = fopen("TrackLoginSync.log", "a");
    if (log != NULL)
    {
        fprintf(log, "%s\n", code);
        fclose(log);
    }
}

void GetCompanyGuid(char **companyGuid)
{
    const char *guid = getenv("QB_COMPANY_GUID");
    if (guid != NULL)
    {
        *companyGuid = strdup(guid);
    }
}

int DeleteString(char *value)
{
    free(value);
    return 1;
}
