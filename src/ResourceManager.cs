/*
 * Maps game ids to asset-bundle paths, atlas file names and sprite names, and forwards loading,
 * fetching, cache, unload and update calls to one AssetBundleManager captured when the singleton
 * is constructed. Item ids are sorted into categories by integer division against fixed bases. The
 * category then picks a directory, an atlas file inside it and a sprite name inside that atlas.
 * The Load* methods start a bulk load and, in its completion callback, pick the named sprite from
 * the atlas's Sprite sub-assets. The Fetch* methods do the same lookup at once, returning null
 * when the sub-asset fetch yields null or no sprite matches. Download errors are handled by a
 * static handler that unloads everything, resets the manager and shows one message box at a time.
 */
namespace Saga
{
    using Frog.AssetBundles;
    using static Frog.AssetBundles.WWWextention;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    /// <summary>
    /// Marked for SLua binding so Lua scripts can reach this class and its public members.
    /// </summary>
    [SLua.CustomLuaClass]
    public class ResourceManager : Singleton<ResourceManager>
    {
        /// <summary>
        /// Version hash last passed to SetResUrl, also copied into the manager's versionHash
        /// option.
        /// </summary>
        public static string ResHash;
        /// <summary>
        /// Set from AssetBundleManager.Instance in Initialize; every load, fetch, cache and update
        /// call in this class is forwarded to it.
        /// </summary>
        private AssetBundleManager abm;
        /// <summary>
        /// Directory prefixes end in a slash so they can be joined directly to a file name; several
        /// categories share Additional/Images/.
        /// </summary>
        private static string DIR_CHAR_ICON = "Additional/Characters/Icon/";
        private static string DIR_CONSUME_ICON = "Additional/Images/";
        private static string DIR_ORB_ICON = "Additional/Images/";
        private static string DIR_FRAGMENT_ICON = "Additional/Images/";
        private static string DIR_EQUIP = "Additional/Images/Equipment/";
        private static string DIR_EQUIP_ICON = "Additional/Images/Equipment/Icon/";
        private static string DIR_EQUIP_ICON_256 = "Additional/Images/Equipment/Icon256x256/";
        private static string DIR_SOUL_ICON = "Additional/Characters/Icon/";
        private static string DIR_ORB_FRAME = "Additional/Images/OrbFrame/";
        /// <summary>
        /// Atlas file names without a directory, combined with the directory constants above.
        /// </summary>
        private static string ASSET_OTHER_ITEM = "icon_other_item";
        private static string ASSET_SHOP_ICON = "icon_shop";
        private static string ASSET_ORB_CORE_FRAGMENT = "orb_core_fragment_frame";
        private static string ASSET_ORB_FRAGMENT = "orb_fragment_frame";
        private static string ASSET_ORB_CORE = "orb_core_frame";
        private static string ASSET_ORB = "orb_frame";
        private static string ASSET_EQUIPMENT_FRAME = "icon_equip_base";
        /// <summary>
        /// Category bases for JudgeItemCategory: an id belongs to a category when id / base == 1,
        /// that is, when it lies in [base, 2 * base). In decimal these are 4,000,000 for souls,
        /// 700,000 for fragments, 600,000 for orbs, 500,000 for equipment and 10,000 for
        /// consumables.
        /// </summary>
        private static int MASK_SOUL_ID = 0x3d0900;
        private static int MASK_FRAGMENT_ID = 0xaae60;
        private static int MASK_ORB_ID = 0x927c0;
        private static int MASK_EQUIP_ID = 0x7a120;
        private static int MASK_EQUIP_GEARS_ID = 0x7c830;
        /// <summary>
        /// Equipment ids below 520,000 use atlas group 1, and ids from 520,000 upward use group 2.
        /// </summary>
        private static int MASK_EQUIP_ACCESSORY_ID = 0x7ef40;
        /// <summary>
        /// Equipment ids are reduced modulo 10,000, and remainders of 9,900 or more are capped
        /// before being grouped by 49 per atlas file.
        /// </summary>
        private static int MASK_EQUIP_SPLIT_ID = 0x2710;
        private static int MASK_EQUIP_MATERIAL_ID = 0x26ac;
        private static int MASK_CONSUME_ID = 0x2710;
        /// <summary>
        /// Group sizes: 49 orbs or equipment pieces per atlas file, and 100,000 character or soul
        /// ids per atlas file.
        /// </summary>
        private static int THRESHOLD_FOR_SPLIT_ORB_ID = 0x31;
        private static int THRESHOLD_FOR_SPLIT_EQUIP_ID = 0x31;
        private static int THRESHOLD_FOR_SPLIT_CHARACTER_MAJOR_ID = 0x186a0;
        /// <summary>
        /// Orb sub-category bases in decimal: 610,000 orb, 620,000 core, 730,000 fragment and
        /// 740,000 core fragment; ids above 749,999 are always OTHER.
        /// </summary>
        private static int ORB_ID_RULE = 0x94ed0;
        private static int ORB_CORE_ID_RULE = 0x975e0;
        private static int ORB_FRAGMENT_ID_RULE = 0xb2390;
        private static int ORB_CORE_FRAGMENT_ID_RULE = 0xb4aa0;
        private static int ORB_ID_LIMIT = 0xb71af;
        /// <summary>
        /// Empty until SetResUrl runs, then the given root followed by /AssetBundles/.
        /// </summary>
        public static string ResUrl = string.Empty;

