/*
 * Stand-in for msiexec.exe (the Windows Installer command line), linked to the msi stand-in
 * (libmsi.so, see msi.c) so that it does what the library does:
 *   msiexec /i <package.msi> [NAME=value ...] [/q...]   installs
 *   msiexec /x <{ProductCode}> [NAME=value ...] [/q...] removes
 * The exit status is 0 on success, else 1 with the installer's result code on stderr (a Linux
 * exit status holds only 8 bits). Without /qn the installer's messages are printed.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

unsigned int MsiInstallProductA(const char *package, const char *commandLine);
unsigned int MsiConfigureProductExA(const char *product, int level, int state, const char *commandLine);
unsigned int MsiSetExternalUIRecord(int (*handler)(void *, unsigned int, intptr_t), unsigned int filter, void *context, void *previous);
unsigned int MsiFormatRecordW(intptr_t install, intptr_t record, uint16_t *buf, uint32_t *len);

static int show(void *context, unsigned int type, intptr_t record)
{
	(void)context;
	uint16_t text[4096];
	uint32_t len = 4096;
	if (MsiFormatRecordW(0, record, text, &len)) return 0;
	for (uint32_t i = 0; i < len; i++) putchar(text[i] < 0x80 ? text[i] : '?');
	putchar('\n');
	return type >> 24 == 1 ? 1 : 0;
}

int main(int argc, char **argv)
{
	const char *package = NULL, *product = NULL;
	int quiet = 0;
	size_t size = 1;
	for (int i = 1; i < argc; i++) size += strlen(argv[i]) + 3;
	char *commandLine = calloc(1, size);
	for (int i = 1; i < argc; i++) {
		const char *a = argv[i];
		if ((a[0] == '/' || a[0] == '-') && strchr("iIxX", a[1]) && !a[2] && i + 1 < argc)
			*(a[1] == 'i' || a[1] == 'I' ? &package : &product) = argv[++i];
		else if ((a[0] == '/' || a[0] == '-') && (a[1] == 'q' || a[1] == 'Q'))
			quiet = !strcasecmp(a + 2, "n") || !a[2];
		else if (strchr(a, '=')) {
			const char *eq = strchr(a, '=');
			/* a value with spaces gets its quotes back */
			sprintf(commandLine + strlen(commandLine), strchr(a, ' ') && eq[1] != '"' ? " %.*s\"%s\"" : " %.*s%s", (int)(eq - a + 1), a, eq + 1);
		} else if (a[0] == '/' || a[0] == '-')
			; /* other switches (logging, restart) do nothing here */
		else {
			fprintf(stderr, "msiexec: unknown argument %s\n", a);
			return 1639;
		}
	}
	if (!package == !product) {
		fprintf(stderr, "usage: msiexec /i <package.msi> | /x <{ProductCode}> [NAME=value ...] [/qn|/qb]\n");
		return 1639;
	}
	if (!quiet) MsiSetExternalUIRecord(show, 0x02 | 0x10 | 0x100, NULL, NULL);
	unsigned int result = package ? MsiInstallProductA(package, commandLine) : MsiConfigureProductExA(product, 0xFFFF, 2, commandLine);
	if (result) fprintf(stderr, "msiexec: error %u\n", result);
	return result ? 1 : 0;
}
