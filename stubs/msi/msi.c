/*
 * Stand-in for Windows Installer (msi.dll), built as libmsi.so so that the project's own
 * P/Invoke declarations (JaldeMex.Installer.WindowsApi Msi.cs: DllImport "msi.dll" / "Msi") run under Mono on Linux.
 * Only the functions the code calls are here, exported under their msi.dll names
 * (W = UTF-16, A = UTF-8).
 *
 * A stand-in package (*.msi) is a text file of Name=Value lines, its property table:
 *   ProductCode={GUID}  UpgradeCode={GUID}  ProductVersion=1.2.3  ProductName=...  (PackageCode=...)
 *   INSTALLDIR=<default folder>           (the command line's INSTALLDIR="..." wins)
 *   File=<relative path>                  copies <package folder>/<relative path> to INSTALLDIR
 *   File=<relative path>|<text>           writes <text> to INSTALLDIR/<relative path>
 * Lines starting with # or ; are comments. Install lays down the files, removes an older
 * product with the same UpgradeCode (major upgrade; a newer one refuses with 1638) and records
 * the product in <data dir>/msi/Products/{PRODUCTCODE}.txt, where <data dir> is $XDG_DATA_HOME
 * or ~/.local/share. MsiConfigureProductEx with INSTALLSTATE_ABSENT removes the files and the
 * record. Progress and errors go to the handler registered with MsiSetExternalUIRecord.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <dirent.h>
#include <errno.h>
#include <unistd.h>
#include <sys/stat.h>

#define EXPORT __attribute__((visibility("default")))

enum {
	ERROR_SUCCESS = 0, ERROR_INVALID_HANDLE = 6, ERROR_INVALID_PARAMETER = 87, ERROR_MORE_DATA = 234,
	ERROR_NO_MORE_ITEMS = 259, ERROR_INSTALL_USEREXIT = 1602, ERROR_INSTALL_FAILURE = 1603,
	ERROR_UNKNOWN_PRODUCT = 1605, ERROR_UNKNOWN_PROPERTY = 1608, ERROR_INSTALL_PACKAGE_OPEN_FAILED = 1619,
	ERROR_INSTALL_PACKAGE_INVALID = 1620, ERROR_PRODUCT_VERSION = 1638
};
enum {
	INSTALLMESSAGE_ERROR = 0x01000000, INSTALLMESSAGE_INFO = 0x04000000, INSTALLMESSAGE_ACTIONSTART = 0x08000000,
	INSTALLMESSAGE_ACTIONDATA = 0x09000000, INSTALLMESSAGE_PROGRESS = 0x0A000000,
	INSTALLMESSAGE_INITIALIZE = 0x0C000000, INSTALLMESSAGE_TERMINATE = 0x0D000000,
	INSTALLMESSAGE_INSTALLSTART = 0x1A000000, INSTALLMESSAGE_INSTALLEND = 0x1B000000
};
enum { MB_ICONERROR = 0x10, IDCANCEL = 2, INSTALLSTATE_ABSENT = 2, INSTALLUILEVEL_DEFAULT = 1 };

typedef int (*INSTALLUI_HANDLER_RECORD)(void *context, unsigned int messageType, intptr_t hRecord);

static INSTALLUI_HANDLER_RECORD ui_handler;
static unsigned int ui_filter;
static void *ui_context;
static int ui_level = INSTALLUILEVEL_DEFAULT;

/* ---- UTF-16 <-> UTF-8 ---- */

static char *from16(const uint16_t *s)
{
	if (!s) return NULL;
	size_t n = 0;
	while (s[n]) n++;
	char *out = malloc(n * 3 + 1), *p = out;
	for (size_t i = 0; i < n; i++) {
		uint32_t c = s[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
		if (c < 0x80) *p++ = c;
		else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 0x3F); }
		else if (c < 0x10000) { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
		else { *p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 0x3F); *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
	}
	*p = 0;
	return out;
}

