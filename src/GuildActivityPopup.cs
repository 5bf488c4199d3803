/*
 * Displays a guild activity log list in a popup. Show only creates the frame; the caller must then
 * pass the logs to SetContents, which builds the prefab and hands the list to its
 * GuildActivityListUIView.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class GuildActivityPopup : Popup
    {
        public static GuildActivityPopup Show(float _width = 850 , float _height = 600)
        {
            var popup = Create(_width, _height, _gameObject => {
                return _gameObject.AddComponent<GuildActivityPopup>();
            }) as GuildActivityPopup;
            return popup;
        }

        public void SetContents(List<Guild.ActivityLog> _activityLogs)
        {
            // 画面組み立て.
            var prefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("UI/Popup/GuildActivity");

            var instantiate = UnityEngine.GameObject.Instantiate(prefab) as UnityEngine.GameObject;
            instantiate.transform.SetParent(this.contents.transform, false);

            GuildActivityListUIView view = instantiate.GetComponent<GuildActivityListUIView>();
            view.Initialize(_activityLogs);
        }

        /// <summary>
        /// Public wrapper that lets code outside this class close the popup through the base Hide.
        /// </summary>
        public void Hide()
        {
            base.Hide();
        }
    }
}
