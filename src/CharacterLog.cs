/*
 * Copies one character's id, current and maximum HP, and attack and defense stats into a
 * dictionary when constructed; later stat changes are not reflected.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Saga
{
public class CharacterLog {
    public Dictionary<string,object> data;

    /// <summary>
    /// Maximum HP and the stats come from the Affect methods rather than raw fields.
    /// </summary>
    public CharacterLog(CharacterBaseModel _model) {
        data = new Dictionary<string,object>() {
            {"id",      _model.info.characterId},               // ID

            {"hp",      _model.currentHp},                      // 現在HP

            {"max_hp",       _model.AffectHP()},                    // HP最大値

            {"attack",       _model.AffectPhysicalAttack()},        // 物理攻撃力
            {"defense",      _model.AffectPhysicalDefense()},       // 物理防御力

            {"magic_attack",  _model.AffectMagicAttack()},          // 魔法攻撃力
            {"magic_defense", _model.AffectMagicDefense()},         // 魔法防御力
        };
    }

}
}
