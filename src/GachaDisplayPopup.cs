/*
 * Shows the gacha lineup inside a popup. Show builds a 1000 by 600 popup through Popup.Create,
 * attaching this component, then parents it and stores the model. Awake starts a coroutine that
 * loads the Gacha/DisplayPopup prefab asynchronously, instantiates it, hands it the model and
 * places it under the popup's contents.
 */
using UnityEngine;
using System.Collections;

namespace Saga
{
    /// <summary>
    /// ガチャラインナップ一覧ポップアップ
    /// </summary>
    public class GachaDisplayPopup : Popup
    {
        /// <summary>
        /// ガシャモデル
        /// </summary>
        public GachaModel gachaModel;

        /// <summary>
        /// ShowGachaDisplayPopup.
        /// </summary>
        /// <description>
        /// ガチャラインナップ一覧ポップアップを表示.
        /// </description>
        /// <param name="_parent">Parent.</param>
        public static GachaDisplayPopup Show(Transform _parent, GachaModel _gachaModel)
        {
            GachaDisplayPopup popup = Popup.Create(1000f, 600f, (GameObject _go) =>
            {
                return _go.AddComponent<GachaDisplayPopup>();
            }) as GachaDisplayPopup;

            popup.transform.SetParent(_parent, false);
            popup.gachaModel = _gachaModel;

            return popup;
        }

        protected override void Awake ()
        {
            base.Awake ();
            transform.SetParent (transform.parent);

            StartCoroutine(Initialize());
        }

        private IEnumerator Initialize()
        {
            var displayOp = Resources.LoadAsync<GameObject>("Gacha/DisplayPopup");

            while (!displayOp.isDone)
            {
                yield return null;
            }

            // The model is read here, after the load loop, rather than at coroutine start, because
            // Awake runs inside AddComponent before Show assigns gachaModel.
            var display = Object.Instantiate(displayOp.asset as GameObject).GetComponent<GachaDisplay>();
            display.gachaModel = gachaModel;
            display.transform.SetParent(contents.transform, false);
        }

        protected override void Hide ()
        {
            base.Hide();
        }
    }
}
