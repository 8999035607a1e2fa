/*
 * Finds, imports, compares and downloads ICC colour profiles for printing. Printer profiles come
 * from the system colour directory, keeping only files that IccProfileReader reports as printer
 * profiles; custom profiles come from a folder from IPathsProvider, where imports are stored under
 * the SHA-256 of their content. Recommended profiles are looked up per printer in a lazily loaded
 * catalog. Downloads are checked against the catalog hash and written through a temporary file
 * that is then moved into place. Most failures are logged and end in an empty list, null, false or
 * a failure result instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Common.Files.Helpers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.ProcessHelper;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Common.Native.Helpers;
using Luminar.UI.DataModels.Print;
using Luminar.UI.Interfaces;

namespace Luminar.UI.Services
{
	/// <summary>
	/// Implements the ICC profile select feature of the Print popup:
	/// the list of the profiles of the selected printer (the printer profiles of the system), adding profiles to the
	/// own custom list (imported from a file or downloaded from the recommended profiles catalog) and showing that
	/// own custom profiles folder.
	/// </summary>
	public class ColorProfileService : IColorProfileService
	{
		/// <summary>
		/// Matched ignoring case by IsProfileFile, so ".ICM" is accepted too.
		/// </summary>
		private static readonly string[] ProfileExtensions = { ".icc", ".icm" };

		private readonly IPathsProvider _pathsProvider;
		private readonly IHttpClientFactory _httpClientFactory;
		private readonly bool _isChineseVersion;

		/// <summary>
		/// The catalog loads on first use by GetRecommendedProfiles or GetProfileUrl, and a Chinese
		/// version that returns early from GetRecommendedProfiles never loads it for lookups.
		/// </summary>
		private readonly Lazy<RecommendedProfileCatalog> _catalog = new Lazy<RecommendedProfileCatalog>(RecommendedProfileCatalog.Load);

		public ColorProfileService(IPathsProvider pathsProvider, IHttpClientFactory httpClientFactory, IApplicationInfo applicationInfo)
		{
			_pathsProvider = pathsProvider;
			_httpClientFactory = httpClientFactory;

			//The ICC profiles catalog is not available in the Chinese version.
			_isChineseVersion = applicationInfo?.IsChineseVersion ?? false;
		}

		public IReadOnlyList<IccProfileDescription> GetPrinterProfiles()
		{
			string colorDirectory = MonitorColorProfileHelper.GetColorDirectory();
			// A missing directory is logged and yields an empty list rather than an exception.
			if (string.IsNullOrEmpty(colorDirectory) || !Directory.Exists(colorDirectory))
			{
				Log.Error($"Print: the system color directory '{colorDirectory}' is not available, the ICC profile list stays empty");
				return Array.Empty<IccProfileDescription>();
			}

			try
			{
				//Only the printer device class profiles are listed.
				//Other ICC device classes - monitor, scanner, and etc. are not printer profiles.
				return Directory.EnumerateFiles(colorDirectory)
					.Where(IsProfileFile)
					.Select(TryDescribePrinterProfile)
					.Where(profile => profile != null)
					.OrderBy(profile => profile.Name, StringComparer.CurrentCulture)
					.ToList();
			}
			catch (Exception exception)
			{
				Log.Error($"Print: failed to enumerate the ICC profiles of '{colorDirectory}'", exception);
				return Array.Empty<IccProfileDescription>();
			}
		}

		public IReadOnlyList<IccProfileDescription> GetCustomProfiles()
		{
			string customProfilesFolder = _pathsProvider.GetCustomIccProfilesFolderPath();
			if (!Directory.Exists(customProfilesFolder))
			{
				return Array.Empty<IccProfileDescription>();
			}

			try
			{
				// Unlike the printer list, any device class is kept here, as long as the reader
				// can read one from the file.
				return Directory.EnumerateFiles(customProfilesFolder)
					.Where(IsProfileFile)
					.Where(filePath => IccProfileReader.TryReadDeviceClass(filePath) != null)
					.Select(Describe)
					.OrderBy(profile => profile.Name, StringComparer.CurrentCulture)
					.ToList();
			}
			catch (Exception exception)
			{
				Log.Error($"Print: failed to enumerate the custom ICC profiles of '{customProfilesFolder}'", exception);
				return Array.Empty<IccProfileDescription>();
			}
		}

		/// <summary>
		/// Returns null for a missing path, a missing file or a file with no readable device class,
		/// and also when reading or writing fails.
		/// </summary>
		public IccProfileDescription TryImportProfile(string sourcePath)
		{
			if (string.IsNullOrEmpty(sourcePath) || !File.Exists(sourcePath) || IccProfileReader.TryReadDeviceClass(sourcePath) == null)
			{
				//The system file dialog filters these out - this guards entry points that are not the dialog.
				Log.Error($"Print: '{sourcePath}' is not a valid ICC profile, nothing to import");
				return null;
			}

			try
			{
				byte[] bytes = File.ReadAllBytes(sourcePath);
				// A lowercase hex SHA-256 of the content, 64 characters, so importing the same
				// bytes twice points at the same file.
				string hash = Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();

				string destinationPath = Path.Combine(_pathsProvider.GetCustomIccProfilesFolderPath(), hash + ".icc");
				// An existing file with this hash already has the same content, so it is reused
				// and only described again.
				if (!File.Exists(destinationPath))
				{
					//Different profiles with the same file name must not overwrite each other, so the content's own hash is the name
					WriteFileAtomically(destinationPath, bytes);
				}

				return Describe(destinationPath);
			}
			catch (Exception exception)
			{
				Log.Error($"Print: failed to import the ICC profile '{sourcePath}'", exception);
				return null;
			}
		}

		public bool IsSameProfile(string firstPath, string secondPath)
		{
			if (string.IsNullOrEmpty(firstPath) || string.IsNullOrEmpty(secondPath))
			{
				return false;
			}

			try
			{
				// Paths that resolve to the same full path, ignoring case, count as the same
				// profile without reading either file.
				if (string.Equals(Path.GetFullPath(firstPath), Path.GetFullPath(secondPath), StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}

				FileInfo firstInfo = new FileInfo(firstPath);
				FileInfo secondInfo = new FileInfo(secondPath);
				// A missing file or a length mismatch returns false before any bytes are read;
				// only files of equal size are compared byte by byte.
				if (!firstInfo.Exists || !secondInfo.Exists || firstInfo.Length != secondInfo.Length)
				{
					return false;
				}

				return File.ReadAllBytes(firstPath).AsSpan().SequenceEqual(File.ReadAllBytes(secondPath));
			}
			catch (Exception exception)
			{
				Log.Error($"Print: failed to compare the ICC profiles '{firstPath}' and '{secondPath}'", exception);
				return false;
			}
		}

		public void ShowCustomProfilesFolder()
		{
			string customProfilesFolder = _pathsProvider.GetCustomIccProfilesFolderPath();
			// The folder is created first if needed, so the file browser always gets an existing
			// folder to open.
			if (!DirectoryOperationsHelper.CreateDirectory(customProfilesFolder))
			{
				//The folder is gone or is not writable - there is nowhere to show
				Log.Error($"Print: failed to create the custom ICC profiles folder '{customProfilesFolder}'");
				return;
			}

			ProcessHelper.Start(customProfilesFolder, true);
		}

		public RecommendedPrinterProfiles GetRecommendedProfiles(string driverName, string printerName)
		{
			// Returns null, meaning no recommendations, in the Chinese version.
			if (_isChineseVersion)
			{
				return null;
			}

			PrintProfileCatalogPrinter printer = _catalog.Value.FindPrinter(driverName, printerName);
			// A printer not in the catalog, or one with no papers, gives null rather than an empty
			// list.
			if (printer?.Papers is null || printer.Papers.Count == 0)
			{
				//There is no paper/type of material list for this printer.
				return null;
			}

			string folder = _pathsProvider.GetRecommendedIccProfilesFolderPath();

			//Several stocks sharing one name - only one recommendation, the most exact one.
			List<RecommendedIccProfileDescription> profiles = printer.Papers
				.Where(paper => IsValidHash(paper?.Hash))
				.Select(paper => CreateRecommendedProfile(paper, folder))
				.GroupBy(profile => profile.Name, StringComparer.CurrentCultureIgnoreCase)
				.Select(PickPreferredProfile)
				.ToList();

			// Null also when every paper was dropped for an invalid hash.
			return profiles.Count == 0 ? null : new RecommendedPrinterProfiles(printer.Name, profiles);
		}

		private static RecommendedIccProfileDescription CreateRecommendedProfile(PrintProfileCatalogPaper paper, string folder)
		{
			//Paper manufacturer + paper name
			string displayName = string.Join(" ", new[] { paper.Vendor, paper.Paper }.Where(part => !string.IsNullOrWhiteSpace(part)));

			// The file name comes from the hash, so the local path of a recommended profile is
			// fixed before any download.
			string filePath = Path.Combine(folder, RecommendedProfileCatalog.GetProfileFileName(paper.Hash));
			return new RecommendedIccProfileDescription(displayName, filePath, paper.Hash, paper.Surface, paper.Media, paper.MediaLevel);
		}

		/// <summary>
		/// For papers named "A Gloss" with levels "guess", "exact" and none, the orders are 1, 0
		/// and 2, so the "exact" one wins; OrderBy is stable, so equal levels keep catalog order.
		/// </summary>
		private static RecommendedIccProfileDescription PickPreferredProfile(IEnumerable<RecommendedIccProfileDescription> samePaperProfiles)
		{
			//An exact match, then a guess, then any other one
			return samePaperProfiles.OrderBy(profile => GetMediaLevelOrder(profile.MediaLevel)).First();
		}

		public async Task<IccProfileDownloadResultEnum> DownloadRecommendedProfileAsync(RecommendedIccProfileDescription profile, CancellationToken cancellationToken)
		{
			// Without a hash there is neither a URL nor a checksum to verify, so this fails at
			// once.
			if (profile is null || string.IsNullOrEmpty(profile.Hash))
			{
				return IccProfileDownloadResultEnum.Failed;
			}

			Uri profileUrl = GetProfileUrl(profile.Hash);

			// A local file whose content already matches the hash counts as downloaded; a failed
			// read is only logged, and the code then downloads it again.
			if (Directory.Exists(_pathsProvider.GetRecommendedIccProfilesFolderPath()))
			{
				try
				{
					if (File.Exists(profile.FilePath))
					{
						byte[] existingBytes = await File.ReadAllBytesAsync(profile.FilePath, cancellationToken).ConfigureAwait(false);
						if (HasHash(existingBytes, profile.Hash))
						{
							return IccProfileDownloadResultEnum.Success;
						}
					}
				}
				catch (Exception exception)
				{
					Log.Error($"Print: failed to read the ICC profile '{profile.FilePath}'", exception);
				}
			}

			byte[] bytes;
			try
			{
				using HttpClient httpClient = _httpClientFactory.CreateClient();
				// Cancellation, including a HttpClient timeout, which is reported as a
				// TaskCanceledException, maps to Canceled; a 404 maps to NotFound; any other error
				// maps to Failed.
				bytes = await httpClient.GetByteArrayAsync(profileUrl, cancellationToken).ConfigureAwait(false);
			}
			catch (OperationCanceledException exception)
			{
				Log.Error($"Print: the download of the ICC profile '{profileUrl}' was cancelled", exception);
				return IccProfileDownloadResultEnum.Canceled;
			}
			catch (HttpRequestException exception) when (exception.StatusCode == HttpStatusCode.NotFound)
			{
				Log.Error($"Print: the ICC profile is not found on the server. Url: '{profileUrl}'", exception);
				return IccProfileDownloadResultEnum.NotFound;
			}
			catch (Exception exception)
			{
				Log.Error($"Print: failed to download the ICC profile '{profileUrl}'", exception);
				return IccProfileDownloadResultEnum.Failed;
			}

			// The bytes are checked before anything is written, so a file that fails the checksum
			// never replaces a local profile.
			if (!HasHash(bytes, profile.Hash))
			{
				Log.Error($"Print: the downloaded ICC profile '{profileUrl}' does not match its checksum");
				return IccProfileDownloadResultEnum.Failed;
			}

			try
			{
				string destinationFolder = Path.GetDirectoryName(profile.FilePath);
				Directory.CreateDirectory(destinationFolder);

				//The file appears only as a whole - never a half-downloaded profile on the list.
				string temporaryFilePath = profile.FilePath + "." + Guid.NewGuid().ToString("N") + ".tmp";
				try
				{
					await File.WriteAllBytesAsync(temporaryFilePath, bytes, cancellationToken).ConfigureAwait(false);
					// Overwrite lets a stale file with a wrong hash be replaced by the verified
					// one.
					File.Move(temporaryFilePath, profile.FilePath, overwrite: true);
				}
				finally
				{
					// After a successful move the temporary path no longer exists, so this only
					// removes leftovers from a failed write.
					TryDeleteFile(temporaryFilePath);
				}
			}
			catch (OperationCanceledException exception)
			{
				Log.Error($"Print: the ICC profile '{profileUrl}' was cancelled", exception);
				return IccProfileDownloadResultEnum.Canceled;
			}
			catch (Exception exception)
			{
				Log.Error($"Print: failed to save the ICC profile '{profile.FilePath}'", exception);
				return IccProfileDownloadResultEnum.Failed;
			}

			return IccProfileDownloadResultEnum.Success;
		}

		private Uri GetProfileUrl(string hash)
		{
			return new Uri(new Uri(EnsureTrailingSlash(_catalog.Value.BaseUrl)), RecommendedProfileCatalog.GetProfileRelativeUrl(hash));
		}

		private static bool HasHash(byte[] bytes, string expectedHash)
		{
			// ToHexString returns uppercase, so the comparison ignores case to accept catalog
			// hashes in either case.
			return string.Equals(Convert.ToHexString(SHA256.HashData(bytes)), expectedHash, StringComparison.OrdinalIgnoreCase);
		}

		private static string EnsureTrailingSlash(string url)
		{
			return !string.IsNullOrEmpty(url) && !url.EndsWith('/') ? url + "/" : url;
		}

		private static bool IsValidHash(string hash)
		{
			// 64 hex digits is the length of a SHA-256 hex string; a null hash gives false because
			// null?.Length is not 64.
			return hash?.Length == 64 && hash.All(Uri.IsHexDigit);
		}

		private static int GetMediaLevelOrder(string mediaLevel)
		{
			// Matching is case-sensitive, so "Exact" falls into the last group with order 2.
			return mediaLevel switch
			{
				"exact" => 0,
				"guess" => 1,
				_ => 2,
			};
		}

		private static void WriteFileAtomically(string filePath, byte[] bytes)
		{
			// A random suffix on each call keeps two concurrent writes to the same target from
			// sharing one temporary file.
			string temporaryFilePath = filePath + "." + Guid.NewGuid().ToString("N") + ".tmp";
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(filePath));
				File.WriteAllBytes(temporaryFilePath, bytes);
				File.Move(temporaryFilePath, filePath, overwrite: true);
			}
			finally
			{
				TryDeleteFile(temporaryFilePath);
			}
		}

		/// <summary>
		/// Failures are only logged, so clean-up in a finally block never hides the original
		/// exception or result.
		/// </summary>
		private static void TryDeleteFile(string filePath)
		{
			try
			{
				if (File.Exists(filePath))
				{
					File.Delete(filePath);
				}
			}
			catch (Exception exception)
			{
				Log.Error($"Print: failed to delete the temporary file '{filePath}'", exception);
			}
		}

		private static IccProfileDescription TryDescribePrinterProfile(string filePath)
		{
			// Non-printer files become null here and are filtered out by GetPrinterProfiles.
			if (!IccProfileReader.IsPrinterProfile(filePath))
			{
				return null;
			}

			return Describe(filePath);
		}

		private static IccProfileDescription Describe(string filePath)
		{
			// Without a readable description the file name is used, so an imported profile is
			// shown under its hash.
			string name = IccProfileReader.TryReadDescription(filePath) ?? Path.GetFileNameWithoutExtension(filePath);
			return new IccProfileDescription(name, filePath);
		}

		private static bool IsProfileFile(string filePath)
		{
			return ProfileExtensions.Contains(Path.GetExtension(filePath), StringComparer.OrdinalIgnoreCase);
		}
	}
}