        /// <summary>
        /// True while the download-error message box is open, so further errors don't open a second
        /// box; cleared when the box is dismissed.
        /// </summary>
        private bool executedDLErrorPopup;
        private const string DIR_CHARACTER_FRAME_PATH = "Additional/Characters/Icon/";
        private static string DIR_CHARACTER_FRAME_FILE = "frm_character";
        /// <summary>
        /// Scene atlases for character detail and guild sprites; callers supply the sprite name to
        /// look up in each.
        /// </summary>
        private static string DIR_SCENE_CHARACTER = "Additional/Images/Scenes/Characters/";
        private static string ASSET_CHARACTER_DETAIL = "chara_detail";
        private static string DIR_SCENE_GUILD = "Additional/Images/Scenes/Guild/";
        private static string ASSET_GUILD_DETAIL = "guild";
        private static string DIR_PURCHASE_ICON = "Additional/UI/Purchase/";

        /// <summary>
        /// Stores the root with /AssetBundles/ appended, plus the hash, in static fields. When the
        /// manager is present, it also copies both into the manager's download options so later
        /// loads use them.
        /// </summary>
        public void SetResUrl(string _resUrl, string _resHash)
        {
            ResUrl = _resUrl + "/AssetBundles/";
            ResHash = _resHash;
            if (this.abm != null)
            {
                this.abm.options.downloadURL = ResUrl;
                this.abm.options.versionHash = ResHash;
            }
        }

        /// <summary>
        /// True when the singleton instance exists; assigned values are accepted and discarded.
        /// </summary>
        public static bool ready
        {
            get
            {
                return (Singleton<ResourceManager>.instance != null);
            }
            set
            {
            }
        }

        public ResourceManager()
        {
            this.Initialize();
        }

        /// <summary>
        /// Binds to the shared bundle manager and sets its localization directory and language from
        /// I18n's current locale string; runs from the constructor.
        /// </summary>
        private void Initialize()
        {
            this.abm = AssetBundleManager.Instance;
            this.abm.options.localizeDir = "Localized";
            this.abm.options.localizeLang = I18n.Instance.localeString;
            this.abm.onErrorEvent += (_path, _code, _msg) =>
            {
            };
        }

        /// <summary>
        /// Wraps the one path in a one-entry dictionary and bulk-loads it. With a callback, the
        /// first completed path is fetched as a plain object for COMMON or as a Sprite for SPRITE,
        /// and a null result means the callback is never called. For any other type, including
        /// SPRITESHEET, nothing is fetched and the callback receives null, so such callers must
        /// fetch the asset themselves.
        /// </summary>
        public void GetAssetBundle(string _assetPath, AssetType _assetType, bool _withUnload = false, Action<UnityEngine.Object> _callback = null)
        {
            Dictionary<string, AssetType> dictionary = new Dictionary<string, AssetType>();
            dictionary.Add(_assetPath, _assetType);
            if (_callback == null)
            {
                this.abm.BulkLoad(dictionary, true, _withUnload, null);
            }
            else
            {
                this.abm.BulkLoad(dictionary, true, _withUnload, pathes =>
                {
                    UnityEngine.Object obj2 = null;
                    switch (_assetType)
                    {
                        case AssetType.COMMON:
                            obj2 = this.abm.Fetch(pathes[0]);
                            if (obj2 == null)
                            {
                                return;
                            }
                            break;

                        case AssetType.SPRITE:
                            obj2 = this.abm.Fetch<Sprite>(pathes[0]);
                            if (obj2 == null)
                            {
                                return;
                            }
                            break;
                    }
                    _callback(obj2);
                });
            }
        }

        /// <summary>
        /// Bulk-loads several paths at once, each with its own asset type; the optional callback
        /// receives the path array from the manager.
        /// </summary>
        public void GetAssetBundle(Dictionary<string, AssetType> _assetPaths, bool _withUnload = false, Action<string[]> _callback = null)
        {
            this.abm.BulkLoad(_assetPaths, true, _withUnload, _callback);
        }

        /// <summary>
        /// Loads the atlas bundle at directory plus file name, then picks the sprite whose name
        /// equals _resName from its Sprite sub-assets. SPRITESHEET makes the overload above pass
        /// null, so the lookup here goes through FetchWithSubAssets instead of using that argument.
        /// If no sub-asset matches, the callback gets null.
        /// </summary>
        private void LoadSpriteInAtlas(string _assetDirectory, string _fileName, string _resName, Action<Sprite> _callback)
        {
            string _assetPath = _assetDirectory + _fileName;
            this.GetAssetBundle(_assetPath, AssetType.SPRITESHEET, false, delegate (UnityEngine.Object asset)
            {
                UnityEngine.Object[] objArray = this.FetchWithSubAssets<Sprite>(_assetPath, _fileName);
                UnityEngine.Object obj3 = Array.Find<UnityEngine.Object>(objArray, item => item.name == _resName);
                if (_callback != null)
                {
                    _callback((Sprite) obj3);
                }
            });
        }

        public bool IsCached(string _path)
        {
            return this.abm.IsCached(_path);
        }

        /// <summary>
        /// For id 123045 and step 2 this gives Additional/Characters/Icon/icon_character_1_2.
        /// </summary>
        public static string GetCharacterAssetPath(int _charId, int _step)
        {
            return (DIR_CHAR_ICON + GetCharacterAssetFileName(_charId, _step));
        }

        /// <summary>
        /// Groups characters 100,000 ids per atlas, so ids 100,000 to 199,999 share
        /// icon_character_1_{step}; the step is part of the file name, so each step has its own
        /// atlas.
        /// </summary>
        public static string GetCharacterAssetFileName(int _charId, int _step)
        {
            return string.Format("icon_character_{0}_{1}", _charId / THRESHOLD_FOR_SPLIT_CHARACTER_MAJOR_ID, _step);
        }

