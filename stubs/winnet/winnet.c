/*
 * Stands in for the Windows libraries dnsapi.dll, icmp.dll and iphlpapi.dll on Linux/Mono.
 * melmetro.exe.config maps them here with Mono's <dllmap>; build with
 *   gcc -shared -fPIC -O2 -o libwinnet.so stubs/winnet/winnet.c -lresolv
 *
 * dnsapi:  DnsQuery_W, DnsRecordListFree, DnsFree, DnsGetCacheDataTable, DnsFlushResolverCache.
 *          Answers come, as on Windows, first from the hosts file (/etc/hosts, for A and AAAA
 *          unless DNS_QUERY_NO_HOSTS_FILE) and then from a wire query to the resolvers of
 *          /etc/resolv.conf (res_nquery), or of the one server the setting WINNET_DNS_SERVER
 *          ("address" or "address:port", IPv4) names. The client "cache" is the hosts file: it is what
 *          DnsGetCacheDataTable lists and what DNS_QUERY_NO_WIRE_QUERY may answer from.
 *          Records are laid out as DNS_RECORDW (windns.h), strings in UTF-16.
 * icmp:    IcmpCreateFile, IcmpCloseHandle, IcmpSendEcho: an ICMP echo over an ICMP socket
 *          (datagram where the system allows it, raw otherwise), replies laid out as
 *          ICMP_ECHO_REPLY (ipexport.h) followed by the echoed data. Errors set errno to the
 *          IP_* / Win32 code Windows would give.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdlib.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <errno.h>
#include <unistd.h>
#include <poll.h>
#include <time.h>
#include <sys/types.h>
#include <sys/socket.h>
#include <netinet/in.h>
#include <netinet/ip.h>
#include <netinet/ip_icmp.h>
#include <arpa/inet.h>
#include <arpa/nameser.h>
#include <resolv.h>
#include <netdb.h>

typedef uint16_t WCHAR;

/* ---------------------------------------------------------------- dnsapi ---- */

#define DNS_TYPE_A      0x0001
#define DNS_TYPE_NS     0x0002
#define DNS_TYPE_CNAME  0x0005
#define DNS_TYPE_SOA    0x0006
#define DNS_TYPE_PTR    0x000c
#define DNS_TYPE_MX     0x000f
#define DNS_TYPE_TEXT   0x0010
#define DNS_TYPE_AAAA   0x001c
#define DNS_TYPE_SRV    0x0021

#define DNS_QUERY_NO_WIRE_QUERY  0x00000010
#define DNS_QUERY_NO_HOSTS_FILE  0x00000040

#define DNS_ERROR_RCODE_FORMAT_ERROR   9001
#define DNS_ERROR_RCODE_SERVER_FAILURE 9002
#define DNS_ERROR_RCODE_NAME_ERROR     9003
#define DNS_ERROR_RCODE_REFUSED        9005
#define DNS_INFO_NO_RECORDS            9501
#define DNS_ERROR_RECORD_DOES_NOT_EXIST 9701
#define ERROR_INVALID_PARAMETER        87
#define ERROR_NOT_ENOUGH_MEMORY        8
#define ERROR_TIMEOUT                  1460

typedef struct DnsRecord {
	struct DnsRecord *pNext;
	WCHAR *pName;
	uint16_t wType;
	uint16_t wDataLength;
	uint32_t Flags;       /* low two bits: section (1 answer, 2 authority, 3 additional) */
	uint32_t dwTtl;
	uint32_t dwReserved;
	union {
		struct { uint32_t IpAddress; } A;
		struct { WCHAR *pNameHost; } PTR;
		struct { WCHAR *pNameExchange; uint16_t wPreference; uint16_t Pad; } MX;
		struct { WCHAR *pNameTarget; uint16_t wPriority; uint16_t wWeight; uint16_t wPort; uint16_t Pad; } SRV;
		struct { WCHAR *pNamePrimaryServer; WCHAR *pNameAdministrator; uint32_t dwSerialNo;
		         uint32_t dwRefresh; uint32_t dwRetry; uint32_t dwExpire; uint32_t dwDefaultTtl; } SOA;
		struct { uint32_t dwStringCount; WCHAR *pStringArray[1]; } TXT;
		struct { uint8_t Ip6Address[16]; } AAAA;
	} Data;
} DnsRecord;

