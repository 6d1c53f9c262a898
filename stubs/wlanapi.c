/* Stand-in for the Windows WLAN service (Wlanapi): one wireless adapter and its hosted network, state in process memory. */
#include <iconv.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wchar16;
typedef struct { uint32_t length; uint8_t ssid[32]; } dot11_ssid;
typedef struct { dot11_ssid ssid; uint32_t max_peers; } connection_settings;
typedef struct { uint32_t source, code; uint8_t guid[16]; uint32_t size; void *data; } notification;
typedef void (*callback)(notification *, void *);
typedef struct { uint32_t mode; const wchar16 *profile; } connection_parameters; /* the fields read here */
typedef struct { uint32_t count, index; uint8_t guid[16]; wchar16 description[256]; uint32_t state; } interface_list;
typedef struct {
	wchar16 profile_name[256];
	dot11_ssid ssid;
	uint32_t bss_type, bssids, connectable, not_connectable_reason, phy_count, phy_types[8], more_phy_types;
	uint32_t quality, security, auth, cipher, flags, reserved;
} available_network;
typedef struct { uint32_t count, index; available_network items[]; } network_list;
typedef struct { wchar16 name[256]; uint32_t flags; } profile_info;
typedef struct { uint32_t count, index; profile_info items[]; } profile_list;
typedef struct {
	uint32_t state;
	uint8_t device[16], bssid[6];
	uint32_t phy, frequency, peers;
} hosted_status; /* with no peers, so no peer list */
typedef struct { dot11_ssid ssid; uint32_t quality; } network;

enum { OK = 0, INVALID_HANDLE = 6, NOT_SUPPORTED = 50, INVALID_PARAMETER = 87, ALREADY_EXISTS = 183,
	NOT_FOUND = 1168, BAD_PROFILE = 1206, TOO_MANY_HANDLES = 1220, INVALID_STATE = 5023 };
enum { ACM = 0x8, HOSTED_NETWORK = 0x80, SCAN_COMPLETE = 7, CONNECTION_COMPLETE = 10, DISCONNECTED = 21, STATE_CHANGE = 0x1000 };
enum { REASON_BAD_PARAMETERS = 2, REASON_READ_ONLY = 6, REASON_USER_ACTION = 17 };
enum { IDLE = 1, ACTIVE = 2, CONNECTED = 1, DISCONNECTED_STATE = 4, INVALID_PROFILE_SCHEMA = 0x80001 };
#define HANDLES 16
#define PROFILES 16
#define NETWORKS 32

static const uint8_t adapter[16] = { 0x57, 0x4c, 0x41, 0x4e, 1, 0, 0, 0, 0x80, 0, 0, 0, 0, 0, 0, 1 };
static struct { int open; callback cb; void *ctx; uint32_t mask; } clients[HANDLES];
static struct { wchar16 name[256]; wchar16 *xml; } profiles[PROFILES];
static int profile_count;
static uint32_t interface_state = DISCONNECTED_STATE;
static dot11_ssid connected_ssid;
/* Interface values by opcode: autoconf and background scan on, infrastructure, extensible station. */
static uint32_t values[13] = { [1] = 1, [2] = 1, [5] = 1, [12] = 1 };
#define SETTABLE(opcode) ((opcode) <= 12 && 0x102Eu >> (opcode) & 1) /* 1, 2, 3, 5 and 12 take a DWORD or BOOL */
static struct { connection_settings settings; uint32_t enabled, state, passphrase, persistent; char *key; } hosted = { .state = IDLE };

static size_t wlen(const wchar16 *s)
{
	size_t n = 0;
	while (s && s[n])
		n++;
	return n;
}

static wchar16 *wdup(const wchar16 *s)
{
	size_t n = (wlen(s) + 1) * sizeof(wchar16);
	return memcpy(malloc(n), s, n);
}

static int client(void *h)
{
	uintptr_t i = (uintptr_t)h;
	return i >= 1 && i <= HANDLES && clients[i - 1].open ? (int)i - 1 : -1;
}

static uint32_t check(void *h, const uint8_t *guid)
{
	return client(h) < 0 ? INVALID_HANDLE : memcmp(guid, adapter, 16) ? INVALID_PARAMETER : OK;
}

static uint32_t fail(uint32_t *reason, uint32_t why, uint32_t error)
{
	if (reason)
		*reason = why;
	return error;
}