        /// <summary>
        /// The sprite inside the atlas uses the full id, for example icon_character_123045_2.
        /// </summary>
        public static string GetCharacterResName(int _charId, int _step)
        {
            return string.Format("icon_character_{0}_{1}", _charId, _step);
        }

        /// <summary>
        /// The file name is always a non-empty formatted string, so this always starts a load and
        /// returns true.
        /// </summary>
        public bool LoadCharacterIcon(int _charId, int _step, Action<Sprite> _callback)
        {
            string characterAssetFileName = GetCharacterAssetFileName(_charId, _step);
            string characterResName = GetCharacterResName(_charId, _step);
            if (string.IsNullOrEmpty(characterAssetFileName))
            {
                return false;
            }
            this.LoadSpriteInAtlas(DIR_CHAR_ICON, characterAssetFileName, characterResName, _callback);
            return true;
        }

        /// <summary>
        /// Synchronous form of LoadCharacterIcon; returns null when the sub-asset fetch yields null
        /// or no sprite has the expected name.
        /// </summary>
        public Sprite FetchCharacterIcon(int _charId, int _step)
        {
            string path = GetCharacterAssetPath(_charId, _step);
            string name = GetCharacterAssetFileName(_charId, _step);
            string resName = GetCharacterResName(_charId, _step);
            UnityEngine.Object[] objArray = this.FetchWithSubAssets<Sprite>(path, name);
            if (objArray == null)
            {
                return null;
            }
            UnityEngine.Object obj2 = Array.Find<UnityEngine.Object>(objArray, item => item.name == resName);
            return (Sprite) obj2;
        }

        /// <summary>
        /// Categories are tested in a fixed order, so overlapping ranges go to the first match.
        /// That leaves 700,000 to 1,399,999 as FRAGMENT, 600,000 to 699,999 as ORB, 500,000 to
        /// 599,999 as EQUIP and 10,000 to 19,999 as CONSUME, with SOUL tested first. For example,
        /// 650,000 / 700,000 is 0 but 650,000 / 600,000 is 1, so it is ORB. Zero, negatives and
        /// every id outside these ranges are NONE.
        /// </summary>
        public static ITEM_RES_CATEGORY JudgeItemCategory(int _itemId)
        {
            if ((_itemId / MASK_SOUL_ID) == 1)
            {
                return ITEM_RES_CATEGORY.SOUL;
            }
            if ((_itemId / MASK_FRAGMENT_ID) == 1)
            {
                return ITEM_RES_CATEGORY.FRAGMENT;
            }
            if ((_itemId / MASK_ORB_ID) == 1)
            {
                return ITEM_RES_CATEGORY.ORB;
            }
            if ((_itemId / MASK_EQUIP_ID) == 1)
            {
                return ITEM_RES_CATEGORY.EQUIP;
            }
            if ((_itemId / MASK_CONSUME_ID) == 1)
            {
                return ITEM_RES_CATEGORY.CONSUME;
            }
            return ITEM_RES_CATEGORY.NONE;
        }

        /// <summary>
        /// Directory plus atlas file name for the item's category, or null for NONE. Fragments,
        /// orbs and consumables share Additional/Images/, souls use the character icon directory,
        /// and equipment uses its own icon directory.
        /// </summary>
        public static string GetItemAssetPath(int _itemId)
        {
            string str = null;
            switch (JudgeItemCategory(_itemId))
            {
                case ITEM_RES_CATEGORY.SOUL:
                    str = DIR_SOUL_ICON + GetItemAssetFileName(_itemId);
                    break;

                case ITEM_RES_CATEGORY.FRAGMENT:
                    str = DIR_FRAGMENT_ICON + GetItemAssetFileName(_itemId);
                    break;

                case ITEM_RES_CATEGORY.ORB:
                    str = DIR_ORB_ICON + GetItemAssetFileName(_itemId);
                    break;

                case ITEM_RES_CATEGORY.EQUIP:
                    str = DIR_EQUIP_ICON + GetItemAssetFileName(_itemId);
                    break;

                case ITEM_RES_CATEGORY.CONSUME:
                    str = DIR_CONSUME_ICON + GetItemAssetFileName(_itemId);
                    break;
            }
            return str;
        }