typedef struct DnsCacheEntry {
	struct DnsCacheEntry *pNext;
	WCHAR *pszName;
	uint16_t wType;
	uint16_t wDataLength;
	uint32_t dwFlags;
} DnsCacheEntry;

/* Every record or cache entry is one malloc'd block; the strings it points to follow it. */
typedef struct Block { size_t used, size; char *mem; } Block;

static size_t wlen(const char *s) { return strlen(s) + 1; }

static WCHAR *wput(Block *b, const char *s)
{
	size_t n = wlen(s), i;
	WCHAR *w = (WCHAR *)(b->mem + b->used);
	for (i = 0; i < n; i++)
		w[i] = (unsigned char)s[i];
	b->used += n * sizeof(WCHAR);
	return w;
}

static DnsRecord *record_new(const char *owner, size_t strings_len, Block *b)
{
	b->size = sizeof(DnsRecord) + (wlen(owner) + strings_len) * sizeof(WCHAR);
	b->mem = calloc(1, b->size);
	if (!b->mem)
		return NULL;
	b->used = sizeof(DnsRecord);
	DnsRecord *r = (DnsRecord *)b->mem;
	r->pName = wput(b, owner);
	return r;
}

static void utf16_to_ascii(const WCHAR *w, char *out, size_t max)
{
	size_t i = 0;
	for (; w[i] && i + 1 < max; i++)
		out[i] = (char)(w[i] < 0x80 ? w[i] : '?');
	out[i] = 0;
	/* A trailing dot marks a fully qualified name; the lookup does not need it. */
	if (i > 1 && out[i - 1] == '.')
		out[i - 1] = 0;
}

/* Appends the hosts file's addresses for name (type A or AAAA); name NULL lists every entry. */
static int hosts_lookup(const char *name, uint16_t type, DnsRecord **head, DnsRecord **tail)
{
	FILE *f = fopen("/etc/hosts", "r");
	char line[1024];
	int found = 0;
	if (!f)
		return 0;
	while (fgets(line, sizeof line, f)) {
		char *hash = strchr(line, '#'), *save = NULL, *addr, *host;
		unsigned char bin[16];
		uint16_t t;
		if (hash)
			*hash = 0;
		addr = strtok_r(line, " \t\r\n", &save);
		if (!addr)
			continue;
		if (inet_pton(AF_INET, addr, bin) == 1)
			t = DNS_TYPE_A;
		else if (inet_pton(AF_INET6, addr, bin) == 1)
			t = DNS_TYPE_AAAA;
		else
			continue;
		if (t != type)
			continue;
		while ((host = strtok_r(NULL, " \t\r\n", &save)) != NULL) {
			if (name && strcasecmp(host, name) != 0)
				continue;
			Block b;
			DnsRecord *r = record_new(host, 0, &b);
			if (!r)
				break;
			r->wType = t;
			r->Flags = 1;
			r->dwTtl = 86400;
			if (t == DNS_TYPE_A) {
				memcpy(&r->Data.A.IpAddress, bin, 4);
				r->wDataLength = 4;
			} else {
				memcpy(r->Data.AAAA.Ip6Address, bin, 16);
				r->wDataLength = 16;
			}
			if (*tail)
				(*tail)->pNext = r;
			else
				*head = r;
			*tail = r;
			found++;
		}
	}
	fclose(f);
	return found;
}

static int expand(ns_msg *msg, const unsigned char *p, char *out, size_t max)
{
	return ns_name_uncompress(ns_msg_base(*msg), ns_msg_end(*msg), p, out, max) < 0 ? -1 : 0;
}