/* Hosted network calls: the handle must be open; the reason starts as success. */
static uint32_t session(void *h, uint32_t *reason)
{
	return client(h) < 0 ? fail(reason, REASON_BAD_PARAMETERS, INVALID_HANDLE) : fail(reason, OK, OK);
}

/* Calls, on the caller's thread, each registered callback whose source mask selects the change. */
static void notify(uint32_t source, uint32_t code, void *data, uint32_t size)
{
	notification n = { source, code, { 0 }, size, data };
	memcpy(n.guid, adapter, 16);
	for (int i = 0; i < HANDLES; i++)
		if (clients[i].open && clients[i].cb && (clients[i].mask & source))
			clients[i].cb(&n, clients[i].ctx);
}

/* The text of the first element that opens with tag at or after s, and its length. */
static const wchar16 *element(const wchar16 *s, const char *tag, size_t *len)
{
	size_t n = strlen(tag), i;
	for (; s && *s; s++) {
		for (i = 0; i < n && s[i] == (uint8_t)tag[i]; i++)
			;
		if (i == n) {
			for (s += n, *len = 0; s[*len] && s[*len] != '<'; ++*len)
				;
			return s;
		}
	}
	return NULL;
}

static int find_profile(const wchar16 *name)
{
	for (int i = 0; name && i < profile_count; i++)
		if (wlen(name) == wlen(profiles[i].name) && !memcmp(name, profiles[i].name, wlen(name) * sizeof(wchar16)))
			return i;
	return -1;
}

/* A profile's SSID is the name inside its SSID element, else the profile's own name. */
static dot11_ssid profile_ssid(int i)
{
	dot11_ssid ssid = { 0 };
	size_t len, out = sizeof ssid.ssid;
	const wchar16 *s = element(element(profiles[i].xml, "<SSID>", &len), "<name>", &len);
	if (!s)
		len = wlen(s = profiles[i].name);
	char *from = (char *)s, *to = (char *)ssid.ssid;
	size_t in = len * sizeof(wchar16);
	iconv_t cd = iconv_open("UTF-8", "UTF-16LE");
	iconv(cd, &from, &in, &to, &out);
	iconv_close(cd);
	ssid.length = sizeof ssid.ssid - out;
	return ssid;
}

static int same_ssid(const dot11_ssid *a, const dot11_ssid *b)
{
	return a->length == b->length && !memcmp(a->ssid, b->ssid, a->length);
}

static void move_profile(int from, int to)
{
	__typeof__(profiles[0]) p = profiles[from];
	if (from < to)
		memmove(&profiles[from], &profiles[from + 1], (to - from) * sizeof p);
	else
		memmove(&profiles[to + 1], &profiles[to], (from - to) * sizeof p);
	profiles[to] = p;
}

/* The networks in range, from WLAN_NETWORKS: "SSID:quality" entries separated by ';'. */
static int networks(network *out)
{
	const char *s = getenv("WLAN_NETWORKS");
	int n = 0;
	while (s && *s && n < NETWORKS) {
		const char *end = strchr(s, ';'), *colon;
		if (!end)
			end = s + strlen(s);
		colon = memchr(s, ':', end - s);
		if (!colon)
			colon = end;
		out[n].ssid.length = colon - s > 32 ? 32 : colon - s;
		memcpy(out[n].ssid.ssid, s, out[n].ssid.length);
		out[n++].quality = colon < end ? (uint32_t)atoi(colon + 1) : 0;
		s = *end ? end + 1 : end;
	}
	return n;
}

static void set_state(uint32_t state)
{
	uint32_t change[3] = { hosted.state, state, REASON_USER_ACTION };
	if (hosted.state == state)
		return;
	hosted.state = state;
	notify(HOSTED_NETWORK, STATE_CHANGE, change, sizeof change);
}

uint32_t WlanOpenHandle(uint32_t version, void *reserved, uint32_t *negotiated, void **handle)
{
	for (int i = 0; i < HANDLES; i++)
		if (!clients[i].open) {
			clients[i].open = 1;
			*negotiated = 2;
			*handle = (void *)(uintptr_t)(i + 1);
			return OK;
		}
	return TOO_MANY_HANDLES;
}

uint32_t WlanCloseHandle(void *h, void *reserved)
{
	int i = client(h);
	if (i < 0)
		return INVALID_HANDLE;
	memset(&clients[i], 0, sizeof clients[i]);
	return OK;
}