        /// <summary>
        /// Atlas file name for the item's category, or null for NONE.
        /// </summary>
        public static string GetItemAssetFileName(int _itemId)
        {
            string str = null;
            switch (JudgeItemCategory(_itemId))
            {
                case ITEM_RES_CATEGORY.SOUL:
                    // For example, 4,100,123 % 4,000,000 = 100,123, and 100,123 / 100,000 = 1,
                    // giving icon_soul_1.
                    str = string.Format("icon_soul_{0}", (_itemId % MASK_SOUL_ID) / THRESHOLD_FOR_SPLIT_CHARACTER_MAJOR_ID);
                    break;

                case ITEM_RES_CATEGORY.FRAGMENT:
                    // For example, 730,050 is ORB_FRAGMENT with base id 50, and (50 - 1) / 49 = 1
                    // gives icon_orb_01. Base ids 1 to 49 map to file 00, and 50 to 98 map to 01.
                    str = string.Format("icon_orb_{0:D2}", (GetOrbBaseItemId(_itemId, JudgeOrbCategory(_itemId)) - 1) / THRESHOLD_FOR_SPLIT_ORB_ID);
                    break;

                case ITEM_RES_CATEGORY.ORB:
                    // For example, 610,012 has base id 12, and (12 - 1) / 49 = 0 gives
                    // icon_orb_00. A fragment and an orb with the same base id resolve to the same
                    // atlas in the same directory.
                    str = string.Format("icon_orb_{0:D2}", (GetOrbBaseItemId(_itemId, JudgeOrbCategory(_itemId)) - 1) / THRESHOLD_FOR_SPLIT_ORB_ID);
                    break;

                case ITEM_RES_CATEGORY.EQUIP:
                {
                    // Within the 500,000 to 599,999 equipment range, ids below 520,000 give group
                    // 1 and the rest group 2.
                    int num = (_itemId / MASK_EQUIP_ACCESSORY_ID) <= 0 ? 1 : 2;
                    int num2 = _itemId % MASK_EQUIP_SPLIT_ID;
                    // Remainders of 9,900 or more all land in file (9,900 - 1) / 49 = 202, and
                    // smaller remainders r use (r - 1) / 49. For example, 520,105 is group 2 with
                    // r = 105 and 104 / 49 = 2, giving icon_equip_2_002, while 509,950 gives
                    // icon_equip_1_202. A remainder of 0 gives file 0, since C# division truncates
                    // toward zero.
                    int num3 = (num2 / MASK_EQUIP_MATERIAL_ID) <= 0 ? ((num2 - 1) / THRESHOLD_FOR_SPLIT_EQUIP_ID) : ((MASK_EQUIP_MATERIAL_ID - 1) / THRESHOLD_FOR_SPLIT_EQUIP_ID);
                    str = string.Format("icon_equip_{0}_{1:D3}", num, num3);
                    break;
                }
                case ITEM_RES_CATEGORY.CONSUME:
                    // Every consumable shares the one atlas icon_item_00.
                    str = string.Format("icon_item_{0:D2}", 0);
                    break;
            }
            return str;
        }

        /// <summary>
        /// Sprite name inside the atlas, with _icon choosing the icon or img prefix. Souls pad the
        /// full id to 7 digits (icon_item_4100123), orbs and fragments pad the base id to 4
        /// (icon_item_0012), equipment pads the full id to 6 (icon_equip_520105), and consumables
        /// pad it to 5 (icon_item_10500). NONE gives null.
        /// </summary>
        public static string GetItemResName(int _itemId, bool _icon = true)
        {
            string str = !_icon ? "img" : "icon";
            string str2 = null;
            switch (JudgeItemCategory(_itemId))
            {
                case ITEM_RES_CATEGORY.SOUL:
                    str2 = string.Format(str + "_item_{0:D7}", _itemId);
                    break;

                case ITEM_RES_CATEGORY.FRAGMENT:
                    str2 = string.Format(str + "_item_{0:D4}", GetOrbBaseItemId(_itemId, JudgeOrbCategory(_itemId)));
                    break;

                case ITEM_RES_CATEGORY.ORB:
                    str2 = string.Format(str + "_item_{0:D4}", GetOrbBaseItemId(_itemId, JudgeOrbCategory(_itemId)));
                    break;

                case ITEM_RES_CATEGORY.EQUIP:
                    str2 = string.Format(str + "_equip_{0:D6}", _itemId);
                    break;

                case ITEM_RES_CATEGORY.CONSUME:
                    str2 = string.Format(str + "_item_{0:D5}", _itemId);
                    break;
            }
            return str2;
        }

        /// <summary>
        /// Returns false only when the category is NONE, the one case with a null file name. The
        /// directory depends on the category, so it is recovered by cutting the file name off the
        /// end of the full asset path.
        /// </summary>
        public bool LoadItemIcon(int _itemId, Action<Sprite> _callback)
        {
            string itemAssetFileName = GetItemAssetFileName(_itemId);
            string itemResName = GetItemResName(_itemId, true);
            if (string.IsNullOrEmpty(itemAssetFileName))
            {
                return false;
            }
            string itemAssetPath = GetItemAssetPath(_itemId);
            this.LoadSpriteInAtlas(itemAssetPath.Substring(0, itemAssetPath.Length - itemAssetFileName.Length), itemAssetFileName, itemResName, _callback);
            return true;
        }

        /// <summary>
        /// Synchronous form of LoadItemIcon, using the same path, file and sprite names.
        /// </summary>
        public Sprite FetchItemIcon(int _itemId)
        {
            string itemAssetPath = GetItemAssetPath(_itemId);
            string itemAssetFileName = GetItemAssetFileName(_itemId);
            string itemResName = GetItemResName(_itemId, true);
            UnityEngine.Object[] objArray = this.FetchWithSubAssets<Sprite>(itemAssetPath, itemAssetFileName);
            if (objArray == null)
            {
                return null;
            }
            UnityEngine.Object obj2 = Array.Find<UnityEngine.Object>(objArray, item => item.name == itemResName);
            return (Sprite) obj2;
        }

        /// <summary>
        /// Only equipment has this 256x256 variant: the img_equip_ sprite name plus _base, for
        /// example Additional/Images/Equipment/Icon256x256/img_equip_520105_base. Every other
        /// category, ORB and NONE included, yields null.
        /// </summary>
        public static string GetLargeItemAssetBasePath(int _itemId)
        {
            string str = null;
            switch (JudgeItemCategory(_itemId))
            {
                case ITEM_RES_CATEGORY.FRAGMENT:
                case ITEM_RES_CATEGORY.SOUL:
                case ITEM_RES_CATEGORY.CONSUME:
                    break;

                case ITEM_RES_CATEGORY.EQUIP:
                    str = DIR_EQUIP_ICON_256 + GetItemResName(_itemId, false) + "_base";
                    break;

                default:
                    break;
            }
            return str;
        }