/* One resource record of the answer as a DNS_RECORDW. */
static DnsRecord *wire_record(ns_msg *msg, ns_rr *rr, uint32_t section)
{
	const unsigned char *rd = ns_rr_rdata(*rr);
	uint16_t rdlen = ns_rr_rdlen(*rr), type = ns_rr_type(*rr);
	char n1[NS_MAXDNAME], n2[NS_MAXDNAME];
	Block b;
	DnsRecord *r = NULL;

	switch (type) {
	case DNS_TYPE_A:
		if (rdlen != 4 || !(r = record_new(ns_rr_name(*rr), 0, &b)))
			return NULL;
		memcpy(&r->Data.A.IpAddress, rd, 4);
		r->wDataLength = 4;
		break;
	case DNS_TYPE_AAAA:
		if (rdlen != 16 || !(r = record_new(ns_rr_name(*rr), 0, &b)))
			return NULL;
		memcpy(r->Data.AAAA.Ip6Address, rd, 16);
		r->wDataLength = 16;
		break;
	case DNS_TYPE_NS: case DNS_TYPE_CNAME: case DNS_TYPE_PTR:
		if (expand(msg, rd, n1, sizeof n1) || !(r = record_new(ns_rr_name(*rr), wlen(n1), &b)))
			return NULL;
		r->Data.PTR.pNameHost = wput(&b, n1);
		r->wDataLength = sizeof r->Data.PTR;
		break;
	case DNS_TYPE_MX:
		if (rdlen < 3 || expand(msg, rd + 2, n1, sizeof n1) || !(r = record_new(ns_rr_name(*rr), wlen(n1), &b)))
			return NULL;
		r->Data.MX.pNameExchange = wput(&b, n1);
		r->Data.MX.wPreference = ns_get16(rd);
		r->wDataLength = sizeof r->Data.MX;
		break;
	case DNS_TYPE_SRV:
		if (rdlen < 7 || expand(msg, rd + 6, n1, sizeof n1) || !(r = record_new(ns_rr_name(*rr), wlen(n1), &b)))
			return NULL;
		r->Data.SRV.pNameTarget = wput(&b, n1);
		r->Data.SRV.wPriority = ns_get16(rd);
		r->Data.SRV.wWeight = ns_get16(rd + 2);
		r->Data.SRV.wPort = ns_get16(rd + 4);
		r->wDataLength = sizeof r->Data.SRV;
		break;
	case DNS_TYPE_SOA: {
		const unsigned char *p = rd, *end = ns_msg_end(*msg);
		if (expand(msg, p, n1, sizeof n1) || ns_name_skip(&p, end) < 0
		    || expand(msg, p, n2, sizeof n2) || ns_name_skip(&p, end) < 0 || p + 20 > end)
			return NULL;
		if (!(r = record_new(ns_rr_name(*rr), wlen(n1) + wlen(n2), &b)))
			return NULL;
		r->Data.SOA.pNamePrimaryServer = wput(&b, n1);
		r->Data.SOA.pNameAdministrator = wput(&b, n2);
		r->Data.SOA.dwSerialNo = ns_get32(p);
		r->Data.SOA.dwRefresh = ns_get32(p + 4);
		r->Data.SOA.dwRetry = ns_get32(p + 8);
		r->Data.SOA.dwExpire = ns_get32(p + 12);
		r->Data.SOA.dwDefaultTtl = ns_get32(p + 16);
		r->wDataLength = sizeof r->Data.SOA;
		break;
	}
	case DNS_TYPE_TEXT: {
		/* The first character-string, as one string of the array. */
		size_t l = rdlen ? rd[0] : 0;
		if (l + 1 > rdlen)
			l = rdlen ? rdlen - 1 : 0;
		memcpy(n1, rd + 1, l);
		n1[l] = 0;
		if (!(r = record_new(ns_rr_name(*rr), wlen(n1), &b)))
			return NULL;
		r->Data.TXT.dwStringCount = 1;
		r->Data.TXT.pStringArray[0] = wput(&b, n1);
		r->wDataLength = sizeof r->Data.TXT;
		break;
	}
	default:
		/* Other types keep their header; their data is not decoded. */
		if (!(r = record_new(ns_rr_name(*rr), 0, &b)))
			return NULL;
		r->wDataLength = 0;
		break;
	}
	r->wType = type;
	r->Flags = section;
	r->dwTtl = ns_rr_ttl(*rr);
	return r;
}

