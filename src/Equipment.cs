/*
 * Holds one player-owned equipment item built from server dictionaries. It derives level progress
 * from the master level table and decides whether, and why, a given character may wear the item.
 * Create runs the constructor, which allocates the stat container, and then Initialize, which sets
 * level, star, skill and type fields to 1 before UpdateParameters copies whatever keys the server
 * sent. UpdateParameters also rebuilds the stat block, appends nonzero stats to the display key
 * list, and creates or refreshes the attached skill. GetInformation and ReceiveInformation form a
 * one-shot request for packet 1711 that refreshes this same instance and then passes it to a
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

namespace Saga
{
    public class Equipment
    {
        public const int DISPLAY_PARAM_MAX = 4;

        #region params

        public long id { get; private set; } // 装備id
        public int playerId { get; private set; } //　プライヤID
        public int equipmentId { get; private set; } // 装備マスタID
        public int star { get; private set; } // 星
        public int exp { get; private set; }
        /// <summary>
        /// Experience gained inside the current level: the total exp minus the accumulated
        /// threshold at levels[level - 1], with level 1 using the total directly. For example, at
        /// level 3 with levels[2].expAccumulated 300 and exp 350, the result is 50.
        /// </summary>
        public int currentExp { get { return level == 1 ? exp : exp - GameManager.Instance.master.EquipmentMaster.Data.levels[level - 1].expAccumulated; } } // 現在の経験値($equipment.exp - $equipment.master.levels[$equipment.level - 1].expAccumulated)
        /// <summary>
        /// Width of the current level band. Level 1 uses levels[1].expAccumulated as is. A level
        /// equal to the table's Count returns 0 because levels[level] would be out of range.
        /// Otherwise the result is levels[level] minus levels[level - 1], so thresholds of 600 and
        /// 300 at level 3 give 300.
        /// </summary>
        public int toNextExp { get { return (level == 1) ? GameManager.Instance.master.EquipmentMaster.Data.levels[level].expAccumulated : (level == GameManager.Instance.master.EquipmentMaster.Data.levels.Count) ? 0 : GameManager.Instance.master.EquipmentMaster.Data.levels[level].expAccumulated - GameManager.Instance.master.EquipmentMaster.Data.levels[level - 1].expAccumulated; } } // 次のレベルに必要な残り経験値($equipment.master.levels[$equipment.level].expAccumulated - $equipment.master.levels[$equipment.level - 1].expAccumulated)
        /// <summary>
        /// With the numbers above, 300 - 50 leaves 250 to reach level 4.
        /// </summary>
        public int remainExpToNextLevel { get { return toNextExp - currentExp; } }
        /// <summary>
        /// Fraction of the band filled, about 0.17 for 50 / 300. The zero check keeps the top
        /// level, where toNextExp is 0, from dividing by zero and shows an empty gauge there.
        /// </summary>
        public float levelUpGaugeRate { get { return (toNextExp == 0) ? 0 : (float)currentExp / (float)toNextExp; } }
        /// <summary>
        /// Read from the row of the current level, so the cost changes as the item levels up; level
        /// must be at least 1 for the index to be valid.
        /// </summary>
        public int manaForEnhancement { get { return GameManager.Instance.master.EquipmentMaster.Data.levels[level - 1].mana; } }
        public int level { get; private set; } // 装備LV
        public int skillLevel { get; private set; } // スキルLv
        public int maxSkillLevel { get; private set; } // スキルLv MAX
        public Skill skill { get; private set; } // 装備スキル
        public int equippedCharacterId { get; private set; } // 装着キャラクタID
        public int characterRestrictions { get; private set; } // 装着キャラ制限
        public int sameEquipmentLimit { get; private set; } // 同じ名前の装備互換できない個数(0の時制限しない)
        public List<int> raceRestrictions { get; private set; } // 装着種族制限
        public List<int> typeRestrictions { get; private set; } // 装着陣形位置制限
        public List<int> genderRestrictions { get; private set; } // 装着性別制限
        public int sort { get; private set; } // ソートも
        public int equipmentType { get; private set; } // 装備タイプ(general: 普通,magic: 体力回復,physical: 物理攻撃）1:装備 2:アクセサリー　※１、２と定義されている
        public int autoSkillId { get; private set; }
        public int convertTokenAmount { get; private set; } // 売却トークン数
        public int materialType { get; private set; } // 合成対象判定
        public int materialAmount { get; private set; } // 装備合成に必要なアイテムの個数
        public int maxLevel { get; private set; } // レベルマックス
        public int maxStar { get; private set; } // スターマックス レベルアップ時にcharacterが変化する際に必要サーバーレスポンスの取得方法がプロパティー名と違うので分かり易さのために追加しました

        //プロパティーにしたいが残りすぎるのでこのままにしておく
        public CharacterParameter parameter { get; protected set; }

        /// <summary>
        /// _id is a position in displayParameterKeys, not a stat id: 0 reads the first nonzero stat
        /// recorded by UpdateParameters, and an index past the end of the list throws.
        /// </summary>
        public int GetDisplayParameter(int _id)
        {
            return parameter[displayParameterKeys[_id]];
        }

        /// <summary>
        /// Builds a new key-to-value map in display order on each call. Dictionary.Add would throw
        /// on a repeated key, which UpdateParameters prevents by checking Contains before
        /// appending.
        /// </summary>
        public Dictionary<string, int> GetDisplayParameters()
        {
            var dict = new Dictionary<string, int>();
            for (var i = 0; i < displayParameterKeys.Count; i++)
            {
                dict.Add(displayParameterKeys[i], parameter[displayParameterKeys[i]]);
            }
            return dict;
        }

        /// <summary>
        /// Filled by UpdateParameters, which only appends keys and never removes them, so a stat
        /// that later drops back to zero stays listed. GetClone gives the same list instance to the
        /// clone.
        /// </summary>
        public List<string> displayParameterKeys = new List<string>();

        /// <summary>
        /// True only when is_favorite arrives as exactly 1; isNew below follows the same rule with
        /// the new key.
        /// </summary>
        public bool favorite { get; private set; }

        public bool isNew { get; private set; }

        #endregion

        #region props

        /// <summary>
        /// The text is looked up in the equipment table under name_ plus the master id, so it
        /// follows any later change to equipmentId.
        /// </summary>
        public string itemName { get { return I18n.Instance.t("name_" + equipmentId, "equipment"); } }
        public string itemDetail { get { return I18n.Instance.t("detail_" + equipmentId, "equipment"); } }
        #endregion

        #region public methods

        public string GetIconPath()
        {
            return ResourceManager.GetItemAssetPath(equipmentId);
        }

        /// <summary>
        /// Static overload for callers that hold only a master id and no instance.
        /// </summary>
        public static string GetIconPath(int _equipmentId)
        {
            return ResourceManager.GetItemAssetPath(_equipmentId);
        }

        public string GetStarPath()
        {
            return Character.GetStarPath(star);
        }
        #endregion

        #region private methods

        /// <summary>
        /// Pairs construction with Initialize so the defaults are in place before server values are
        /// merged in.
        /// </summary>
        public static Equipment Create(Dictionary<string, object> _parameters)
        {
            Equipment equipment = new Equipment();
            equipment.Initialize(_parameters);
            return equipment;
        }

        /// <summary>
        /// The stat container is allocated here because UpdateParameters writes into it and the
        /// display getters read it without a null check.
        /// </summary>
        public Equipment()
        {
            parameter = new CharacterParameter();
        }

        public void Initialize(Dictionary<string, object> _parameters)
        {
            // Defaults of 1 keep the levels[level - 1] lookups in range and give equipmentType its
            // first type when the server omits these keys.
            level = 1;
            maxLevel = 1;
            skillLevel = 1;
            maxSkillLevel = 1;
            star = 1;
            maxStar = 1;
            equipmentType = 1;
            UpdateParameters(_parameters);
        }

        /// <summary>
        /// Performs the same partial merge as UpdateParameters; unlike Initialize, it does not
        /// first reset level, star, skill or type to 1.
        /// </summary>
        public void UpdateByServerParameters(Dictionary<string, object> _parameters)
        {
            UpdateParameters(_parameters);
        }

        /// <summary>
        /// Merges a server dictionary into this item. Each scalar field is overwritten only when
        /// its key is present, so partial payloads keep earlier values. The ten stats further down
        /// are all rewritten and fall back to 0 when their key is missing.
        /// </summary>
        public void UpdateParameters(Dictionary<string, object> _params)
        {
            if (_params.ContainsKey("sequence_id"))
            {
                id = _params["sequence_id"].ToLong();
            }
            if (_params.ContainsKey("player_id"))
            {
                playerId = _params["player_id"].ToInt();
            }
            if (_params.ContainsKey("equipment_id"))
            {
                equipmentId = _params["equipment_id"].ToInt();
            }
            if (_params.ContainsKey("star"))
            {
                star = _params["star"].ToInt();
            }
            if (_params.ContainsKey("exp"))
            {
                exp = _params["exp"].ToInt();
            }
            if (_params.ContainsKey("level"))
            {
                level = _params["level"].ToInt();
            }
            if (_params.ContainsKey("skill_level"))
            {
                skillLevel = _params["skill_level"].ToInt();
            }
            if (_params.ContainsKey("max_skill_level"))
            {
                maxSkillLevel = _params["max_skill_level"].ToInt();
            }
            if (_params.ContainsKey("equipped_character_id"))
            {
                equippedCharacterId = _params["equipped_character_id"].ToInt();
            }
            if (_params.ContainsKey("character_restrictions"))
            {
                characterRestrictions = _params["character_restrictions"].ToInt();
            }
            if (_params.ContainsKey("same_equipment_limit"))
            {
                sameEquipmentLimit = _params["same_equipment_limit"].ToInt();
            }
            if (_params.ContainsKey("sort"))
            {
                sort = _params["sort"].ToInt();
            }
            if (_params.ContainsKey("equipment_type"))
            {
                equipmentType = _params["equipment_type"].ToInt();
            }
            if (_params.ContainsKey("auto_skill_id"))
            {
                autoSkillId = _params["auto_skill_id"].ToInt();
            }
            if (_params.ContainsKey("sell_token_price"))
            {
                convertTokenAmount = _params["sell_token_price"].ToInt();
            }
            // Checked after sell_token_price, so when both keys arrive this one wins.
            if (_params.ContainsKey("convertTokenAmount"))
            {
                convertTokenAmount = _params["convertTokenAmount"].ToInt();
            }
            if (_params.ContainsKey("is_favorite"))
            {
                // Any value other than 1, including 0, leaves the flag false.
                favorite = (_params["is_favorite"].ToInt()) == 1;
            }
            if (_params.ContainsKey("new"))
            {
                isNew = (_params["new"].ToInt()) == 1;
            }
            if (_params.ContainsKey("material_type"))
            {
                materialType = _params["material_type"].ToInt();
            }
            if (_params.ContainsKey("material_amount"))
            {
                materialAmount = _params["material_amount"].ToInt();
            }
            if (_params.ContainsKey("max_star"))
            {
                maxStar = _params["max_star"].ToInt();
            }
            if (_params.ContainsKey("max_level"))
            {
                maxLevel = _params["max_level"].ToInt();
            }
            // Each restriction list is replaced wholesale. The value is turned back into JSON
            // text, parsed with SimpleJSON and read element by element as integers, so an empty
            // array yields an empty list, meaning no restriction of that kind.
            if (_params.ContainsKey("race_restrictions_list"))
            {
                raceRestrictions = new List<int>();
                JSONNode node = JSONNode.Parse(_params["race_restrictions_list"].ToString());
                for (int i = 0; i < node.Count; i++)
                {
                    raceRestrictions.Add(node[i].AsInt);
                }
            }
            if (_params.ContainsKey("type_restrictions_list"))
            {
                typeRestrictions = new List<int>();
                JSONNode node = JSONNode.Parse(_params["type_restrictions_list"].ToString());
                for (int i = 0; i < node.Count; i++)
                {
                    typeRestrictions.Add(node[i].AsInt);
                }
            }
            if (_params.ContainsKey("gender_restrictions_list"))
            {
                genderRestrictions = new List<int>();
                JSONNode node = JSONNode.Parse(_params["gender_restrictions_list"].ToString());
                for (int i = 0; i < node.Count; i++)
                {
                    genderRestrictions.Add(node[i].AsInt);
                }
            }

            //装備ステータス
            parameter.UpdateParameters(
                   new Dictionary<string, object>()
                    {
                        {EquipmentParameterIndex.hp.ToString(),       _params.ContainsKey(EquipmentParameterIndex.hp.ToString()) ? _params[EquipmentParameterIndex.hp.ToString()].ToInt() : 0},
                        {EquipmentParameterIndex.heavy.ToString(),    _params.ContainsKey(EquipmentParameterIndex.heavy.ToString()) ? _params[EquipmentParameterIndex.heavy.ToString()].ToInt() : 0},
                        {EquipmentParameterIndex.physical_attack.ToString(), _params.ContainsKey(EquipmentParameterIndex.physical_attack.ToString()) ? _params[EquipmentParameterIndex.physical_attack.ToString()].ToInt() : 0},
                        {EquipmentParameterIndex.magic_attack.ToString(),  _params.ContainsKey(EquipmentParameterIndex.magic_attack.ToString()) ? _params[EquipmentParameterIndex.magic_attack.ToString()].ToInt() : 0},
                        {EquipmentParameterIndex.physical_defense.ToString(), _params.ContainsKey(EquipmentParameterIndex.physical_defense.ToString()) ? _params[EquipmentParameterIndex.physical_defense.ToString()].ToInt() : 0},
                        {EquipmentParameterIndex.magic_defense.ToString(),  _params.ContainsKey(EquipmentParameterIndex.magic_defense.ToString()) ? _params[EquipmentParameterIndex.magic_defense.ToString()].ToInt() : 0},
                        {EquipmentParameterIndex.agility.ToString(),    _params.ContainsKey(EquipmentParameterIndex.agility.ToString()) ? _params[EquipmentParameterIndex.agility.ToString()].ToInt() : 0},
                        {EquipmentParameterIndex.hit.ToString(),      _params.ContainsKey(EquipmentParameterIndex.hit.ToString()) ? _params[EquipmentParameterIndex.hit.ToString()].ToInt() : 0},
                        {EquipmentParameterIndex.dodge.ToString(),     _params.ContainsKey(EquipmentParameterIndex.dodge.ToString()) ? _params[EquipmentParameterIndex.dodge.ToString()].ToInt() : 0},
                        {EquipmentParameterIndex.critical.ToString(),   _params.ContainsKey(EquipmentParameterIndex.critical.ToString()) ? _params[EquipmentParameterIndex.critical.ToString()].ToInt() : 0}
                    }
               );

            // Walks eight fixed keys in this order and records each stat that is nonzero and not
            // already listed, which sets the order GetDisplayParameter indexes into. For example,
            // an item with physical_attack 10 and hp 50 gets the keys physical_attack and then hp.
            List<string> parameterKeys = new List<string> { "physical_attack", "magical_attack", "physical_defence", "magical_defence", "agility", "dodge", "hp", "hit" };
            for (var i = 0; i < parameterKeys.Count; i++)
            {
                var parameterKey = parameterKeys[i];
                if (parameter[parameterKey] != 0 && !displayParameterKeys.Contains(parameterKey))
                {
                    displayParameterKeys.Add(parameterKey);
                }
            }

            SkillConst.Type skillType;
            // The Skill object is created only on the first update, as an auto skill for
            // equipmentType 1 and a passive skill for type 2. Later updates reuse the same object
            // and keep its existing type, so a changed equipment_type does not change it.
            if (skill == null)
            {
                skill = new Skill();
                skillType = SkillConst.Type.TYPE_AUTO;
                // equipmentType already holds this payload's value here, because equipment_type is
                // read earlier in the method.
                if (equipmentType == 2)
                {
                    skillType = SkillConst.Type.TYPE_PASSIVE;
                }
            }
            else
            {
                skillType = skill.skillType;
            }

            // Runs on every update so that a new auto_skill_id or skill_level reaches the skill
            // even when no other field changed.
            skill.SkillUpdate(autoSkillId, skillLevel, skillType);
        }
        #endregion

        /// <summary>
        /// Results of ValidEquipableStatus; GetRestrictions turns each RESTRICT_ value into display
        /// text.
        /// </summary>
        public enum EquipableState
        {
            NONE = 0,
            EQUIPABLE, // 装着可能
            RESTRICT_GENDER, // 性別で装着不可
            RESTRICT_RACE, // 種族で装着不可
            RESTRICT_FORMATION_TYPE, // 陣形位置で装着不可
            RESTRICT_CHARACTER_ID, // キャラクターで装着不可
            RESTRICT_SAME_EQUIP_LIMIT, // 同じ名前の装備個数制限
        }

        /// <summary>
        /// 入力されたキャラクターに装着可能な状態かチェックする
        /// </summary>
        /// <param name="_equipment"></param>
        /// <param name="_chara"></param>
        /// <returns>EQUIPABLE:装着可能</returns>
        public static EquipableState ValidEquipableStatus(Equipment _equipment, Character _chara)
        {
            // Checks run in a fixed order and the first failure is returned, so a character that
            // fails both race and gender gets RESTRICT_RACE. A restriction value of 0 or an empty
            // list skips that check.
            if (_equipment.characterRestrictions != 0 && _equipment.characterRestrictions != _chara.characterId) return EquipableState.RESTRICT_CHARACTER_ID;
            if (_equipment.raceRestrictions.Count != 0 && _equipment.raceRestrictions.Contains(_chara.race.ToInt()) == false) return EquipableState.RESTRICT_RACE;
            if (_equipment.typeRestrictions.Count != 0 && _equipment.typeRestrictions.Contains(_chara.type.ToInt()) == false) return EquipableState.RESTRICT_FORMATION_TYPE;
            if (_equipment.genderRestrictions.Count != 0 && _equipment.genderRestrictions.Contains(_chara.gender.ToInt()) == false) return EquipableState.RESTRICT_GENDER;
            // Counts the copies of the same master id that the character already wears in the
            // matching slot group: gear for type 1, accessories otherwise. Empty slots and this
            // very instance are left out, so re-checking an item that is already worn does not
            // count itself.
            if (_equipment.sameEquipmentLimit != 0)
            {
                List<Equipment> wearedList = new List<Equipment>();
                if (_equipment.equipmentType == 1)
                {
                    wearedList = _chara.GetsGear();
                }
                else
                {
                    wearedList = _chara.GetsAccessory();
                }
                List<Equipment> eqpmnt = wearedList.FindAll(eqp => eqp != null && eqp != _equipment && _equipment.equipmentId == eqp.equipmentId);
                // The limit is reached when the existing copies equal it. With a limit of 1 and
                // one other copy worn, 1 <= 1 blocks the item; with no copies, 1 <= 0 is false and
                // the item is allowed.
                if (_equipment.sameEquipmentLimit <= eqpmnt.Count)
                {
                    return EquipableState.RESTRICT_SAME_EQUIP_LIMIT;
                }
            }

            return EquipableState.EQUIPABLE;
        }

        /// <summary>
        /// 装着していない装備情報をコピーしたクローンを作る
        /// </summary>
        /// <returns></returns>
        public Equipment GetClone()
        {
            // Copies the level, exp, type and skill fields and clones the stat block. The id,
            // owner, equipped character, star and restrictions stay at their defaults. The display
            // key list and the Skill object are shared by reference, so later changes to either on
            // this item also show on the clone.
            return new Equipment()
            {
                equipmentId = equipmentId,
                equipmentType = equipmentType,
                level = level,
                maxLevel = maxLevel,
                exp = exp,
                displayParameterKeys = displayParameterKeys,
                skill = skill,
                skillLevel = skillLevel,
                maxSkillLevel = maxSkillLevel,
                parameter = parameter.GetClone(),
            };
        }

        /// <summary>
        /// Returns true only when none of the four wearer restrictions is set: character id 0 and
        /// all three lists empty. The same-equipment limit is not considered.
        /// </summary>
        public bool IsRestrictions()
        {
            return characterRestrictions == 0 && raceRestrictions.Count == 0 && typeRestrictions.Count == 0 && genderRestrictions.Count == 0;
        }

        /// <summary>
        /// Builds the text shown for a failed check. The list-based cases join entries with ・ and
        /// add the separator before every entry after the first, so a gender value other than 1 or
        /// 2 contributes only a separator. Non-restriction states return an empty string.
        /// </summary>
        public string GetRestrictions(EquipableState _state)
        {
            string restrict = string.Empty;
            switch (_state)
            {
                case EquipableState.RESTRICT_GENDER:
                    foreach (var e in genderRestrictions.Select((v, i) => new { v, i }))
                    {
                        if (e.i != 0) restrict += "・";
                        switch (e.v)
                        {
                            case 1:
                                restrict += I18n.Instance.t("male", string.Empty); break;
                            case 2:
                                restrict += I18n.Instance.t("female", string.Empty); break;
                        }
                    }
                    break;
                case EquipableState.RESTRICT_RACE:
                    foreach (var e in raceRestrictions.Select((v, i) => new { v, i }))
                    {
                        if (e.i != 0) restrict += "・";
                        // Race ids map straight onto race_ keys in the default table, so any id
                        // gets text without a case list.
                        restrict += I18n.Instance.t("race_" + e.v, string.Empty);
                    }
                    break;
                case EquipableState.RESTRICT_FORMATION_TYPE:
                    foreach (var e in typeRestrictions.Select((v, i) => new { v, i }))
                    {
                        if (e.i != 0) restrict += "・";
                        switch (e.v)
                        {
                            case 1:
                                restrict += I18n.Instance.t("position_front", string.Empty); break;
                            case 2:
                                restrict += I18n.Instance.t("position_majic", string.Empty); break;
                            case 3:
                                restrict += I18n.Instance.t("position_back", string.Empty); break;
                        }
                    }
                    break;
                case EquipableState.RESTRICT_CHARACTER_ID:
                    restrict = I18n.Instance.t("name_" + characterRestrictions, "characters");
                    break;
                case EquipableState.RESTRICT_SAME_EQUIP_LIMIT:
                    // The localized template receives sameEquipmentLimit as its {0} argument.
                    restrict = string.Format(I18n.Instance.t("same_equipment_limit_text", string.Empty), sameEquipmentLimit);
                    break;
                case EquipableState.NONE:
                case EquipableState.EQUIPABLE:
                default:
                    restrict = string.Empty;
                    break;
            }

            return restrict;
        }

        /// <summary>
        /// Starts a one-shot fetch through packet 1711, sending _equipmentId as the request key;
        /// the reply refreshes this instance rather than creating a new one. The callback and
        /// handler are held in fields, so a second call before the reply replaces both. The loading
        /// overlay shown here is hidden by ReceiveInformation on both outcomes.
        /// </summary>
        public void GetInformation(int _equipmentId, System.Action<Equipment> _callback)
        {
            LoadingManager.Instance.ShowLoading(1f);
            getInformationCallback = _callback;
            packetDispatchHandler = Network.Instance.GetPacketHandler(this);
            Network.Instance.RegisterPacketHandler(packetDispatchHandler);
            Network.Instance.GameServer.Send2(PacketMessage.Create(1711, new Dictionary<string, object>()
            {
                {"equipment_id", _equipmentId}
            }, 30));
        }

        [PacketDispatch(1711)]
        public PacketResult ReceiveInformation(IMessage _msg)
        {
            // Unregistered first so that the handler serves only this reply. A missing equipment
            // key returns POPUP_FAILURE and the callback is not invoked.
            Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
            if (_msg.MessageData.ContainsKey("equipment"))
            {
                Dictionary<string, object> equipment = (Dictionary<string, object>)_msg.MessageData["equipment"];
                UpdateByServerParameters(equipment);

                // The callback receives this same instance after the merge and runs before the
                // loading overlay is hidden.
                if (getInformationCallback != null)
                    getInformationCallback(this);
            }
            else
            {
                LoadingManager.Instance.HideLoading();
                return PacketResult.POPUP_FAILURE;
            }

            LoadingManager.Instance.HideLoading();
            return PacketResult.SUCCESS;
        }

        /// <summary>
        /// Set by GetInformation and released when ReceiveInformation handles the reply.
        /// </summary>
        private SessionBase.EventHandler packetDispatchHandler;
        private System.Action<Equipment> getInformationCallback;
    }
}
