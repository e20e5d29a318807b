using Microsoft.EntityFrameworkCore;
using Ixnezo.Application.rennovia.Common.Data.Entities;

namespace Ixnezo.Application.rennovia.Common.Data.Context;

/// <summary>
/// Entity Framework Core DbContext
/// </summary>
public class RennoViaDbContext : DbContext
{
    private readonly string _connectionString;

    public RennoViaDbContext(string connectionString)
    {
        _connectionString = connectionString;
    }

    // Sync tables
    public DbSet<SyncState> SyncStates { get; set; }
    public DbSet<SyncSession> SyncSessions { get; set; }
    public DbSet<ShopSyncCursor> ShopSyncCursors { get; set; }

    // Product tables
    public DbSet<ProductCategory> ProductCategories { get; set; }
    public DbSet<Product> Products { get; set; }
    public DbSet<ProductTree> ProductTrees { get; set; }
    public DbSet<MandatoryProduct> MandatoryProducts { get; set; }
    public DbSet<ProductCategoryProperty> ProductCategoryProperties { get; set; }

    // Property tables
    public DbSet<GlobalProperty> GlobalProperties { get; set; }

    // Media tables
    public DbSet<Media> Medias { get; set; }
    public DbSet<MediaCategory> MediaCategories { get; set; }

    // Print tables
    public DbSet<PrintJob> PrintJobs { get; set; }
    public DbSet<PrintingProfile> PrintingProfiles { get; set; }
    public DbSet<PrintJobMedia> PrintJobMedias { get; set; }

    // Order tables
    public DbSet<Order> Orders { get; set; }
    public DbSet<OrderItem> OrderItems { get; set; }

    // Offline-print-completion retry queue.
    public DbSet<PrintStatusWriteQueueRow> PrintStatusWriteQueueRows { get; set; }