/* Converts to UTF-16; returns the length in UTF-16 units (without the null). */
static size_t to16(const char *s, uint16_t *out)
{
	const unsigned char *p = (const unsigned char *)s;
	size_t n = 0;
	while (*p) {
		uint32_t c = *p++;
		if (c >= 0xF0 && p[0] && p[1] && p[2]) { c = (c & 7) << 18 | (p[0] & 0x3F) << 12 | (p[1] & 0x3F) << 6 | (p[2] & 0x3F); p += 3; }
		else if (c >= 0xE0 && p[0] && p[1]) { c = (c & 0xF) << 12 | (p[0] & 0x3F) << 6 | (p[1] & 0x3F); p += 2; }
		else if (c >= 0xC0 && p[0]) { c = (c & 0x1F) << 6 | (p[0] & 0x3F); p += 1; }
		if (c >= 0x10000) {
			if (out) { out[n] = 0xD800 + ((c - 0x10000) >> 10); out[n + 1] = 0xDC00 + ((c - 0x10000) & 0x3FF); }
			n += 2;
		} else {
			if (out) out[n] = c;
			n++;
		}
	}
	return n;
}

/* The msi.dll buffer rule: *len is the capacity in characters in, the length out; a value that
 * does not fit with its null gives ERROR_MORE_DATA and the needed length. */
static unsigned int put16(const char *value, uint16_t *buf, uint32_t *len)
{
	size_t n = to16(value, NULL);
	if (!len) return buf ? ERROR_INVALID_PARAMETER : ERROR_SUCCESS;
	if (!buf || n >= *len) { *len = n; return buf ? ERROR_MORE_DATA : ERROR_SUCCESS; }
	to16(value, buf);
	buf[n] = 0;
	*len = n;
	return ERROR_SUCCESS;
}

/* ---- Name=Value lists (package property tables and product records) ---- */

typedef struct { int count; char **names, **values; } props;

static void props_set(props *p, const char *name, const char *value, int replace)
{
	if (replace)
		for (int i = 0; i < p->count; i++)
			if (!strcmp(p->names[i], name)) { free(p->values[i]); p->values[i] = strdup(value); return; }
	p->names = realloc(p->names, sizeof(char *) * (p->count + 1));
	p->values = realloc(p->values, sizeof(char *) * (p->count + 1));
	p->names[p->count] = strdup(name);
	p->values[p->count++] = strdup(value);
}

static const char *props_get(const props *p, const char *name)
{
	for (int i = 0; i < p->count; i++)
		if (!strcmp(p->names[i], name)) return p->values[i];
	return NULL;
}

static void props_free(props *p)
{
	for (int i = 0; i < p->count; i++) { free(p->names[i]); free(p->values[i]); }
	free(p->names); free(p->values);
	p->count = 0; p->names = p->values = NULL;
}

/* Reads Name=Value lines; returns 0 if the file can't be opened, -1 on a line that isn't one. */
static int props_read(const char *path, props *p)
{
	FILE *f = fopen(path, "r");
	if (!f) return 0;
	char line[8192];
	int ok = 1;
	while (fgets(line, sizeof line, f)) {
		line[strcspn(line, "\r\n")] = 0;
		if (!line[0] || line[0] == '#' || line[0] == ';') continue;
		char *eq = strchr(line, '=');
		if (!eq || eq == line) { ok = -1; break; }
		*eq = 0;
		props_set(p, line, eq + 1, strcmp(line, "File") != 0);
	}
	fclose(f);
	return ok;
}

/* Parses a command line of NAME=value / NAME="value with spaces" pairs into p (replacing). */
static void props_parse_command_line(const char *cmd, props *p)
{
	if (!cmd) return;
	const char *s = cmd;
	while (*s) {
		while (*s == ' ' || *s == '\t') s++;
		if (!*s) break;
		const char *eq = s;
		while (*eq && *eq != '=' && *eq != ' ') eq++;
		if (*eq != '=') { while (*s && *s != ' ') s++; continue; }
		char name[256];
		size_t nl = (size_t)(eq - s) < sizeof name - 1 ? (size_t)(eq - s) : sizeof name - 1;
		memcpy(name, s, nl); name[nl] = 0;
		s = eq + 1;
		char *value = malloc(strlen(s) + 1), *v = value;
		int quoted = 0;
		while (*s && (quoted || (*s != ' ' && *s != '\t'))) {
			if (*s == '"') { if (quoted && s[1] == '"') { *v++ = '"'; s += 2; continue; } quoted = !quoted; s++; continue; }
			*v++ = *s++;
		}
		*v = 0;
		props_set(p, name, value, 1);
		free(value);
	}
}

/* ---- records ---- */

typedef struct { uint32_t magic; unsigned int count; char **fields; } record;
#define RECORD_MAGIC 0x4D534952u

