/*
 * Holds the state of one quest run and carries it through the game server: set-up, start, battle
 * data, end and raid. A caller first fills in the quest with SetQuestInformation or
 * SetEventQuestInformation, then SetPartyUnitIds, then calls Start. The start response, handled by
 * ReceivedQuestStartCheck, decrypts the payload and builds battleData, the verify key, rewards and
 * wave times. End sends the encrypted result using that key and ReceivedQuestEndCheck reads any
 * shop unlock. Raid sends a repeat-clear request and ReceivedRaid turns the reply into RaidResult
 * entries. Callers poll waiting, isError and readyForStart, because the replies arrive through
 * packet handlers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

namespace Saga
{
    public class Quest : Singleton<Quest>
    {
        /// <summary>
        /// Set to true by End and Raid, and cleared when their responses arrive (604 and 605), so
        /// callers can poll it while a request is outstanding.
        /// </summary>
        public bool waiting { get; private set; }

        public int questId { get; private set; }
        public int chapterId { get; private set; }
        public int battleType { get; private set; }
        public int? characterId { get; private set; } // 絆クエスト時にパートナーのcharacterIDを格納
        public int? eventId { get; private set; } // レイドイベント時にイベントIDを格納
        public int? difficulty { get; private set; } // レイドイベント時に難易度を格納
        public QuestMap questMap { get; private set; }
        public int star { get; private set; }

        public int stageId { get; private set; }

        public int opendShopId { get; private set; }
        public string opendShopCharacterName { get; private set; }
        public bool isOpendShop { get { return opendShopId != 0; } }

        /// <summary>
        /// Stays null until a start response carrying "enc" is handled, or until the debug fallback
        /// in GetBattleData runs. It maps "wave1".."waveN" to List&lt;Enemy&gt; and also holds an
        /// int "stageId".
        /// </summary>
        private Dictionary<string, object> battleData;

        /// <summary>
        /// Set only from the "qk" field of the start response and never cleared here. End does
        /// nothing while it is null, so a quest cannot be ended before a start response with "enc"
        /// has been handled.
        /// </summary>
        private string questClearVerifyKey;
        private int expPlayer;
        private int expCharacter;
        private int rewardMana;

        /// <summary>
        /// Created once by RegisterPacket; being non-null means this instance is already registered
        /// with the network.
        /// </summary>
        private SessionBase.EventHandler packetDispatchHandler;

        /// <summary>
        /// Set by failed start, end or raid responses. Only Initialize and Raid reset it.
        /// </summary>
        public bool isError = false;
        
        public int wave1Time  { get; private set; }
        public int wave2Time  { get; private set; }
        public int wave3Time  { get; private set; }
        
        /// <summary>スタミナ消費量</summary>
        public int spendStamina { get; private set; }
        
        /// <summary>リタイア時のスタミナ消費量</summary>
        public int retireStamina { get; private set; }
        
        /// <summary>カメラワークパターン</summary>
        public int cameraId { get; private set; }

        private int rentalPlayerId;
        private int rentalCharacterId;

        /// <summary>
        /// Becomes true once battleData exists. Initialize sets it back to false.
        /// </summary>
        public bool readyForStart
        {
            get
            {
                return battleData != null;
            }
        }

        /// <summary>
        /// Replaced with a new list by each Raid call and filled by ReceivedRaid. Callers get the
        /// live list, not a copy.
        /// </summary>
        private List<RaidResult> raidResultDatas = new List<RaidResult>();
        public List<RaidResult> GetRaidResult()
        {
            return raidResultDatas;
        }

        /// <summary>
        /// Starts at 1 after Initialize and then holds the server status code of the last 604
        /// response or failed 605 response.
        /// </summary>
        public int state { get; private set; }

        /// <summary>
        /// Holds the caller's list reference from SetPartyUnitIds; Start sends it as the "own"
        /// party.
        /// </summary>
        List<int> unitList = new List<int>();

        /// <summary>
        /// Resets the per-run values to their defaults: stage 701, 90 for each wave time and a
        /// retire cost of 1. It does not touch chapterId, characterId, eventId, opendShopId,
        /// waiting, questClearVerifyKey or the packet registration.
        /// </summary>
        public void Initialize()
        {
            questId = 0;
            stageId = 701;
            expPlayer = 0;
            expCharacter = 0;
            rewardMana = 0;
            isError = false;
            state = 1;
            battleData = null;
            wave1Time = 90;
            wave2Time = 90;
            wave3Time = 90;
            spendStamina = 0;
            retireStamina = 1;
            cameraId = 0;
        }

        /// <summary>
        /// クエストに必要な情報の設定
        /// </summary>        
        public void SetQuestInformation(int _id, int _chapterId, int _type, int _battleType, QuestMap _questMap, int _spendStamina, int? _characterId = null)
        {
            // Initialize runs first so that values from a previous run (battleData, rewards, wave
            // times) never leak into this one.
            Initialize();
            questId       = _id;
            chapterId     = _chapterId;
            characterId   = _characterId;
            battleType    = _battleType;
            questMap      = _questMap;
            // questMap must be non-null and know questId, because star is read from it straight
            // away.
            star          = questMap.GetQuestInformation(questId).star;
            spendStamina  = _spendStamina;
            this.eventId     = null;
            this.difficulty = null;
        }

        /// <summary>
        /// クエストに必要な情報の設定
        /// </summary>        
        public void SetEventQuestInformation(int _id, int _eventId, int _difficulty, int _battleType, int _spendStamina, int? _characterId = null)
        {
            // Event quests have no chapter or quest map, so chapterId is 0, questMap null and star
            // 0. A non-null eventId later sends Start down the event path.
            Initialize();
            questId = _id;
            chapterId = 0;
            characterId = _characterId;
            battleType = _battleType;
            // With questMap null, IsLargeQuest always returns true for event quests.
            questMap = null;
            star = 0;
            spendStamina = _spendStamina;
            this.eventId = _eventId;
            this.difficulty = _difficulty;
        }

        /// <summary>
        /// クエストパーティのid情報
        /// </summary>
        public void SetPartyUnitIds(List<int> _unitList, int _rentalPlayerId, int _rentalCharacterId)
        {
            // The list is stored by reference, so changes the caller makes to it before Start
            // still reach the request.
            unitList = _unitList;
            rentalPlayerId = _rentalPlayerId;
            rentalCharacterId = _rentalCharacterId;
        }

        /// <summary>
        /// クエストのスタート処理
        /// </summary>
        public void Start()
        {
            // Clears any shop unlock left from the previous run. Registration happens before
            // sending so the response handler is in place when the reply arrives.
            opendShopId = 0;

            RegisterPacket();

            GameManager.GetPlayer().SetPlayerParameterBeforeLevelUp(0);

            // A non-zero eventId selects the event command 2803, which adds event_id and
            // difficulty. Otherwise the command is 2504 when characterId is set and 603 when it is
            // not. Example: characterId 12 with no eventId sends 2504.
            if (this.eventId != null && this.eventId != 0)
            {
                // additional_id is 0 when there is no partner character. The party block mirrors
                // the fields stored by SetPartyUnitIds.
                var sendParam = new Dictionary<string, object>
                {
                    { "quest_id",      questId },
                    { "chapter_id",    chapterId },
                    { "additional_id", characterId ?? 0 },
                    { "party",         new Dictionary<string, object>()
                        {
                            {  "own",               unitList },
                            {  "rental_player_id",  rentalPlayerId },
                            {  "rental_character_id",  rentalCharacterId }
                        }},
                    { "event_id",      this.eventId },
                    { "difficulty",    this.difficulty }
                };
                Network.Instance.GameServer.Send2(PacketMessage.Create(2803, sendParam, 30));
            }
            else
            {
                int cmd = characterId != null ? 2504 : 603;
                var sendParam = new Dictionary<string, object>
                {
                    { "quest_id",      questId },
                    { "chapter_id",    chapterId },
                    { "additional_id", characterId ?? 0 },
                    { "party",         new Dictionary<string, object>()
                        {
                            {  "own",               unitList },
                            {  "rental_player_id",  rentalPlayerId },
                            {  "rental_character_id",  rentalCharacterId }
                        }},
                };
                Network.Instance.GameServer.Send2(PacketMessage.Create(cmd, sendParam, 30));
            }
           
        }

        /// <summary>
        /// クエスト開始のレスポンス処理
        /// </summary>
        [SagaMessage.PacketDispatch(2803)]
        public PacketResult ReceivedEventQuestStartCheck(IMessage _msg)
        {
            // Status 2201 on an event start shows a message box and sends the player back to the
            // event scene. It does not set isError and does not build battle data.
            if (_msg.IsStateOK == false && _msg.StateCode == 2201)
            {
                string title = I18n.Instance.t("error_event_notexists", "error");
                MessageBox.Show(title, string.Empty, delegate (object result, MessageBoxConst.MsgBoxResult resultType)
                    {
                        SceneManager.Instance.LoadScene(SceneManager.SceneId.EVENT, null);
                    }, TextAnchor.UpperCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
                return PacketResult.SUCCESS;
            }
            // All other event start replies, successful or not, go through the shared start
            // handling.
            return ReceivedQuestStartCheck(_msg);
        }

        /// <summary>
        /// クエスト開始のレスポンス処理
        /// </summary>
        [SagaMessage.PacketDispatch(2504)]
        [SagaMessage.PacketDispatch(603)]
        public PacketResult ReceivedQuestStartCheck(IMessage _msg)
        {            
            // On failure battleData stays null, so readyForStart stays false while isError signals
            // the caller.
            if (!_msg.IsStateOK)
            {
                isError = true;
                return PacketResult.SUCCESS;
            }

            // A success without "enc" leaves battleData and the verify key unset, so readyForStart
            // stays false.
            if (_msg.MessageData.ContainsKey("enc"))
            {
                // The payload can only be decrypted with the shared key, so without it the
                // response is treated as an error.
                if (RSAUtils.SharedKey == null)
                {
                    isError = true;
                    return PacketResult.SUCCESS;
                }
                
                // 暗号化を解除する
                RC4 rc4 = new RC4();
                rc4.SetKey(RSAUtils.SharedKey);

                Dictionary<string, object> _data = null;
                // During the tutorial, when the reply carries a "tutorial" field, that field is
                // parsed as plain JSON and "enc" is ignored. The shared key is still required by
                // the check above.
                if(Saga.Tutorials.Tutorial.isTutorialQuesting && _msg.MessageData.ContainsKey("tutorial"))
                {                    
                    _data = (Dictionary<string, object>)Json.Deserialize(_msg.MessageData["tutorial"].ToString());
                }else{
                    // "enc" is Base64 text; the decoded bytes are RC4-decrypted into a JSON
                    // string. The result must be an object with "items", "qk" and "quest".
                    byte[] encbin = System.Convert.FromBase64String(_msg.MessageData["enc"].ToString());
                    _data = (Dictionary<string, object>)Json.Deserialize(rc4.Decrypt(encbin));                    
                }
                
                // バトルデータの生成
                battleData = GenerateBattleData((Dictionary<string, object>)_data["items"]);                
                // The "items" wave table has just been turned into battleData. qk is kept so that
                // End can send it back with the result.
                questClearVerifyKey = (string)_data["qk"].ToString();

                // クエスト情報の取得
                IDictionary questTable = (IDictionary)_data["quest"];
                // Each value is read only if the key is present, so missing fields keep the
                // defaults set by Initialize (0 rewards, stage 701).
                if(questTable.Contains("exp_player"))       expPlayer       = Extensions.ToInt(questTable["exp_player"]);
                if(questTable.Contains("exp_character"))    expCharacter    = Extensions.ToInt(questTable["exp_character"]);
                if(questTable.Contains("reward_mana"))      rewardMana      = Extensions.ToInt(questTable["reward_mana"]);
                if(questTable.Contains("stage_id"))         stageId         = Extensions.ToInt(questTable["stage_id"]);
                
                
                // リタイア時スタミナ消費量取得
                if (questTable.Contains("failed_spend_stamina")) retireStamina = Extensions.ToInt(questTable["failed_spend_stamina"]);
                
                // ウェーブ時間取得
                if (questTable.Contains("wave_time_1"))
                {
                    // Wave times fall back to 90 when the server omits them.
                    wave1Time = Extensions.ToInt(questTable["wave_time_1"]);
                }

                if (questTable.Contains("wave_time_2"))
                {
                    wave2Time = Extensions.ToInt(questTable["wave_time_2"]);
                }

                if (questTable.Contains("wave_time_3"))
                {
                    wave3Time = Extensions.ToInt(questTable["wave_time_3"]);
                }

                // カメラワークパターン取得
                if (questTable.Contains("camera_id"))
                {
                    cameraId = Extensions.ToInt(questTable["camera_id"]);
                }

                // stageId is stored beside the wave keys. GetResultItems stops at the first
                // missing "waveN", so this extra key does not disturb the wave scan.
                battleData.Add("stageId", stageId);
            }

            return PacketResult.SUCCESS;
        }

        /// <summary>
        /// バトルデータ生成
        /// </summary>
        private Dictionary<string, object> GenerateBattleData(Dictionary<string, object> _data)
        {
            // Expects wave keys "1".."N" with no gaps, where N is the table's Count. Each wave
            // maps enemy category to a list of enemy objects. For example, {"1":{..},"2":{..}}
            // yields "wave1" and "wave2" lists of Enemy.
            var data = new Dictionary<string, object>();

            // A gap in the numbering, such as keys "1" and "3", makes the lookup of "2" fail,
            // because the loop only runs to Count.
            for (int i = 1; i <= _data.Count; i++)
            {
                IDictionary wave = (IDictionary)_data[i.ToString()];
                List<Enemy> enemies = new List<Enemy>();

                // Categories are flattened, so the enemy list of a wave contains every category in
                // the order the keys are enumerated.
                foreach (string enemyCategory in wave.Keys)
                {
                    foreach (object enemysObj in (IList)wave[enemyCategory])
                    {
                        var enemys = (Dictionary<string, object>)enemysObj;
                        Enemy enemy = Enemy.Create(enemys);

                        // Every enemy object must have an "items" list. Each entry is converted to
                        // an int drop item ID.
                        foreach (object item in (IList)enemys["items"])
                        {
                            enemy.dropItems.Add(Extensions.ToInt(item));
                        }

                        enemies.Add(enemy);
                    }
                }

                // Waves are stored as "wave1", "wave2", and so on. GetResultItems and the debug
                // path rely on this naming.
                data.Add("wave" + i, enemies);
            }

            return data;
        }
        
        /// <summary>
        /// クエストの終了処理
        /// </summary>        
        public void End(int judge, int _star, List<Character> partyUnits)
        {
            // Without a verify key from the start response, nothing is sent and waiting is left as
            // it is.
            if (questClearVerifyKey == null) return;
            
            // waiting becomes true only after the key check, so callers polling it wait for the
            // 604 reply.
            RegisterPacket();
            waiting = true;
                        
            opendShopId = 0;
                                    
            int playerId = GameManager.GetPlayer().playerId;
            List<int> playerCharaIds = new List<int>();
            int rentalPlayerId = 0;
            int rentalCharacterId = 0;
            // Characters owned by the current player form the "own" list. Any other owner is taken
            // as the rental, and if there are several, the last one wins.
            foreach (var chara in partyUnits)
            {
                if (chara.ownerPlayerId == playerId)
                {
                    playerCharaIds.Add(chara.characterId);
                    // A judge value of 3 skips capturing the pre-result parameters. All other
                    // values record them for the level-up view.
                    if (judge != 3)
                    {
                        LevelUpCharacterUIView.AddCharactersParamBeforeResult(chara);
                    }
                }
                else
                {
                    // These locals hide the rentalPlayerId and rentalCharacterId fields, so the
                    // party sent at the end comes from partyUnits and not from SetPartyUnitIds.
                    rentalPlayerId = chara.ownerPlayerId;
                    rentalCharacterId = chara.characterId;
                }
            }

            // サーバ送信データ
            var data = new Dictionary<string, object>
            {
                { "qk",             questClearVerifyKey },
                { "cleared_quest",  judge },
                { "star",           _star },
                { "party", new Dictionary<string, object>()
                    {
                        {  "own",               playerCharaIds },
                        {  "rental_player_id",  rentalPlayerId },
                        {  "rental_character_id",  rentalCharacterId }
                    }}
            };
            // The whole result object is serialized to JSON and then encrypted, so the only
            // plaintext field sent is "enc".
            string sendData = Json.Serialize(data);
            
            // 暗号化する
            var rc4 = new RC4();
            // Uses the same shared key as the start decryption; End assumes it is still set.
            rc4.SetKey(RSAUtils.SharedKey);
            byte[] encsrc = rc4.Encrypt(sendData);
            string encString = System.Convert.ToBase64String(encsrc);

            // Sent as command 604, which ReceivedQuestEndCheck handles.
            Network.Instance.GameServer.Send2(PacketMessage.Create(
                604,
                new Dictionary<string, object>(){
                    {"enc", encString}
                },
                30)
            );
        }
        
        [SagaMessage.PacketDispatch(604)]
        public PacketResult ReceivedQuestEndCheck(IMessage _msg)
        {
            // The status code is stored before the OK check, so state reflects both success and
            // failure codes.
            state = _msg.StateCode;
            Utility.VarDump(_msg.MessageData, 5, "object", false);

            // On failure waiting is still cleared, so callers polling it do not hang.
            if(!_msg.IsStateOK){
                isError = true;
                waiting = false;
                return PacketResult.SUCCESS;
            }

            // shop_info is itself a JSON string inside the message. Its shop_id and character_name
            // are required, and remain_time is optional.
            if (_msg.MessageData.ContainsKey("shop_info"))
            {
                Dictionary<string, object> shopInfo = (Dictionary<string, object>)Json.Deserialize(_msg.MessageData["shop_info"].ToString());
                opendShopId          = Extensions.ToInt(shopInfo["shop_id"]);
                opendShopCharacterName = shopInfo["character_name"].ToString();

                if (shopInfo.ContainsKey("remain_time"))
                {
                    // A shop close time is saved only when remain_time is present.
                    GameShopChecker.SaveLimitShopCloseTime(Extensions.ToInt(shopInfo["shop_id"]), Extensions.ToInt(shopInfo["remain_time"]));                    
                }
            }

            // Cleared last, so once waiting is false the shop fields above are already final.
            waiting = false;

            return PacketResult.SUCCESS;
        }

        private void RegisterPacket()
        {
            // Guards against registering the same handler twice, because Start, End and Raid all
            // call this method.
            if(packetDispatchHandler != null) return;
            
            packetDispatchHandler = Network.Instance.GetPacketHandler<Quest>(this);
            Network.Instance.RegisterPacketHandler(packetDispatchHandler);
        }

        public int GetQuestId()
        {
            // In debug builds an unset quest ID is replaced by 1010 and stored. Later calls and
            // requests then see 1010.
            if(questId == 0 && Debug.isDebugBuild)
            {
                questId = 1010;
            }
                        
            return questId;
        }

        public Dictionary<string, object> GetBattleData()
        {
            // In debug builds with no server data, this builds a synthetic wave table from
            // QuestBattleParameter in the same shape the server sends. It then passes it through
            // GenerateBattleData, so battle code runs without a start response.
            if(battleData == null && Debug.isDebugBuild)
            {
                var waveCount = SingletonMonoBehaviour<QuestBattleParameter>.Instance.waveCount;
                var stageDataId = SingletonMonoBehaviour<QuestBattleParameter>.Instance.stageId;

                var enemy1 = SingletonMonoBehaviour<QuestBattleParameter>.Instance.enemy1;
                var enemy2 = SingletonMonoBehaviour<QuestBattleParameter>.Instance.enemy2;
                var enemy3 = SingletonMonoBehaviour<QuestBattleParameter>.Instance.enemy3;
                
                var data = new Dictionary<string, object>();
                
                // Wave keys are "1".."waveCount", which fits GenerateBattleData's need for
                // numbering with no gaps.
                for(var i = 1; i <= waveCount; ++i)
                {
                    var wave = i.ToString();
                    
                    var waveData = new Dictionary<string, List<Dictionary<string, object>>>();

                    // Only waves 1 to 3 have their own array. Any wave above 3 falls back to
                    // enemy1, so a waveCount of 5 repeats enemy1 in waves 4 and 5.
                    int[] enemys = enemy1;
                    switch(i)
                    {
                        case 1: enemys = enemy1; break;
                        case 2: enemys = enemy2; break;
                        case 3: enemys = enemy3; break;
                    }

                    foreach(int enemy in enemys)
                    {
                        // An ID of 0 marks an empty slot and adds no enemy.
                        if(enemy == 0) continue;

                        var key = enemy.ToString();
                        
                        // Repeated IDs in one wave share a category key. For example, [5,5,0]
                        // gives category "5" with two enemies.
                        if(!waveData.ContainsKey(key))
                        {
                            waveData.Add(key, new List<Dictionary<string, object>>());
                        }

                        var dict = new Dictionary<string, object>();
                        var dictEquipments = new Dictionary<string, object>();
                        var korobonList = new List<object>();
                        var mikazukeList = new List<object>();

                        // The enemy is built from the character with that ID. Equipment is filled
                        // in only when that character Has data.
                        var character = GameManager.Instance.charactersHolder.Get(Extensions.ToInt(key), false);

                        if (character.Has)
                        {
                            foreach (Equipment equip in character.GetsGear()) {
                                // The id check skips duplicate gear, so each gear sequence ID
                                // appears once in korobonList and dictEquipments.
                                if (equip == null || korobonList.Contains(equip.id)) {
                                    continue;
                                };

                                korobonList.Add(equip.id);
                                dictEquipments.Add(equip.id.ToString(), new Dictionary<string, object>
                                {
                                    {"skill_level", equip.skillLevel},
                                    {"equipment_type", equip.equipmentType},
                                    {"sequence_id", equip.id},
                                    {"auto_skill_id", equip.autoSkillId},
                                    {"equipment_id", equip.equipmentId}
                                });
                            }
                            
                            // Key "1" lists the gear sequence IDs and key "2" lists the accessory
                            // IDs. Both keys are absent when the character has no data.
                            dict.Add(1.ToString(), korobonList);
                            

                            foreach (Equipment equip in character.GetsAccessory()) {
                                if (equip == null || mikazukeList.Contains(equip.id)) {
                                    continue;
                                };
                                mikazukeList.Add(equip.id);
                                dictEquipments.Add(equip.id.ToString(), new Dictionary<string, object>
                                {
                                    {"skill_level", equip.skillLevel},
                                    {"equipment_type", equip.equipmentType},
                                    {"sequence_id", equip.id},
                                    {"auto_skill_id", equip.autoSkillId},
                                    {"equipment_id", equip.equipmentId}
                                });
                            }
                            
                            // Accessories go into the same dictEquipments table as gear, keyed by
                            // sequence ID.
                            dict.Add(2.ToString(), mikazukeList);
                        }

                        // Stats mix the character's real values with fixed base parameters and a
                        // boss flag. Each enemy carries a single drop item 610011, which
                        // GetResultItems will report.
                        var who = new Dictionary<string, object>{
                            {"character_id",  key},
                            {"aviation",  character.aviation},
                            {"gender",  character.gender},
                            {"grade",  character.grade},
                            {"physical_critical",  character.critical},
                            {"star",  character.star},
                            {"total_parameter",  character.totalPower},
                            {"type",  character.type},
                            {"sort",  character.sort},
                            {"max_grade",  character.maxGrade},
                            {"items", new List<int>{610011}},
                            {"base_parameters", new Dictionary<string, object>{
                                    {"agility",  90},
                                    {"dodge",  80},
                                    {"heavy",  3030},
                                    {"hit",  10},
                                    {"hp",  11000},
                                    {"level",  character.level},
                                    {"physical_attack",  121},
                                    {"physical_defense",  108},
                                    {"magic_attack",  121},
                                    {"magic_defense",  108}}
                            },
                            {"revision_attr_none", character.revisionAttrNone},
                            {"revision_attr_light", character.revisionAttrLight},
                            {"revision_attr_water", character.revisionAttrWater},
                            {"revision_attr_earth", character.revisionAttrEarth},
                            {"revision_attr_dark", character.revisionAttrDark},
                            {"revision_attr_fire", character.revisionAttrFire},
                            {"ultimate_id", character.ultimeteSkillId},
                            {"attack_type", character.actionType},
                            {"action_skill_id", character.actionSkillId},
                            {"scale_rate", 400},
                            {"boss_flag", "1"},
                            {"equipped_sequence_ids", dict},
                            {"equipments", dictEquipments}
                        };

                        // Enemies are appended in array order within their category list.
                        waveData[key].Add(who);
                    }

                    data.Add(wave, waveData);
                }

                // The configured stage replaces the current stageId so it matches the synthetic
                // battle.
                stageId = stageDataId;
                battleData = GenerateBattleData(data);
                battleData.Add("stageId", stageId);
                // battleMode is added only on this debug path; server-built battleData has no such
                // key.
                battleData.Add("battleMode", 1);
            }
            return battleData;
        }

        public int GetExpPlayer()
        {
            return expPlayer;
        }

        public int GetExpCharacter()
        {
            return expCharacter;
        }

        public int GetRewardMana()
        {
            return rewardMana;
        }

        public List<int> GetResultItems()
        {
            // Going through GetBattleData means debug builds may build synthetic data here if no
            // start response arrived.
            var battleData = GetBattleData();
            var items = new List<int>();

            for(var i = 1; ; i++)
            {
                // Scans "wave1", "wave2", ... until the first missing key, so non-wave keys such
                // as "stageId" are never read.
                if(!battleData.ContainsKey("wave" + i)) break;

                var enemys = (List<Enemy>)battleData["wave" + i];

                foreach(var enemy in enemys)
                {
                    foreach(var item in enemy.dropItems)
                    {
                        items.Add(item);
                    }
                }
            }

            return items;
        }
        
        /// <summary>
        /// 大型エリアかどうか
        /// </summary>
        public bool IsLargeQuest()
        {
            // Returns true when the map holder is not ready or there is no quest map, which is
            // always the case for event quests.
            if(!GameManager.Instance.questMapHolder.IsInitialized() || this.questMap == null)
            {
                return true;
            }
            // A symbolId of 10 or higher counts as large. For example, symbolId 9 returns false
            // and 10 returns true.
            return questMap.GetQuestInformation(questId).symbolId >= 10;
        }

        /// <summary>
        /// クエストの掃討処理
        /// </summary>
        public void Raid(int _amount)
        {
            // Raid reuses the quest, chapter and partner set up for the current quest, and needs
            // no start response or verify key.
            RegisterPacket();

            // The old list is replaced rather than cleared, so a list a caller got from an earlier
            // raid keeps its contents.
            raidResultDatas = new List<RaidResult>();
            waiting = true;
            isError = false;
            opendShopId = 0;

            var sendParam = new Dictionary<string, object>
            {
                { "quest_id",      questId },
                { "chapter_id",    chapterId },
                { "additional_id", characterId ?? 0 },
                { "amount",        _amount },
            };

            // Sent as command 605, which ReceivedRaid handles.
            Network.Instance.GameServer.Send2(PacketMessage.Create(605, sendParam, 30));
        }

        [SagaMessage.PacketDispatch(605)]
        public PacketResult ReceivedRaid(IMessage _msg)
        {
            // Cleared first so that both the failure path and the success path release waiting
            // callers.
            waiting = false;

            if(!_msg.IsStateOK) 
            {
                state = _msg.StateCode;
                isError = true;
                // On failure state holds the server code, and the returned result asks the network
                // layer for its failure popup.
                return PacketResult.POPUP_FAILURE_JUMP_START;
            }

            var data = _msg.MessageData;                        

            // サーバーから受け取った報酬結果でクエストリザルト画面を更新
            IList questList = (IList)Json.Deserialize(data["quest"].ToString());
            // bonus is read as an int, and a value of 0 adds no extra entry.
            int bonus = Extensions.ToInt(data["bonus"]);

            // Each element of "quest" is one cleared run. Its exp and mana become one RaidResult,
            // in server order.
            foreach (IDictionary quest in questList)
            {
                List<Item> itemList = new List<Item>();

                IDictionary itemsDictionaries = (IDictionary)quest["items"];

                // Each key and value of "items" are converted to ints and passed to Item.Create,
                // giving one Item per entry.
                foreach (string key in itemsDictionaries.Keys)
                {
                    itemList.Add(
                     Item.Create(
                         Extensions.ToInt(key),
                         Extensions.ToInt(itemsDictionaries[key])));
                }

                // For example, an "amount" of 3 with a bonus of 50 yields four entries: three
                // runs, then (0, 50, no items).
                raidResultDatas.Add(new RaidResult(
                    Extensions.ToInt(quest["exp"]),
                    Extensions.ToInt(quest["mana"]),
                    itemList));
            }

            // The bonus is added as a final separate entry with 0 exp, placed in the same position
            // as a run's mana.
            if (bonus != 0)
            {
                raidResultDatas.Add(new RaidResult(
                    0,
                    bonus,
                    new List<Item>()));
            }

            // Same shop_info handling as the end response; opendShopId was reset to 0 in Raid when
            // no shop opens.
            if (_msg.MessageData.ContainsKey("shop_info"))
            {
                Dictionary<string, object> shopInfo = (Dictionary<string, object>)Json.Deserialize(_msg.MessageData["shop_info"].ToString());
                opendShopId            = Extensions.ToInt(shopInfo["shop_id"]);
                opendShopCharacterName = shopInfo["character_name"].ToString();

                if (shopInfo.ContainsKey("remain_time"))
                {
                    GameShopChecker.SaveLimitShopCloseTime(Extensions.ToInt(shopInfo["shop_id"]), Extensions.ToInt(shopInfo["remain_time"]));
                }
            }

            return PacketResult.SUCCESS;
        }
    }
}