    // Kiosk tables
    public DbSet<KioskShipment> KioskShipments { get; set; }
    public DbSet<KioskShipmentPhoto> KioskShipmentPhotos { get; set; }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        // The connection string applies only when no provider was set earlier, for example through
        // options supplied some other way.
        if (!optionsBuilder.IsConfigured)
        {
            optionsBuilder.UseSqlite(_connectionString);
        }
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);

        ConfigureSyncEntities(modelBuilder);
        ConfigureProductEntities(modelBuilder);
        ConfigurePropertyEntities(modelBuilder);
        ConfigureMediaEntities(modelBuilder);
        ConfigurePrintEntities(modelBuilder);
        ConfigureOrderEntities(modelBuilder);
        ConfigurePrintQueueEntities(modelBuilder);
        ConfigureKioskEntities(modelBuilder);
    }

    /// <summary>
    /// Configure kiosk entities
    /// </summary>
    private void ConfigureKioskEntities(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<KioskShipment>(entity =>
        {
            // One shipment per aggregation key.
            entity.HasIndex(e => e.AggregationKey).IsUnique();
        });

        modelBuilder.Entity<KioskShipmentPhoto>(entity =>
        {
            entity.HasIndex(e => new { e.ShipmentId, e.PhotoIndex });
        });
    }

    /// <summary>
    /// Offline-print-completion retry queue indices (see <see cref="PrintStatusWriteQueueRow"/>).
    /// </summary>
    private void ConfigurePrintQueueEntities(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<PrintStatusWriteQueueRow>(entity =>
        {
            // The offline-daemon poll filters on State frequently as the queue
            // grows past a few rows. Index keeps that constant-time on big queues.
            entity.HasIndex(e => e.State);

            // Optional per-OI lookup helps "is this OI queued?" dashboard reads stay
            // cheap when a daemon is being examined on a busy machine.
            entity.HasIndex(e => e.OrderItemId);

            // Drain order: oldest-first.
            entity.HasIndex(e => e.Enqueued);
        });
    }

    /// <summary>
    /// Configure sync-related entities
    /// </summary>
    private void ConfigureSyncEntities(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<SyncState>(entity =>
        {
            entity.HasIndex(e => e.SessionId);
            entity.HasIndex(e => e.Status);
        });

        modelBuilder.Entity<SyncSession>(entity =>
        {
            entity.HasIndex(e => e.Status);
            entity.HasIndex(e => e.Created);
        });

        // Per-(entity, direction) bidirectional sync marker used by the
        // WooCommerce incremental-sync pipeline. Unique index keeps the
        // upsert path in ShopSyncCursorDataAccess race-free.
        modelBuilder.Entity<ShopSyncCursor>(entity =>
        {
            // A pair (EntityType, Direction) can appear at most once. A second insert of the same
            // pair fails rather than adding a duplicate cursor.
            entity.HasIndex(e => new { e.EntityType, e.Direction }).IsUnique();
        });
    }

    /// <summary>
    /// Configure product-related entities
    /// </summary>
    private void ConfigureProductEntities(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<ProductCategory>(entity =>
        {
            entity.HasIndex(e => e.Code).IsUnique();
            entity.HasIndex(e => e.Name);
            entity.HasIndex(e => e.ExtRef);
        });

        modelBuilder.Entity<Product>(entity =>
        {
            entity.HasIndex(e => e.Code).IsUnique();
            // Product SKU is unique as well as Code, unlike OrderItem.SKU, which has a plain
            // index.
            entity.HasIndex(e => e.SKU).IsUnique();
            entity.HasIndex(e => e.Name);
            entity.HasIndex(e => e.ParentProductId);
            entity.HasIndex(e => e.ProductCategoryId);
            entity.HasIndex(e => e.ExtRef);
        });

        modelBuilder.Entity<ProductTree>(entity =>
        {
            entity.HasIndex(e => e.ParentProductTreeId);
            entity.HasIndex(e => e.ProductCategoryId);
        });

        modelBuilder.Entity<MandatoryProduct>(entity =>
        {
            entity.HasIndex(e => e.ProductCategoryId);
            entity.HasIndex(e => e.ProductId);
        });

        modelBuilder.Entity<ProductCategoryProperty>(entity =>
        {
            entity.HasIndex(e => e.GlobalPropertyId);
            entity.HasIndex(e => e.ProductCategoryId);
        });
    }

    /// <summary>
    /// Configure property-related entities
    /// </summary>
    private void ConfigurePropertyEntities(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<GlobalProperty>(entity =>
        {
            entity.HasIndex(e => e.Code).IsUnique();
            entity.HasIndex(e => e.Name);
            entity.HasIndex(e => e.ParentPropertyId);
            entity.HasIndex(e => e.ExtRef);
        });
    }

    /// <summary>
    /// Configure media-related entities
    /// </summary>
    private void ConfigureMediaEntities(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<Media>(entity =>
        {
            // Media FileName is unique, so two Media rows cannot share a file name.
            entity.HasIndex(e => e.FileName).IsUnique();
            entity.HasIndex(e => e.Name);
            entity.HasIndex(e => e.SourceMediaId);
            entity.HasIndex(e => e.MediaCategoryId);
            entity.HasIndex(e => e.ExtRef);
        });

        modelBuilder.Entity<MediaCategory>(entity =>
        {
            entity.HasIndex(e => e.Code).IsUnique();
            entity.HasIndex(e => e.Name);
            entity.HasIndex(e => e.ParentMediaCategoryId);
            entity.HasIndex(e => e.ExtRef);
        });
    }

    /// <summary>
    /// Configure print-related entities
    /// </summary>
    private void ConfigurePrintEntities(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<PrintJob>(entity =>
        {
            entity.HasIndex(e => e.PrintingProfileId);
            entity.HasIndex(e => e.Status);
            entity.HasIndex(e => e.Created);
        });

        modelBuilder.Entity<PrintingProfile>(entity =>
        {
            entity.HasIndex(e => e.Name);
        });

        modelBuilder.Entity<PrintJobMedia>(entity =>
        {
            entity.HasIndex(e => e.PrintJobId);
            entity.HasIndex(e => e.MediaId);
            // The composite index serves lookups by job in Sequence order. It is not unique, so
            // one job may hold two rows with the same Sequence.
            entity.HasIndex(e => new { e.PrintJobId, e.Sequence });
        });
    }

    /// <summary>
    /// Configure order-related entities
    /// </summary>
    private void ConfigureOrderEntities(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<Order>(entity =>
        {
            entity.HasIndex(e => e.OrderNumber).IsUnique();
            entity.HasIndex(e => e.Status);
            entity.HasIndex(e => e.InvoiceEmail);
            entity.HasIndex(e => e.ExtRef);
            entity.HasIndex(e => e.Created);
        });

        modelBuilder.Entity<OrderItem>(entity =>
        {
            entity.HasIndex(e => e.OrderId);
            entity.HasIndex(e => e.ProductId);
            entity.HasIndex(e => e.Code);
            entity.HasIndex(e => e.SKU);
            entity.HasIndex(e => e.ExtRef);
        });
    }

    /// <summary>
    /// Ensure database exists and schema is up-to-date
    /// </summary>
    public bool EnsureCreated()
    {
        return Database.EnsureCreated();
    }

    /// <summary>
    /// Delete database and recreate
    /// </summary>
    public bool EnsureDeleted()
    {
        return Database.EnsureDeleted();
    }

    /// <summary>
    /// Ensure database exists and is current, including lightweight schema migrations
    /// for changes that postdate EnsureCreated and target existing deployment databases.
    /// </summary>
    public bool EnsureDatabase()
    {
        // Any exception from creation or a patch is swallowed and reported only as false. A
        // database can be left partly patched, and every patch re-checks its state, so the next
        // call resumes where it stopped.
        try
        {
            // EnsureCreated builds the full current model only when the database file has no
            // tables. On an existing database it changes nothing, so the patches below bring older
            // schemas up to date.
            Database.EnsureCreated();
            // Must run after EnsureCreated. The patches ALTER tables that creation makes, and
            // MarkerApplied queries MigrationMarkers, which is created earlier in this same
            // method.
            ApplyLightweightMigrations();
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Idempotent in-place schema patches for columns added after the initial schema.
    /// Each patch checks for the column's existence first, so it is safe to re-run.
    /// Extend this as the schema evolves instead of relying on a runtime EF migration.
    /// </summary>
    private void ApplyLightweightMigrations()
    {
        // 2026-05-05: SyncSessions.RemoteSessionRef backs the per-session
        // orders/terms cursor that lets push resume across process restarts.
        if (!ColumnExists("SyncSessions", "RemoteSessionRef"))
        {
            // Added as NULL with no default, so existing sessions keep a null RemoteSessionRef.
            Database.ExecuteSqlRaw("ALTER TABLE SyncSessions ADD COLUMN RemoteSessionRef TEXT NULL");
        }

        // 2026-05-05: ShopSyncCursors holds the per-(entity, direction) bidirectional
        // sync marker used by incremental WC ↔ POS sync.
        if (!TableExists("ShopSyncCursors"))
        {
            // The column types and index name match what EnsureCreated builds for ShopSyncCursor,
            // so patched and freshly created databases end up with the same schema.
            Database.ExecuteSqlRaw(@"
                CREATE TABLE ShopSyncCursors (
                    Id INTEGER NOT NULL CONSTRAINT PK_ShopSyncCursors PRIMARY KEY AUTOINCREMENT,
                    Created TEXT NOT NULL,
                    Changed TEXT NULL,
                    EntityType TEXT NOT NULL,
                    Direction INTEGER NOT NULL,
                    LastSynced TEXT NULL,
                    LastSessionId INTEGER NULL
                );
                CREATE UNIQUE INDEX IX_ShopSyncCursors_EntityType_Direction
                    ON ShopSyncCursors (EntityType, Direction);
            ");
        }

        // 2026-05-20: OrderItem.Code and OrderItem.SKU lost their UNIQUE constraint.
        // A frontend product code is the order-item group identifier (one code can appear
        // in multiple order items); the per-machine fallback that synthesised
        // "{MachineKey}-{wpItemId}" on collision was removed because two shops colliding
        // on "WC-<itemId>" is not actually plausible. SQLite cannot DROP CONSTRAINT, so
        // recreate as plain indexes when an existing deployment still carries the
        // UNIQUE index built by EnsureCreated.
        if (UniqueIndexExists("IX_OrderItems_Code"))
        {
            // The drop and create must run in this order, because the new plain index reuses the
            // name. After the rebuild UniqueIndexExists returns false, so later starts leave it
            // alone.
            Database.ExecuteSqlRaw("DROP INDEX IF EXISTS IX_OrderItems_Code");
            Database.ExecuteSqlRaw("CREATE INDEX IX_OrderItems_Code ON OrderItems (Code)");
        }
        if (UniqueIndexExists("IX_OrderItems_SKU"))
        {
            Database.ExecuteSqlRaw("DROP INDEX IF EXISTS IX_OrderItems_SKU");
            Database.ExecuteSqlRaw("CREATE INDEX IX_OrderItems_SKU ON OrderItems (SKU)");
        }

        // 2026-05-26: Idempotency markers for one-time data migrations (e.g.
        // collapsing ProtectionLevel=Secure) so they don't rerun and clobber
        // user-set values (a later intentional switch back to Secure).
        if (!TableExists("MigrationMarkers"))
        {
            Database.ExecuteSqlRaw(@"
                CREATE TABLE MigrationMarkers (
                    Id INTEGER NOT NULL CONSTRAINT PK_MigrationMarkers PRIMARY KEY AUTOINCREMENT,
                    Marker TEXT NOT NULL,
                    AppliedAt TEXT NOT NULL
                );
                CREATE UNIQUE INDEX IX_MigrationMarkers_Marker
                    ON MigrationMarkers (Marker);
            ");
        }

        // 2026-05-28: ProtectionMethods bitmask added (Roles|Users|Password can
        // combine). Existing rows default to 0 and surface as "none set" in the
        // editor → cashier bypasses unintentionally. Backfill from the legacy
        // (ProtectionLevel, ProtectionValue) pair so cascade enforcement keeps
        // the previously-configured role/user/password gate. Wrapped in a
        // marker because the value gate uses NOT (mask & N) — re-running on
        // every startup would be harmless but accumulates log noise.
        if (!ColumnExists("ProductCategories", "ProtectionMethods"))
        {
            // NOT NULL needs a DEFAULT so SQLite can add the column to a table that already has
            // rows. Existing rows start at 0, meaning no method bits set, until the backfill below
            // adds them.
            Database.ExecuteSqlRaw("ALTER TABLE ProductCategories ADD COLUMN ProtectionMethods INTEGER NOT NULL DEFAULT 0");
        }
        if (!MarkerApplied("pcat_protection_level_v1"))
        {
            // Runs at most once per database, because MarkApplied records the marker afterwards.
            // Rewriting level 2 to 1 with method bit 2 and level 3 to 1 with bit 4 must come
            // before the password backfill, which skips rows that already carry bit 2 or 4.
            int roleRows = Database.ExecuteSqlRaw(
                "UPDATE ProductCategories SET ProtectionLevel = 1, ProtectionMethods = (ProtectionMethods | 2) WHERE ProtectionLevel = 2");
            int userRows = Database.ExecuteSqlRaw(
                "UPDATE ProductCategories SET ProtectionLevel = 1, ProtectionMethods = (ProtectionMethods | 4) WHERE ProtectionLevel = 3");
            // Backfill the Password flag only for Protected rows whose value
            // string looks like a hash — leave role-string and empty rows alone
            // (the Protected UI now reads value as strictly password).
            int passwordRows = Database.ExecuteSqlRaw(
                "UPDATE ProductCategories SET ProtectionMethods = (ProtectionMethods | 1) WHERE ProtectionLevel = 1 AND (ProtectionMethods & 7) = 0 AND ProtectionValue IS NOT NULL AND ProtectionValue <> ''");
            int total = roleRows + userRows + passwordRows;
            if (total > 0)
            {
                System.Diagnostics.Trace.TraceInformation(
                    "[Migration] pcat_protection_level_v1 converted {0} ProductCategories rows to the new (level, methods, value) triplet (roles={1}, users={2}, passwords={3}). Verify them in Categories → Edit.",
                    total, roleRows, userRows, passwordRows);
            }
            // Written only after all three UPDATEs succeed. If one throws, EnsureDatabase returns
            // false without the marker, and the whole block runs again on the next start.
            MarkApplied("pcat_protection_level_v1");
        }

        // 2026-05-29: Offline print completion retry queue. Holds daemon-completed
        // WC writes that bounced (no internet, transient API error, paused-too-long,
        // …). The poller drains this queue oldest-first whenever the machine is idle
        // AND the WC API is reachable; rows that exceed the retry budget are flipped
        // to Failed so the operator can intervene manually via BackOffice.
        if (!TableExists("PrintStatusWriteQueueRows"))
        {
            // The indices here repeat ConfigurePrintQueueEntities. A fresh database gets them from
            // EnsureCreated, an older one from this block, and the names must match in both.
            Database.ExecuteSqlRaw(@"
                CREATE TABLE PrintStatusWriteQueueRows (
                    Id INTEGER NOT NULL CONSTRAINT PK_PrintStatusWriteQueueRows PRIMARY KEY AUTOINCREMENT,
                    Created TEXT NOT NULL,
                    Changed TEXT NULL,
                    OrderItemId INTEGER NOT NULL,
                    OrderWpId INTEGER NOT NULL,
                    ItemWpId INTEGER NOT NULL,
                    TargetStatus INTEGER NOT NULL,
                    Source TEXT NOT NULL,
                    Enqueued TEXT NOT NULL,
                    Attempts INTEGER NOT NULL,
                    LastError TEXT NULL,
                    State INTEGER NOT NULL
                );
                CREATE INDEX IX_PrintStatusWriteQueueRows_State ON PrintStatusWriteQueueRows (State);
                CREATE INDEX IX_PrintStatusWriteQueueRows_OrderItemId ON PrintStatusWriteQueueRows (OrderItemId);
                CREATE INDEX IX_PrintStatusWriteQueueRows_Enqueued ON PrintStatusWriteQueueRows (Enqueued);
            ");
        }

        // 2026-06-02: OrderItem.PrintStatus mirrors the linked PrintJob's Status
        // (NOT_STARTED/PRINTING/COMPLETED/FAILED/CANCELLED) so detail-screen load
        // populates without joining through OrderItemPrintJobs and the per-row
        // Color paint at LoadItemsAsync is a constant-time index hit.
        if (!ColumnExists("OrderItems", "PrintStatus"))
        {
            // Existing order items get PrintStatus 0 from the DEFAULT clause.
            Database.ExecuteSqlRaw("ALTER TABLE OrderItems ADD COLUMN PrintStatus INTEGER NOT NULL DEFAULT 0");
        }

        // 2026-06-02: OrderItem.Format carries "1x2" / "3x3" when the imposer
        // picked a square layout whose long side exceeds any single commercial
        // roll width (Format4, 152.4 mm). Lets the daemon's
        // HoldUntilFormatIsSelectedAsync skip and a partial step 0 skip to fire
        // keep-side-up on OIs that genuinely need operator format selection,
        // rather than firing it on every job with at least one image.
        if (!ColumnExists("OrderItems", "Format"))
        {
            Database.ExecuteSqlRaw("ALTER TABLE OrderItems ADD COLUMN Format TEXT NULL");
        }

        // Kiosk shipments and their photos. The indices here repeat ConfigureKioskEntities.
        if (!TableExists("KioskShipments"))
        {
            Database.ExecuteSqlRaw(@"
                CREATE TABLE KioskShipments (
                    Id INTEGER NOT NULL CONSTRAINT PK_KioskShipments PRIMARY KEY AUTOINCREMENT,
                    Created TEXT NOT NULL,
                    Changed TEXT NULL,
                    AggregationKey TEXT NOT NULL,
                    Status INTEGER NOT NULL,
                    ArchiveFolderPath TEXT NOT NULL,
                    PhotoCount INTEGER NOT NULL,
                    ConfirmUrl TEXT NOT NULL,
                    ConfirmedAt TEXT NULL,
                    StagedAt TEXT NULL,
                    Attempts INTEGER NOT NULL,
                    LastDrainError TEXT NULL,
                    IsAcknowledged INTEGER NOT NULL,
                    ArchivePurgedAt TEXT NULL
                );
                CREATE UNIQUE INDEX IX_KioskShipments_AggregationKey ON KioskShipments (AggregationKey);
            ");
        }
        if (!TableExists("KioskShipmentPhotos"))
        {
            Database.ExecuteSqlRaw(@"
                CREATE TABLE KioskShipmentPhotos (
                    Id INTEGER NOT NULL CONSTRAINT PK_KioskShipmentPhotos PRIMARY KEY AUTOINCREMENT,
                    Created TEXT NOT NULL,
                    Changed TEXT NULL,
                    ShipmentId INTEGER NOT NULL,
                    PhotoIndex INTEGER NOT NULL,
                    OriginalFileName TEXT NOT NULL,
                    LocalOriginalPath TEXT NOT NULL,
                    ThumbnailPath TEXT NULL,
                    AttachmentId INTEGER NOT NULL,
                    Copies INTEGER NOT NULL
                );
                CREATE INDEX IX_KioskShipmentPhotos_ShipmentId_PhotoIndex ON KioskShipmentPhotos (ShipmentId, PhotoIndex);
            ");
        }
    }

    private bool MarkerApplied(string marker)
    {
        // The connection may already be open when EF or a caller is using it. It is opened here
        // only if it was closed, and closed again only in that case, so an open connection is
        // never closed from under its owner.
        var conn = Database.GetDbConnection();
        bool wasOpen = conn.State == System.Data.ConnectionState.Open;
        if (!wasOpen) conn.Open();
        try
        {
            using var cmd = conn.CreateCommand();
            // The marker is bound as a parameter, not spliced into the SQL. Any row means the
            // migration already ran, and the unique index on Marker allows at most one row per
            // name.
            cmd.CommandText = "SELECT 1 FROM MigrationMarkers WHERE Marker=$m LIMIT 1";
            var p = cmd.CreateParameter();
            p.ParameterName = "$m";
            p.Value = marker;
            cmd.Parameters.Add(p);
            using var reader = cmd.ExecuteReader();
            return reader.Read();
        }
        finally
        {
            if (!wasOpen) conn.Close();
        }
    }

    private void MarkApplied(string marker)
    {
        // The {0} and {1} placeholders become SQL parameters under ExecuteSqlRaw. A second call
        // with the same marker violates IX_MigrationMarkers_Marker and throws. AppliedAt uses the
        // invariant round-trip "o" format, so the stored text does not depend on the machine
        // culture.
        Database.ExecuteSqlRaw(
            "INSERT INTO MigrationMarkers (Marker, AppliedAt) VALUES ({0}, {1})",
            marker,
            System.DateTime.UtcNow.ToString("o", System.Globalization.CultureInfo.InvariantCulture));
    }

    private bool UniqueIndexExists(string indexName)
    {
        var conn = Database.GetDbConnection();
        bool wasOpen = conn.State == System.Data.ConnectionState.Open;
        if (!wasOpen) conn.Open();
        try
        {
            using var cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT \"unique\" FROM pragma_index_list((SELECT tbl_name FROM sqlite_master WHERE type='index' AND name=$name)) WHERE name=$name";
            var parameter = cmd.CreateParameter();
            parameter.ParameterName = "$name";
            parameter.Value = indexName;
            cmd.Parameters.Add(parameter);
            var result = cmd.ExecuteScalar();
            return result != null && System.Convert.ToInt32(result) == 1;
        }
        finally
        {
            if (!wasOpen) conn.Close();
        }
    }

    private bool ColumnExists(string table, string column)
    {
        var conn = Database.GetDbConnection();
        bool wasOpen = conn.State == System.Data.ConnectionState.Open;
        if (!wasOpen) conn.Open();
        try
        {
            using var cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT name FROM pragma_table_info($table)";
            var parameter = cmd.CreateParameter();
            parameter.ParameterName = "$table";
            parameter.Value = table;
            cmd.Parameters.Add(parameter);
            using var reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                // The comparison ignores case because SQLite column names are case-insensitive.
                // "format" would match an existing "Format" column, so the ALTER would not try to
                // add it twice.
                if (string.Equals(reader.GetString(0), column, System.StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
        finally
        {
            if (!wasOpen) conn.Close();
        }
    }

    private bool TableExists(string table)
    {
        var conn = Database.GetDbConnection();
        bool wasOpen = conn.State == System.Data.ConnectionState.Open;
        if (!wasOpen) conn.Open();
        try
        {
            using var cmd = conn.CreateCommand();
            // The lookup is case-sensitive on the stored name, so a table created with different
            // letter case would not be found.
            cmd.CommandText = "SELECT name FROM sqlite_master WHERE type='table' AND name=$name";
            var parameter = cmd.CreateParameter();
            parameter.ParameterName = "$name";
            parameter.Value = table;
            cmd.Parameters.Add(parameter);
            using var reader = cmd.ExecuteReader();
            return reader.Read();
        }
        finally
        {
            if (!wasOpen) conn.Close();
        }
    }

    /// <summary>
    /// Check if database connection is working
    /// </summary>
    public bool CanConnect()
    {
        return Database.CanConnect();
    }
}
