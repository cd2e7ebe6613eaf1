/* Stand-in for DaldaDor.dll, the chip-reader library, together with the reader and the chip: the
   chip's files are files in the reader's folder, SELDELOR_READERS/<reader name>, as the chip stores
   them. What the library does on the host is done for real: BER-TLV decoding, and SHA-256 and CMS
   through OpenSSL's libcrypto. */
#define _GNU_SOURCE
#include <iconv.h>
#include <stdarg.h>
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <openssl/cms.h>
#include <openssl/sha.h>
#include <openssl/x509.h>

enum { ICAO_BAC, ICAO_PACE, IDL };
enum { HASH_VERIFIED, HASH_INCORRECT, HASH_NOT_VERIFIED, DG_READ_ERROR = -1 };

typedef struct { unsigned char *p; size_t n; } buf; /* p is NULL when nothing is held */
typedef struct { const unsigned char *header, *data; size_t headerLength, dataLength; } biometricTemplate;

static char reader[4096]; /* the connected reader's folder; empty when there is no session */
static char mrz[91];      /* the card's MRZ, empty on a card without one */
static bool bac, chipAuthenticated;
static buf dg[35], sod, com, cardAccess, antenna;
static biometricTemplate templates[16];
static FILE *logFile;
static bool logging;

static void say(const char *format, ...)
{
    va_list args;

    if (!logFile || !logging)
        return;
    va_start(args, format);
    vfprintf(logFile, format, args);
    va_end(args);
    fputc('\n', logFile);
    fflush(logFile);
}

static void drop(buf *b)
{
    free(b->p);
    b->p = NULL;
    b->n = 0;
}

/* Reads a whole file into b, with a NUL after its bytes. */
static bool slurp(const char *path, buf *b)
{
    FILE *f = fopen(path, "rb");
    long n;

    if (!f)
        return false;
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    rewind(f);
    drop(b);
    b->p = malloc(n + 1);
    b->n = fread(b->p, 1, n, f);
    b->p[b->n] = 0;
    fclose(f);
    return true;
}

/* Reads one of the chip's files on the connected reader. */
static bool card(const char *name, buf *b)
{
    char path[4200];

    snprintf(path, sizeof path, "%s/%s", reader, name);
    return reader[0] && slurp(path, b);
}

/* Finds up to max values of tag in BER-TLV data, looking inside constructed tags. */
static int find(const unsigned char *p, size_t n, unsigned tag, const unsigned char **value, size_t *length, int max)
{
    int found = 0;

    while (p && n >= 2 && found < max)
    {
        unsigned t = p[0];
        size_t h = 1, len;

        if ((t & 0x1F) == 0x1F)
            t = t << 8 | p[h++];
        if (h >= n)
            break;
        len = p[h++];
        if (len == 0x81 && h < n)
            len = p[h++];
        else if (len == 0x82 && h + 1 < n)
        {
            len = p[h] << 8 | p[h + 1];
            h += 2;
        }
        if (h + len > n)
            break;
        if (t == tag)
        {
            value[found] = p + h;
            length[found++] = len;
        }
        else if (p[0] & 0x20)
            found += find(p + h, len, tag, value + found, length + found, max - found);
        p += h + len;
        n -= h + len;
    }
    return found;
}

/* The first value of tag in data group n held in this session, or NULL. */
static const unsigned char *element(int n, unsigned tag, size_t *length)
{
    const unsigned char *v = NULL;

    find(dg[n].p, dg[n].n, tag, &v, length, 1);
    return v;
}

static size_t tlvSize(const unsigned char *p)
{
    return p[1] == 0x81 ? 3 + p[2] : p[1] == 0x82 ? 4 + (p[2] << 8 | p[3]) : 2 + p[1];
}

/* Bytes to the caller in the two-call pattern: a NULL buffer asks for the length. */
static void give(const void *p, size_t n, void *out, uint32_t *length)
{
    if (out && n)
        memcpy(out, p, n < *length ? n : *length);
    *length = n;
}

