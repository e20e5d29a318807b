using Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc;

/// <summary>
/// Defines application-wide error codes organized by areas with descriptive messages.
/// </summary>
public class ErrorCodes
{
	/// <summary>
	/// Codes are grouped by area into numeric ranges; each constant's ErrorMessage attribute is its
	/// message text, and placeholders such as {0} are filled by string.Format from the arguments
	/// passed with the code.
	/// </summary>
	public class General
	{
		/// <summary>
		/// Zero means no error; Error.ToString leaves the bracketed code out when it has this
		/// value.
		/// </summary>
		[ErrorMessage("No error.")]
		public const int NoError = 0;
        
		[ErrorMessage("Unknown error.")]
		public const int UnknownError = 1;
	}

	/// <summary>
	/// Data codes start at 1000; the {0} placeholder takes the name or key of the data involved.
	/// </summary>
	public class Data
	{
		[ErrorMessage("Requested data ({0}) not found.")]
		public const int DataNotFound = 1000;
        
		[ErrorMessage("Inserted data ({0}) already exists.")]
		public const int DataAlreadyExists = 1001;
        
		[ErrorMessage("Data ({0}) is in use and cannot be deleted.")]
		public const int DataInUse = 1002;
	}

	/// <summary>
	/// Database codes start at 2000.
	/// </summary>
	public class Database
	{
		[ErrorMessage("Database connection failed.")]
		public const int ConnectionFailed = 2000;
        
		[ErrorMessage("Database migration failed.")]
		public const int MigrationFailed = 2001;
        
		[ErrorMessage("Database backup failed.")]
		public const int BackupFailed = 2002;
        
		[ErrorMessage("Database restore failed.")]
		public const int RestoreFailed = 2003;
        
		[ErrorMessage("Database move failed.")]
		public const int MoveFailed = 2004;
        
		[ErrorMessage("Database optimization failed.")]
		public const int OptimizationFailed = 2005;
        
		[ErrorMessage("Database backup ({0}) not found.")]
		public const int BackupNotFound = 2006;
	}

	/// <summary>
	/// Transient session codes start at 3000; most messages take the session id as {0}.
	/// </summary>
	public class TransientSession
	{
		[ErrorMessage("Failed to start transient session.")]
		public const int StartFailed = 3000;
        
		[ErrorMessage("Transient session ({0}) not found.")]
		public const int SessionNotFound = 3001;
        
		[ErrorMessage("Failed to commit transient session ({0}).")]
		public const int CommitFailed = 3002;
        
		[ErrorMessage("Failed to rollback transient session ({0}).")]
		public const int RollbackFailed = 3003;
        
		[ErrorMessage("Failed to close transient session ({0}).")]
		public const int CloseFailed = 3004;
        
		[ErrorMessage("Transient session ({0}) is not a transient type.")]
		public const int InvalidSessionType = 3005;
        
		[ErrorMessage("Failed to cleanup transient sessions.")]
		public const int CleanupFailed = 3006;
	}

	/// <summary>
	/// Validation codes start at 4000.
	/// </summary>
	public class Validation
	{
		/// <summary>
		/// {0} is the maximum allowed depth, not the depth that was reached.
		/// </summary>
		[ErrorMessage("Tree structure depth exceeded. Maximum depth is {0}.")]
		public const int TreeDepthExceeded = 4000;
        
		[ErrorMessage("Invalid parent reference. {0}")]
		public const int InvalidParentReference = 4001;
        
		[ErrorMessage("Required field is missing or empty: {0}")]
		public const int RequiredFieldMissing = 4002;
        
		[ErrorMessage("Invalid argument: {0}")]
		public const int InvalidArgument = 4003;
	}

	/// <summary>
	/// Integration codes start at 5000; several end in an HTTP status number, for example 5401 for
	/// 401, 5429 for 429 and 5503 for 503.
	/// </summary>
	public class Integration
	{
		[ErrorMessage("Shop API validation failed: {0}")]
		public const int ApiValidation = 5001;
        
		/// <summary>
		/// Takes two arguments, {0} for the server version and {1} for the client version, so the
		/// caller must pass both.
		/// </summary>
		[ErrorMessage("Optimistic-concurrency conflict (server={0}, client={1}). Re-fetch and retry.")]
		public const int VersionConflict = 5009;
        