static int wire_query(const char *name, uint16_t type, DnsRecord **head, DnsRecord **tail)
{
	struct __res_state st;
	unsigned char answer[NS_MAXMSG];
	ns_msg msg;
	int len, s, i, count = 0;
	static const ns_sect sections[3] = { ns_s_an, ns_s_ns, ns_s_ar };

	memset(&st, 0, sizeof st);
	if (res_ninit(&st) != 0)
		return DNS_ERROR_RCODE_SERVER_FAILURE;
	if (getenv("WINNET_DNS_SERVER") && *getenv("WINNET_DNS_SERVER")) {
		const char *server = getenv("WINNET_DNS_SERVER"), *colon = strchr(server, ':');
		size_t n = colon ? (size_t)(colon - server) : strlen(server);
		char host[INET_ADDRSTRLEN];
		struct sockaddr_in sa;
		memset(&sa, 0, sizeof sa);
		sa.sin_family = AF_INET;
		sa.sin_port = htons(colon ? (uint16_t)atoi(colon + 1) : 53);
		if (n >= sizeof host) {
			res_nclose(&st);
			return DNS_ERROR_RCODE_SERVER_FAILURE;
		}
		memcpy(host, server, n);
		host[n] = 0;
		if (inet_pton(AF_INET, host, &sa.sin_addr) != 1) {
			res_nclose(&st);
			return DNS_ERROR_RCODE_SERVER_FAILURE;
		}
		st.nsaddr_list[0] = sa;
		st.nscount = 1;
	}
	len = res_nquery(&st, name, ns_c_in, type, answer, sizeof answer);
	res_nclose(&st);
	if (len < 0) {
		switch (st.res_h_errno) {
		case HOST_NOT_FOUND: return DNS_ERROR_RCODE_NAME_ERROR;
		case NO_DATA: return DNS_INFO_NO_RECORDS;
		case TRY_AGAIN: return ERROR_TIMEOUT;
		default: return DNS_ERROR_RCODE_SERVER_FAILURE;
		}
	}
	if (ns_initparse(answer, len, &msg) < 0)
		return DNS_ERROR_RCODE_FORMAT_ERROR;
	for (s = 0; s < 3; s++) {
		for (i = 0; i < ns_msg_count(msg, sections[s]); i++) {
			ns_rr rr;
			DnsRecord *r;
			if (ns_parserr(&msg, sections[s], i, &rr) < 0)
				break;
			if (ns_rr_type(rr) == ns_t_opt)
				continue;
			if (!(r = wire_record(&msg, &rr, (uint32_t)(s + 1))))
				continue;
			if (*tail)
				(*tail)->pNext = r;
			else
				*head = r;
			*tail = r;
			count++;
		}
	}
	return count > 0 ? 0 : DNS_INFO_NO_RECORDS;
}

void DnsRecordListFree(void *list, int freeType)
{
	DnsRecord *r = list;
	(void)freeType;
	while (r) {
		DnsRecord *next = r->pNext;
		free(r);
		r = next;
	}
}

void DnsFree(void *p, int freeType)
{
	if (freeType == 1)
		DnsRecordListFree(p, freeType);
	else
		free(p);
}

