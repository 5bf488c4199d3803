/*
 * Shows a before-and-after comparison when a character's grade or star rises, with both icons and
 * a power value. Show creates an empty popup, and the caller then calls SetGradeUp or
 * SetEvolution. Each of these rebuilds the character's previous form from the new one and passes
 * localized texts to the shared SetContents, which also moves the popup under the supplied parent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class GradeUpPopup : Popup
    {
        public static GradeUpPopup Show()
        {
            var popup = Create(600, 480, _gameObject => {
                return _gameObject.AddComponent<GradeUpPopup>();
            }) as GradeUpPopup;
            return popup;
        }

        public void SetGradeUp(int _before, int _after, Character _afterCharacter, Transform _parent)
        {
            // The previous character is recreated from the new one with grade lowered by one and
            // id and star kept; for example, grade 4 after the upgrade shows grade 3 on the left.
            Character beforeCharacter = Character.Create(new System.Collections.Generic.Dictionary<string, object>() { { "character_id", _afterCharacter.characterId }, { "star", _afterCharacter.star }, { "grade", _afterCharacter.grade - 1 } });
            SetContents(I18n.Instance.t("complete_gradeup", "character_list"), I18n.Instance.t("gradeup_bonus", "character_list"), I18n.Instance.t("power", "main"), _before, _after, beforeCharacter, _afterCharacter, _parent);
        }

        public void SetEvolution(int _before, int _after, Character _afterCharacter, Transform _parent)
        {
            // Same reconstruction, but star is lowered by one and grade is kept, so star 5 after
            // evolution shows star 4 as the before icon.
            Character beforeCharacter = Character.Create(new System.Collections.Generic.Dictionary<string, object>() { { "character_id", _afterCharacter.characterId }, { "star", _afterCharacter.star - 1 }, { "grade", _afterCharacter.grade } });
            SetContents(I18n.Instance.t("complete_evolution", "character_list"), I18n.Instance.t("evolution_bonus", "character_list"), I18n.Instance.t("power", "main"), _before, _after, beforeCharacter, _afterCharacter, _parent);
        }

        private void SetContents(string _message, string _titleParam, string _label, int _before, int _after, Character _beforeCharacter, Character _afterCharacter, Transform _parent)
        {
			UnityEngine.GameObject prefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("UI/Popup/GradeUp");
            UnityEngine.GameObject instantiate = UnityEngine.GameObject.Instantiate(prefab) as UnityEngine.GameObject;
            instantiate.transform.SetParent(this.contents.transform, false);

            instantiate.transform.Find("Message").GetComponent<StyledText>().text = _message;
            instantiate.transform.Find("TitleParam").GetComponent<StyledText>().text = _titleParam;
            CharacterRawIcon characterBefore = CharacterHelper.CreateIcon(_beforeCharacter, CharacterRawIcon.DefineParts.SIMPLE_STAR_ICON);
            characterBefore.transform.SetParent(instantiate.transform.Find("BeforeChara").transform, false);
            CharacterRawIcon characterAfter = CharacterHelper.CreateIcon(_afterCharacter, CharacterRawIcon.DefineParts.SIMPLE_STAR_ICON);
            characterAfter.transform.SetParent(instantiate.transform.Find("AfterChara").transform, false);
            instantiate.transform.Find("Label").GetComponent<StyledText>().text = _label;
            // The '#,0' format adds group separators and no decimals, so 12345 displays as 12,345
            // under a culture that groups with commas.
            instantiate.transform.Find("BeforeParam").GetComponent<StyledText>().text = _before.ToString("#,0");
            instantiate.transform.Find("AfterParam").GetComponent<StyledText>().text = _after.ToString("#,0");

            instantiate.transform.Find("OKButton").GetComponent<Button>().onClick.AddListener(() 
            =>
            {
                this.Hide();
                SoundPlayer.Instance.PlayButtonOK();
            }
            );

            // Parenting is done last, after the content and button are built; passing false keeps
            // the popup's local layout values.
            this.transform.SetParent(_parent, false);
        }
    }
}
