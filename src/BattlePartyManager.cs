/*
 * Keeps the player and enemy party lists for a battle and, for each side, an x coordinate for each
 * of the three formation rows, and derives actor placement, party extents and target lists from
 * them. InitFormationPosition and UpdateFormationPos write the row coordinates.
 * GetFormationPosition, GetFormationActor and CheckMagicRearPosition read them together with the
 * enabled actors that GetFormations sorts into front, magic and rear rows. SaveMaxMinActor caches
 * the lowest-x and highest-x enabled actors in minActor and maxActor, which GetUnitAverageVector
 * and GetUnitFarDistance reuse until a refresh is needed.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Saga
{
    /// <summary>
    /// パーティー情報クラス
    /// </summary>
    public class BattlePartyManager : System.IDisposable
    {
        /// <summary>
        /// Receives a RemoveActor call for each member when ResetParty empties a party.
        /// </summary>
        private BattleModel model;

        // パーティー情報の生成
        public List<Actor> playerParty;
        public List<Actor> enemyParty;
        public List<Actor> tresureBoxs;
        public List<Actor> skillActors;

        // 援軍用のパーティー
        public Dictionary<int, List<Actor>> enemyStackParty;

        // フォーメーションの位置
        public Dictionary<CharacterConst.FormationType, float> playerFormationPos;
        /// <summary>
        /// Row x coordinates per side. Player rows sit at smaller x the further back they are, and
        /// enemy rows mirror them at larger x, so "further back" means smaller x for the player and
        /// larger x for the enemy.
        /// </summary>
        public Dictionary<CharacterConst.FormationType, float> enemyFormationPos;

        // 一番後ろのアクター情報
        public Actor maxActor = null;
        // 一番前のアクター情報
        public Actor minActor = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BattlePartyManager(BattleModel _model)
        {
            model = _model;

            // パーティー情報の生成
            playerParty = new List<Actor>();
            enemyParty = new List<Actor>();

            tresureBoxs = new List<Actor>();
            skillActors = new List<Actor>();

            enemyStackParty = new Dictionary<int, List<Actor>>();

            // Both sides get all three row keys up front because the row methods read these
            // dictionaries with the indexer, which throws on a missing key; FormationType.NONE is
            // never added.
            playerFormationPos = new Dictionary<CharacterConst.FormationType, float>(3);
            enemyFormationPos = new Dictionary<CharacterConst.FormationType, float>(3);

            playerFormationPos.Add(CharacterConst.FormationType.FRONT, 0.0f);
            playerFormationPos.Add(CharacterConst.FormationType.MAGIC, 0.0f);
            playerFormationPos.Add(CharacterConst.FormationType.REAR, 0.0f);

            enemyFormationPos.Add(CharacterConst.FormationType.FRONT, 0.0f);
            enemyFormationPos.Add(CharacterConst.FormationType.MAGIC, 0.0f);
            enemyFormationPos.Add(CharacterConst.FormationType.REAR, 0.0f);
        }

        /// <summary>
        /// 破棄時の処理
        /// </summary>
        public void Dispose()
        {
            // Only the list references are dropped. The formation dictionaries and the cached
            // minActor and maxActor stay, and every method that walks a party list throws on the
            // null lists afterwards.
            playerParty = null;
            enemyParty = null;
            tresureBoxs = null;
            skillActors = null;
            enemyStackParty = null;
        }

        #region 全キャラクターリスト.

        /// <summary>
        /// 全キャラクターリストの取得
        /// </summary>
        /// <returns></returns>
        public List<Actor> AllCharacterList()
        {
            // Builds a fresh list on each call, players first and then enemies; treasure boxes and
            // skill actors are not included.
            System.Collections.Generic.List<Actor> list = new System.Collections.Generic.List<Actor>();
            list.AddRange(this.playerParty);
            list.AddRange(this.enemyParty);
            return list;
        }

        #endregion

        #region Party.

        /// <summary>
        /// パーティー初期化処理
        /// </summary>
        /// <param name="_type"></param>
        public void ResetParty(CharacterConst.PartyType _type)
        {
            List<Actor> party = null;
            // Only PLAYER and ENEMY select a list; any other value leaves party null and the loop
            // below throws.
            switch (_type)
            {
                case CharacterConst.PartyType.PLAYER:
                    party = playerParty;
                    break;
                case CharacterConst.PartyType.ENEMY:
                    party = enemyParty;
                    break;
            }

            // アクターをモデルから外す.
            for (int i = 0; i < party.Count; i++)
            {
                // Each actor is detached from the battle model before the list is cleared, so the
                // model stops holding members the party no longer lists.
                model.RemoveActor(party[i]);
            }

            // パーティー情報をClear.
            party.Clear();
        }

        #endregion

        #region Formation.

        /// <summary>
        /// Party毎のフォーメーション位置の初期化
        /// </summary>
        public void InitFormationPosition(Vector3 _pos)
        {
            // Row bases are fixed offsets around _pos.x, each pulled 0.7 toward the middle. With
            // _pos.x = 0 the player rows become -0.7, -2.8 and -4.8, and the enemy rows 0.7, 2.8
            // and 4.8.
            float width = 0.7f;

            playerFormationPos[CharacterConst.FormationType.FRONT] = -1.4f + width + _pos.x;
            playerFormationPos[CharacterConst.FormationType.MAGIC] = -3.5f + width + _pos.x;
            playerFormationPos[CharacterConst.FormationType.REAR] = -5.5f + width + _pos.x;

            enemyFormationPos[CharacterConst.FormationType.FRONT] = 1.4f - width + _pos.x;
            enemyFormationPos[CharacterConst.FormationType.MAGIC] = 3.5f - width + _pos.x;
            enemyFormationPos[CharacterConst.FormationType.REAR] = 5.5f - width + _pos.x;

            CharacterConst.PartyType[] parties = { CharacterConst.PartyType.PLAYER, CharacterConst.PartyType.ENEMY };
            // MAGIC must be resolved before REAR because the REAR check places the last magic
            // actor through GetFormationPosition, which reads the MAGIC value settled just before.
            CharacterConst.FormationType[] formations = { CharacterConst.FormationType.MAGIC, CharacterConst.FormationType.REAR };

            for (int i = 0; i < parties.Length; i++)
            {
                Dictionary<CharacterConst.FormationType, float> pos = (CharacterConst.PartyType.PLAYER == parties[i]) ? playerFormationPos : enemyFormationPos;

                for (int j = 0; j < formations.Length; j++)
                {
                    // A result of -1 means the row ahead is empty. Otherwise the row is moved back
                    // only when the actor-based limit lies further back than the fixed base:
                    // smaller x for the player, larger x for the enemy.
                    float rearPos = CheckMagicRearPosition(parties[i], formations[j]);
                    if (CharacterConst.PartyType.PLAYER == parties[i])
                    {
                        if (rearPos != -1 && rearPos < pos[formations[j]])
                        {
                            pos[formations[j]] = rearPos;
                        }
                    }
                    else
                    {
                        if (rearPos != -1 && rearPos > pos[formations[j]])
                        {
                            pos[formations[j]] = rearPos;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 魔法/遠隔の位置確認.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="_fomationType"></param>
        /// <returns></returns>
        private float CheckMagicRearPosition(CharacterConst.PartyType type, CharacterConst.FormationType _fomationType)
        {
            // Gives the x that a row must not cross. For MAGIC this is just behind the last
            // enabled front actor, and for REAR just behind the last enabled magic actor, with a
            // gap of that actor's controller radius plus 1.2. Example: a last front actor at x
            // -1.5 with radius 0.5 gives a gap of 1.7 and a player result of -3.2. FRONT, or an
            // empty row ahead, returns -1.
            float result = -1.0f;
            CharacterBaseView view = null;

            List<Actor> fronts = new List<Actor>();
            List<Actor> magics = new List<Actor>();
            List<Actor> rears = new List<Actor>();

            GetFormations(type, ref fronts, ref magics, ref rears);

            if (_fomationType == CharacterConst.FormationType.MAGIC && fronts.Count > 0)
            {
                // The last actor in party order is used because GetFormationPosition moves each
                // later actor of a row further back.
                view = fronts[fronts.Count - 1].view as CharacterBaseView;

                float width = view.GetCharacterController.radius + 1.2f;
                var pos = GetFormationPosition(fronts[fronts.Count - 1].ActorId, type, CharacterConst.FormationType.FRONT);
                result = pos.x + (type == CharacterConst.PartyType.PLAYER ? -width : width);
            }
            else if (_fomationType == CharacterConst.FormationType.REAR && magics.Count > 0)
            {
                view = magics[magics.Count - 1].view as CharacterBaseView;
                float width = view.GetCharacterController.radius + 1.2f;
                var pos = GetFormationPosition(magics[magics.Count - 1].ActorId, type, CharacterConst.FormationType.MAGIC);
                result = pos.x + (type == CharacterConst.PartyType.PLAYER ? -width : width);
            }

            return result;
        }

        /// <summary>
        /// フォーメーションの位置更新処理.
        /// </summary>
        /// <param name="_partyType"></param>
        /// <param name="_formationType"></param>
        /// <returns>true:更新成功．false:更新失敗</returns>
        public bool UpdateFormationPos(CharacterConst.PartyType _partyType, CharacterConst.FormationType _formationType)
        {
            // pos holds this side's rows and other holds the opposing side's rows. The new row
            // value is a fixed distance from the nearest occupied row of the party that
            // CharacterConst.GetTargetType returns.
            Dictionary<CharacterConst.FormationType, float> pos = playerFormationPos;
            Dictionary<CharacterConst.FormationType, float> other = enemyFormationPos;

            if (_partyType == CharacterConst.PartyType.ENEMY)
            {
                pos = enemyFormationPos;
                other = playerFormationPos;
            }

            List<Actor> fronts = new List<Actor>();
            List<Actor> magics = new List<Actor>();
            List<Actor> rears = new List<Actor>();

            GetFormations(CharacterConst.GetTargetType(_partyType), ref fronts, ref magics, ref rears);

            float position = 1.4f;

            if (_formationType == CharacterConst.FormationType.MAGIC) { position = 3.5f; }
            if (_formationType == CharacterConst.FormationType.REAR) { position = 5.5f; }

            // The offsets 1.4, 3.5 and 5.5 point backward, so they are negated for the player to
            // keep its rows at smaller x.
            if (_partyType == CharacterConst.PartyType.PLAYER) { position = position * -1.0f; }

            float newPos = 0f;

            // The reference is that party's first non-empty row from front to rear; if every row
            // is empty, its REAR value is used. Example: an opposing FRONT at 0.7 with a player
            // MAGIC request gives 0.7 - 3.5 = -2.8.
            if (fronts.Count > 0)
            {
                newPos = other[CharacterConst.FormationType.FRONT] + position;
            }
            else if (magics.Count > 0)
            {
                newPos = other[CharacterConst.FormationType.MAGIC] + position;
            }
            else
            {
                newPos = other[CharacterConst.FormationType.REAR] + position;
            }

            float rearPos = 0f;
            // MAGIC and REAR rows are then moved further back when the actors in the row ahead
            // would reach them, by the same rule InitFormationPosition applies.
            if (_formationType == CharacterConst.FormationType.MAGIC)
            {
                rearPos = CheckMagicRearPosition(_partyType, CharacterConst.FormationType.MAGIC);
                if (CharacterConst.PartyType.PLAYER == _partyType)
                {
                    if (rearPos != -1 && rearPos < newPos)
                    {
                        newPos = rearPos;
                    }
                }
                else
                {
                    if (rearPos != -1 && rearPos > newPos)
                    {
                        newPos = rearPos;
                    }
                }
            }

            if (_formationType == CharacterConst.FormationType.REAR)
            {
                rearPos = CheckMagicRearPosition(_partyType, CharacterConst.FormationType.REAR);
                if (CharacterConst.PartyType.PLAYER == _partyType)
                {
                    if (rearPos != -1 && rearPos < newPos)
                    {
                        newPos = rearPos;
                    }
                }
                else
                {
                    if (rearPos != -1 && rearPos > newPos)
                    {
                        newPos = rearPos;
                    }
                }
            }

            // Actors are repositioned only when the value actually changes, and the return value
            // tells the caller whether that happened; the comparison is exact on floats.
            if (pos[_formationType] != newPos)
            {
                pos[_formationType] = newPos;
                ResetPartyPosition(_partyType, _formationType);
                return true;
            }

            return false;
        }

        /// <summary>
        /// キャラクターのフォーメーションの位置のリセット
        /// </summary>
        /// <param name="_partyType"></param>
        /// <param name="_formationType"></param>
        public void ResetPartyPosition(CharacterConst.PartyType _partyType, CharacterConst.FormationType _formationType = CharacterConst.FormationType.NONE)
        {
            // With the default NONE every member is reset; otherwise only members whose info.type
            // matches. Unlike GetFormations, disabled actors are included.
            List<Actor> party = CharacterConst.PartyType.PLAYER == _partyType ? playerParty : enemyParty;

            for (int i = 0; i < party.Count; i++)
            {
                Actor actor = party[i];
                // This local shadows the battle model field inside the loop.
                CharacterBaseModel model = actor.model as CharacterBaseModel;

                if (CharacterConst.FormationType.NONE != _formationType && model.info.type != _formationType)
                {
                    continue;
                }

                model.ResetFormationPosition();
            }
        }

        /// <summary>
        /// フォーメーション設定しているアクターの取得タイプ
        /// </summary>
        /// <param name="_partyType"></param>
        /// <param name="_formationType"></param>
        /// <returns></returns>
        public Actor GetFormationActor(CharacterConst.PartyType _partyType, CharacterConst.FormationType _formationType)
        {
            // Finds the first actor of the nearest opposing row that lies within reach of this
            // side's row, checking front, then magic, then rear; returns null when none is in
            // reach.
            Dictionary<CharacterConst.FormationType, float> pos = playerFormationPos;
            Dictionary<CharacterConst.FormationType, float> other = enemyFormationPos;

            if (_partyType == CharacterConst.PartyType.ENEMY)
            {
                pos = enemyFormationPos;
                other = playerFormationPos;
            }

            List<Actor> fronts = new List<Actor>();
            List<Actor> magics = new List<Actor>();
            List<Actor> rears = new List<Actor>();

            GetFormations(CharacterConst.GetTargetType(_partyType), ref fronts, ref magics, ref rears);

            // Each reach limit (1.5, 3.6, 5.6) is 0.1 above the offset UpdateFormationPos uses, so
            // a row placed at exactly its offset from the opposing front row still counts as in
            // reach. The distance is absolute, so either direction passes.
            float position = 1.5f;
            if (_formationType == CharacterConst.FormationType.MAGIC)
            {
                position = 3.6f;
            }
            else if (_formationType == CharacterConst.FormationType.REAR)
            {
                position = 5.6f;
            }

            if (fronts.Count > 0 && Mathf.Abs(pos[_formationType] - other[CharacterConst.FormationType.FRONT]) <= position)
            {
                return fronts[0];
            }

            if (magics.Count > 0 && Mathf.Abs(pos[_formationType] - other[CharacterConst.FormationType.MAGIC]) <= position)
            {
                return magics[0];
            }

            if (rears.Count > 0 && Mathf.Abs(pos[_formationType] - other[CharacterConst.FormationType.REAR]) <= position)
            {
                return rears[0];
            }

            return null;
        }

        /// <summary>
        /// フォーメーション自身の位置設定処理
        /// </summary>
        /// <param name="_actorId"></param>
        /// <param name="_partyType"></param>
        /// <param name="_formationType"></param>
        /// <returns></returns>
        public Vector3 GetFormationPosition(string _actorId, CharacterConst.PartyType _partyType, CharacterConst.FormationType _formationType)
        {
            Dictionary<CharacterConst.FormationType, float> pos = (_partyType == CharacterConst.PartyType.PLAYER) ? playerFormationPos : enemyFormationPos;

            List<Actor> fronts = new List<Actor>();
            List<Actor> magics = new List<Actor>();
            List<Actor> rears = new List<Actor>();

            GetFormations(_partyType, ref fronts, ref magics, ref rears);

            CharacterBaseView view = null;

            Vector3 position = Vector3.zero;
            List<Actor> actors = null;
            // Only FRONT, MAGIC and REAR are handled; any other type has no key in pos, and the
            // lookup below throws.
            if (_formationType == CharacterConst.FormationType.FRONT)
            {
                actors = fronts;
                position.x = pos[_formationType];
            }
            else if (_formationType == CharacterConst.FormationType.MAGIC)
            {
                position.z += 0.5f;
                actors = magics;
            }
            else if (_formationType == CharacterConst.FormationType.REAR)
            {
                actors = rears;
                position.z -= 0.5f;
            }

            position.x = pos[_formationType];

            // Each actor ahead of the requested one moves x back by 0.8 of its radius, and
            // beforeWidth keeps the radius of the row's first actor. When the actor is found at
            // index i, z spreads it out: i=1 forward by beforeWidth+radius+0.2, i=2 back by the
            // same, i=3 forward by beforeWidth+0.2, i=4 back by beforeWidth-0.2. Index 0 and
            // indexes above 4 get no spread.
            float beforeWidth = 0f;
            for (int i = 0; i < actors.Count; i++)
            {
                Actor actor = actors[i];
                view = actor.view as CharacterBaseView;
                float width = view.GetComponent<CharacterController>().radius;
                // An id that is not in the row leaves x shifted by every actor of the row.
                if (actor.ActorId == _actorId)
                {
                    if (i == 2)
                    {
                        position.z -= beforeWidth + width + 0.2f;
                    }
                    else if (i == 1)
                    {
                        position.z += beforeWidth + width + 0.2f;
                    }
                    else if (i == 3)
                    {
                        position.z += beforeWidth + 0.2f;
                    }
                    else if (i == 4)
                    {
                        position.z -= beforeWidth - 0.2f;
                    }

                    break;
                }

                position.x += (_partyType == CharacterConst.PartyType.PLAYER) ? -(width * 0.8f) : width * 0.8f;
                if (0 == i)
                {
                    beforeWidth = view.GetComponent<CharacterController>().radius;
                }
            }

            // The whole layout is moved 1.4 back in z. Worked example: a player MAGIC row at -2.8
            // with radii 0.5 and 0.4, second actor: x = -2.8 - 0.4 = -3.2, z = 0.5 + 1.1 - 1.4 =
            // 0.2.
            position.z -= 1.4f;

            return position;
        }

        /// <summary>
        /// フォーメーション配置されているアクターの取得
        /// </summary>
        /// <param name="_partyType"></param>
        /// <param name="_fronts"></param>
        /// <param name="_magics"></param>
        /// <param name="_rears"></param>
        public void GetFormations(CharacterConst.PartyType _partyType, ref List<Actor> _fronts, ref List<Actor> _magics, ref List<Actor> _rears)
        {
            // Results are appended to the caller's lists without clearing them, so callers pass
            // fresh lists. Disabled actors and actors of any other type are skipped, and party
            // order is kept within each row.
            List<Actor> party = (CharacterConst.PartyType.PLAYER == _partyType) ? this.playerParty : this.enemyParty;

            for (int i = 0; i < party.Count; i++)
            {
                Actor actor = party[i];
                if (false == actor.controller.IsEnable())
                {
                    continue;
                }

                CharacterBaseModel model = actor.model as CharacterBaseModel;

                if (CharacterConst.FormationType.FRONT == model.info.type)
                {
                    _fronts.Add(actor);
                }
                else if (CharacterConst.FormationType.MAGIC == model.info.type)
                {
                    _magics.Add(actor);
                }
                else if (CharacterConst.FormationType.REAR == model.info.type)
                {
                    _rears.Add(actor);
                }
            }
        }

        /// <summary>
        /// 配列のアクターからフォーメーション配置されているアクターを取得
        /// </summary>
        /// <param name="_actors"></param>
        /// <param name="_fronts"></param>
        /// <param name="_magics"></param>
        /// <param name="_rears"></param>
        public void GetFormations(Actor[] _actors, ref List<Actor> _fronts, ref List<Actor> _magics, ref List<Actor> _rears)
        {
            // A null or empty array leaves the lists untouched.
            if (null == _actors || 0 >= _actors.Length)
            {
                return;
            }

            for (int i = 0; i < _actors.Length; i++)
            {
                if (false == _actors[i].controller.IsEnable())
                {
                    continue;
                }

                CharacterBaseModel model = _actors[i].model as CharacterBaseModel;

                if (CharacterConst.FormationType.FRONT == model.info.type)
                {
                    _fronts.Add(_actors[i]);
                }
                else if (CharacterConst.FormationType.MAGIC == model.info.type)
                {
                    _magics.Add(_actors[i]);
                }
                else if (CharacterConst.FormationType.REAR == model.info.type)
                {
                    _rears.Add(_actors[i]);
                }
            }
        }

        /// <summary>
        /// ボス戦の時のHero側のフォーメーション位置の取得
        /// </summary>
        /// <param name="_index"></param>
        /// <returns></returns>
        public Vector3 GetHeroFormationBossBattlePosition(int _index)
        {
            // Five fixed hero slots; _index must be 0 to 4, or the array access throws.
            Vector3[] vecs = {
				// 最大配置 孤独の森ボス戦
				new Vector3(-11.7f, 0.0f, -0.03f),
                new Vector3(-13.00f, 0.0f, -0.96f),
                new Vector3(-13.65f, 0.0f, 1.05f),
                new Vector3(-14.72f, 0.0f, -0.03f),
                new Vector3(-15.25f, 0.0f, -1.7f),
            };

            return vecs[_index];
        }

        /// <summary>
        /// ボス戦の時のEnemy側のフォーメーション位置の取得
        /// </summary>
        /// <param name="_index"></param>
        /// <param name="_bossScale"></param>
        /// <returns></returns>
        public Vector3 GetEnemyFormationBossBattlePosition(int _index, float _bossScale)
        {
            // Only a scale of exactly 1.0 uses the first table, since the float comparison is
            // exact. Both tables share slot 0, and in the other table slots 1 to 4 lie on the
            // opposite side of -9.0 in x with the same z.
            if (_bossScale == 1.0f)
            {
                Vector3[] vecs = {
					// 最大配置 孤独の森ボス戦
					new Vector3(-9.0f,	0.0f, -0.23f),
                    new Vector3(-8.49f, 0.0f, -1.73f),
                    new Vector3(-8.49f, 0.0f, 1.73f),
                    new Vector3(-7.61f, 0.0f, -3.11f),
                    new Vector3(-7.61f, 0.0f, 3.11f),
                };

                return vecs[_index];
            }
            else
            {
                Vector3[] vecs = {
					// 最大配置 孤独の森ボス戦
					new Vector3(-9.0f,	0.0f, -0.23f),
                    new Vector3(-9.41f, 0.0f, -1.73f),
                    new Vector3(-9.41f, 0.0f, 1.73f),
                    new Vector3(-10.29f, 0.0f, -3.11f),
                    new Vector3(-10.29f, 0.0f, 3.11f),
                };

                return vecs[_index];
            }
        }

        /// <summary>
        /// アリーナ戦の時のHero側のフォーメーション位置の取得
        /// </summary>
        /// <param name="_index"></param>
        /// <returns></returns>
        public Vector3 GetHeroFormationArenaBattlePosition(int _index)
        {
            // Five fixed slots; _index must be 0 to 4.
            Vector3[] vecs = {
				new Vector3(-11.7f, 0.0f, -0.03f),
                new Vector3(-13.65f, 0.0f, 1.05f),
                new Vector3(-13.00f, 0.0f, -0.96f),
                new Vector3(-14.00f, 0.0f, 3f),
                new Vector3(-14.50f, 0.0f, -3f),
            };

            return vecs[_index];
        }

        /// <summary>
        /// アリーナ戦の時のEnemy側のフォーメーション位置の取得
        /// </summary>
        /// <param name="_index"></param>
        /// <returns></returns>
        public Vector3 GetEnemyFormationArenaBattlePosition(int _index)
        {
            // Five fixed slots; _index must be 0 to 4.
            Vector3[] vecs = {
				new Vector3(-10.5f,	0.0f, -0.03f),
                new Vector3(-9.2f, 0.0f, -0.96f),
                new Vector3(-8.55f, 0.0f, 1.05f),
                new Vector3(-8.20f, 0.0f, -3f),
                new Vector3(-7.7f, 0.0f, 3f)
            };

            return vecs[_index];
        }

        #endregion

        #region ActorDistance.

        /// <summary>
        /// 一番後ろと一番前のActorを保存.
        /// </summary>
        public bool SaveMaxMinActor()
        {
            List<Actor> allCharacters = AllCharacterList();

            Vector3 max = Vector3.zero;
            Vector3 min = Vector3.zero;

            // The cache is cleared first, so a false return leaves both ends null.
            maxActor = null;
            minActor = null;

            if (0 >= allCharacters.Count)
            {
                return false;
            }

            for (int i = 0; i < allCharacters.Count; i++)
            {
                Actor actor = allCharacters[i];
                CharacterBaseController controller = actor.controller as CharacterBaseController;
                if ((null == controller) || false == controller.IsEnable())
                {
                    continue;
                }

                // A max still equal to the zero vector is read as "not seeded yet", and the
                // current enabled actor seeds both ends.
                if (max.sqrMagnitude == 0f)
                {
                    max = controller.view.Destination;
                    min = controller.view.Destination;
                    maxActor = actor;
                    minActor = actor;
                }

                // The test uses the controller's current x but stores the view's Destination.
                // Because of the else, a single actor updates at most one end per step.
                if (max.x < controller.Position.x)
                {
                    max = controller.view.Destination;
                    maxActor = actor;
                }
                else if (min.x > controller.Position.x)
                {
                    min = controller.view.Destination;
                    minActor = actor;
                }
            }

            // False for an empty list or when no actor has an enabled controller.
            return null != maxActor && null != minActor;
        }

        /// <summary>
        /// 生存しているPartyの中心x座標を取得.
        /// </summary>
        /// <returns></returns>
        public float GetUnitAverage(bool _isUpdate = false)
        {
            Vector3? vecter = GetUnitAverageVector(_isUpdate);
            if (null == vecter)
            {
                // -1 signals that no enabled actor was found.
                return -1f;
            }
            return vecter.Value.x;
        }

        /// <summary>
        /// 生存しているPartyの中心座標を取得.
        /// </summary>
        /// <returns></returns>
        public Vector3? GetUnitAverageVector(bool _isUpdate = false)
        {
            // アクターがいない時は更新を行う.
            if (_isUpdate || null == maxActor || null == minActor)
            {
                // _isUpdate forces a fresh scan even when a cache exists.
                if (false == SaveMaxMinActor())
                {
                    return null;
                }
            }

            // Reads the cached ends again. SaveMaxMinActor returns false when it found no enabled
            // actor, so they are set here.
            CharacterBaseView maxView = maxActor.view as CharacterBaseView;
            CharacterBaseView minView = minActor.view as CharacterBaseView;

            // 最大距離最小距離のアクターのViewがない場合、更新を行う.
            if ((null == maxView) || (null == minView) || !maxActor.controller.IsEnable() || !minActor.controller.IsEnable())
            {
                // A cached end whose view is gone or whose actor was disabled triggers one rescan.
                if (false == SaveMaxMinActor())
                {
                    return null;
                }
            }

            maxView = maxActor.view as CharacterBaseView;
            minView = minActor.view as CharacterBaseView;

            // Midpoint of the two cached Destinations. Example: ends at x -4 and 6 give x 1.
            return (maxView.Destination + minView.Destination) / 2;
        }

        /// <summary>
        /// 指定したPartyマップ上座標を取得する
        /// </summary>
        /// <param name="_type"></param>
        /// <returns></returns>
        public Vector3 GetPartyUnitAverage(CharacterConst.PartyType _type)
        {
            List<Actor> party = _type == CharacterConst.PartyType.PLAYER ? this.playerParty : this.enemyParty;

            Vector3 center = Vector3.zero;
            int count = 0;

            if (0 >= party.Count)
            {
                return center;
            }

            for (int i = 0; i < party.Count; i++)
            {
                Actor actor = party[i];
                CharacterBaseController controller = actor.controller as CharacterBaseController;
                // Actors exactly at the origin are skipped along with disabled ones.
                if ((null == controller) || false == controller.IsEnable() || controller.Position.magnitude <= 0.0f)
                {
                    continue;
                }

                center += controller.Position;
                count++;
            }

            // With no counted actor the zero vector is returned, the same as for an empty party.
            // Example: positions (2,0,0) and (4,0,2) give (3,0,1).
            if (0 == count)
            {
                return center;
            }

            center /= count;

            return center;
        }

        /// <summary>
        /// 任意のパーティを起点に任意のターゲットへの角度を取得する
        /// </summary>
        /// <param name="_target"></param>
        /// <returns></returns>
        public Quaternion GetRotationFromPlayerParty(Vector3 _target)
        {
            // パーティ座標
            Vector3 origin = this.GetPartyUnitAverage(CharacterConst.PartyType.PLAYER);
            Vector3 direction = _target - origin;
            return Quaternion.LookRotation(direction);
        }

        /// <summary>
        /// 生存しているPartyの距離の最大値を取得.
        /// </summary>
        /// <returns></returns>
        public float GetUnitFarDistance()
        {
            // アクターがいない時は更新を行う.
            if (null == maxActor || null == minActor)
            {
                if (false == SaveMaxMinActor())
                {
                    return 0f;
                }
            }

            // Unlike GetUnitAverageVector, this does not check that the cached actors are still
            // enabled.
            CharacterBaseView maxView = maxActor.view as CharacterBaseView;
            CharacterBaseView minView = minActor.view as CharacterBaseView;

            // 最大距離最小距離のアクターのViewがない場合、更新を行う.
            if ((null == maxView) || (null == minView))
            {
                // A cached end without a view triggers one rescan.
                if (false == SaveMaxMinActor())
                {
                    return 0f;
                }
            }

            maxView = maxActor.view as CharacterBaseView;
            minView = minActor.view as CharacterBaseView;

            // bounds is nullable on each view, and either end lacking one gives 0.
            if (!maxView.bounds.HasValue || !minView.bounds.HasValue)
            {
                return 0;
            }

            // Returns the width in x of the box that encloses both ends' bounds.
            Bounds bounds = maxView.bounds.Value;
            bounds.Encapsulate(minView.bounds.Value);
            return bounds.size.x;
        }

        #endregion

        #region Target.

        /// <summary>
        /// 対象の目の前のターゲットを取得などに使用する
        /// </summary>
        /// <param name="_actorId"></param>
        /// <param name="_partyType"></param>
        /// <returns></returns>
        public Actor GetNearTarget(string _actorId, CharacterConst.PartyType _partyType)
        {
            List<Actor> party = (CharacterConst.PartyType.PLAYER == _partyType) ? playerParty : enemyParty;

            for (int i = 0; i < party.Count; i++)
            {
                CharacterBaseController controller = party[i].controller as CharacterBaseController;
                // Returns the first member in list order, not by distance, that is not _actorId,
                // has an enabled controller and is away from the origin; returns null when none
                // qualifies.
                if (0 == (party[i].ActorId.CompareTo(_actorId)) || (null == controller) || false == controller.IsEnable() || 0 >= controller.Position.magnitude)
                {
                    continue;
                }

                return party[i];
            }

            return null;
        }

        /// <summary>
        /// ターゲットリストの取得処理
        /// </summary>
        /// <param name="_actors"></param>
        /// <param name="_sortType"></param>
        /// <param name="_targetCount"></param>
        /// <returns></returns>
        public List<Actor> GetTargets(Actor[] _actors, BattleConst.TargetSort _sortType = BattleConst.TargetSort.SORT_ASC, BattleConst.TargetCount _targetCount = BattleConst.TargetCount.MAX_1)
        {
            List<Actor> actors = new List<Actor>();

            int connectionCount = 0;
            // RANDOM draws a count from ToInt(MAX_1)+1 to ToInt(MAX_5)+1 inclusive, because the
            // int overload of UnityEngine.Random.Range excludes its upper bound.
            if (_targetCount == BattleConst.TargetCount.RANDOM)
            {
                // ランダムの場合最大5人にランダムで攻撃する.
                connectionCount = UnityEngine.Random.Range(
                    Extensions.ToInt(BattleConst.TargetCount.MAX_1) + 1,
                    Extensions.ToInt(BattleConst.TargetCount.MAX_5) + 2
                );
            }
            else
            {
                // Other counts use ToInt(_targetCount)+1. CONNECT_ALL uses the array length plus
                // one, which always exceeds the candidate count, so the cut at the end is skipped
                // and every candidate is returned.
                connectionCount = Extensions.ToInt(_targetCount) + 1;
                if (_targetCount == BattleConst.TargetCount.CONNECT_ALL)
                {
                    connectionCount = _actors.Length + 1;
                }
            }

            if (_sortType == BattleConst.TargetSort.RANGE_NEAR || _sortType == BattleConst.TargetSort.RANGE_FAR)
            {
                // 配置順で優先順位をつける場合.
                List<Actor> fronts = new List<Actor>();
                List<Actor> magics = new List<Actor>();
                List<Actor> rears = new List<Actor>();

                GetFormations(_actors, ref fronts, ref magics, ref rears);

                // Row sorts return a single row in party order: the first non-empty row from the
                // front for RANGE_NEAR, or from the rear for RANGE_FAR.
                if (_sortType == BattleConst.TargetSort.RANGE_NEAR)
                {
                    actors.AddRange(fronts);
                    // fronts以下のリストに要素が無い場合magicsで補填する
                    if (0 >= actors.Count)
                    {
                        actors.AddRange(magics);
                    }
                    // magics以下のリストに要素が無い場合rearsで補填する
                    if (0 >= actors.Count)
                    {
                        actors.AddRange(rears);
                    }
                }
                else if (_sortType == BattleConst.TargetSort.RANGE_FAR)
                {
                    actors.AddRange(rears);
                    // rears以下のリストに要素が無い場合magicsで補填する
                    if (0 >= actors.Count)
                    {
                        actors.AddRange(magics);
                    }
                    // magics以下のリストに要素が無い場合fontsで補填する
                    if (0 >= actors.Count)
                    {
                        actors.AddRange(fronts);
                    }
                }
            }
            else
            {
                // それ以外のソートは対象を全て取得して比較する.
                for (int i = 0; i < _actors.Length; i++)
                {
                    if (!_actors[i].controller.IsEnable())
                    {
                        continue;
                    }

                    actors.Add(_actors[i]);
                }

                // Zero or one candidate returns early and skips the count cut.
                if (actors.Count <= 1)
                {
                    return actors;
                }

                if (_sortType == BattleConst.TargetSort.RANDOM)
                {
                    actors = actors.Shuffle();
                }
                else
                {
                    // SORT_ASC and SORT_DESC order by info.sort and break ties by actorId parsed
                    // to long, ascending in both cases. The stat sorts subtract the values; for
                    // example, HP_ASC with currentHp 30 and 50 returns -20, so the 30 comes first.
                    // Unknown sort types compare as equal, and List.Sort is not stable, so equal
                    // keys may swap.
                    actors.Sort(delegate (Actor _a, Actor _b)
                    {
                        CharacterBaseModel am = _a.model as CharacterBaseModel;
                        CharacterBaseModel bm = _b.model as CharacterBaseModel;
                        CharacterParameter ap = am.AffectParameter();
                        CharacterParameter bp = bm.AffectParameter();

                        long aId = Extensions.ToLong(am.actorId);
                        long bId = Extensions.ToLong(bm.actorId);

                        switch (_sortType)
                        {
                            case BattleConst.TargetSort.SORT_ASC:
                                if (am.info.sort == bm.info.sort) {
                                    if (aId > bId) { return 1; }
                                    else if (aId < bId) { return -1; }
                                    else { return 0; }
                                }
                                return am.info.sort - bm.info.sort;

                            case BattleConst.TargetSort.SORT_DESC:
                                if (am.info.sort == bm.info.sort) {
                                    if (aId > bId) { return 1; }
                                    else if (aId < bId) { return -1; }
                                    else { return 0; }
                                }
                                return bm.info.sort - am.info.sort;
                            case BattleConst.TargetSort.AGILITY_ASC: return ap.agility - bp.agility;
                            case BattleConst.TargetSort.AGILITY_DESC: return bp.agility - ap.agility;
                            case BattleConst.TargetSort.DODGE_ASC: return ap.dodge - bp.dodge;
                            case BattleConst.TargetSort.DODGE_DESC: return bp.dodge - ap.dodge;
                            case BattleConst.TargetSort.HIT_ASC: return ap.hit - bp.hit;
                            case BattleConst.TargetSort.HIT_DESC: return bp.hit - ap.hit;
                            case BattleConst.TargetSort.HP_ASC: return am.currentHp - bm.currentHp;
                            case BattleConst.TargetSort.HP_DESC: return bm.currentHp - am.currentHp;
                            case BattleConst.TargetSort.PHYSICAL_ATTACK_ASC: return ap.physicalAttack - bp.physicalAttack;
                            case BattleConst.TargetSort.PHYSICAL_ATTACK_DESC: return bp.physicalAttack - ap.physicalAttack;
                            case BattleConst.TargetSort.PHYSICAL_DEFENSE_ASC: return ap.physicalDefense - bp.physicalDefense;
                            case BattleConst.TargetSort.PHYSICAL_DEFENSE_DESC: return bp.physicalDefense - ap.physicalDefense;
                            case BattleConst.TargetSort.MAGIC_ATTACK_ASC: return ap.magicAttack - bp.magicAttack;
                            case BattleConst.TargetSort.MAGIC_ATTACK_DESC: return bp.magicAttack - ap.magicAttack;
                            case BattleConst.TargetSort.MAGIC_DEFENSE_ASC: return ap.magicDefense - bp.magicDefense;
                            case BattleConst.TargetSort.MAGIC_DEFENSE_DESC: return bp.magicDefense - ap.magicDefense;
                        }

                        return 0;
                    });
                }

            }

            // Keeps the first connectionCount candidates; a count of zero or one above the list
            // size returns them all.
            if (0 < connectionCount && connectionCount <= actors.Count)
            {
                return actors.GetRange(0, connectionCount);
            }

            return actors;
        }

        #endregion
    }
}