/* UTF-8 text to the caller as UTF-16, in the two-call pattern; the length counts the final zero. */
static void give16(const void *s, size_t n, uint16_t *out, uint32_t *length)
{
    uint16_t *text = calloc(n + 1, 2);
    char *in = (char *)s, *o = (char *)text;
    size_t inLeft = n, outLeft = 2 * n;
    iconv_t cd = iconv_open("UTF-16LE", "UTF-8");
    size_t k;

    iconv(cd, &in, &inLeft, &o, &outLeft);
    iconv_close(cd);
    k = n - outLeft / 2 + 1;
    if (out)
        memcpy(out, text, 2 * (k < *length ? k : *length));
    *length = k;
    free(text);
}

void disconnect(void);

void init(void)
{
    disconnect();
}

int connect(const char *name)
{
    const char *folder = getenv("SELDELOR_READERS");
    buf file = { 0 };
    const unsigned char *m = NULL;
    size_t n;
    int type = -1;

    disconnect();
    snprintf(reader, sizeof reader, "%s/%s", folder ? folder : "", name);
    if (folder && card("DG1", &file))
    {
        if (find(file.p, file.n, 0x5F1F, &m, &n, 1))
            snprintf(mrz, sizeof mrz, "%.*s", (int)n, m);
        type = card("EF.CardAccess", &file) ? ICAO_PACE : mrz[0] ? ICAO_BAC : IDL;
    }
    else
        reader[0] = 0;
    drop(&file);
    say("connect(%s) = %d", name, type);
    return type;
}

/* The MRZ information of the card: document number, birth date and expiry date, each with its
   check digit, from the TD3 MRZ. */
bool establishBAC(const char *mrz_infos)
{
    char key[25] = "";

    if (strlen(mrz) >= 72)
        snprintf(key, sizeof key, "%.10s%.7s%.7s", mrz + 44, mrz + 57, mrz + 65);
    bac = key[0] && mrz_infos && strcmp(mrz_infos, key) == 0;
    say("establishBAC() = %d", bac);
    return bac;
}

void disconnect(void)
{
    int n;

    for (n = 0; n < 35; n++)
        drop(&dg[n]);
    drop(&sod);
    drop(&com);
    drop(&cardAccess);
    drop(&antenna);
    reader[0] = mrz[0] = 0;
    bac = chipAuthenticated = false;
}

/* A card with an MRZ opens its files only after BAC. */
static bool granted(void)
{
    return reader[0] && (!mrz[0] || bac);
}

static int status(const buf *b)
{
    unsigned char digest[SHA256_DIGEST_LENGTH];

    if (!sod.p)
        return HASH_NOT_VERIFIED;
    SHA256(b->p, b->n, digest);
    return memmem(sod.p, sod.n, digest, sizeof digest) ? HASH_VERIFIED : HASH_INCORRECT;
}

static int readDG(int n)
{
    char name[8];
    int result = DG_READ_ERROR;

    snprintf(name, sizeof name, "DG%d", n);
    if (granted() && card(name, &dg[n]))
        result = status(&dg[n]);
    say("readDG%d() = %d", n, result);
    return result;
}

#define READ(n) int readDG##n(void) { return readDG(n); }
READ(1) READ(2) READ(3) READ(4) READ(6) READ(7) READ(11) READ(12) READ(13) READ(14) READ(15) READ(32) READ(33) READ(34)

#define GET(i) void getDG##i(void *out, uint32_t *length) { give(dg[i].p, dg[i].n, out, length); }
GET(1) GET(2) GET(3) GET(7) GET(11) GET(12) GET(13) GET(32) GET(33) GET(34)

bool readEF_CardAccess(void)
{
    bool read = card("EF.CardAccess", &cardAccess);

    say("readEF_CardAccess() = %d", read);
    return read;
}

bool readEF_COM(void)
{
    bool read = granted() && card("EF.COM", &com);

    say("readEF_COM() = %d", read);
    return read;
}

bool readEF_SOd(void)
{
    bool read = granted() && card("EF.SOD", &sod);

    say("readEF_SOd() = %d", read);
    return read;
}

void getEFSOd(void *out, uint32_t *length)
{
    give(sod.p, sod.n, out, length);
}

void setDG1(const unsigned char *data)
{
    drop(&dg[1]);
    dg[1].n = tlvSize(data);
    dg[1].p = malloc(dg[1].n);
    memcpy(dg[1].p, data, dg[1].n);
}