int DnsQuery_W(const WCHAR *pszName, int wType, int options, void *extra, void **ppResults, void *reserved)
{
	char name[NS_MAXDNAME];
	DnsRecord *head = NULL, *tail = NULL;
	int status;
	(void)extra; (void)reserved;

	if (!pszName || !ppResults)
		return ERROR_INVALID_PARAMETER;
	*ppResults = NULL;
	utf16_to_ascii(pszName, name, sizeof name);
	if (!(options & DNS_QUERY_NO_HOSTS_FILE) && (wType == DNS_TYPE_A || wType == DNS_TYPE_AAAA)
	    && hosts_lookup(name, (uint16_t)wType, &head, &tail) > 0) {
		*ppResults = head;
		return 0;
	}
	if (options & DNS_QUERY_NO_WIRE_QUERY)
		return DNS_ERROR_RECORD_DOES_NOT_EXIST;
	status = wire_query(name, (uint16_t)wType, &head, &tail);
	if (status != 0) {
		DnsRecordListFree(head, 1);
		return status;
	}
	*ppResults = head;
	return 0;
}

/* The client cache holds the hosts file: one entry per name and address type. */
int DnsGetCacheDataTable(void **ppEntry)
{
	DnsRecord *head = NULL, *tail = NULL, *r;
	DnsCacheEntry *first = NULL, *last = NULL;
	uint16_t types[2] = { DNS_TYPE_A, DNS_TYPE_AAAA };
	int t;

	if (!ppEntry)
		return 0;
	*ppEntry = NULL;
	for (t = 0; t < 2; t++)
		hosts_lookup(NULL, types[t], &head, &tail);
	for (r = head; r; r = r->pNext) {
		char name[NS_MAXDNAME];
		DnsCacheEntry *e;
		Block b;
		utf16_to_ascii(r->pName, name, sizeof name);
		for (e = first; e; e = e->pNext) {
			char seen[NS_MAXDNAME];
			utf16_to_ascii(e->pszName, seen, sizeof seen);
			if (e->wType == r->wType && strcasecmp(seen, name) == 0)
				break;
		}
		if (e)
			continue;
		b.size = sizeof(DnsCacheEntry) + wlen(name) * sizeof(WCHAR);
		if (!(b.mem = calloc(1, b.size)))
			break;
		b.used = sizeof(DnsCacheEntry);
		e = (DnsCacheEntry *)b.mem;
		e->pszName = wput(&b, name);
		e->wType = r->wType;
		e->wDataLength = r->wDataLength;
		if (last)
			last->pNext = e;
		else
			first = e;
		last = e;
	}
	DnsRecordListFree(head, 1);
	*ppEntry = first;
	return 1;
}

/* Nothing is cached beyond the hosts file, which is read afresh on each call. */
int DnsFlushResolverCache(void)
{
	return 1;
}

/* ------------------------------------------------------------------ icmp ---- */

#define IP_SUCCESS                 0
#define IP_BUF_TOO_SMALL           11001
#define IP_DEST_NET_UNREACHABLE    11002
#define IP_DEST_HOST_UNREACHABLE   11003
#define IP_DEST_PROT_UNREACHABLE   11004
#define IP_DEST_PORT_UNREACHABLE   11005
#define IP_REQ_TIMED_OUT           11010
#define IP_TTL_EXPIRED_TRANSIT     11013
#define IP_GENERAL_FAILURE         11050
#define INVALID_HANDLE_VALUE       ((void *)(intptr_t)-1)

typedef struct IpOptionInformation {
	uint8_t Ttl, Tos, Flags, OptionsSize;
	uint8_t *OptionsData;
} IpOptionInformation;

typedef struct IcmpEchoReply {
	uint32_t Address;
	uint32_t Status;
	uint32_t RoundTripTime;
	uint16_t DataSize;
	uint16_t Reserved;
	void *Data;
	IpOptionInformation Options;
} IcmpEchoReply;

typedef struct IcmpHandle {
	int fd;
	int raw;
	uint16_t id;
	uint16_t seq;
} IcmpHandle;