static record *record_new(unsigned int count)
{
	record *r = calloc(1, sizeof *r);
	r->magic = RECORD_MAGIC;
	r->count = count;
	r->fields = calloc(count + 1, sizeof(char *));
	return r;
}

static void record_set(record *r, unsigned int field, const char *value)
{
	if (field > r->count) return;
	free(r->fields[field]);
	r->fields[field] = value ? strdup(value) : NULL;
}

static void record_set_int(record *r, unsigned int field, long value)
{
	char s[32];
	snprintf(s, sizeof s, "%ld", value);
	record_set(r, field, s);
}

static void record_free(record *r)
{
	for (unsigned int i = 0; i <= r->count; i++) free(r->fields[i]);
	free(r->fields);
	r->magic = 0;
	free(r);
}

static record *record_of(intptr_t handle)
{
	record *r = (record *)handle;
	return r && r->magic == RECORD_MAGIC ? r : NULL;
}

/* Formats as MsiFormatRecord does: field 0 is the template with [n] for field n; without one,
 * the fields are listed as "1: value 2: value ". */
static char *record_format(const record *r)
{
	size_t cap = 64;
	for (unsigned int i = 0; i <= r->count; i++) cap += (r->fields[i] ? strlen(r->fields[i]) : 0) + 16;
	char *out = malloc(cap), *o = out;
	const char *t = r->fields[0];
	if (!t || !*t) {
		for (unsigned int i = 1; i <= r->count; i++)
			o += sprintf(o, "%u: %s ", i, r->fields[i] ? r->fields[i] : "");
		*o = 0;
		return out;
	}
	cap += strlen(t) * (r->count + 1);
	out = realloc(out, cap); o = out;
	while (*t) {
		char *end;
		if (*t == '[' && t[1] >= '0' && t[1] <= '9') {
			unsigned long n = strtoul(t + 1, &end, 10);
			if (*end == ']') {
				if (n <= r->count && r->fields[n]) o += sprintf(o, "%s", r->fields[n]);
				t = end + 1;
				continue;
			}
		}
		*o++ = *t++;
	}
	*o = 0;
	return out;
}

/* Sends one message to the external UI handler if its filter asks for the type; returns the
 * handler's answer (0 if none). */
static int ui_send(unsigned int type, record *r)
{
	int answer = 0;
	if (ui_handler && (ui_filter & (1u << (type >> 24))))
		answer = ui_handler(ui_context, type, (intptr_t)r);
	record_free(r);
	return answer;
}

static int ui_text(unsigned int type, const char *text)
{
	record *r = record_new(0);
	record_set(r, 0, text);
	return ui_send(type, r);
}

static int ui_action(const char *action, const char *description)
{
	record *r = record_new(3);
	record_set(r, 0, "Action: [1]. [2]");
	record_set(r, 1, action);
	record_set(r, 2, description);
	return ui_send(INSTALLMESSAGE_ACTIONSTART, r);
}

static int ui_progress(int kind, int value)
{
	record *r = record_new(4);
	record_set_int(r, 1, kind);
	record_set_int(r, 2, value);
	record_set_int(r, 3, 0);
	record_set_int(r, 4, 0);
	return ui_send(INSTALLMESSAGE_PROGRESS, r);
}

static int ui_file(const char *file, const char *directory)
{
	record *r = record_new(2);
	record_set(r, 0, "File: [1],  Directory: [2]");
	record_set(r, 1, file);
	record_set(r, 2, directory);
	return ui_send(INSTALLMESSAGE_ACTIONDATA, r);
}

static void ui_error(const char *text)
{
	ui_text(INSTALLMESSAGE_ERROR | MB_ICONERROR, text);
}

/* ---- the product store ---- */

static void mkdirs(const char *path)
{
	char *p = strdup(path);
	for (char *s = p + 1; *s; s++)
		if (*s == '/') { *s = 0; mkdir(p, 0755); *s = '/'; }
	mkdir(p, 0755);
	free(p);
}

static char *store_dir(void)
{
	static char dir[4096];
	const char *xdg = getenv("XDG_DATA_HOME"), *home = getenv("HOME");
	if (xdg && *xdg) snprintf(dir, sizeof dir, "%s/msi/Products", xdg);
	else snprintf(dir, sizeof dir, "%s/.local/share/msi/Products", home && *home ? home : "/tmp");
	return dir;
}