void setDG2(const unsigned char *data, uint32_t length)
{
    drop(&dg[2]);
    dg[2].p = malloc(length + 1);
    dg[2].n = length;
    memcpy(dg[2].p, data, length);
}

void getSelectAntenna(void *out, uint32_t *length)
{
    if (!card("antenna", &antenna))
        drop(&antenna);
    give(antenna.p, antenna.n, out, length);
}

void logInit(void)
{
    if (!logFile)
        logFile = fopen("DaldaDor.log", "a");
    logging = true;
}

void logEnd(void)
{
    if (logFile)
        fclose(logFile);
    logFile = NULL;
    logging = false;
}

void logDisable(void)
{
    logging = false;
}

void logEnable(void)
{
    logging = true;
}

/* Text fields of the TD3 MRZ, [from, to): '<' fillers dropped at the ends, '<' inside read as a space. */
static void mrzField(int from, int to, uint16_t *out, uint32_t *length)
{
    size_t n = 0;
    const unsigned char *m = element(1, 0x5F1F, &n);
    char s[89] = "";

    if (m && to <= (int)n)
    {
        while (from < to && m[from] == '<')
            from++;
        while (to > from && m[to - 1] == '<')
            to--;
        for (n = 0; from + (int)n < to; n++)
            s[n] = m[from + n] == '<' ? ' ' : m[from + n];
    }
    give16(s, strlen(s), out, length);
}

/* Where the surname ends in the name field [5, 44): at its "<<". */
static int nameEnd(void)
{
    size_t n = 0;
    const unsigned char *m = element(1, 0x5F1F, &n);
    const unsigned char *end = m && n >= 44 ? memmem(m + 5, 39, "<<", 2) : NULL;

    return end ? end - m : 44;
}

#define MRZ(fn, from, to) void fn(uint16_t *s, uint32_t *length) { mrzField(from, to, s, length); }
MRZ(getDocumentType, 0, 2)
MRZ(getIssuingState, 2, 5)
MRZ(getSurname, 5, nameEnd())
MRZ(getName, nameEnd() + 2, 44)
MRZ(getDocNum, 44, 53)
MRZ(getNationality, 54, 57)
MRZ(getBirthDate, 57, 63)
MRZ(getSex, 64, 65)
MRZ(getValidityDate, 65, 71)
MRZ(getOptionalData, 72, 86)

void getMRZString(uint16_t *s, uint32_t *length)
{
    size_t n = 0;
    const unsigned char *m = element(1, 0x5F1F, &n);

    give16(m, n, s, length);
}

/* A text element: from the first source the session holds, else from the second, whose dates
   may be 4 BCD bytes given as their 8 digits. */
static void field(int n1, unsigned t1, int n2, unsigned t2, bool bcd, uint16_t *out, uint32_t *length)
{
    size_t n = 0, i;
    const unsigned char *v = element(n1, t1, &n);
    char digits[9] = "";

    if (!v && (v = element(n2, t2, &n)) && bcd)
    {
        for (i = 0; i < n && i < 4; i++)
            sprintf(digits + 2 * i, "%02X", v[i]);
        v = (const unsigned char *)digits;
        n = strlen(digits);
    }
    give16(v, v ? n : 0, out, length);
}

#define FIELD(fn, n1, t1, n2, t2, bcd) void fn(uint16_t *s, uint32_t *length) { field(n1, t1, n2, t2, bcd, s, length); }
FIELD(getPersonalNumber, 11, 0x5F10, 0, 0, false)
FIELD(getFullBirthDate, 11, 0x5F2B, 1, 0x5F06, true)
FIELD(getBirthPlace, 11, 0x5F11, 1, 0x5F07, false)
FIELD(getResidence, 11, 0x5F42, 0, 0, false)
FIELD(getPhoneNumber, 11, 0x5F12, 0, 0, false)
FIELD(getProfession, 11, 0x5F13, 0, 0, false)
FIELD(getIssuingAuthority, 12, 0x5F19, 1, 0x5F0C, false)
FIELD(getDeliveryDate, 12, 0x5F26, 0, 0, false)
FIELD(getOptionalDetails, 13, 0x6D, 0, 0, false)
FIELD(getIssuingCountry, 0, 0, 1, 0x5F03, false)
FIELD(getFamilyName, 0, 0, 1, 0x5F04, false)
FIELD(getGivenNames, 0, 0, 1, 0x5F05, false)
FIELD(getIssuingDate, 0, 0, 1, 0x5F0A, true)
FIELD(getExpiryDate, 0, 0, 1, 0x5F0B, true)
FIELD(getLicenceNumber, 0, 0, 1, 0x5F0E, false)

