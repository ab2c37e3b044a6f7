/* A plain stand-in for Windows' Netapi32 on Linux: NetServerEnum lists the computers named in
   setting STUB_COMPUTERS (comma-separated, default localhost) as SERVER_INFO_100 entries with
   UTF-16 names; an empty list fails as Windows does when no browser server is found. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_NO_BROWSER_SERVERS_FOUND 6118

typedef struct
{
	uint32_t sv100_platform_id;
	uint16_t *sv100_name;
} SERVER_INFO_100;

int NetServerEnum(const uint16_t *servername, uint32_t level, void **bufptr, uint32_t prefmaxlen,
	uint32_t *entriesread, uint32_t *totalentries, uint32_t servertype, const uint16_t *domain, uint32_t *resume_handle)
{
	const char *names = getenv("STUB_COMPUTERS");
	if(names == NULL)
		names = "localhost";
	size_t length = strlen(names);
	uint32_t count = length > 0;
	for(size_t i = 0; i < length; i++)
		count += names[i] == ',';
	if(count == 0)
		return ERROR_NO_BROWSER_SERVERS_FOUND;
	/* one buffer: the entries, then their names */
	SERVER_INFO_100 *info = malloc(count * sizeof(SERVER_INFO_100) + (length + 1) * sizeof(uint16_t));
	uint16_t *name = (uint16_t *)(info + count);
	uint32_t entry = 0;
	info[0].sv100_name = name;
	for(size_t i = 0; i <= length; i++)
	{
		if(names[i] == ',' || names[i] == '\0')
		{
			info[entry].sv100_platform_id = 500;
			*name++ = 0;
			if(++entry < count)
				info[entry].sv100_name = name;
		}
		else
			*name++ = (unsigned char)names[i];
	}
	*bufptr = info;
	*entriesread = *totalentries = count;
	return 0;
}

int NetApiBufferFree(void *buffer)
{
	free(buffer);
	return 0;
}