/* Braced upper-case form of a GUID string, or 0 if it isn't one. */
static int guid_norm(const char *in, char out[39])
{
	if (!in) return 0;
	const char *s = in;
	if (*s == '{') s++;
	static const char shape[] = "XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX";
	out[0] = '{';
	for (int i = 0; i < 36; i++) {
		char c = s[i];
		if (shape[i] == '-') { if (c != '-') return 0; out[i + 1] = c; continue; }
		if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))) return 0;
		out[i + 1] = (c >= 'a' && c <= 'f') ? c - 32 : c;
	}
	if (in[0] == '{' ? (s[36] != '}' || s[37]) : s[36] != 0) return 0;
	out[37] = '}'; out[38] = 0;
	return 1;
}

static void record_path(const char *code, char *path, size_t size)
{
	snprintf(path, size, "%s/%s.txt", store_dir(), code);
}

static int product_read(const char *code, props *p)
{
	char path[4200];
	record_path(code, path, sizeof path);
	return props_read(path, p) == 1;
}

static int product_write(const char *code, const props *p)
{
	char path[4200];
	mkdirs(store_dir());
	record_path(code, path, sizeof path);
	FILE *f = fopen(path, "w");
	if (!f) return 0;
	for (int i = 0; i < p->count; i++) fprintf(f, "%s=%s\n", p->names[i], p->values[i]);
	return fclose(f) == 0;
}

static int compare_names(const void *a, const void *b)
{
	return strcmp(*(char *const *)a, *(char *const *)b);
}

/* The product codes in the store, sorted, whose UpgradeCode is upgrade (all when NULL). */
static int products_related(const char *upgrade, char codes[][39], int max)
{
	DIR *d = opendir(store_dir());
	if (!d) return 0;
	char *names[1024];
	int n = 0, found = 0;
	struct dirent *e;
	while ((e = readdir(d)) && n < 1024)
		if (strlen(e->d_name) == 42 && !strcmp(e->d_name + 38, ".txt")) names[n++] = strndup(e->d_name, 38);
	closedir(d);
	qsort(names, n, sizeof *names, compare_names);
	for (int i = 0; i < n; i++) {
		props p = {0};
		char code[39];
		if (guid_norm(names[i], code) && product_read(code, &p)) {
			char up[39];
			if (!upgrade || (guid_norm(props_get(&p, "UpgradeCode"), up) && !strcmp(up, upgrade)))
				if (found < max) strcpy(codes[found++], code);
		}
		props_free(&p);
		free(names[i]);
	}
	return found;
}

static long version_number(const char *v)
{
	unsigned long a = 0, b = 0, c = 0;
	sscanf(v ? v : "", "%lu.%lu.%lu", &a, &b, &c);
	return (long)((a & 0xFF) << 24 | (b & 0xFF) << 16 | (c & 0xFFFF));
}

static int version_compare(const char *x, const char *y)
{
	unsigned long a[4] = {0}, b[4] = {0};
	sscanf(x ? x : "", "%lu.%lu.%lu.%lu", &a[0], &a[1], &a[2], &a[3]);
	sscanf(y ? y : "", "%lu.%lu.%lu.%lu", &b[0], &b[1], &b[2], &b[3]);
	for (int i = 0; i < 4; i++) if (a[i] != b[i]) return a[i] < b[i] ? -1 : 1;
	return 0;
}

/* Removes the recorded files, then the folders they leave empty up to the install location. */
static unsigned int product_remove(const char *code, const props *p)
{
	const char *location = props_get(p, "InstallLocation");
	int total = 0;
	for (int i = 0; i < p->count; i++) total += !strcmp(p->names[i], "File");
	ui_action("RemoveFiles", "Removing files");
	ui_progress(0, total);
	for (int i = 0; i < p->count; i++) {
		if (strcmp(p->names[i], "File")) continue;
		const char *file = p->values[i];
		char *dir = strdup(file), *slash = strrchr(dir, '/');
		if (slash) *slash = 0;
		if (ui_file(slash ? slash + 1 : file, dir) == IDCANCEL) { free(dir); return ERROR_INSTALL_USEREXIT; }
		if (unlink(file) && errno != ENOENT) {
			char text[4400];
			snprintf(text, sizeof text, "Error 1721. Could not remove file %s: %s", file, strerror(errno));
			ui_error(text);
		}
		while (slash && location && strlen(dir) >= strlen(location) && !strncmp(dir, location, strlen(location)) && !rmdir(dir)) {
			if (!strcmp(dir, location) || !(slash = strrchr(dir, '/'))) break;
			*slash = 0;
		}
		free(dir);
		ui_progress(2, 1);
	}
	if (location) rmdir(location);
	char path[4200];
	record_path(code, path, sizeof path);
	unlink(path);
	return ERROR_SUCCESS;
}

