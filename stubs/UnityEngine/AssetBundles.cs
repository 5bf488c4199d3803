// Stand-in for Unity's WWW, AssetBundle, AssetBundleManifest, Caching and Hash128: WWW does a real
// HTTP GET; a bundle is the stand-in file server's format (a ZIP whose entries are the assets, named
// with their extension; the manifest bundle holds an "AssetBundleManifest" entry with one
// "bundle<TAB>hash<TAB>deps" line per bundle; a ".asset" entry of JSON is a ScriptableObject, see
// ScriptableAssets; a ".prefab" entry that is not empty is prefab data, as in Resources); the cache
// is a folder under the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
	[Serializable]
	public struct Hash128 : IEquatable<Hash128>
	{
		private readonly string hex;

		private Hash128(string _hex)
		{
			this.hex = _hex;
		}

		public static Hash128 Parse(string _hashString)
		{
			string h = (_hashString ?? string.Empty).Trim().ToLowerInvariant();
			return new Hash128(h.Length == 0 ? null : h.PadRight(32, '0').Substring(0, 32));
		}

		public bool isValid
		{
			get { return this.hex != null && this.hex.Any(c => c != '0'); }
		}

		public override string ToString()
		{
			return this.hex ?? new string('0', 32);
		}

		public bool Equals(Hash128 _other) { return this.ToString() == _other.ToString(); }
		public override bool Equals(object _other) { return _other is Hash128 && this.Equals((Hash128)_other); }
		public override int GetHashCode() { return this.ToString().GetHashCode(); }
		public static bool operator ==(Hash128 _a, Hash128 _b) { return _a.Equals(_b); }
		public static bool operator !=(Hash128 _a, Hash128 _b) { return !_a.Equals(_b); }
	}

	public static class Caching
	{
		public static long maximumAvailableDiskSpace = long.MaxValue;
		public static int expirationDelay = 150 * 24 * 3600;
		public static bool compressionEnabled = true;

		public static bool ready
		{
			get { return true; }
		}

		public static bool enabled
		{
			get { return true; }
		}

		private static string Folder
		{
			get
			{
				string path = Path.Combine(Engine.DataPath, "UnityCache");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>A bundle's cache file: by the bundle's path on its server (not the server's address, which may change between runs) and its version.</summary>
		internal static string PathFor(string _url, string _version)
		{
			string key = new Uri(_url).AbsolutePath;
			string name;
			using (SHA1 sha = SHA1.Create())
			{
				name = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(key))).Replace("-", string.Empty);
			}
			return Path.Combine(Folder, name + "_" + _version);
		}

		public static bool IsVersionCached(string _url, Hash128 _hash)
		{
			return File.Exists(PathFor(_url, _hash.ToString()));
		}

		public static bool IsVersionCached(string _url, int _version)
		{
			return File.Exists(PathFor(_url, _version.ToString()));
		}

		public static long spaceOccupied
		{
			get { return Directory.GetFiles(Folder).Sum(f => new FileInfo(f).Length); }
		}

		public static bool CleanCache()
		{
			foreach (string f in Directory.GetFiles(Folder))
			{
				File.Delete(f);
			}
			return true;
		}
	}

	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient client = new HttpClient();
		private readonly string address;
		private volatile bool done;
		private byte[] data;
		private string errorText;
		private AssetBundle bundle;

		public WWW(string _url) : this(_url, null)
		{
		}

		private WWW(string _url, string _cachePath)
		{
			this.address = _url;
			if (_cachePath != null && File.Exists(_cachePath))
			{
				this.data = File.ReadAllBytes(_cachePath);
				this.done = true;
				return;
			}
			Task.Run(async () =>
			{
				try
				{
					if (_url.StartsWith("file://", StringComparison.Ordinal))
					{
						this.data = File.ReadAllBytes(new Uri(_url).LocalPath);
					}
					else
					{
						using (HttpResponseMessage response = await client.GetAsync(_url))
						{
							if (!response.IsSuccessStatusCode)
							{
								this.errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
							}
							else
							{
								this.data = await response.Content.ReadAsByteArrayAsync();
								if (_cachePath != null)
								{
									File.WriteAllBytes(_cachePath, this.data);
								}
							}
						}
					}
				}
				catch (Exception e)
				{
					this.errorText = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
				}
				// Reports only 0 or 1, unlike Unity, whose progress rises through fractions while
				// a download runs.
				this.done = true;
			});
		}

		public static WWW LoadFromCacheOrDownload(string _url, Hash128 _hash)
		{
			return new WWW(_url, Caching.PathFor(_url, _hash.ToString()));
		}

		public static WWW LoadFromCacheOrDownload(string _url, int _version)
		{
			return new WWW(_url, Caching.PathFor(_url, _version.ToString()));
		}

		/// <summary>
		/// The crc argument is ignored here, unlike Unity, which checks the bundle's CRC against it
		/// (0 skips the check) and fails on a mismatch.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string _url, Hash128 _hash, uint _crc)
		{
			return LoadFromCacheOrDownload(_url, _hash);
		}

		public override bool keepWaiting
		{
			get { return !this.done; }
		}

		public string url
		{
			get { return this.address; }
		}

		public bool isDone
		{
			get { return this.done; }
		}

		public float progress
		{
			get { return this.done ? 1f : 0f; }
		}

		public string error
		{
			get { return this.done ? this.errorText : null; }
		}

		public byte[] bytes
		{
			get { return this.done && this.data != null ? this.data : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(this.bytes); }
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (this.bundle == null && this.done && this.data != null)
				{
					this.bundle = AssetBundle.LoadFromMemory(this.data);
				}
				return this.bundle;
			}
		}

		/// <summary>
		/// Empty here, unlike Unity, where Dispose aborts a running download and frees the
		/// request's data.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		private readonly Object loaded;
		private readonly Object[] loadedAll;

		internal AssetBundleRequest(Object _asset, Object[] _all) : base(true)
		{
			this.loaded = _asset;
			this.loadedAll = _all;
		}

		public Object asset
		{
			get { return this.loaded; }
		}

		public Object[] allAssets
		{
			get { return this.loadedAll; }
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundleCreateRequest(AssetBundle _bundle) : base(true)
		{
			this.assetBundle = _bundle;
		}

		public AssetBundle assetBundle { get; private set; }
	}

	public class AssetBundle : Object
	{
		private static readonly string[] textExtensions = { ".txt", ".bytes", ".json", ".tsv", ".csv", ".lua", ".xml", ".html", ".htm", ".yaml" };
		private readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static AssetBundle LoadFromMemory(byte[] _binary)
		{
			AssetBundle bundle = new AssetBundle();
			try
			{
				using (ZipArchive zip = new ZipArchive(new MemoryStream(_binary), ZipArchiveMode.Read))
				{
					foreach (ZipArchiveEntry entry in zip.Entries)
					{
						using (Stream s = entry.Open())
						using (MemoryStream ms = new MemoryStream())
						{
							s.CopyTo(ms);
							bundle.entries[entry.FullName] = ms.ToArray();
						}
					}
				}
			}
			catch (InvalidDataException)
			{
				return null;
			}
			return bundle;
		}

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] _binary)
		{
			return new AssetBundleCreateRequest(LoadFromMemory(_binary));
		}

		public static AssetBundle LoadFromFile(string _path)
		{
			return File.Exists(_path) ? LoadFromMemory(File.ReadAllBytes(_path)) : null;
		}

		/// <summary>Finds an entry by its full name, or by its name without folder and extension (as Unity matches asset names).</summary>
		private string FindEntry(string _name)
		{
			if (this.entries.ContainsKey(_name))
			{
				return _name;
			}
			string stem = Path.GetFileNameWithoutExtension(_name);
			return this.entries.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k), stem, StringComparison.OrdinalIgnoreCase)
				&& (Path.GetExtension(_name).Length == 0 || string.Equals(Path.GetFileName(k), Path.GetFileName(_name), StringComparison.OrdinalIgnoreCase)));
		}

		public bool Contains(string _name)
		{
			return this.FindEntry(_name) != null;
		}

		public string[] GetAllAssetNames()
		{
			return this.entries.Keys.ToArray();
		}

		public Object LoadAsset(string _name)
		{
			return this.LoadAsset(_name, typeof(Object));
		}

		public T LoadAsset<T>(string _name) where T : Object
		{
			return (T)this.LoadAsset(_name, typeof(T));
		}

		public Object LoadAsset(string _name, Type _type)
		{
			string entry = this.FindEntry(_name);
			if (entry == null)
			{
				return null;
			}
			string key = entry + "|" + _type.FullName;
			Object asset;
			if (!this.loaded.TryGetValue(key, out asset))
			{
				asset = this.Materialize(entry, _type);
				this.loaded[key] = asset;
			}
			return asset;
		}

		private Object Materialize(string _entry, Type _type)
		{
			byte[] data = this.entries[_entry];
			string name = Path.GetFileNameWithoutExtension(_entry);
			string ext = Path.GetExtension(_entry).ToLowerInvariant();
			if (_entry == "AssetBundleManifest")
			{
				return new AssetBundleManifest(Encoding.UTF8.GetString(data)) { name = name };
			}
			if (ext == ".asset")
			{
				Object scriptable = ScriptableAssets.FromJson(data, name);
				if (scriptable != null && _type.IsInstanceOfType(scriptable))
				{
					return scriptable;
				}
			}
			if (ext == ".prefab" && data.Length > 0 && (_type == typeof(Object) || _type == typeof(GameObject) || typeof(Component).IsAssignableFrom(_type)))
			{
				return Resources.Blank(_type == typeof(Object) ? typeof(GameObject) : _type, name, Resources.ReadPrefabData(data));
			}
			if (_type == typeof(TextAsset) || (_type == typeof(Object) && (textExtensions.Contains(ext) || ext.Length == 0)))
			{
				return new TextAsset(data) { name = name };
			}
			if (_type == typeof(Object))
			{
				_type = TypeOfExtension(ext);
			}
			return Resources.Blank(_type, name);
		}

		/// <summary>The engine type of an art file by its extension; anything else is a prefab (GameObject).</summary>
		internal static Type TypeOfExtension(string _extension)
		{
			switch (_extension.ToLowerInvariant())
			{
				case ".png":
				case ".jpg":
					return typeof(Texture2D);
				case ".mat":
					return typeof(Material);
				case ".wav":
				case ".mp3":
				case ".ogg":
					return typeof(AudioClip);
				case ".anim":
					return typeof(AnimationClip);
				case ".controller":
					return typeof(RuntimeAnimatorController);
				case ".ttf":
					return typeof(Font);
				default:
					return typeof(GameObject);
			}
		}

		internal static bool IsTextExtension(string _extension)
		{
			return textExtensions.Contains(_extension.ToLowerInvariant());
		}

		/// <summary>
		/// These requests are complete at once, because the asset is loaded within the call, and
		/// allAssets stays null; in Unity the load finishes on a later frame, and allAssets holds
		/// the loaded assets.
		/// </summary>
		public AssetBundleRequest LoadAssetAsync(string _name)
		{
			return new AssetBundleRequest(this.LoadAsset(_name), null);
		}

		public AssetBundleRequest LoadAssetAsync<T>(string _name) where T : Object
		{
			return new AssetBundleRequest(this.LoadAsset(_name, typeof(T)), null);
		}

		public AssetBundleRequest LoadAssetAsync(string _name, Type _type)
		{
			return new AssetBundleRequest(this.LoadAsset(_name, _type), null);
		}

		/// <summary>A sheet's sub-assets: one per non-empty line of its entry, or the asset alone when the entry is empty.</summary>
		public Object[] LoadAssetWithSubAssets(string _name, Type _type)
		{
			string entry = this.FindEntry(_name);
			if (entry == null)
			{
				return (Object[])Array.CreateInstance(_type, 0);
			}
			string[] names = Encoding.UTF8.GetString(this.entries[entry]).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
			if (names.Length == 0)
			{
				names = new[] { Path.GetFileNameWithoutExtension(entry) };
			}
			Object[] result = (Object[])Array.CreateInstance(_type, names.Length);
			for (int i = 0; i < names.Length; i++)
			{
				result[i] = Resources.Blank(_type, names[i]);
			}
			return result;
		}

		public T[] LoadAssetWithSubAssets<T>(string _name) where T : Object
		{
			return this.LoadAssetWithSubAssets(_name, typeof(T)).Cast<T>().ToArray();
		}

		public Object[] LoadAllAssets()
		{
			return this.entries.Keys.Select(k => this.LoadAsset(k)).ToArray();
		}

		public void Unload(bool _unloadAllLoadedObjects)
		{
			if (_unloadAllLoadedObjects)
			{
				foreach (Object o in this.loaded.Values)
				{
					if (o != null)
					{
						o.destroyed = true;
					}
				}
			}
			this.loaded.Clear();
			this.entries.Clear();
		}
	}

	public class AssetBundleManifest : Object
	{
		private readonly Dictionary<string, Hash128> hashes = new Dictionary<string, Hash128>();
		private readonly Dictionary<string, string[]> dependencies = new Dictionary<string, string[]>();

		internal AssetBundleManifest(string _text)
		{
			foreach (string line in _text.Split('\n'))
			{
				string[] cols = line.TrimEnd('\r').Split('\t');
				if (cols.Length < 2 || cols[0].Length == 0)
				{
					continue;
				}
				this.hashes[cols[0]] = Hash128.Parse(cols[1]);
				this.dependencies[cols[0]] = cols.Length > 2 ? cols[2].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
			}
		}

		public Hash128 GetAssetBundleHash(string _assetBundleName)
		{
			Hash128 hash;
			return this.hashes.TryGetValue(_assetBundleName, out hash) ? hash : default(Hash128);
		}

		public string[] GetDirectDependencies(string _assetBundleName)
		{
			string[] deps;
			return this.dependencies.TryGetValue(_assetBundleName, out deps) ? deps : new string[0];
		}

		public string[] GetAllDependencies(string _assetBundleName)
		{
			List<string> all = new List<string>();
			Stack<string> todo = new Stack<string>(this.GetDirectDependencies(_assetBundleName));
			while (todo.Count > 0)
			{
				string d = todo.Pop();
				if (!all.Contains(d))
				{
					all.Add(d);
					foreach (string dd in this.GetDirectDependencies(d))
					{
						todo.Push(dd);
					}
				}
			}
			return all.ToArray();
		}

		public string[] GetAllAssetBundles()
		{
			return this.hashes.Keys.ToArray();
		}
	}
}