		[ErrorMessage("Unknown reference: {0}. Push the parent entity first.")]
		public const int UnknownReference = 5010;
        
		[ErrorMessage("Variant-template plan token expired or stale. Re-run dry-run.")]
		public const int PlanTokenInvalid = 5011;
        
		[ErrorMessage("Unauthorized: API key missing, invalid or revoked.")]
		public const int Unauthorized = 5401;
        
		[ErrorMessage("Forbidden: API key has insufficient scope or IP not allowed.")]
		public const int Forbidden = 5403;
        
		[ErrorMessage("Rate limit exceeded.")]
		public const int RateLimited = 5429;
        
		[ErrorMessage("Shop API unreachable: {0}")]
		public const int TransportError = 5500;
        
		[ErrorMessage("Shop sync API is disabled on the server.")]
		public const int ServiceDisabled = 5503;

		[ErrorMessage("Malformed response envelope from shop API.")]
		public const int MalformedEnvelope = 5510;

		/// <summary>
		/// {0} is the chunk that failed and {1} is the total chunk count, for example "chunk 3/10".
		/// </summary>
		[ErrorMessage("Chunked upload failed at chunk {0}/{1}.")]
		public const int ChunkedUploadFailed = 5520;
	}

	/// <summary>
	/// OrderPrintTool codes are in the 6100 range, inside the 6000 block that Update also uses;
	/// keep new values unique across both classes.
	/// </summary>
	public class OrderPrintTool
	{
		[ErrorMessage("RAW source file not found: {0}")]
		public const int RawNotFound = 6100;

		/// <summary>
		/// {0} is the file stem and {1} is the number of candidate files.
		/// </summary>
		[ErrorMessage("Ambiguous RAW match for stem '{0}': {1} candidates.")]
		public const int AmbiguousRawMatch = 6101;

		[ErrorMessage("Destination file '{0}' already exists with a different hash — refusing to overwrite.")]
		public const int DestinationHashMismatch = 6102;

		[ErrorMessage("Output root path is not configured.")]
		public const int OutputRootMissing = 6103;

		[ErrorMessage("File-system copy failed for {0}: {1}")]
		public const int CopyFailed = 6104;

		[ErrorMessage("Label export template is empty.")]
		public const int LabelTemplateEmpty = 6110;

		[ErrorMessage("Label export destination '{0}' is busy: {1}")]
		public const int LabelOutputBusy = 6111;

		[ErrorMessage("Label export failed: {0}")]
		public const int LabelExportFailed = 6112;
	}

	/// <summary>
	/// Update codes are in the 6001 to 6091 range; the gaps between values are unassigned.
	/// </summary>
	public class Update
	{
		[ErrorMessage("Update manifest is malformed: {0}")]
		public const int MalformedManifest = 6001;

		[ErrorMessage("Update manifest does not contain a build for platform {0}.")]
		public const int PlatformNotInManifest = 6002;

		[ErrorMessage("Update manifest URL is not configured.")]
		public const int ManifestUrlMissing = 6003;

		/// <summary>
		/// {0} is the expected hash and {1} is the actual hash.
		/// </summary>
		[ErrorMessage("Update package hash mismatch (expected {0}, got {1}).")]
		public const int HashMismatch = 6005;

		[ErrorMessage("Update package signature is invalid.")]
		public const int InvalidSignature = 6006;

		[ErrorMessage("Update download failed: {0}")]
		public const int DownloadFailed = 6008;

		[ErrorMessage("Insufficient disk space to download update ({0} bytes required).")]
		public const int DiskFull = 6010;

		[ErrorMessage("Failed to extract update archive: {0}")]
		public const int ExtractFailed = 6020;

		[ErrorMessage("Updater.exe could not be launched: {0}")]
		public const int UpdaterLaunchFailed = 6030;

		[ErrorMessage("Update install failed; rolled back to previous version.")]
		public const int InstallFailedRolledBack = 6031;

		/// <summary>
		/// {0} is the current version and {1} is the required minimum.
		/// </summary>
		[ErrorMessage("Update aborted: current version {0} is below the minimum required source version {1}.")]
		public const int MinSourceVersionNotMet = 6040;

		[ErrorMessage("Updates are disabled in application settings.")]
		public const int Disabled = 6090;

		[ErrorMessage("Update check failed: {0}")]
		public const int CheckFailed = 6091;
	}
}