static int copy_file(const char *from, const char *to)
{
	FILE *in = fopen(from, "rb");
	if (!in) return 0;
	FILE *out = fopen(to, "wb");
	if (!out) { fclose(in); return 0; }
	char buf[65536];
	size_t n;
	int ok = 1;
	while ((n = fread(buf, 1, sizeof buf, in)) > 0) ok &= fwrite(buf, 1, n, out) == n;
	fclose(in);
	return (fclose(out) == 0) & ok;
}

static char *path_join(const char *a, const char *b)
{
	char *r = malloc(strlen(a) + strlen(b) + 2);
	sprintf(r, "%s%s%s", a, (*a && a[strlen(a) - 1] != '/') ? "/" : "", b);
	for (char *s = r; *s; s++) if (*s == '\\') *s = '/';
	return r;
}

/* ---- exports ---- */

EXPORT unsigned int MsiSetExternalUIRecord(INSTALLUI_HANDLER_RECORD handler, unsigned int filter, void *context,
	INSTALLUI_HANDLER_RECORD *previous)
{
	if (previous) *previous = ui_handler;
	ui_handler = handler;
	ui_filter = handler ? filter : 0;
	ui_context = context;
	return ERROR_SUCCESS;
}

EXPORT int MsiSetInternalUI(int level, void *window)
{
	(void)window;
	int previous = ui_level;
	if (level) ui_level = level;
	return previous;
}

EXPORT unsigned int MsiRecordGetFieldCount(intptr_t handle)
{
	record *r = record_of(handle);
	return r ? r->count : (unsigned int)-1;
}

EXPORT unsigned int MsiRecordGetStringW(intptr_t handle, unsigned int field, uint16_t *buf, uint32_t *len)
{
	record *r = record_of(handle);
	if (!r) return ERROR_INVALID_HANDLE;
	return put16(field <= r->count && r->fields[field] ? r->fields[field] : "", buf, len);
}

EXPORT unsigned int MsiFormatRecordW(intptr_t install, intptr_t handle, uint16_t *buf, uint32_t *len)
{
	(void)install;
	record *r = record_of(handle);
	if (!r) return ERROR_INVALID_HANDLE;
	char *text = record_format(r);
	unsigned int result = put16(text, buf, len);
	free(text);
	return result;
}

static unsigned int enum_related(const char *upgradeCode, unsigned int reserved, unsigned int index, char *productCode)
{
	char up[39], codes[256][39];
	if (reserved || !productCode || !guid_norm(upgradeCode, up)) return ERROR_INVALID_PARAMETER;
	if ((int)index >= products_related(up, codes, 256)) return ERROR_NO_MORE_ITEMS;
	strcpy(productCode, codes[index]);
	return ERROR_SUCCESS;
}

EXPORT unsigned int MsiEnumRelatedProductsW(const uint16_t *upgradeCode, unsigned int reserved, unsigned int index, uint16_t *productCode)
{
	char *up = from16(upgradeCode), code[39];
	unsigned int result = enum_related(up, reserved, index, code);
	uint32_t len = 39;
	if (result == ERROR_SUCCESS) put16(code, productCode, &len);
	free(up);
	return result;
}

static unsigned int product_info(const char *product, const char *property, const char **value, props *p)
{
	char code[39];
	if (!property || !guid_norm(product, code)) return ERROR_INVALID_PARAMETER;
	if (!product_read(code, p)) return ERROR_UNKNOWN_PRODUCT;
	*value = strcmp(property, "File") ? props_get(p, property) : NULL;
	return *value ? ERROR_SUCCESS : ERROR_UNKNOWN_PROPERTY;
}

EXPORT unsigned int MsiGetProductInfoW(const uint16_t *product, const uint16_t *property, uint16_t *buf, uint32_t *len)
{
	char *code = from16(product), *name = from16(property);
	props p = {0};
	const char *value = NULL;
	unsigned int result = product_info(code, name, &value, &p);
	if (result == ERROR_SUCCESS) result = put16(value, buf, len);
	props_free(&p);
	free(code); free(name);
	return result;
}