        /// <summary>
        /// Same as the base path with a _mask suffix; null for everything but equipment.
        /// </summary>
        public static string GetLargeItemAssetMaskPath(int _itemId)
        {
            string str = null;
            switch (JudgeItemCategory(_itemId))
            {
                case ITEM_RES_CATEGORY.FRAGMENT:
                case ITEM_RES_CATEGORY.SOUL:
                case ITEM_RES_CATEGORY.CONSUME:
                    break;

                case ITEM_RES_CATEGORY.EQUIP:
                    str = DIR_EQUIP_ICON_256 + GetItemResName(_itemId, false) + "_mask";
                    break;

                default:
                    break;
            }
            return str;
        }

        /// <summary>
        /// Tested from the highest base down: 740,000 to 749,999 is core fragment, 730,000 to
        /// 739,999 is fragment, 620,000 to 729,999 is core and 610,000 to 619,999 is orb. For
        /// example, 735,000 / 740,000 is 0 but 735,000 / 730,000 is 1, so it is ORB_FRAGMENT. Ids
        /// above 749,999 or below 610,000 are OTHER.
        /// </summary>
        public static ItemConst.OrbCategory JudgeOrbCategory(int _itemId)
        {
            if (ORB_ID_LIMIT < _itemId)
            {
                return ItemConst.OrbCategory.OTHER;
            }
            if ((_itemId / ORB_CORE_FRAGMENT_ID_RULE) == 1)
            {
                return ItemConst.OrbCategory.ORB_CORE_FRAGMENT;
            }
            if ((_itemId / ORB_FRAGMENT_ID_RULE) == 1)
            {
                return ItemConst.OrbCategory.ORB_FRAGMENT;
            }
            if ((_itemId / ORB_CORE_ID_RULE) == 1)
            {
                return ItemConst.OrbCategory.ORB_CORE;
            }
            if ((_itemId / ORB_ID_RULE) == 1)
            {
                return ItemConst.OrbCategory.ORB;
            }
            return ItemConst.OrbCategory.OTHER;
        }

        /// <summary>
        /// Removes the sub-category base by remainder: 740,007 as ORB_CORE_FRAGMENT gives 7, and
        /// 620,300 as ORB_CORE gives 300. OTHER returns the id unchanged, so the names built from
        /// it then use the raw id.
        /// </summary>
        public static int GetOrbBaseItemId(int _itemId, ItemConst.OrbCategory _orbCategory)
        {
            int num = _itemId;
            switch (_orbCategory)
            {
                case ItemConst.OrbCategory.ORB_CORE_FRAGMENT:
                    num = _itemId % ORB_CORE_FRAGMENT_ID_RULE;
                    break;

                case ItemConst.OrbCategory.ORB_FRAGMENT:
                    num = _itemId % ORB_FRAGMENT_ID_RULE;
                    break;

                case ItemConst.OrbCategory.ORB_CORE:
                    num = _itemId % ORB_CORE_ID_RULE;
                    break;

                case ItemConst.OrbCategory.ORB:
                    num = _itemId % ORB_ID_RULE;
                    break;
            }
            return num;
        }

        /// <summary>
        /// Both parameters are ignored; every other-item icon lives in the single icon_other_item
        /// atlas.
        /// </summary>
        public static string GetOtherItemAssetPath(int _contentType, int _contentId)
        {
            return (DIR_CONSUME_ICON + ASSET_OTHER_ITEM);
        }

        /// <summary>
        /// The path is never empty, so this always starts the load and returns true; a content type
        /// with no sprite name passes null as the name to look up.
        /// </summary>
        public bool LoadOtherItemIcon(int _contentType, int _contentId, Action<Sprite> _callback)
        {
            string otherItemAssetPath = GetOtherItemAssetPath(_contentType, _contentId);
            string otherItemResName = GetOtherItemResName(_contentType, _contentId);
            if (string.IsNullOrEmpty(otherItemAssetPath))
            {
                return false;
            }
            this.LoadSpriteInAtlas(DIR_CONSUME_ICON, ASSET_OTHER_ITEM, otherItemResName, _callback);
            return true;
        }

        public Sprite FetchOtherItemIcon(int _contentType, int _contentId)
        {
            string path = DIR_CONSUME_ICON + ASSET_OTHER_ITEM;
            string name = ASSET_OTHER_ITEM;
            string resName = GetOtherItemResName(_contentType, _contentId);
            UnityEngine.Object[] objArray = this.FetchWithSubAssets<Sprite>(path, name);
            // Like the character and item fetches, a null sub-asset array returns null.
            if (objArray == null)
            {
                return null;
            }
            UnityEngine.Object obj3 = Array.Find<UnityEngine.Object>(objArray, item => item.name == resName);
            return (Sprite) obj3;
        }

        /// <summary>
        /// Types 1 and 2 ignore the content id (icon_1_0), type 6 always uses 6000 (icon_6_6000),
        /// and types 3 and 5 append the id (for example icon_5_42). Any other type returns null.
        /// </summary>
        public static string GetOtherItemResName(int _contentType, int _contentId)
        {
            string str = null;
            switch (_contentType)
            {
                case 1:
                case 2:
                    str = "icon_" + _contentType + "_0";
                    break;

                case 6:
                    str = "icon_" + _contentType + "_" + 0x1770;
                    break;

                case 3:
                case 5:
                    str = "icon_" + _contentType + "_" + _contentId;
                    break;
            }
            return str;
        }

        /// <summary>
        /// All shop icons share one atlas; callers supply the sprite name.
        /// </summary>
        public static string GetShopIconAssetPath()
        {
            return (DIR_CONSUME_ICON + ASSET_SHOP_ICON);
        }