void *IcmpCreateFile(void)
{
	IcmpHandle *h = calloc(1, sizeof *h);
	int on = 1;
	if (!h) {
		errno = ERROR_NOT_ENOUGH_MEMORY;
		return INVALID_HANDLE_VALUE;
	}
	h->fd = socket(AF_INET, SOCK_DGRAM, IPPROTO_ICMP);
	if (h->fd < 0) {
		h->fd = socket(AF_INET, SOCK_RAW, IPPROTO_ICMP);
		h->raw = 1;
	}
	if (h->fd < 0) {
		int e = errno;
		free(h);
		errno = e;
		return INVALID_HANDLE_VALUE;
	}
	if (!h->raw)
		setsockopt(h->fd, IPPROTO_IP, IP_RECVTTL, &on, sizeof on);
	h->id = (uint16_t)(getpid() ^ (uintptr_t)h);
	return h;
}

int IcmpCloseHandle(void *handle)
{
	IcmpHandle *h = handle;
	if (!h || handle == INVALID_HANDLE_VALUE) {
		errno = ERROR_INVALID_PARAMETER;
		return 0;
	}
	close(h->fd);
	free(h);
	return 1;
}

static uint16_t checksum(const void *data, size_t len)
{
	const uint8_t *p = data;
	uint32_t sum = 0;
	for (; len > 1; p += 2, len -= 2)
		sum += (uint32_t)(p[0] << 8 | p[1]);
	if (len)
		sum += (uint32_t)(p[0] << 8);
	while (sum >> 16)
		sum = (sum & 0xffff) + (sum >> 16);
	return htons((uint16_t)~sum);
}

static long elapsed_ms(const struct timespec *start)
{
	struct timespec now;
	clock_gettime(CLOCK_MONOTONIC, &now);
	return (now.tv_sec - start->tv_sec) * 1000 + (now.tv_nsec - start->tv_nsec) / 1000000;
}

/*
 * Sends one echo request to destAddress (an IPv4 address in network byte order) and waits up to
 * timeout ms for its reply. Returns the number of replies written (0 or 1); on 0, errno holds the
 * IP_* status.
 */