EXPORT unsigned int MsiConfigureProductExA(const char *product, int level, int state, const char *commandLine)
{
	(void)level; (void)commandLine;
	char code[39];
	if (!guid_norm(product, code)) return ERROR_INVALID_PARAMETER;
	props p = {0};
	if (!product_read(code, &p)) { props_free(&p); return ERROR_UNKNOWN_PRODUCT; }
	unsigned int result = ERROR_SUCCESS;
	if (state == INSTALLSTATE_ABSENT) {
		const char *name = props_get(&p, "ProductName");
		ui_text(INSTALLMESSAGE_INITIALIZE, "");
		result = product_remove(code, &p);
		char text[1024];
		snprintf(text, sizeof text, result ? "Product: %s -- Removal failed." : "Product: %s -- Removal completed successfully.", name ? name : code);
		ui_text(INSTALLMESSAGE_INFO, text);
		ui_text(INSTALLMESSAGE_TERMINATE, "");
	}
	props_free(&p);
	return result;
}

EXPORT unsigned int MsiConfigureProductExW(const uint16_t *product, int level, int state, const uint16_t *commandLine)
{
	char *code = from16(product), *cmd = from16(commandLine);
	unsigned int result = MsiConfigureProductExA(code, level, state, cmd);
	free(code); free(cmd);
	return result;
}