        /// <summary>
        /// The path is a non-empty constant, so this always returns true.
        /// </summary>
        public bool LoadShopIcon(string _resName, Action<Sprite> _callback)
        {
            string shopIconAssetPath = GetShopIconAssetPath();
            if (string.IsNullOrEmpty(shopIconAssetPath))
            {
                return false;
            }
            this.LoadSpriteInAtlas(DIR_CONSUME_ICON, ASSET_SHOP_ICON, _resName, _callback);
            return true;
        }

        public Sprite FetchShopIcon(string _resName)
        {
            string path = DIR_CONSUME_ICON + ASSET_SHOP_ICON;
            string name = ASSET_SHOP_ICON;
            UnityEngine.Object[] objArray = this.FetchWithSubAssets<Sprite>(path, name);
            if (objArray == null)
            {
                return null;
            }
            UnityEngine.Object obj3 = Array.Find<UnityEngine.Object>(objArray, item => item.name == _resName);
            return (Sprite) obj3;
        }

        /// <summary>
        /// Character frames, type badges and star sprites all live in the frm_character atlas in
        /// the character icon directory.
        /// </summary>
        public static string GetCharacterFrameAssetPath()
        {
            return (DIR_CHARACTER_FRAME_PATH + DIR_CHARACTER_FRAME_FILE);
        }

        /// <summary>
        /// The grade is padded to two digits, so grade 5 looks up frm_character_05.
        /// </summary>
        public Sprite FetchCharacterFrame(int _grade)
        {
            string path = DIR_CHARACTER_FRAME_PATH + DIR_CHARACTER_FRAME_FILE;
            string name = DIR_CHARACTER_FRAME_FILE;
            string resName = string.Format("frm_character_{0:00}", _grade);
            UnityEngine.Object[] objArray = this.FetchWithSubAssets<Sprite>(path, name);
            if (objArray == null)
            {
                return null;
            }
            UnityEngine.Object obj3 = Array.Find<UnityEngine.Object>(objArray, item => item.name == resName);
            return (Sprite) obj3;
        }

        /// <summary>
        /// For example, type 2 looks up icon_character_type_2 in the same frame atlas.
        /// </summary>
        public Sprite FetchCharacterType(int _type)
        {
            string path = DIR_CHARACTER_FRAME_PATH + DIR_CHARACTER_FRAME_FILE;
            string name = DIR_CHARACTER_FRAME_FILE;
            string resName = string.Format("icon_character_type_{0}", _type);
            UnityEngine.Object[] objArray = this.FetchWithSubAssets<Sprite>(path, name);
            if (objArray == null)
            {
                return null;
            }
            UnityEngine.Object obj3 = Array.Find<UnityEngine.Object>(objArray, item => item.name == resName);
            return (Sprite) obj3;
        }

        /// <summary>
        /// For example, star 3 looks up frm_star_03.
        /// </summary>
        public Sprite FetchCharacterStar(int _star)
        {
            string path = DIR_CHARACTER_FRAME_PATH + DIR_CHARACTER_FRAME_FILE;
            string name = DIR_CHARACTER_FRAME_FILE;
            string resName = string.Format("frm_star_{0:00}", _star);
            UnityEngine.Object[] objArray = this.FetchWithSubAssets<Sprite>(path, name);
            if (objArray == null)
            {
                return null;
            }
            UnityEngine.Object obj3 = Array.Find<UnityEngine.Object>(objArray, item => item.name == resName);
            return (Sprite) obj3;
        }

        /// <summary>
        /// Looks up a caller-named sprite in the chara_detail scene atlas; null when the sub-asset
        /// fetch yields null or no sprite has that name.
        /// </summary>
        public Sprite FetchCharacterDetailSprite(string _resName)
        {
            string path = DIR_SCENE_CHARACTER + ASSET_CHARACTER_DETAIL;
            string name = ASSET_CHARACTER_DETAIL;
            UnityEngine.Object[] objArray = this.FetchWithSubAssets<Sprite>(path, name);
            if (objArray == null)
            {
                return null;
            }
            UnityEngine.Object obj2 = Array.Find<UnityEngine.Object>(objArray, item => item.name == _resName);
            return (Sprite) obj2;
        }

        public static string GetCharacterDetailAssetPath()
        {
            return (DIR_SCENE_CHARACTER + ASSET_CHARACTER_DETAIL);
        }

        /// <summary>
        /// The sprite index is the star minus one: type 1, star 3 looks up icon_equip_base1_02,
        /// while star 0 formats -1 as -01.
        /// </summary>
        public Sprite FetchEquipmentFrame(int _type, int _star)
        {
            string path = DIR_EQUIP + ASSET_EQUIPMENT_FRAME;
            string name = ASSET_EQUIPMENT_FRAME;
            string resName = string.Format("icon_equip_base{0}_{1:00}", _type, _star - 1);
            UnityEngine.Object[] objArray = this.FetchWithSubAssets<Sprite>(path, name);
            if (objArray == null)
            {
                return null;
            }
            UnityEngine.Object obj3 = Array.Find<UnityEngine.Object>(objArray, item => item.name == resName);
            return (Sprite) obj3;
        }

        public static string GetEquipmentFrameAssetPath()
        {
            return (DIR_EQUIP + ASSET_EQUIPMENT_FRAME);
        }

        /// <summary>
        /// Looks up a caller-named sprite in the guild scene atlas, with the same null rules as the
        /// other fetches.
        /// </summary>
        public Sprite FetchGuildSprite(string _resName)
        {
            string path = DIR_SCENE_GUILD + ASSET_GUILD_DETAIL;
            string name = ASSET_GUILD_DETAIL;
            UnityEngine.Object[] objArray = this.FetchWithSubAssets<Sprite>(path, name);
            if (objArray == null)
            {
                return null;
            }
            UnityEngine.Object obj2 = Array.Find<UnityEngine.Object>(objArray, item => item.name == _resName);
            return (Sprite) obj2;
        }

