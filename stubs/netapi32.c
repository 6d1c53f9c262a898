/* Stand-in for the Windows share service (Netapi32): a share table in process memory. */
#include <iconv.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef uint16_t wchar16;

/* SHARE_INFO_502: 72 bytes on x86_64. */
typedef struct {
	wchar16 *netname;
	uint32_t type;
	wchar16 *remark;
	uint32_t permissions;
	uint32_t max_uses;
	uint32_t current_uses;
	wchar16 *path;
	wchar16 *passwd;
	uint32_t reserved;
	void *security_descriptor;
} share_info_502;

enum { OK = 0, INVALID_LEVEL = 124, UNKNOWN_DEV_DIR = 2116, DUPLICATE_SHARE = 2118, NET_NAME_NOT_FOUND = 2310 };

static share_info_502 *shares;
static size_t count;

static size_t wlen(const wchar16 *s)
{
	size_t n = 0;
	while (s && s[n])
		n++;
	return n;
}

static wchar16 *wcopy(const wchar16 *s, wchar16 *to)
{
	size_t n = (wlen(s) + 1) * sizeof(wchar16);
	if (!to)
		to = malloc(n);
	if (s)
		memcpy(to, s, n);
	else
		to[0] = 0;
	return to;
}

/* Share names are compared without regard to ASCII case, as the share service does. */
static int same_name(const wchar16 *a, const wchar16 *b)
{
	for (;; a++, b++) {
		wchar16 x = *a >= 'a' && *a <= 'z' ? *a - 32 : *a, y = *b >= 'a' && *b <= 'z' ? *b - 32 : *b;
		if (x != y)
			return 0;
		if (!x)
			return 1;
	}
}

static long find(const wchar16 *name)
{
	for (size_t i = 0; i < count; i++)
		if (same_name(shares[i].netname, name))
			return (long)i;
	return -1;
}

static int is_directory(const wchar16 *path)
{
	size_t in = wlen(path) * sizeof(wchar16), out = in * 2 + 1;
	char *utf8 = calloc(out, 1), *to = utf8, *from = (char *)path;
	struct stat st;
	iconv_t cd = iconv_open("UTF-8", "UTF-16LE");
	iconv(cd, &from, &in, &to, &out);
	iconv_close(cd);
	int dir = *utf8 && stat(utf8, &st) == 0 && S_ISDIR(st.st_mode);
	free(utf8);
	return dir;
}

uint32_t NetShareAdd(const wchar16 *server, uint32_t level, const share_info_502 *info, uint32_t *parm_err)
{
	(void)server;
	if (parm_err)
		*parm_err = 0;
	if (level != 502)
		return INVALID_LEVEL;
	if (find(info->netname) >= 0)
		return DUPLICATE_SHARE;
	if (!is_directory(info->path))
		return UNKNOWN_DEV_DIR;
	shares = realloc(shares, (count + 1) * sizeof *shares);
	share_info_502 *s = &shares[count++];
	*s = *info;
	s->netname = wcopy(info->netname, NULL);
	s->remark = wcopy(info->remark, NULL);
	s->path = wcopy(info->path, NULL);
	s->passwd = NULL;
	s->security_descriptor = NULL;
	return OK;
}

uint32_t NetShareDel(const wchar16 *server, const wchar16 *netname, uint32_t reserved)
{
	(void)server;
	(void)reserved;
	long i = find(netname);
	if (i < 0)
		return NET_NAME_NOT_FOUND;
	free(shares[i].netname);
	free(shares[i].remark);
	free(shares[i].path);
	memmove(&shares[i], &shares[i + 1], (count - i - 1) * sizeof *shares);
	count--;
	return OK;
}

/* Returns every share in one block: the records, then their strings. */
uint32_t NetShareEnum(const wchar16 *server, uint32_t level, void **buffer, int32_t prefmaxlen,
	uint32_t *entries_read, uint32_t *total_entries, uint32_t *resume_handle)
{
	(void)server;
	(void)prefmaxlen;
	*buffer = NULL;
	*entries_read = *total_entries = 0;
	if (resume_handle)
		*resume_handle = 0;
	if (level != 502)
		return INVALID_LEVEL;
	if (!count)
		return OK;
	size_t size = count * sizeof *shares;
	for (size_t i = 0; i < count; i++)
		size += (wlen(shares[i].netname) + wlen(shares[i].remark) + wlen(shares[i].path) + 3) * sizeof(wchar16);
	share_info_502 *out = malloc(size);
	wchar16 *text = (wchar16 *)(out + count);
	for (size_t i = 0; i < count; i++) {
		out[i] = shares[i];
		out[i].netname = wcopy(shares[i].netname, text);
		text += wlen(text) + 1;
		out[i].remark = wcopy(shares[i].remark, text);
		text += wlen(text) + 1;
		out[i].path = wcopy(shares[i].path, text);
		text += wlen(text) + 1;
	}
	*buffer = out;
	*entries_read = *total_entries = (uint32_t)count;
	return OK;
}

uint32_t NetApiBufferFree(void *buffer)
{
	free(buffer);
	return OK;
}