void WlanFreeMemory(void *memory)
{
	free(memory);
}

uint32_t WlanEnumInterfaces(void *h, void *reserved, interface_list **list)
{
	const char *description = "Stand-in wireless adapter";
	if (client(h) < 0)
		return INVALID_HANDLE;
	interface_list *l = *list = calloc(1, sizeof *l);
	l->count = 1;
	memcpy(l->guid, adapter, 16);
	for (int i = 0; description[i]; i++)
		l->description[i] = description[i];
	l->state = interface_state;
	return OK;
}

uint32_t WlanScan(void *h, const uint8_t *guid, void *ssid, void *ie_data, void *reserved)
{
	uint32_t r = check(h, guid);
	if (!r)
		notify(ACM, SCAN_COMPLETE, NULL, 0);
	return r;
}

uint32_t WlanGetAvailableNetworkList(void *h, const uint8_t *guid, uint32_t flags, void *reserved, network_list **list)
{
	network nets[NETWORKS];
	uint32_t r = check(h, guid);
	if (r)
		return r;
	int n = networks(nets);
	network_list *l = *list = calloc(1, sizeof *l + n * sizeof(available_network));
	l->count = n;
	for (int k = 0; k < n; k++) {
		available_network *a = &l->items[k];
		a->ssid = nets[k].ssid;
		a->bss_type = 1;
		a->bssids = a->connectable = a->phy_count = a->security = 1;
		a->phy_types[0] = 7;
		a->quality = nets[k].quality;
		a->auth = 7;
		a->cipher = 4;
		if (interface_state == CONNECTED && same_ssid(&connected_ssid, &a->ssid))
			a->flags |= 1;
		for (int p = 0; p < profile_count; p++) {
			dot11_ssid ssid = profile_ssid(p);
			if (same_ssid(&ssid, &a->ssid)) {
				memcpy(a->profile_name, profiles[p].name, sizeof a->profile_name);
				a->flags |= 2;
				break;
			}
		}
	}
	return OK;
}

uint32_t WlanQueryInterface(void *h, const uint8_t *guid, uint32_t opcode, void *reserved, uint32_t *size, uint32_t **data, void *value_type)
{
	uint32_t r = check(h, guid);
	if (r)
		return r;
	if (opcode != 6 && !SETTABLE(opcode))
		return NOT_SUPPORTED;
	*data = malloc(*size = sizeof(uint32_t));
	**data = opcode == 6 ? interface_state : values[opcode];
	return OK;
}

uint32_t WlanSetInterface(void *h, const uint8_t *guid, uint32_t opcode, uint32_t size, const uint32_t *data, void *reserved)
{
	uint32_t r = check(h, guid);
	if (r)
		return r;
	if (!SETTABLE(opcode))
		return NOT_SUPPORTED;
	if (size != sizeof(uint32_t) || !data)
		return INVALID_PARAMETER;
	values[opcode] = *data;
	return OK;
}

uint32_t WlanSetProfile(void *h, const uint8_t *guid, uint32_t flags, const wchar16 *xml, const wchar16 *security,
	int overwrite, void *reserved, uint32_t *reason)
{
	wchar16 name[256] = { 0 };
	size_t len;
	uint32_t r = check(h, guid);
	if (r)
		return r;
	const wchar16 *s = element(xml, "<name>", &len);
	if (!s || !len || len >= 256)
		return fail(reason, INVALID_PROFILE_SCHEMA, BAD_PROFILE);
	memcpy(name, s, len * sizeof(wchar16));
	int i = find_profile(name);
	*reason = OK;
	if (i >= 0 && !overwrite)
		return ALREADY_EXISTS;
	if (i < 0) {
		if (profile_count == PROFILES)
			return INVALID_PARAMETER;
		i = profile_count++;
		memcpy(profiles[i].name, name, sizeof name);
	} else
		free(profiles[i].xml);
	profiles[i].xml = wdup(xml);
	return OK;
}

uint32_t WlanGetProfile(void *h, const uint8_t *guid, const wchar16 *name, void *reserved, wchar16 **xml,
	uint32_t *flags, uint32_t *access)
{
	uint32_t r = check(h, guid);
	int i = find_profile(name);
	if (r || i < 0)
		return r ? r : NOT_FOUND;
	*xml = wdup(profiles[i].xml);
	return OK;
}