/* The categories of a driving licence: the values of the tags 87 in DG1's 7F63, one after another. */
void getCategories(void *out, uint32_t *length)
{
    const unsigned char *v[32];
    size_t n[32], size = 0, k = 0;
    unsigned char all[4096];
    const unsigned char *categories = element(1, 0x7F63, &size);
    int count = categories ? find(categories, size, 0x87, v, n, 32) : 0, i;

    for (i = 0; i < count && k + n[i] <= sizeof all; i++)
    {
        memcpy(all + k, v[i], n[i]);
        k += n[i];
    }
    give(all, k, out, length);
}

/* The first biometric data block of the face: DG2's, or DG6's when the session holds no DG2. */
static const unsigned char *faceBlock(size_t *length)
{
    int n = dg[2].p ? 2 : 6;
    const unsigned char *block = element(n, 0x5F2E, length);

    return block ? block : element(n, 0x7F2E, length);
}

/* The image of an ISO/IEC 19794-5 record: after the general header (14), the facial information
   (20), its feature points (8 each, counted at offset 18) and the image information (12). */
void getPhoto(void *out, uint32_t *length)
{
    size_t n = 0, start = 0;
    const unsigned char *block = faceBlock(&n);

    if (block && n >= 20)
        start = 14 + 20 + 8 * (block[18] << 8 | block[19]) + 12;
    if (start > n)
        start = n;
    give(block + start, n - start, out, length);
}

void getSignature(void *out, uint32_t *length)
{
    size_t n = 0;
    const unsigned char *signature = element(7, 0x5F43, &n);

    give(signature, n, out, length);
}

/* One template per biometric information template 7F60: the value of its A1 and of its 5F2E or 7F2E. */
static void listTemplates(const buf *b, biometricTemplate **out, uint32_t *count)
{
    const unsigned char *v[16];
    size_t n[16];
    int found = find(b->p, b->n, 0x7F60, v, n, 16), i;

    for (i = 0; i < found; i++)
    {
        biometricTemplate *t = &templates[i];

        t->header = t->data = NULL;
        t->headerLength = t->dataLength = 0;
        find(v[i], n[i], 0xA1, &t->header, &t->headerLength, 1);
        if (!find(v[i], n[i], 0x5F2E, &t->data, &t->dataLength, 1))
            find(v[i], n[i], 0x7F2E, &t->data, &t->dataLength, 1);
        if (out)
            out[i] = t;
    }
    *count = found;
}

void getFingersBiometricsTemplates(biometricTemplate **out, uint32_t *count)
{
    listTemplates(&dg[3], out, count);
}

void getIrisBiometricsTemplates(biometricTemplate **out, uint32_t *count)
{
    listTemplates(&dg[4], out, count);
}

void getFacialTemplates(biometricTemplate **out, uint32_t *count)
{
    listTemplates(dg[2].p ? &dg[2] : &dg[6], out, count);
}

/* Exported under their mangled names by DaldaDor.ld. */
void templateHeader(const biometricTemplate *t, void *out, uint32_t *length)
{
    give(t->header, t->headerLength, out, length);
}

void templateData(const biometricTemplate *t, void *out, uint32_t *length)
{
    give(t->data, t->dataLength, out, length);
}

/* ICAO 9303 check digit: weights 7, 3, 1; digits as themselves, A-Z as 10-35, '<' as 0. */
static char checkDigit(const char *s, size_t n)
{
    static const int weight[] = { 7, 3, 1 };
    int sum = 0;
    size_t i;

    for (i = 0; i < n; i++)
        sum += weight[i % 3] * (s[i] >= '0' && s[i] <= '9' ? s[i] - '0' : s[i] >= 'A' && s[i] <= 'Z' ? s[i] - 'A' + 10 : 0);
    return '0' + sum % 10;
}

