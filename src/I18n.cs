/*
 * Keeps per-locale translation tables in memory and answers lookups by key. It loads each
 * tab-separated text file on demand. A lazily created single instance holds the current locale and
 * a cache from file name to a nested LocalizedTextDictionary. Load or LoadFromResourcesFolder adds
 * a cache entry, and that entry's isLoaded flag turns true once its text has been parsed; t, Keys,
 * ContainsKey and Count act only on entries whose flag is set. changeLocale rebuilds every cached
 * entry under the new language code, and GetImagePath builds locale-specific image paths for the
 * image components.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

namespace Saga
{
    public class I18n
    {
        #pragma warning disable

        /// <summary>
        /// 言語ファイルの場所
        /// </summary>
        private const string DEFAULT_FILE =
            "main";

        private const string SKILL_FILE =
            "skills";

        private const string SKILL_AUTO_FILE =
            "skills_auto";

        private const string ERROR_FILE =
            "error";

        private const string EVENT_FILE =
            "event";

        private const string ITEM_FILE =
            "item";

        private const string EQUIPMENT_FILE =
            "equipment";

        private const string CHARACTER_FILE =
            "characters";

        private const string BLACKSMITH_FILE =
            "blacksmith";

        /// <summary>
        /// Template filled by GetImagePath: {LCID} becomes the current language code and {fileName}
        /// the caller's name, so locale English with "icon" gives Localized/en/Image/icon.
        /// </summary>
        private const string LOCALIZED_IMAGE_PATH =
            "Localized/{LCID}/Image/{fileName}";

        /// <summary>
        /// 一部のテキストは遅延ロードされるので
        /// 起動時にロードしておきたい言語ファイル
        /// </summary>
        private string[] PRELOADS = new string[] {
            DEFAULT_FILE,
            SKILL_FILE,
            SKILL_AUTO_FILE,
            ERROR_FILE,
            EVENT_FILE,
            ITEM_FILE,
            EQUIPMENT_FILE,
            CHARACTER_FILE,
            BLACKSMITH_FILE
        };

        /// <summary>
        /// 翻訳ファイルのパスと中身のキャッシュ
        /// </summary>
        private Dictionary<string, LocalizedTextDictionary> cachedTexts;
        #pragma warning restore

        /// <summary>
        /// Assigned only in the Instance getter.
        /// </summary>
        private static I18n instance = null;

        /// <summary>
        /// Supported languages and their codes. Any other SystemLanguage passed to changeLocale
        /// falls back to English, so a locale set through changeLocale is always a key here and
        /// localeString can read it.
        /// </summary>
        private static Dictionary<SystemLanguage, string> LCIDS = new Dictionary<SystemLanguage, string>() {
            { SystemLanguage.Japanese, "ja" },
            { SystemLanguage.English, "en" }
        };

        public static I18n Instance
        {
            get
            {
                // The first access builds the instance and runs changeLocale, which also creates
                // the empty cache. An I18n created with new instead of through Instance has a null
                // cache until changeLocale is called on it.
                if (instance == null)
                {
                    instance = new I18n();

                    // とりあえず初期言語に日本を割り当てる
                    instance.changeLocale(SystemLanguage.Japanese);
                }
                return instance;
            }

            private set { }
        }

        public SystemLanguage locale
        {
            get; private set;
        }

        public string localeString
        {
            get { return LCIDS[locale]; }
        }

        public void changeLocale(SystemLanguage _lang)
        {
            // Example: French is not listed, so it becomes English and localeString then returns
            // "en".
            if (!LCIDS.ContainsKey(_lang))
            {
                _lang = SystemLanguage.English;
            }

            locale = _lang;

            // On the first call nothing is cached yet, so only an empty cache is made. Later calls
            // reload every file already in the cache under the new locale.
            if (cachedTexts == null)
            {
                cachedTexts = new Dictionary<string, LocalizedTextDictionary>();
            }
            else
            {
                ReLoad();
            }
        }

        /// <summary>
        /// ロード済みファイルを言語選択に従いリロードする
        /// </summary>
        public void ReLoad()
        {
            string[] paths;
            // The names are copied out first because the cache is replaced and refilled below.
            // Each name is loaded again through Load with the new code, so lookups return the bare
            // key until each reload finishes.
            cachedTexts.Keys.CopyTo(paths = new string[cachedTexts.Count], 0);
            cachedTexts = new Dictionary<string, LocalizedTextDictionary>();
            foreach (string path in paths)
            {
                Load(path);
            }
        }

        /// <summary>
        /// 起動時に読み込む場所で使用します
        /// </summary>
        public void PreLoad()
        {
            foreach (string path in PRELOADS)
            {
                // The error file is read synchronously from the Resources folder, so its messages
                // are usable as soon as PreLoad returns. Every other preload file goes through the
                // asset-bundle request in Load.
                if (path == ERROR_FILE)
                {
                    LoadFromResourcesFolder(ERROR_FILE);
                }
                else
                {
                    Load(path);
                }
            }
        }

        /// <summary>
        /// 指定されたパスから、AssetBundleを用いて言語リソースをロードする
        /// </summary>
        /// <param name="_fileName">LOCALIZED_TEXT_PATH以下のファイル名参照</param>
        public void Load(string _fileName = "")
        {
            // An empty name stands for the main file here and in the other public lookups.
            if (_fileName == string.Empty)
            {
                _fileName = DEFAULT_FILE;
            }

            // ロード済みなら何もしない
            if (cachedTexts.ContainsKey(_fileName))
            {
                return;
            }

            // The entry is cached before its text arrives, so a second Load of the same name
            // returns early instead of starting another request. IsLoaded stays false until the
            // asset callback has parsed the file.
            var textDic = new LocalizedTextDictionary();
            cachedTexts.Add(_fileName, textDic);
            cachedTexts[_fileName].Load(_fileName, LCIDS[locale]);
        }

        /// <summary>
        /// 指定されたパスから言語リソースをResourcesフォルダから探し出し、ロードする
        /// Resourcesフォルダに組み込むテキスト以外では使用しないでください
        /// </summary>
        /// <param name="_fileName">LOCALIZED_TEXT_PATH以下のファイル名参照</param>
        [System.Obsolete( "Resourcesに組み込むテキスト以外では使用しないでください" )]
        public void LoadFromResourcesFolder(string _fileName)
        {
            // ロード済みなら何もしない
            if (cachedTexts.ContainsKey(_fileName))
            {
                return;
            }

            // Uses the same caching as Load, but the text is read and parsed within this call, so
            // the entry is already marked loaded when it returns. Unlike Load, an empty name is
            // not mapped to the main file.
            var textDic = new LocalizedTextDictionary();
            cachedTexts.Add(_fileName, textDic);
            cachedTexts[_fileName].LoadFromResourcesFolder(_fileName, LCIDS[locale]);
        }

        /// <summary>
        /// Instance保持に近いものを持つクラスはここを呼ぶと良い
        /// </summary>
        /// <param name="_fileName">LOCALIZED_TEXT_PATH以下のファイル名参照</param>
        public bool Unload(string _fileName = "")
        {
            if (_fileName == string.Empty)
            {
                _fileName = DEFAULT_FILE;
            }

            // Only a fully loaded entry is removed; an entry still waiting for its asset stays in
            // the cache. The result is true either way.
            if (IsLoaded(_fileName))
            {
                cachedTexts.Remove(_fileName);
            }

            return true;
        }

        /// <summary>
        /// 指定された言語ファイルロードされているなら、
        /// </summary>
        /// <param name="_fileName">LOCALIZED_TEXT_PATH以下のファイル名参照</param>
        /// <returns>ロード済みならtrue</returns>
        public bool IsLoaded(string _fileName = "")
        {
            if (_fileName == string.Empty)
            {
                _fileName = DEFAULT_FILE;
            }

            // True only when the name is cached and its text has finished parsing.
            return cachedTexts.ContainsKey(_fileName) && cachedTexts[_fileName].isLoaded;
        }

        /// <summary>
        /// PRELOADSに指定している言語ファイルがロードされているかを返す
        /// </summary>
        /// <returns>ロード済みならtrue</returns>
        public bool IsPreLoaded()
        {
            // Stops at the first preload file that is missing or still waiting, so true needs
            // every entry to be ready.
            for (int i = 0; i < PRELOADS.Length; ++i)
            {
                if (!IsLoaded(PRELOADS[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 指定されたファイルからキーで指定された文字列を返す
        /// </summary>
        /// <param name="_key">keyで指定した文字列を返す</param>
        /// <param name="_fileName">LOCALIZED_TEXT_PATH以下のファイル名参照</param>
        /// <returns>翻訳された文字列</returns>
        public string t(string _key, string _fileName = "")
        {
            // An empty key yields an empty string before any cache lookup.
            if (_key == string.Empty)
            {
                return string.Empty;
            }

            if (_fileName == string.Empty)
            {
                _fileName = DEFAULT_FILE;
            }

            // A file that is not loaded yet returns the key itself, the same result as a missing
            // key inside a loaded file.
            if (!IsLoaded(_fileName))
            {
                return _key;
            }

            return cachedTexts[_fileName].t(_key);
        }

        /// <summary>
        /// 翻訳された文字列の一部を置き換えて返す
        /// </summary>
        /// <param name="_key">keyで指定した文字列を返す</param>
        /// <param name="_replaces">置き換え前の文字列と置き換え後の文字列</param>
        /// <param name="_fileName">LOCALIZED_TEXT_PATH以下のファイル名参照</param>
        /// <returns>翻訳された文字列</returns>
        public string t(string _key, Dictionary<string, string> _replaces, string _fileName = "")
        {
            string translation = t(_key, _fileName);
            // An unchanged key means no translation was found or the file is not loaded, and
            // replacement is skipped. A translation identical to its own key is skipped too.
            if (translation == _key)
            {
                return translation;
            }

            // Pairs are applied in dictionary order with plain string Replace, so each key is
            // matched literally, including any braces it carries. For example, {"{n}": "3"} turns
            // "x{n}" into "x3". A later pair also sees text inserted by earlier pairs.
            foreach (KeyValuePair<string, string> pair in _replaces)
            {
                translation = translation.Replace(pair.Key, pair.Value);
            }

            return translation;
        }

        /// <summary>
        /// 指定されたファイルに登録されているキーを返す
        /// </summary>
        /// <param name="_fileName">LOCALIZED_TEXT_PATH以下のファイル名参照</param>
        /// <returns>キーの一覧（未ロードならnull）</returns>
        public Dictionary<string, string>.KeyCollection Keys(string _fileName = "")
        {
            if (_fileName == string.Empty)
            {
                _fileName = DEFAULT_FILE;
            }

            if (!IsLoaded(_fileName))
            {
                return null;
            }

            return cachedTexts[_fileName].Keys;
        }

        /// <summary>
        /// そのKeyがDictionaryに登録されているかを返す
        /// </summary>
        /// <param name="_keyName">Dictionaryの中のKeyの中から指定するKey</param>
        /// <param name="_fileName">LOCALIZED_TEXT_PATH以下のファイル名参照</param>
        /// <returns>登録されていればtrue</returns>
        public bool ContainsKey(string _keyName, string _fileName = "")
        {
            if (_fileName == string.Empty)
            {
                _fileName = DEFAULT_FILE;
            }

            if (!IsLoaded(_fileName))
            {
                return false;
            }

            return cachedTexts[_fileName].ContainsKey(_keyName);
        }

        /// <summary>
        /// Number of parsed entries in the file, or 0 while it is missing or still loading.
        /// </summary>
        public int Count(string _fileName = "")
        {
            if (_fileName == string.Empty)
            {
                _fileName = DEFAULT_FILE;
            }

            if (!IsLoaded(_fileName))
            {
                return 0;
            }

            return cachedTexts[_fileName].Count();
        }

        #region GetPath

        /// <summary>
        /// Fills the image template with the current locale code without checking that the asset
        /// exists. A path built before changeLocale keeps the old code.
        /// </summary>
        public string GetImagePath(string _fileName)
        {
            string path = LOCALIZED_IMAGE_PATH
                .Replace("{LCID}", LCIDS[locale])
                .Replace("{fileName}", _fileName);

            return path;
        }
        #endregion

        /// <summary>
        /// 各翻訳ファイルを表すクラス
        /// </summary>
        private class LocalizedTextDictionary
        {
            /// <summary>
            /// 翻訳ファイルのパス
            /// </summary>
            private const string LOCALIZED_TEXT_PATH =
                "Localized/{LCID}/Text/{fileName}";

            /// <summary>
            /// 翻訳ファイル区切り文字
            /// </summary>
            private const char SEPARATOR = '\t';


            public string fileName
            {
                get; private set;
            }

            /// <summary>
            /// [キー]
            /// [訳文]
            /// </summary>
            private Dictionary<string, string> data = new Dictionary<string, string>();

            /// <summary>
            /// Set by both loaders only after every line has been parsed, so I18n.IsLoaded turns
            /// true only with the full table in place.
            /// </summary>
            public bool isLoaded = false;

            public void Load(string _fileName, string _LCID)
            {
                TextAsset file;
                fileName = _fileName;

                // For example, file "skills" with code "ja" gives Localized/ja/Text/skills.
                string filePath = LOCALIZED_TEXT_PATH
                    .Replace("{LCID}", _LCID).Replace("{fileName}", _fileName);

                // The asset is requested as AssetType.COMMON and parsed inside the callback, so
                // the table fills whenever the resource manager delivers it. The delivered object
                // is cast to TextAsset.
                Singleton<ResourceManager>.Instance.GetAssetBundle(
                    filePath, AssetType.COMMON, true, (UnityEngine.Object _ab) =>
                    {
                        file = (_ab as TextAsset);

                        StringReader reader = new StringReader(file.text);

                        // Each line is split on tabs and must give exactly two parts, key and
                        // translation. A line with no tab, or with a second tab, is skipped. For a
                        // repeated key the first line wins. Example: "hello", a tab, "Hi" stores
                        // hello mapped to Hi.
                        while (reader.Peek() > -1)
                        {
                            var str = reader.ReadLine();
                            var pair = str.Split(SEPARATOR);

                            //0番目のパラメータはキー
                            //1番目のパラメータは訳
                            if (pair.Length != 2)
                            {
                                continue;
                            }

                            // 複数登録を防ぐ
                            if (data.ContainsKey(pair[0]))
                            {
                                continue;
                            }

                            // キーを登録
                            data.Add(pair[0], pair[1]);
                        }

                        isLoaded = true;
                        reader.Dispose();
                    });
            }

            /// <summary>
            /// そのKeyが登録されているかを返す
            /// </summary>
            /// <param name="_keyName">検索するKey</param>
            /// <returns>登録されているならtrue</returns>
            public bool ContainsKey(string _keyName)
            {
                return data.ContainsKey(_keyName);
            }


            /// <summary>
            /// 翻訳文の数を返す
            /// </summary>
            /// <returns>Dictionaryに登録された文の数</returns>
            public int Count()
            {
                return data.Count;
            }

            /// <summary>
            /// resourcesフォルダの配下から探す
            /// </summary>
            public void LoadFromResourcesFolder(string _fileName, string _LCID)
            {
                fileName = _fileName;

                string filePath = LOCALIZED_TEXT_PATH
                    .Replace("{LCID}", _LCID).Replace("{fileName}", _fileName);

                TextAsset file = Resources.Load(filePath) as TextAsset;

                StringReader reader = new StringReader(file.text);

                // Same line rules as Load, applied synchronously to the text found in Resources.
                while (reader.Peek() > -1)
                {
                    var str = reader.ReadLine();
                    var pair = str.Split(SEPARATOR);

                    //0番目のパラメータはキー
                    //1番目のパラメータは訳
                    if (pair.Length != 2)
                    {
                        continue;
                    }

                    // 複数登録を防ぐ
                    if (data.ContainsKey(pair[0]))
                    {
                        continue;
                    }

                    // キーを登録
                    data.Add(pair[0], pair[1]);
                }

                isLoaded = true;
                reader.Dispose();
            }

            /// <summary>
            /// 翻訳文を返す
            /// </summary>
            /// <param name="_key">対応する訳文を返す</param>
            /// <returns>訳文</returns>
            public string t(string _key)
            {
                // そのキーに対応する訳文がなければキーを返す
                if (!data.ContainsKey(_key))
                {
                    return _key;
                }

                string translation = data[_key];
                // Stored text marks line breaks as a backslash followed by n. Each occurrence
                // becomes a real newline on every lookup, so a file value of A, backslash, n, B
                // prints as two lines.
                if (translation.IndexOf("\\n") != -1)
                {
                    translation = translation.Replace("\\n", "\n");
                }

                return translation;
            }

            /// <summary>
            /// 登録されている翻訳文のキー（プロパティ参照）
            /// </summary>
            public Dictionary<string, string>.KeyCollection Keys
            {
                get
                {
                    return data.Keys;
                }
            }
        }
    }
}
