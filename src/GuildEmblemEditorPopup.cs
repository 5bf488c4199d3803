/*
 * Opens an emblem editor for the guild, starting from the given equipment and skill ids. Show
 * returns the popup at once, but the content is built and the popup is attached to the given
 * transform only inside the GetRefBook callback. The editor view receives this popup and can
 * report the chosen icon through SetEmblem, which forwards it to the caller's action.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class GuildEmblemEditorPopup : Popup
    {
        protected UnityEngine.Events.UnityAction<GuildIcon> setEmblemAction;

        private static int width = 980;

        private static int height = 625;

        public static GuildEmblemEditorPopup Show(int _equipmentId, int _skillId, Transform _transform, UnityEngine.Events.UnityAction<GuildIcon> _action)
        {
            var popup = Create(width, height, _gameObject =>
                {
                    return _gameObject.AddComponent<GuildEmblemEditorPopup>();
                }) as GuildEmblemEditorPopup;
            
            // The callback is stored before the reference data is requested, so it is in place
            // before the view can call SetEmblem.
            popup.setEmblemAction = _action;

            GameManager.GetGuild().GetRefBook((equipments, skills) =>
                {
                    // ギルドのアイテムアイコン適用形態取得.
                    popup.SetContents(_equipmentId, _skillId, equipments, skills);
                    popup.transform.SetParent(_transform, false);
                });

            return popup;
        }

        public void SetContents(int _equipmentId, int _skillId, System.Collections.Generic.List<int> _equipments, System.Collections.Generic.List<int> _skills)
        {
            // 画面組み立て.
			var prefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("UI/Popup/EmblemEditor");
            var instantiate = UnityEngine.GameObject.Instantiate(prefab) as UnityEngine.GameObject;
            instantiate.transform.SetParent(this.contents.transform, false);

            EmblemEditorUIView view = instantiate.GetComponent<EmblemEditorUIView>();
            view.Initialize(_equipmentId, _skillId, _equipments, _skills, this);
        }

        public void SetEmblem(GuildIcon _icon)
        {
            // Without a caller action, the chosen icon is dropped.
            if (this.setEmblemAction != null)
            {
                setEmblemAction.Invoke(_icon);
            }
        }

        public void Hide()
        {
            base.Hide();
        }
    }
}