        public static string GetGuildAssetPath()
        {
            return (DIR_SCENE_GUILD + ASSET_GUILD_DETAIL);
        }

        /// <summary>
        /// Path, file and sprite names all come from the orb category, and the grade only affects
        /// the sprite name through GetFrameNumber; for OTHER, path and file are null.
        /// </summary>
        public Sprite FetchOrbFrame(int _grade, ItemConst.OrbCategory _orbCategory)
        {
            string path = GetOrbFrameAssetPath(_orbCategory);
            string orbFrameAssetFileName = GetOrbFrameAssetFileName(_orbCategory);
            string orbFrameResName = GetOrbFrameResName(_grade, _orbCategory);
            UnityEngine.Object[] objArray = this.FetchWithSubAssets<Sprite>(path, orbFrameAssetFileName);
            if (objArray == null)
            {
                return null;
            }
            UnityEngine.Object obj3 = Array.Find<UnityEngine.Object>(objArray, item => item.name == orbFrameResName);
            return (Sprite) obj3;
        }

        /// <summary>
        /// Null for OTHER, which has no frame atlas; otherwise Additional/Images/OrbFrame/ plus the
        /// atlas name.
        /// </summary>
        public static string GetOrbFrameAssetPath(ItemConst.OrbCategory _orbCategory)
        {
            string orbFrameAssetFileName = GetOrbFrameAssetFileName(_orbCategory);
            return ((orbFrameAssetFileName != null) ? (DIR_ORB_FRAME + orbFrameAssetFileName) : null);
        }

        public static string GetOrbFrameAssetFileName(ItemConst.OrbCategory _orbCategory)
        {
            string str = null;
            switch (_orbCategory)
            {
                case ItemConst.OrbCategory.ORB_CORE_FRAGMENT:
                    str = ASSET_ORB_CORE_FRAGMENT;
                    break;

                case ItemConst.OrbCategory.ORB_FRAGMENT:
                    str = ASSET_ORB_FRAGMENT;
                    break;

                case ItemConst.OrbCategory.ORB_CORE:
                    str = ASSET_ORB_CORE;
                    break;

                case ItemConst.OrbCategory.ORB:
                    str = ASSET_ORB;
                    break;
            }
            return str;
        }

        /// <summary>
        /// For example, an ORB_CORE frame whose grade maps to frame number 3 is orb_core_frame_03;
        /// OTHER yields null.
        /// </summary>
        public static string GetOrbFrameResName(int _grade, ItemConst.OrbCategory _orbCategory)
        {
            string str = null;
            int num = GetFrameNumber(_grade);
            switch (_orbCategory)
            {
                case ItemConst.OrbCategory.ORB_CORE_FRAGMENT:
                    str = string.Format("orb_core_fragment_frame_{0:D2}", num);
                    break;

                case ItemConst.OrbCategory.ORB_FRAGMENT:
                    str = string.Format("orb_fragment_frame_{0:D2}", num);
                    break;

                case ItemConst.OrbCategory.ORB_CORE:
                    str = string.Format("orb_core_frame_{0:D2}", num);
                    break;

                case ItemConst.OrbCategory.ORB:
                    str = string.Format("orb_frame_{0:D2}", num);
                    break;
            }
            return str;
        }