int IcmpSendEcho(void *handle, uint32_t destAddress, const uint8_t *requestData, short requestSize,
                 IpOptionInformation *options, void *replyBuffer, int replySize, int timeout)
{
	IcmpHandle *h = handle;
	IcmpEchoReply *reply = replyBuffer;
	size_t size = requestSize > 0 ? (size_t)requestSize : 0;
	uint8_t packet[sizeof(struct icmphdr) + 65535];
	uint8_t in[sizeof(struct ip) + 60 + sizeof(struct icmphdr) + 65535 + 64];
	struct icmphdr *icmp = (struct icmphdr *)packet;
	struct sockaddr_in to;
	struct timespec start;
	uint16_t seq;

	if (!h || handle == INVALID_HANDLE_VALUE || !replyBuffer) {
		errno = ERROR_INVALID_PARAMETER;
		return 0;
	}
	if ((size_t)replySize < sizeof(IcmpEchoReply) + size + 8) {
		errno = IP_BUF_TOO_SMALL;
		return 0;
	}
	if (options) {
		int ttl = options->Ttl, tos = options->Tos;
		if (ttl > 0)
			setsockopt(h->fd, IPPROTO_IP, IP_TTL, &ttl, sizeof ttl);
		setsockopt(h->fd, IPPROTO_IP, IP_TOS, &tos, sizeof tos);
	}
	seq = ++h->seq;
	memset(icmp, 0, sizeof *icmp);
	icmp->type = ICMP_ECHO;
	icmp->un.echo.id = htons(h->id);
	icmp->un.echo.sequence = htons(seq);
	if (size && requestData)
		memcpy(packet + sizeof *icmp, requestData, size);
	icmp->checksum = checksum(packet, sizeof *icmp + size);

	memset(&to, 0, sizeof to);
	to.sin_family = AF_INET;
	to.sin_addr.s_addr = destAddress;
	clock_gettime(CLOCK_MONOTONIC, &start);
	if (sendto(h->fd, packet, sizeof *icmp + size, 0, (struct sockaddr *)&to, sizeof to) < 0) {
		errno = IP_GENERAL_FAILURE;
		return 0;
	}

	for (;;) {
		long left = timeout - elapsed_ms(&start);
		struct pollfd pfd = { h->fd, POLLIN, 0 };
		struct sockaddr_in from;
		char control[64];
		struct iovec iov = { in, sizeof in };
		struct msghdr mh;
		struct cmsghdr *cm;
		struct icmphdr *got;
		ssize_t n;
		size_t off = 0, datalen;
		int ttl = 0;
		uint32_t status = IP_SUCCESS;

		if (left <= 0 || poll(&pfd, 1, (int)left) <= 0) {
			errno = IP_REQ_TIMED_OUT;
			return 0;
		}
		memset(&mh, 0, sizeof mh);
		mh.msg_name = &from;
		mh.msg_namelen = sizeof from;
		mh.msg_iov = &iov;
		mh.msg_iovlen = 1;
		mh.msg_control = control;
		mh.msg_controllen = sizeof control;
		n = recvmsg(h->fd, &mh, 0);
		if (n < 0)
			continue;
		if (h->raw) {
			struct ip *iph = (struct ip *)in;
			if ((size_t)n < sizeof *iph)
				continue;
			off = (size_t)iph->ip_hl * 4;
			ttl = iph->ip_ttl;
		} else {
			for (cm = CMSG_FIRSTHDR(&mh); cm; cm = CMSG_NXTHDR(&mh, cm))
				if (cm->cmsg_level == IPPROTO_IP && cm->cmsg_type == IP_TTL)
					memcpy(&ttl, CMSG_DATA(cm), sizeof ttl);
		}
		if ((size_t)n < off + sizeof *got)
			continue;
		got = (struct icmphdr *)(in + off);
		if (got->type == ICMP_ECHOREPLY) {
			/* Datagram sockets get their own id from the kernel, so only the sequence is matched there. */
			if ((h->raw && ntohs(got->un.echo.id) != h->id) || ntohs(got->un.echo.sequence) != seq)
				continue;
		} else if (h->raw && (got->type == ICMP_DEST_UNREACH || got->type == ICMP_TIME_EXCEEDED)) {
			/* The error quotes our request's IP header and first eight ICMP bytes. */
			struct ip *quoted = (struct ip *)(in + off + sizeof *got);
			struct icmphdr *orig;
			if ((size_t)n < off + sizeof *got + sizeof *quoted)
				continue;
			orig = (struct icmphdr *)((uint8_t *)quoted + quoted->ip_hl * 4);
			if ((uint8_t *)orig + sizeof *orig > in + n || ntohs(orig->un.echo.id) != h->id
			    || ntohs(orig->un.echo.sequence) != seq)
				continue;
			if (got->type == ICMP_TIME_EXCEEDED)
				status = IP_TTL_EXPIRED_TRANSIT;
			else if (got->code <= 3)
				status = IP_DEST_NET_UNREACHABLE + got->code;
			else
				status = IP_DEST_HOST_UNREACHABLE;
		} else {
			continue;
		}

		datalen = status == IP_SUCCESS ? (size_t)n - off - sizeof *got : 0;
		if (datalen > size)
			datalen = size;
		memset(reply, 0, sizeof *reply);
		reply->Address = from.sin_addr.s_addr;
		reply->Status = status;
		reply->RoundTripTime = (uint32_t)elapsed_ms(&start);
		reply->DataSize = (uint16_t)datalen;
		reply->Data = (uint8_t *)replyBuffer + sizeof *reply;
		memcpy(reply->Data, in + off + sizeof *got, datalen);
		reply->Options.Ttl = (uint8_t)ttl;
		reply->Options.Tos = options ? options->Tos : 0;
		return 1;
	}
}
