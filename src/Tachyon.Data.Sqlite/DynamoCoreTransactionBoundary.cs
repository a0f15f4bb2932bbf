/*
 * Two-state marker telling a transaction boundary still being applied from one already applied.
 */
using Microsoft.EntityFrameworkCore;
using System.Buffers;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
namespace Tachyon.Data.Sqlite;
internal enum DynamoCoreTransactionBoundary
{
    Applying,
    Applied
}