bool calculateChecksum(const char *data)
{
    size_t n = data ? strlen(data) : 0;

    return n > 0 && data[n - 1] == checkDigit(data, n - 1);
}

char computeChecksum(const char *data)
{
    return checkDigit(data, data ? strlen(data) : 0);
}

/* The English name of an ISO 3166-1 alpha-3 code, from Debian's iso-codes data. */
void getCountryNameL(const unsigned char *code, uint16_t *out, uint32_t *length)
{
    static buf countries;
    char key[32];
    const char *entry = NULL, *end = NULL, *name = NULL;

    if (!countries.p)
        slurp("/usr/share/iso-codes/json/iso_3166-1.json", &countries);
    snprintf(key, sizeof key, "\"alpha_3\": \"%.3s\"", code);
    if (countries.p && (entry = strstr((char *)countries.p, key)))
    {
        end = strchr(entry, '}');
        name = strstr(entry, "\"name\": \"");
    }
    if (name && name < end)
        give16(name + 9, strcspn(name + 9, "\""), out, length);
    else
        give16("", 0, out, length);
}

/* Passive authentication of the data groups read in this session against EF.SOD's digests. */
static int hashes(void)
{
    int result = HASH_NOT_VERIFIED, n;

    for (n = 1; n < 35 && sod.p && result != HASH_INCORRECT; n++)
        if (dg[n].p)
            result = status(&dg[n]);
    return result;
}

int passiveAuthenticationNoChain(void)
{
    int result = hashes();

    say("passiveAuthenticationNoChain() = %d", result);
    return result;
}

static X509 *certificate(const char *fileName)
{
    buf file = { 0 };
    const unsigned char *p;
    X509 *x = NULL;

    if (fileName && slurp(fileName, &file))
    {
        p = file.p;
        x = d2i_X509(NULL, &p, file.n);
    }
    drop(&file);
    return x;
}

/* EF.SOD's CMS signature verifies with the document signer certificate, and that certificate
   with the CSCA certificate. */
static bool signedBy(X509 *ds, X509 *csca)
{
    size_t n = 0;
    const unsigned char *p = NULL;
    CMS_ContentInfo *cms = find(sod.p, sod.n, 0x77, &p, &n, 1) ? d2i_CMS_ContentInfo(NULL, &p, n) : NULL;
    STACK_OF(X509) *signers = sk_X509_new_null();
    X509_STORE *store = X509_STORE_new();
    bool verified;

    sk_X509_push(signers, ds);
    X509_STORE_add_cert(store, csca);
    verified = cms && CMS_verify(cms, signers, store, NULL, NULL, CMS_NOINTERN | CMS_BINARY) == 1;
    CMS_ContentInfo_free(cms);
    sk_X509_free(signers);
    X509_STORE_free(store);
    return verified;
}

int passiveAuthentication(const char *cscaFileName, const char *dscaFileName)
{
    int result = hashes();
    X509 *csca = certificate(cscaFileName), *ds = certificate(dscaFileName);

    if (!csca || !ds)
        result = HASH_NOT_VERIFIED;
    else if (result == HASH_VERIFIED && !signedBy(ds, csca))
        result = HASH_INCORRECT;
    X509_free(csca);
    X509_free(ds);
    say("passiveAuthentication(%s, %s) = %d", cscaFileName, dscaFileName, result);
    return result;
}

/* The stand-in chip holds no key: it passes once the group with its public key has been read. */
bool activeAuthentication(void)
{
    bool passed = dg[15].p != NULL;

    say("activeAuthentication() = %d", passed);
    return passed;
}

bool chipAuthentication(void)
{
    chipAuthenticated = dg[14].p != NULL;
    say("chipAuthentication() = %d", chipAuthenticated);
    return chipAuthenticated;
}

bool terminalAuthentication(const char *dvFileName, const char *isFileName, const char *ispkFileName)
{
    bool passed = chipAuthenticated && dvFileName && isFileName && ispkFileName
        && access(dvFileName, R_OK) == 0 && access(isFileName, R_OK) == 0 && access(ispkFileName, R_OK) == 0;

    say("terminalAuthentication() = %d", passed);
    return passed;
}
