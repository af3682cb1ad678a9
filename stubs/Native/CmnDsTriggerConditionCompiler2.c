/*
 * Stand-in for the native trigger-condition compiler library (CmnDsTriggerConditionCompiler2.dll),
 * called by src/Common/DaqTCC/DsDaqTCCWrapper.cs through DllImport.
 * Built by stubs/stubs.csproj as libCmnDsTriggerConditionCompiler2.so (the name Mono probes on Linux).
 *
 * It parses a trigger condition:
 *   condition  := or
 *   or         := and { "||" and }
 *   and        := unary { "&&" unary }
 *   unary      := "!" unary | comparison
 *   comparison := primary [ ("==" | "!=" | "<" | "<=" | ">" | ">=") primary ]
 *   primary    := number | alias | "(" or ")" | ("posedge" | "negedge") "(" alias "," number ")"
 *   number     := [ "+" | "-" ] digits [ "." digits ] [ ("e" | "E") [ "+" | "-" ] digits ]
 *   alias      := [A-Za-z_][A-Za-z_0-9]*  (not "posedge" / "negedge")
 * DaqTcc_Validate returns the aliases in order of first appearance; on a syntax error it keeps the
 * error (type, code, 1-based position, message) for DaqTcc_GetErrorInfos / DaqTcc_GetErrorMessage.
 * DaqTcc_Convert (RPN code for the data acquisition hardware) is not provided: nothing in src/ calls it.
 * Plain portable C; the wrapper's bool returns are 4-byte Win32 BOOLs (int).
 */
#include <ctype.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define TCC_ERROR_MSG_LENGTH 256
#define TCC_ET_SYNTAX_ERROR 1

#if defined(_WIN32)
#define TCC_EXPORT __declspec(dllexport)
#else
#define TCC_EXPORT __attribute__((visibility("default")))
#endif

/* DsDaqTCCWrapper.DsSTccInfo */
typedef struct
{
    char **VariableNames;
    uint32_t VariableCount;
} DsSTccInfo;

/* DsDaqTCCWrapper.DsSTccErrorInfo (CharSet.Unicode: UTF-16 message) */
typedef struct
{
    uint16_t ErrorType;
    uint32_t ErrorCode;
    uint32_t Position;
    uint16_t ErrorMsg[TCC_ERROR_MSG_LENGTH];
} DsSTccErrorInfo;

/* DsDaqTCCWrapper.DsSTccErrorList */
typedef struct
{
    uint32_t NumErrors;
    DsSTccErrorInfo *ErrorInfoList;
} DsSTccErrorList;

typedef struct
{
    const char *text;
    size_t pos;
    char **names;
    uint32_t count;
    uint32_t capacity;
    int failed;
} Parser;

/* The error of the last failed validation. */
static int lastErrorSet;
static DsSTccErrorInfo lastError;

static void SetError(Parser *p, size_t position, uint32_t code, const char *message)
{
    size_t i;
    if (p->failed)
    {
        return;
    }
    p->failed = 1;
    memset(&lastError, 0, sizeof(lastError));
    lastError.ErrorType = TCC_ET_SYNTAX_ERROR;
    lastError.ErrorCode = code;
    lastError.Position = (uint32_t)position + 1;
    for (i = 0; message[i] != '\0' && i < TCC_ERROR_MSG_LENGTH - 1; i++)
    {
        lastError.ErrorMsg[i] = (uint16_t)(unsigned char)message[i];
    }
    lastErrorSet = 1;
}

static void SkipSpaces(Parser *p)
{
    while (isspace((unsigned char)p->text[p->pos]))
    {
        p->pos++;
    }
}

static int IsIdentStart(char c)
{
    return isalpha((unsigned char)c) || c == '_';
}

static int IsIdentChar(char c)
{
    return isalnum((unsigned char)c) || c == '_';
}

/* Length of the identifier at the current position (0 if none). */
static size_t IdentLength(Parser *p)
{
    size_t n = 0;
    if (!IsIdentStart(p->text[p->pos]))
    {
        return 0;
    }
    while (IsIdentChar(p->text[p->pos + n]))
    {
        n++;
    }
    return n;
}

static int IsEdgeKeyword(const char *s, size_t n)
{
    return n == 7 && (strncmp(s, "posedge", 7) == 0 || strncmp(s, "negedge", 7) == 0);
}

