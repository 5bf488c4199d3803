// Stands in for the game's asset-bundle build: turns a folder of source assets into the stand-in bundle files, the file list and the manifest.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	/// <summary>
	/// The stand-in bundle format (the UnityEngine stand-in reads it):
	/// <list type="bullet">
	/// <item>A bundle is a ZIP archive whose entries are assets; an entry's name is the asset's file
	/// name with its extension. Every logical path (a source file's path relative to the folder,
	/// with '/', without extension) becomes one bundle named
	/// <c>lowercase(path with '/' replaced by '_') + ".unity3d"</c> (a path whose name is taken, by a path
	/// that differs only by case, gets <c>_2</c>, <c>_3</c>, ... before the extension); source files that
	/// differ only by extension share that bundle.</item>
	/// <item><c>filelist.unity3d</c> holds one entry <c>assets/bundles/filelist.txt</c>: lines
	/// <c>logical path,bundle name</c>.</item>
	/// <item><c>Manifest.unity3d</c> holds one entry <c>AssetBundleManifest</c>: lines
	/// <c>bundle name TAB hash TAB comma-separated direct dependencies</c>, for every bundle and the
	/// file list bundle. A hash is the first 32 lowercase hex characters of SHA-256 of the bundle's
	/// bytes.</item>
	/// <item>The res hash is the first 32 hex characters of SHA-256 of the manifest text.</item>
	/// </list>
	/// Lines end with '\n' and are in ordinal order. Files whose names start with '.' are skipped.
	/// </summary>
	public sealed class BundleSet
	{
		public const string MANIFEST_BUNDLE = "Manifest.unity3d";
		public const string MANIFEST_ASSET = "AssetBundleManifest";
		public const string FILE_LIST_BUNDLE = "filelist.unity3d";
		public const string FILE_LIST_ASSET = "assets/bundles/filelist.txt";

		// Fixed entry times keep a bundle's bytes, and so its hash, the same from run to run.
		private static readonly DateTimeOffset ENTRY_TIME = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

		private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>(StringComparer.Ordinal);
		private readonly Dictionary<string, string> hashes = new Dictionary<string, string>(StringComparer.Ordinal);
		private readonly Dictionary<string, List<string>> sources = new Dictionary<string, List<string>>(StringComparer.Ordinal);

		private BundleSet(string _sourcePath)
		{
			this.SourcePath = _sourcePath;
		}

		public string SourcePath { get; }

		/// <summary>Hash over the whole set: changes when any bundle changes.</summary>
		public string ResHash { get; private set; }

		/// <summary>Bundle names with their hashes (the file list bundle included, the manifest not).</summary>
		public IReadOnlyDictionary<string, string> Hashes { get { return this.hashes; } }

		public static BundleSet Build(string _sourcePath)
		{
			if (!Directory.Exists(_sourcePath)) {
				throw new DirectoryNotFoundException("bundle source folder not found: " + _sourcePath);
			}
			BundleSet set = new BundleSet(_sourcePath);

			// Logical path -> source files.
			foreach (string file in Directory.GetFiles(_sourcePath, "*", SearchOption.AllDirectories)) {
				string relative = Path.GetRelativePath(_sourcePath, file).Replace('\\', '/');
				if (Path.GetFileName(relative).StartsWith(".", StringComparison.Ordinal)) {
					continue;
				}
				string logicalPath = StripExtension(relative);
				List<string> list;
				if (!set.sources.TryGetValue(logicalPath, out list)) {
					list = new List<string>();
					set.sources.Add(logicalPath, list);
				}
				list.Add(file);
			}

			List<string> logicalPaths = new List<string>(set.sources.Keys);
			logicalPaths.Sort(StringComparer.Ordinal);

			StringBuilder fileList = new StringBuilder();
			foreach (string logicalPath in logicalPaths) {
				List<string> sourceFiles = set.sources[logicalPath];
				sourceFiles.Sort(StringComparer.Ordinal);
				SortedDictionary<string, byte[]> entries = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
				foreach (string file in sourceFiles) {
					entries[Path.GetFileName(file)] = File.ReadAllBytes(file);
				}
				string bundleName = BundleNameOf(logicalPath);
				// A path that differs from another only by case gets a bundle name of its own.
				for (int n = 2; set.hashes.ContainsKey(bundleName); n++) {
					bundleName = BundleNameOf(logicalPath + "_" + n);
				}
				set.Add(bundleName, Zip(entries));
				fileList.Append(logicalPath).Append(',').Append(bundleName).Append('\n');
			}

			set.Add(FILE_LIST_BUNDLE, Zip(new SortedDictionary<string, byte[]>(StringComparer.Ordinal) {
				{ FILE_LIST_ASSET, Encoding.UTF8.GetBytes(fileList.ToString()) },
			}));

			List<string> bundleNames = new List<string>(set.hashes.Keys);
			bundleNames.Sort(StringComparer.Ordinal);
			StringBuilder manifest = new StringBuilder();
			foreach (string bundleName in bundleNames) {
				manifest.Append(bundleName).Append('\t').Append(set.hashes[bundleName]).Append('\t').Append('\n');
			}
			byte[] manifestText = Encoding.UTF8.GetBytes(manifest.ToString());
			set.files[MANIFEST_BUNDLE] = Zip(new SortedDictionary<string, byte[]>(StringComparer.Ordinal) {
				{ MANIFEST_ASSET, manifestText },
			});
			set.ResHash = Hash(manifestText);
			return set;
		}

		/// <summary>The bundle name of a logical path, for example "Localized/ja/Text/main" -> "localized_ja_text_main.unity3d".</summary>
		public static string BundleNameOf(string _logicalPath)
		{
			return _logicalPath.Replace('/', '_').ToLowerInvariant() + ".unity3d";
		}

		/// <summary>The bytes of a bundle file (the manifest and the file list included), or null.</summary>
		public byte[] Find(string _bundleName)
		{
			byte[] bytes;
			return this.files.TryGetValue(_bundleName, out bytes) ? bytes : null;
		}

		/// <summary>The text of the first source file of a logical path, or null.</summary>
		public string ReadSourceText(string _logicalPath)
		{
			List<string> list;
			if (!this.sources.TryGetValue(_logicalPath, out list) || list.Count == 0) {
				return null;
			}
			return File.ReadAllText(list[0], Encoding.UTF8);
		}

		private void Add(string _bundleName, byte[] _bytes)
		{
			this.files[_bundleName] = _bytes;
			this.hashes[_bundleName] = Hash(_bytes);
		}

		private static string StripExtension(string _relativePath)
		{
			int slash = _relativePath.LastIndexOf('/');
			int dot = _relativePath.LastIndexOf('.');
			return dot > slash + 1 ? _relativePath.Substring(0, dot) : _relativePath;
		}

		private static string Hash(byte[] _bytes)
		{
			return Convert.ToHexString(SHA256.HashData(_bytes)).Substring(0, 32).ToLowerInvariant();
		}

		private static byte[] Zip(SortedDictionary<string, byte[]> _entries)
		{
			using (MemoryStream stream = new MemoryStream()) {
				using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true)) {
					foreach (KeyValuePair<string, byte[]> entry in _entries) {
						ZipArchiveEntry zipEntry = zip.CreateEntry(entry.Key, CompressionLevel.Optimal);
						zipEntry.LastWriteTime = ENTRY_TIME;
						using (Stream entryStream = zipEntry.Open()) {
							entryStream.Write(entry.Value, 0, entry.Value.Length);
						}
					}
				}
				return stream.ToArray();
			}
		}
	}
}
