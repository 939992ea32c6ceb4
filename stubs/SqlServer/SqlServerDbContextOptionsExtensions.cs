// Stands in for SQL Server (EF Core SqlServer provider: UseSqlServer, SqlServerDbContextOptionsBuilder) and hands the work on to
// EF Core's SQLite provider. The connection EF opens is a SqlConnection (made by an interceptor), so EF's own commands and raw SQL
// (ExecuteSqlRaw, SqlQueryRaw, FromSqlRaw with SqlParameters) go through SqlCommand's T-SQL rewriting, and
// Database.GetDbConnection() is a SqlConnection as the code expects.
using System.Data.Common;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Sqlite.Migrations.Internal;

namespace Microsoft.EntityFrameworkCore
{
    public static class SqlServerDbContextOptionsExtensions
    {
        public static DbContextOptionsBuilder UseSqlServer(this DbContextOptionsBuilder optionsBuilder, string connectionString,
            Action<SqlServerDbContextOptionsBuilder> sqlServerOptionsAction = null)
        {
            optionsBuilder.UseSqlite(SqlConnection.ToSqlite(connectionString),
                sqlite => sqlServerOptionsAction?.Invoke(new SqlServerDbContextOptionsBuilder(sqlite)));
            optionsBuilder.AddInterceptors(SqlConnectionCreator.Instance);
            optionsBuilder.ReplaceService<IMigrationsSqlGenerator, SqlServerMigrationsSqlGenerator>();
            return optionsBuilder;
        }

        private sealed class SqlConnectionCreator : DbConnectionInterceptor
        {
            public static readonly SqlConnectionCreator Instance = new();

            public override InterceptionResult<DbConnection> ConnectionCreating(ConnectionCreatingEventData eventData, InterceptionResult<DbConnection> result) =>
                InterceptionResult<DbConnection>.SuppressWithResult(new SqlConnection(eventData.ConnectionString));
        }
    }

    public static class SqlServerKeyBuilderExtensions
    {
        /// <summary>Clustering is SQL Server storage layout; SQLite has none, so the key is left as it is.</summary>
        public static KeyBuilder IsClustered(this KeyBuilder keyBuilder, bool clustered = true) => keyBuilder;
    }

    public static class SqlServerIndexBuilderExtensions
    {
        /// <summary>Clustering is SQL Server storage layout; SQLite has none, so the index is left as it is.</summary>
        public static IndexBuilder IsClustered(this IndexBuilder indexBuilder, bool clustered = true) => indexBuilder;
    }
}

namespace Microsoft.EntityFrameworkCore.Migrations
{
    /// <summary>The migrations SQL of the SQLite provider, but a column of a table outside the model (the document template
    /// tables made at run time) is dropped with SQLite's own ALTER TABLE .. DROP COLUMN, as SQL Server drops it.</summary>
    public class SqlServerMigrationsSqlGenerator(MigrationsSqlGeneratorDependencies dependencies, IRelationalAnnotationProvider migrationsAnnotations)
        : SqliteMigrationsSqlGenerator(dependencies, migrationsAnnotations)
    {
        public override IReadOnlyList<MigrationCommand> Generate(IReadOnlyList<MigrationOperation> operations, IModel model = null,
            MigrationsSqlGenerationOptions options = MigrationsSqlGenerationOptions.Default)
        {
            var drops = operations.OfType<DropColumnOperation>().Where(o => model?.GetRelationalModel().FindTable(o.Table, null) == null).ToList();
            if (drops.Count == 0) return base.Generate(operations, model, options);

            var commands = base.Generate(operations.Except(drops).ToList(), model, options).ToList();
            var builder = new MigrationCommandListBuilder(Dependencies);
            foreach (var drop in drops)
                builder.Append("ALTER TABLE ").Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(drop.Table))
                    .Append(" DROP COLUMN ").Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(drop.Name))
                    .AppendLine(Dependencies.SqlGenerationHelper.StatementTerminator).EndCommand();
            commands.AddRange(builder.GetCommandList());
            return commands;
        }
    }
}

namespace Microsoft.EntityFrameworkCore.Infrastructure
{
    public class SqlServerDbContextOptionsBuilder
    {
        private readonly SqliteDbContextOptionsBuilder _sqlite;

        public SqlServerDbContextOptionsBuilder(SqliteDbContextOptionsBuilder sqlite) => _sqlite = sqlite;

        /// <summary>The SQL Server compatibility level only chooses among T-SQL forms; SQLite has one form, so nothing changes.</summary>
        public virtual SqlServerDbContextOptionsBuilder UseCompatibilityLevel(int compatibilityLevel) => this;
    }
}