static unsigned int install(const char *package, const char *commandLine)
{
	props pkg = {0}, rec = {0};
	char code[39], upgrade[39], text[8400];
	unsigned int result = ERROR_SUCCESS;
	int read = props_read(package, &pkg);
	const char *version = props_get(&pkg, "ProductVersion");
	ui_text(INSTALLMESSAGE_INITIALIZE, "");
	if (!read) {
		snprintf(text, sizeof text, "This installation package could not be opened: %s", package);
		ui_error(text);
		props_free(&pkg);
		return ERROR_INSTALL_PACKAGE_OPEN_FAILED;
	}
	if (read < 0 || !guid_norm(props_get(&pkg, "ProductCode"), code) || !guid_norm(props_get(&pkg, "UpgradeCode"), upgrade) || !version) {
		snprintf(text, sizeof text, "This installation package could not be opened (no ProductCode, UpgradeCode and ProductVersion): %s", package);
		ui_error(text);
		props_free(&pkg);
		return ERROR_INSTALL_PACKAGE_INVALID;
	}
	props_parse_command_line(commandLine, &pkg);
	const char *name = props_get(&pkg, "ProductName");
	if (!name) name = code;
	char *folder = strdup(package), *slash = strrchr(folder, '/');
	if (slash) *slash = 0; else strcpy(folder, ".");
	const char *installdir = props_get(&pkg, "INSTALLDIR");
	char *location = installdir && *installdir ? path_join(installdir, "") : path_join(store_dir(), "../ProgramFiles");
	if (!(installdir && *installdir)) { char *l = path_join(location, name); free(location); location = l; }
	if (location[strlen(location) - 1] == '/' && strlen(location) > 1) location[strlen(location) - 1] = 0;

	ui_text(INSTALLMESSAGE_INSTALLSTART, name);
	/* Major upgrade: an older product of the same family goes; a newer one stops the install. */
	char related[256][39];
	int count = products_related(upgrade, related, 256);
	for (int i = 0; i < count && result == ERROR_SUCCESS; i++) {
		props old = {0};
		if (strcmp(related[i], code) && product_read(related[i], &old)) {
			if (version_compare(props_get(&old, "VersionString"), version) > 0) {
				snprintf(text, sizeof text, "A newer version of %s (%s) is already installed.", name, props_get(&old, "VersionString"));
				ui_error(text);
				result = ERROR_PRODUCT_VERSION;
			} else
				result = product_remove(related[i], &old);
		}
		props_free(&old);
	}
	/* Reinstalling the same product lays its files down again over the old record. */
	props previous = {0};
	if (result == ERROR_SUCCESS && product_read(code, &previous)) result = product_remove(code, &previous);
	props_free(&previous);

	int total = 0;
	for (int i = 0; i < pkg.count; i++) total += !strcmp(pkg.names[i], "File");
	if (result == ERROR_SUCCESS) {
		if (ui_action("InstallFiles", "Copying new files") == IDCANCEL) result = ERROR_INSTALL_USEREXIT;
		ui_progress(0, total);
	}
	props_set(&rec, "ProductCode", code, 1);
	props_set(&rec, "UpgradeCode", upgrade, 1);
	props_set(&rec, "InstallLocation", location, 1);
	mkdirs(location);
	for (int i = 0; i < pkg.count && result == ERROR_SUCCESS; i++) {
		if (strcmp(pkg.names[i], "File")) continue;
		char *entry = strdup(pkg.values[i]), *content = strchr(entry, '|');
		if (content) *content++ = 0;
		char *target = path_join(location, entry), *dir = strdup(target), *sep = strrchr(dir, '/');
		if (sep) { *sep = 0; mkdirs(dir); }
		if (ui_file(sep ? sep + 1 : target, dir) == IDCANCEL) result = ERROR_INSTALL_USEREXIT;
		int ok = 0;
		if (result == ERROR_SUCCESS) {
			if (content) {
				FILE *f = fopen(target, "w");
				ok = f && fputs(content, f) >= 0;
				if (f) ok &= fclose(f) == 0;
			} else {
				char *source = path_join(folder, entry);
				ok = copy_file(source, target);
				free(source);
			}
			if (ok) props_set(&rec, "File", target, 0);
			else {
				snprintf(text, sizeof text, "Error 1308. Source file not found or not writable: %s", content ? target : entry);
				ui_error(text);
				result = ERROR_INSTALL_FAILURE;
			}
		}
		if (ui_progress(2, 1) == IDCANCEL && result == ERROR_SUCCESS) result = ERROR_INSTALL_USEREXIT;
		free(entry); free(target); free(dir);
	}

	if (result == ERROR_SUCCESS) {
		char date[16], number[32], *package_name = strrchr(package, '/');
		time_t now = time(NULL);
		strftime(date, sizeof date, "%Y%m%d", localtime(&now));
		snprintf(number, sizeof number, "%ld", version_number(version));
		props_set(&rec, "ProductName", name, 1);
		props_set(&rec, "InstalledProductName", name, 1);
		props_set(&rec, "VersionString", version, 1);
		props_set(&rec, "Version", number, 1);
		props_set(&rec, "InstallSource", folder, 1);
		props_set(&rec, "PackageName", package_name ? package_name + 1 : package, 1);
		props_set(&rec, "InstallDate", date, 1);
		const char *optional[] = { "PackageCode", "Manufacturer", "ProductLanguage" };
		const char *as[] = { "PackageCode", "Publisher", "Language" };
		for (int i = 0; i < 3; i++)
			if (props_get(&pkg, optional[i])) props_set(&rec, as[i], props_get(&pkg, optional[i]), 1);
		if (!product_write(code, &rec)) {
			ui_error("Error 1402. Could not write the product record.");
			result = ERROR_INSTALL_FAILURE;
		}
	}
	if (result != ERROR_SUCCESS && result != ERROR_PRODUCT_VERSION)
		product_remove(code, &rec); /* rolls back the files laid down so far */
	snprintf(text, sizeof text, result ? "Product: %s -- Installation failed." : "Product: %s -- Installation completed successfully.", name);
	ui_text(INSTALLMESSAGE_INFO, text);
	record *end = record_new(3);
	record_set(end, 1, name);
	record_set(end, 2, code);
	record_set_int(end, 3, result ? 0 : 1);
	ui_send(INSTALLMESSAGE_INSTALLEND, end);
	ui_text(INSTALLMESSAGE_TERMINATE, "");
	props_free(&pkg); props_free(&rec);
	free(folder); free(location);
	return result;
}

EXPORT unsigned int MsiInstallProductA(const char *package, const char *commandLine)
{
	if (!package || !*package) return ERROR_INVALID_PARAMETER;
	char *path = strdup(package), *full;
	for (char *s = path; *s; s++) if (*s == '\\') *s = '/';
	if ((full = realpath(path, NULL))) { free(path); path = full; }
	unsigned int result = install(path, commandLine);
	free(path);
	return result;
}

EXPORT unsigned int MsiInstallProductW(const uint16_t *package, const uint16_t *commandLine)
{
	char *path = from16(package), *cmd = from16(commandLine);
	unsigned int result = MsiInstallProductA(path, cmd);
	free(path); free(cmd);
	return result;
}