uint32_t WlanGetProfileList(void *h, const uint8_t *guid, void *reserved, profile_list **list)
{
	uint32_t r = check(h, guid);
	if (r)
		return r;
	profile_list *l = *list = calloc(1, sizeof *l + profile_count * sizeof(profile_info));
	l->count = profile_count;
	for (int i = 0; i < profile_count; i++)
		memcpy(l->items[i].name, profiles[i].name, sizeof profiles[i].name);
	return OK;
}

uint32_t WlanDeleteProfile(void *h, const uint8_t *guid, const wchar16 *name, void *reserved)
{
	uint32_t r = check(h, guid);
	int i = find_profile(name);
	if (r || i < 0)
		return r ? r : NOT_FOUND;
	free(profiles[i].xml);
	move_profile(i, --profile_count);
	return OK;
}

/* Sets the preference order: the names must be every stored profile. */
uint32_t WlanSetProfileList(void *h, const uint8_t *guid, uint32_t count, const wchar16 **names, void *reserved)
{
	uint32_t r = check(h, guid);
	if (r)
		return r;
	if (count != (uint32_t)profile_count)
		return INVALID_PARAMETER;
	for (uint32_t k = 0; k < count; k++)
		if (find_profile(names[k]) < 0)
			return NOT_FOUND;
	for (uint32_t k = 0; k < count; k++)
		move_profile(find_profile(names[k]), k);
	return OK;
}

uint32_t WlanSetProfilePosition(void *h, const uint8_t *guid, const wchar16 *name, uint32_t position, void *reserved)
{
	uint32_t r = check(h, guid);
	int i = find_profile(name);
	if (r || i < 0)
		return r ? r : NOT_FOUND;
	if (position >= (uint32_t)profile_count)
		return INVALID_PARAMETER;
	move_profile(i, position);
	return OK;
}

/* Profile mode only: connects when the profile exists and its SSID is in range. */
uint32_t WlanConnect(void *h, const uint8_t *guid, const connection_parameters *parameters, void *reserved)
{
	network nets[NETWORKS];
	uint32_t r = check(h, guid);
	if (r)
		return r;
	int i = find_profile(parameters->profile), n = networks(nets);
	if (parameters->mode != 0)
		return INVALID_PARAMETER;
	if (i < 0)
		return NOT_FOUND;
	dot11_ssid ssid = profile_ssid(i);
	for (int k = 0; k < n; k++)
		if (same_ssid(&ssid, &nets[k].ssid)) {
			interface_state = CONNECTED;
			connected_ssid = ssid;
			notify(ACM, CONNECTION_COMPLETE, NULL, 0);
			return OK;
		}
	return NOT_FOUND;
}

uint32_t WlanDisconnect(void *h, const uint8_t *guid, void *reserved)
{
	uint32_t r = check(h, guid);
	if (r)
		return r;
	interface_state = DISCONNECTED_STATE;
	notify(ACM, DISCONNECTED, NULL, 0);
	return OK;
}

uint32_t WlanRegisterNotification(void *h, uint32_t source, int ignore_duplicate, callback cb, void *context,
	void *reserved, uint32_t *previous)
{
	int i = client(h);
	if (i < 0)
		return INVALID_HANDLE;
	if (previous)
		*previous = clients[i].mask;
	clients[i].mask = cb ? source : 0;
	clients[i].cb = cb;
	clients[i].ctx = context;
	return OK;
}

uint32_t WlanReasonCodeToString(uint32_t code, uint32_t size, wchar16 *buffer, void *reserved)
{
	const char *text = code == OK ? "The operation succeeded."
		: code == INVALID_PROFILE_SCHEMA ? "The profile is not valid against the profile schema." : "Unknown reason code.";
	uint32_t i = 0;
	if (!buffer || !size)
		return INVALID_PARAMETER;
	for (; text[i] && i + 1 < size; i++)
		buffer[i] = text[i];
	buffer[i] = 0;
	return OK;
}

uint32_t WlanHostedNetworkInitSettings(void *h, uint32_t *reason, void *reserved)
{
	if (session(h, reason))
		return INVALID_HANDLE;
	if (!hosted.settings.max_peers)
		hosted.settings.max_peers = 100;
	hosted.enabled = 1;
	return OK;
}

