/* Stand-in for System.Data.SQLite's native SQLite.Interop.dll (Windows only): thin wrappers handing each call
   on to Debian's libsqlite3. start.sh builds it into bin/. */
#include <sqlite3.h>
#include <string.h>

static const char *text(const char *p, int *len)      // hands back a string and its byte length
{
    *len = p ? (int)strlen(p) : 0;
    return p;
}

static void charindex(sqlite3_context *ctx, int argc, sqlite3_value **argv)  // CHARINDEX(find, within): 1-based position or 0
{
    const char *find = (const char *)sqlite3_value_text(argv[0]);
    const char *within = (const char *)sqlite3_value_text(argv[1]);
    const char *at = find && within ? strstr(within, find) : NULL;
    sqlite3_result_int(ctx, at ? (int)(at - within) + 1 : 0);
}

int sqlite3_open_interop(const char *name, const char *vfs, int flags, int extFuncs, sqlite3 **db)
{
    int rc = sqlite3_open_v2(name, db, flags, vfs);
    if (rc == SQLITE_OK && extFuncs)      // the interop's own SQL functions were asked for
    {
        rc = sqlite3_create_function(*db, "CHARINDEX", 2, SQLITE_UTF8, NULL, charindex, NULL, NULL);
    }
    return rc;
}

int sqlite3_prepare_interop(sqlite3 *db, const char *sql, int nBytes, sqlite3_stmt **stmt, const char **remain, int *nRemain)
{
    int rc = sqlite3_prepare_v2(db, sql, nBytes, stmt, remain);
    *nRemain = nBytes - (int)(*remain - sql);
    return rc;
}

int sqlite3_close_interop(sqlite3 *db) { return sqlite3_close_v2(db); }
int sqlite3_finalize_interop(sqlite3_stmt *stmt) { return sqlite3_finalize(stmt); }
int sqlite3_reset_interop(sqlite3_stmt *stmt) { return sqlite3_reset(stmt); }
int sqlite3_changes_interop(sqlite3 *db) { return sqlite3_changes(db); }
const char *sqlite3_errmsg_interop(sqlite3 *db, int *len) { return text(sqlite3_errmsg(db), len); }
const char *sqlite3_column_decltype_interop(sqlite3_stmt *stmt, int i, int *len) { return text(sqlite3_column_decltype(stmt, i), len); }
const char *sqlite3_column_text_interop(sqlite3_stmt *stmt, int i, int *len) { return text((const char *)sqlite3_column_text(stmt, i), len); }
const char *sqlite3_bind_parameter_name_interop(sqlite3_stmt *stmt, int i, int *len) { return text(sqlite3_bind_parameter_name(stmt, i), len); }