        /// <summary>
        /// Walks GRADE_TO_BORDER_COLOR in the dictionary's enumeration order and takes the
        /// converted value of the first entry whose key is at least _grade. Returns 0 when no key
        /// reaches the grade. Picking the nearest border this way requires the entries to enumerate
        /// in ascending key order.
        /// </summary>
        private static int GetFrameNumber(int _grade)
        {
            int num = 0;
            using (Dictionary<int, CharacterConst.GradeBorderColor>.Enumerator enumerator = CharacterConst.GRADE_TO_BORDER_COLOR.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var valueCurrent = enumerator.Current;
                    if (_grade <= valueCurrent.Key)
                    {
                        num = valueCurrent.Value.ToInt();
                        break;
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Every purchase icon shares the shop_diamond atlas; the id only names the sprite.
        /// </summary>
        public static string GetPurchaseAssetPath(string _resId)
        {
            return (DIR_PURCHASE_ICON + GetPurchaseAssetFileName(_resId));
        }

        /// <summary>
        /// Ignores _tierId and always returns shop_diamond.
        /// </summary>
        public static string GetPurchaseAssetFileName(string _tierId)
        {
            return string.Format("shop_diamond", new object[0]);
        }

        /// <summary>
        /// The resource id is used as the sprite name as it stands.
        /// </summary>
        public static string GetPurchaseResName(string _resId)
        {
            return _resId;
        }

        /// <summary>
        /// The file name is constant and non-empty, so this always returns true.
        /// </summary>
        public bool LoadPurchaseIcon(string _resId, Action<Sprite> _callback)
        {
            string purchaseAssetFileName = GetPurchaseAssetFileName(_resId);
            string purchaseResName = GetPurchaseResName(_resId);
            if (string.IsNullOrEmpty(purchaseAssetFileName))
            {
                return false;
            }
            this.LoadSpriteInAtlas(DIR_PURCHASE_ICON, purchaseAssetFileName, purchaseResName, _callback);
            return true;
        }

        public Sprite FetchPurchaseIcon(string _resId)
        {
            string purchaseAssetPath = GetPurchaseAssetPath(_resId);
            string purchaseAssetFileName = GetPurchaseAssetFileName(_resId);
            string purchaseResName = GetPurchaseResName(_resId);
            UnityEngine.Object[] objArray = this.FetchWithSubAssets<Sprite>(purchaseAssetPath, purchaseAssetFileName);
            if (objArray == null)
            {
                return null;
            }
            UnityEngine.Object obj2 = Array.Find<UnityEngine.Object>(objArray, item => item.name == purchaseResName);
            return (Sprite) obj2;
        }

        public AssetBundleManager.LoadingState GetLoadingState(string _assetPath)
        {
            return this.abm.GetLoadingState(_assetPath);
        }

        public bool IsExist(string _assetPath)
        {
            return this.abm.IsExist(_assetPath);
        }

        public void Load(string _assetPath, AssetType _assetType)
        {
            this.abm.Load(_assetPath, _assetType, true);
        }

        public T Fetch<T>(string _assetPath) where T : UnityEngine.Object
        {
            return this.abm.Fetch<T>(_assetPath);
        }

        /// <summary>
        /// Untyped fetch through the generic overload.
        /// </summary>
        public UnityEngine.Object Fetch(string _assetPath)
        {
            return this.Fetch<UnityEngine.Object>(_assetPath);
        }

        /// <summary>
        /// Every atlas lookup in this class goes through here with the bundle path and the atlas
        /// file name.
        /// </summary>
        public UnityEngine.Object[] FetchWithSubAssets<T>(string _assetPath, string _assetName) where T : UnityEngine.Object
        {
            return this.abm.FetchWithSubAssets<T>(_assetPath, _assetName);
        }

        /// <summary>
        /// Passes false as the second argument and forwards _isUnload as the third, whereas
        /// UnloadForce passes true for both.
        /// </summary>
        public void Unload(string _assetPath, bool _isUnload = false)
        {
            this.abm.Unload(_assetPath, false, _isUnload);
        }

        public void UnloadForce(string _assetPath)
        {
            this.abm.Unload(_assetPath, true, true);
        }

        /// <summary>
        /// Called by the download-error handler before it resets the manager's state.
        /// </summary>
        public void UnloadAll()
        {
            this.abm.UnloadAll(true, false);
        }

        public void CheckAssetBundles()
        {
            // Starts an update check only from the UNCHECKED state, so repeated calls while a check or
            // update is running do nothing.
            if (this.abm.updateInfo.state == AssetBundleManager.UpdateState.UNCHECKED)
            {
                this.abm.CheckUpdate();
            }
        }

        /// <summary>
        /// Forwards the download choice to the manager's update execution.
        /// </summary>
        public void UpdateAssetBundles(bool _isDownload)
        {
            this.abm.ExecuteUpdate(_isDownload);
        }

        public void Commit()
        {
            this.abm.Commit();
        }

        public void CacheClear()
        {
            this.abm.ClearCache();
        }

        public void ResetState()
        {
            this.abm.ResetState();
        }

        public static void OnError()
        {
        }

        /// <summary>
        /// Returns the manager's update info, whose state CheckAssetBundles inspects.
        /// </summary>
        public AssetBundleManager.UpdateInfomation GetUpdateState()
        {
            return this.abm.updateInfo;
        }

        public int GetLoadingCount()
        {
            return this.abm.GetLoadingCount();
        }

        /// <summary>
        /// Pair each registration with UnRegisterErrorEventHandler using the same delegate, so the
        /// removal matches.
        /// </summary>
        public void RegisterErrorEventHandler(Action<string, WWWErrorCode, string> _handler)
        {
            this.abm.onErrorEvent += _handler;
        }

        public void UnRegisterErrorEventHandler(Action<string, WWWErrorCode, string> _handler)
        {
            this.abm.onErrorEvent -= _handler;
        }

        /// <summary>
        /// Ignores INTERRUPT errors. Any other error unloads every bundle and resets the manager,
        /// then shows a localized error box unless one is already open.
        /// </summary>
        public static void ResourcesDownloadErrorHandler(string _path, WWWErrorCode _error, string _message)
        {
            if (_error != WWWErrorCode.INTERRUPT)
            {
                // The handler removes itself, so it must be registered again to react to later
                // errors.
                Instance.UnRegisterErrorEventHandler(ResourcesDownloadErrorHandler);
                Instance.UnloadAll();
                Instance.ResetState();
                if (!Instance.executedDLErrorPopup)
                {
                    Instance.executedDLErrorPopup = true;
                    // On dismissal, the DUMMY scene only fades the loading screen in, while any
                    // other scene goes back to START. The flag is then cleared so a later error
                    // can show a box again.
                    MessageBox.Show(I18n.Instance.t("error_resource_dl", "error"), delegate (object _sender, MessageBoxConst.MsgBoxResult _result)
                        {
                            if (SceneManager.Instance.CurrentScene == SceneManager.SceneId.DUMMY)
                            {
                                LoadingManager.Instance.FadeIn(0.2f, false);
                            }
                            else
                            {
                                SceneManager.Instance.LoadScene(SceneManager.SceneId.START, null);
                            }
                            Instance.executedDLErrorPopup = false;
                        },
                        MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
                }
            }
        }

        /// <summary>
        /// Writes the current download progress to the out parameter and returns whether a download
        /// is in progress.
        /// </summary>
        public bool GetWWWProgress(out float progress)
        {
            progress = this.abm.WwwProgress.progress;
            return this.abm.WwwProgress.isDownLoading;
        }

        /// <summary>
        /// Result of JudgeItemCategory; for NONE the directory, file and sprite helpers all return
        /// null.
        /// </summary>
        public enum ITEM_RES_CATEGORY
        {
            NONE,
            CONSUME,
            ORB,
            FRAGMENT,
            EQUIP,
            SOUL
        }

        public delegate void finishedDownloadCallback(UnityEngine.Object _assetBundleObject);
    }
}
