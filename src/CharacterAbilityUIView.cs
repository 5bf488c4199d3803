/*
 * Fills a character detail panel. Initialize first sets up and shows the attribute graph. It then
 * writes four labels for each of eight stats: the current total, the base value, the orb bonus and
 * the equipment bonus. Last, it shows the burst and action skill names, descriptions and icons.
 * Bonuses go through ToSignedString, so positive values and zero get a leading "+" and orb bonuses
 * also get a "%".
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class CharacterAbilityUIView : MonoBehaviour
    {
        // ステータス関係
        [SerializeField]
        private Text textHp;
        [SerializeField]
        private Text textHpBase;
        [SerializeField]
        private Text textHpOrb;
        [SerializeField]
        private Text textHpEquipment;
        [SerializeField]
        private Text textPhysicalAttack;
        [SerializeField]
        private Text textPhysicalAttackBase;
        [SerializeField]
        private Text textPhysicalAttackOrb;
        [SerializeField]
        private Text textPhysicalAttackEquipment;
        [SerializeField]
        private Text textPhysicalDefense;
        [SerializeField]
        private Text textPhysicalDefenseBase;
        [SerializeField]
        private Text textPhysicalDefenseOrb;
        [SerializeField]
        private Text textPhysicalDefenseEquipment;
        [SerializeField]
        private Text textMagicAttack;
        [SerializeField]
        private Text textMagicAttackBase;
        [SerializeField]
        private Text textMagicAttackOrb;
        [SerializeField]
        private Text textMagicAttackEquipment;
        [SerializeField]
        private Text textMagicDefense;
        [SerializeField]
        private Text textMagicDefenseBase;
        [SerializeField]
        private Text textMagicDefenseOrb;
        [SerializeField]
        private Text textMagicDefenseEquipment;
        [SerializeField]
        private Text textAgility;
        [SerializeField]
        private Text textAgilityBase;
        [SerializeField]
        private Text textAgilityOrb;
        [SerializeField]
        private Text textAgilityEquipment;
        [SerializeField]
        private Text textDodge;
        [SerializeField]
        private Text textDodgeBase;
        [SerializeField]
        private Text textDodgeOrb;
        [SerializeField]
        private Text textDodgeEquipment;
        [SerializeField]
        private Text textHit;
        [SerializeField]
        private Text textHitBase;
        [SerializeField]
        private Text textHitOrb;
        [SerializeField]
        private Text textHitEquipment;
        /// <summary>
        /// This object must carry an AttributeGraphUIView, because Initialize fetches that
        /// component from it and calls SetUp on it.
        /// </summary>
        [SerializeField]
        private GameObject graph;

        // バースト、スキル
        [SerializeField]
        private Text textBurstName;
        [SerializeField]
        private Text textBurstDescription;
        /// <summary>
        /// Initialize passes this image with the burst skill id to Skill.GetSkillIconSprite.
        /// </summary>
        [SerializeField]
        private Image burstIcomImage;

        [SerializeField]
        private Text textSkillName;
        [SerializeField]
        private Text textSkillDescription;
        /// <summary>
        /// Initialize passes this image with the action skill id to Skill.GetSkillIconSprite.
        /// </summary>
        [SerializeField]
        private Image skillIcomImage;

        public CharacterAbilityUIView()
        {
        }

        // 初期化
        public void Initialize(Character _character)
        {
            // グラフ表示
            AttributeGraphUIView graphUI = this.graph.GetComponent<AttributeGraphUIView>();
            // Passes 5 explicitly, matching the five attribute rates that SetUp produces.
            graphUI.SetUp(_character, 5);
            // The graph object is activated only after SetUp has filled its rates.
            graphUI.gameObject.SetActive(true);

            // ステータス表示
            this.textHp.text = _character.hp.ToString();
            this.textHpBase.text = _character.baseParameter.hp.ToString();
            // Orb bonuses are shown as signed percentages; for example, 10 becomes "+10%".
            this.textHpOrb.text = this.ToSignedString(_character.orbParameter.hp, true);
            // Equipment bonuses are signed but have no percent sign; for example, -3 becomes "-3"
            // and 0 becomes "+0".
            this.textHpEquipment.text = this.ToSignedString(_character.equipmentParameter.hp);

            this.textPhysicalAttack.text = _character.physicalAttack.ToString();
            this.textPhysicalAttackBase.text = _character.baseParameter.physicalAttack.ToString();
            this.textPhysicalAttackOrb.text = this.ToSignedString(_character.orbParameter.physicalAttack, true);
            this.textPhysicalAttackEquipment.text = this.ToSignedString(_character.equipmentParameter.physicalAttack);

            this.textPhysicalDefense.text = _character.physicalDefense.ToString();
            this.textPhysicalDefenseBase.text = _character.baseParameter.physicalDefense.ToString();
            this.textPhysicalDefenseOrb.text = this.ToSignedString(_character.orbParameter.physicalDefense, true);
            this.textPhysicalDefenseEquipment.text = this.ToSignedString(_character.equipmentParameter.physicalDefense);

            this.textMagicAttack.text = _character.magicAttack.ToString();
            this.textMagicAttackBase.text = _character.baseParameter.magicAttack.ToString();
            this.textMagicAttackOrb.text = this.ToSignedString(_character.orbParameter.magicAttack, true);
            this.textMagicAttackEquipment.text = this.ToSignedString(_character.equipmentParameter.magicAttack);

            this.textMagicDefense.text = _character.magicDefense.ToString();
            this.textMagicDefenseBase.text = _character.baseParameter.magicDefense.ToString();
            this.textMagicDefenseOrb.text = this.ToSignedString(_character.orbParameter.magicDefense, true);
            this.textMagicDefenseEquipment.text = this.ToSignedString(_character.equipmentParameter.magicDefense);

            this.textAgility.text = _character.agility.ToString();
            this.textAgilityBase.text = _character.baseParameter.agility.ToString();
            this.textAgilityOrb.text = this.ToSignedString(_character.orbParameter.agility, true);
            this.textAgilityEquipment.text = this.ToSignedString(_character.equipmentParameter.agility);

            this.textDodge.text = _character.dodge.ToString();
            this.textDodgeBase.text = _character.baseParameter.dodge.ToString();
            this.textDodgeOrb.text = this.ToSignedString(_character.orbParameter.dodge, true);
            this.textDodgeEquipment.text = this.ToSignedString(_character.equipmentParameter.dodge);

            this.textHit.text = _character.hit.ToString();
            this.textHitBase.text = _character.baseParameter.hit.ToString();
            this.textHitOrb.text = this.ToSignedString(_character.orbParameter.hit, true);
            this.textHitEquipment.text = this.ToSignedString(_character.equipmentParameter.hit);

            // バースト表示
            this.textBurstName.text = Skill.GetSkillName(_character.ultimeteSkillId);
            this.textBurstDescription.text = Skill.GetSkillDetail(_character.ultimeteSkillId);
            Skill.GetSkillIconSprite(this.burstIcomImage, _character.ultimeteSkillId);

            // スキル表示
            this.textSkillName.text = Skill.GetSkillName(_character.actionSkill.skillId);
            this.textSkillDescription.text = Skill.GetSkillDetail(_character.actionSkill.skillId);
            Skill.GetSkillIconSprite(this.skillIcomImage, _character.actionSkill.skillId);
        }

        // 符号付の数値表示をする
        private string ToSignedString(int _value, bool _isPercentage = false)
        {
            string text;
            // 符号付の文字列にする
            if (_value < 0) {
                text = _value.ToString();
            } else {
                text = "+" + _value.ToString();
            }
            // _isPercentageがフラグが立っていたらパーセントの追加をする
            if (_isPercentage) {
                // The "%" goes after the sign and digits, so the result reads like "+5%".
                text += "%";
            }
            return text;
        }
    }
}