static int Accept(Parser *p, const char *token)
{
    size_t n = strlen(token);
    SkipSpaces(p);
    if (strncmp(p->text + p->pos, token, n) == 0)
    {
        p->pos += n;
        return 1;
    }
    return 0;
}

static void Expect(Parser *p, const char *token, const char *message)
{
    if (!Accept(p, token))
    {
        SetError(p, p->pos, 2, message);
    }
}

static void AddAlias(Parser *p, const char *s, size_t n)
{
    uint32_t i;
    char *name;
    for (i = 0; i < p->count; i++)
    {
        if (strlen(p->names[i]) == n && strncmp(p->names[i], s, n) == 0)
        {
            return;
        }
    }
    if (p->count == p->capacity)
    {
        uint32_t capacity = p->capacity == 0 ? 8 : p->capacity * 2;
        char **names = (char **)realloc(p->names, capacity * sizeof(char *));
        if (names == NULL)
        {
            SetError(p, p->pos, 9, "Out of memory");
            return;
        }
        p->names = names;
        p->capacity = capacity;
    }
    name = (char *)malloc(n + 1);
    if (name == NULL)
    {
        SetError(p, p->pos, 9, "Out of memory");
        return;
    }
    memcpy(name, s, n);
    name[n] = '\0';
    p->names[p->count++] = name;
}

/* Parses an alias; returns 0 (with an error) if there is none. */
static int ParseAlias(Parser *p)
{
    size_t n;
    SkipSpaces(p);
    n = IdentLength(p);
    if (p->text[p->pos] == '\0')
    {
        SetError(p, p->pos, 1, "Unexpected end of condition");
        return 0;
    }
    if (n == 0 || IsEdgeKeyword(p->text + p->pos, n))
    {
        SetError(p, p->pos, 3, "Alias expected");
        return 0;
    }
    AddAlias(p, p->text + p->pos, n);
    p->pos += n;
    return 1;
}

/* Parses a number with an optional sign; returns 0 (without error) if there is none. */
static int ParseNumber(Parser *p)
{
    size_t start;
    size_t digits = 0;
    const char *t = p->text;
    SkipSpaces(p);
    start = p->pos;
    if (t[p->pos] == '+' || t[p->pos] == '-')
    {
        p->pos++;
        SkipSpaces(p);
    }
    while (isdigit((unsigned char)t[p->pos]))
    {
        p->pos++;
        digits++;
    }
    if (t[p->pos] == '.')
    {
        p->pos++;
        while (isdigit((unsigned char)t[p->pos]))
        {
            p->pos++;
            digits++;
        }
    }
    if (digits == 0)
    {
        p->pos = start;
        return 0;
    }
    if (t[p->pos] == 'e' || t[p->pos] == 'E')
    {
        size_t exponent = p->pos++;
        if (t[p->pos] == '+' || t[p->pos] == '-')
        {
            p->pos++;
        }
        if (!isdigit((unsigned char)t[p->pos]))
        {
            SetError(p, exponent, 4, "Invalid number");
            return 1;
        }
        while (isdigit((unsigned char)t[p->pos]))
        {
            p->pos++;
        }
    }
    if (IsIdentChar(t[p->pos]))
    {
        SetError(p, p->pos, 4, "Invalid number");
    }
    return 1;
}

static void ParseOr(Parser *p);

static void ParsePrimary(Parser *p)
{
    size_t n;
    SkipSpaces(p);
    if (p->text[p->pos] == '\0')
    {
        SetError(p, p->pos, 1, "Unexpected end of condition");
        return;
    }
    if (Accept(p, "("))
    {
        ParseOr(p);
        if (!p->failed)
        {
            Expect(p, ")", "')' expected");
        }
        return;
    }
    n = IdentLength(p);
    if (n > 0 && IsEdgeKeyword(p->text + p->pos, n))
    {
        p->pos += n;
        Expect(p, "(", "'(' expected after edge function");
        if (p->failed || !ParseAlias(p))
        {
            return;
        }
        Expect(p, ",", "',' expected");
        if (p->failed)
        {
            return;
        }
        if (!ParseNumber(p))
        {
            SkipSpaces(p);
            SetError(p, p->pos, p->text[p->pos] == '\0' ? 1 : 4,
                p->text[p->pos] == '\0' ? "Unexpected end of condition" : "Number expected as edge value");
            return;
        }
        if (!p->failed)
        {
            Expect(p, ")", "')' expected");
        }
        return;
    }
    if (n > 0)
    {
        ParseAlias(p);
        return;
    }
    if (!ParseNumber(p))
    {
        SetError(p, p->pos, 2, "Unexpected character");
    }
}