uint32_t WlanHostedNetworkSetProperty(void *h, uint32_t opcode, uint32_t size, void *data, uint32_t *reason, void *reserved)
{
	if (session(h, reason))
		return INVALID_HANDLE;
	if (opcode == 0 && size == sizeof hosted.settings && data && ((connection_settings *)data)->ssid.length <= 32)
		memcpy(&hosted.settings, data, size);
	else if (opcode == 3 && size == sizeof(uint32_t) && data)
		hosted.enabled = *(uint32_t *)data != 0;
	else
		return fail(reason, opcode == 1 ? REASON_READ_ONLY : REASON_BAD_PARAMETERS, INVALID_PARAMETER);
	return OK;
}

uint32_t WlanHostedNetworkQueryProperty(void *h, uint32_t opcode, uint32_t *size, void **data, uint32_t *value_type, void *reserved)
{
	uint32_t security[2] = { 7, 4 }; /* WPA2-Personal with AES */
	void *from = opcode == 0 ? (void *)&hosted.settings : opcode == 1 ? (void *)security : &hosted.enabled;
	if (client(h) < 0)
		return INVALID_HANDLE;
	if (opcode != 0 && opcode != 1 && opcode != 3)
		return NOT_SUPPORTED;
	*size = opcode == 0 ? sizeof hosted.settings : opcode == 1 ? sizeof security : sizeof hosted.enabled;
	*data = memcpy(malloc(*size), from, *size);
	*value_type = opcode == 1 ? 0 : 2; /* query only, or set by the user */
	return OK;
}

uint32_t WlanHostedNetworkSetSecondaryKey(void *h, uint32_t length, const char *key, int passphrase, int persistent,
	uint32_t *reason, void *reserved)
{
	size_t n = key ? strlen(key) : 0;
	if (session(h, reason))
		return INVALID_HANDLE;
	if (passphrase && (n < 8 || n > 63))
		return fail(reason, REASON_BAD_PARAMETERS, INVALID_PARAMETER);
	free(hosted.key);
	hosted.key = n ? strdup(key) : NULL;
	hosted.passphrase = passphrase != 0;
	hosted.persistent = persistent != 0;
	return OK;
}

uint32_t WlanHostedNetworkQuerySecondaryKey(void *h, uint32_t *length, char **key, int *passphrase, int *persistent,
	uint32_t *reason, void *reserved)
{
	if (session(h, reason))
		return INVALID_HANDLE;
	*key = hosted.key ? strdup(hosted.key) : NULL;
	*length = hosted.key ? strlen(hosted.key) + 1 : 0;
	*passphrase = hosted.passphrase;
	*persistent = hosted.persistent;
	return OK;
}

uint32_t WlanHostedNetworkRefreshSecuritySettings(void *h, uint32_t *reason, void *reserved)
{
	return session(h, reason);
}

/* Starting needs an SSID and a key. */
static uint32_t start(void *h, uint32_t *reason)
{
	if (session(h, reason))
		return INVALID_HANDLE;
	if (!hosted.settings.ssid.length || !hosted.key)
		return fail(reason, REASON_BAD_PARAMETERS, INVALID_STATE);
	set_state(ACTIVE);
	return OK;
}

static uint32_t stop(void *h, uint32_t *reason)
{
	if (session(h, reason))
		return INVALID_HANDLE;
	set_state(IDLE);
	return OK;
}

uint32_t WlanHostedNetworkStartUsing(void *h, uint32_t *reason, void *reserved) { return start(h, reason); }
uint32_t WlanHostedNetworkForceStart(void *h, uint32_t *reason, void *reserved) { return start(h, reason); }
uint32_t WlanHostedNetworkStopUsing(void *h, uint32_t *reason, void *reserved) { return stop(h, reason); }
uint32_t WlanHostedNetworkForceStop(void *h, uint32_t *reason, void *reserved) { return stop(h, reason); }

uint32_t WlanHostedNetworkQueryStatus(void *h, hosted_status **status, void *reserved)
{
	if (client(h) < 0)
		return INVALID_HANDLE;
	hosted_status *s = *status = calloc(1, sizeof *s);
	s->state = hosted.state;
	memcpy(s->device, adapter, 16);
	memcpy(s->bssid, "\x02\x00\x00\x00\x00\x01", 6);
	s->phy = 7;
	s->frequency = 2437000;
	return OK;
}