static int AcceptComparison(Parser *p)
{
    static const char *const operators[] = { "==", "!=", "<=", ">=", "<", ">" };
    size_t i;
    for (i = 0; i < sizeof(operators) / sizeof(operators[0]); i++)
    {
        if (Accept(p, operators[i]))
        {
            return 1;
        }
    }
    return 0;
}

static void ParseUnary(Parser *p)
{
    SkipSpaces(p);
    if (p->text[p->pos] == '!' && p->text[p->pos + 1] != '=')
    {
        p->pos++;
        ParseUnary(p);
        return;
    }
    ParsePrimary(p);
    if (!p->failed && AcceptComparison(p))
    {
        ParsePrimary(p);
    }
}

static void ParseAnd(Parser *p)
{
    ParseUnary(p);
    while (!p->failed && Accept(p, "&&"))
    {
        ParseUnary(p);
    }
}

static void ParseOr(Parser *p)
{
    ParseAnd(p);
    while (!p->failed && Accept(p, "||"))
    {
        ParseAnd(p);
    }
}

static void FreeNames(char **names, uint32_t count)
{
    uint32_t i;
    if (names == NULL)
    {
        return;
    }
    for (i = 0; i < count; i++)
    {
        free(names[i]);
    }
    free(names);
}

TCC_EXPORT int DaqTcc_Validate(const char *condition, DsSTccInfo *tccInfo)
{
    Parser p;
    memset(&p, 0, sizeof(p));
    p.text = condition != NULL ? condition : "";
    lastErrorSet = 0;
    if (tccInfo == NULL)
    {
        return 0;
    }
    tccInfo->VariableNames = NULL;
    tccInfo->VariableCount = 0;

    SkipSpaces(&p);
    if (p.text[p.pos] == '\0')
    {
        SetError(&p, p.pos, 1, "Empty condition");
    }
    else
    {
        ParseOr(&p);
        SkipSpaces(&p);
        if (!p.failed && p.text[p.pos] != '\0')
        {
            SetError(&p, p.pos, 2, "Unexpected character");
        }
    }
    if (p.failed)
    {
        FreeNames(p.names, p.count);
        return 0;
    }
    tccInfo->VariableNames = p.names;
    tccInfo->VariableCount = p.count;
    return 1;
}

TCC_EXPORT int DaqTcc_FreeDsDTccInfo(DsSTccInfo *tccInfo)
{
    if (tccInfo == NULL)
    {
        return 0;
    }
    FreeNames(tccInfo->VariableNames, tccInfo->VariableCount);
    tccInfo->VariableNames = NULL;
    tccInfo->VariableCount = 0;
    return 1;
}

TCC_EXPORT int DaqTcc_GetErrorInfos(DsSTccErrorList *errorList)
{
    if (errorList == NULL)
    {
        return 0;
    }
    errorList->NumErrors = 0;
    errorList->ErrorInfoList = NULL;
    if (!lastErrorSet)
    {
        return 1;
    }
    errorList->ErrorInfoList = (DsSTccErrorInfo *)malloc(sizeof(DsSTccErrorInfo));
    if (errorList->ErrorInfoList == NULL)
    {
        return 0;
    }
    *errorList->ErrorInfoList = lastError;
    errorList->NumErrors = 1;
    return 1;
}

TCC_EXPORT int DaqTcc_FreeErrorInfos(DsSTccErrorList *errorList)
{
    if (errorList == NULL)
    {
        return 0;
    }
    free(errorList->ErrorInfoList);
    errorList->ErrorInfoList = NULL;
    errorList->NumErrors = 0;
    return 1;
}

TCC_EXPORT int DaqTcc_GetErrorMessage(uint16_t *buffer, uint32_t bufferSize)
{
    uint32_t i = 0;
    if (buffer == NULL || bufferSize == 0)
    {
        return 0;
    }
    if (lastErrorSet)
    {
        for (; i + 1 < bufferSize && i < TCC_ERROR_MSG_LENGTH && lastError.ErrorMsg[i] != 0; i++)
        {
            buffer[i] = lastError.ErrorMsg[i];
        }
    }
    buffer[i] = 0;
    return lastErrorSet;
}
