/*
 * Test scene setup that, on start, requests a sprite sheet and sets a black background fog. It
 * also has helpers that load a character, fields and effects under rootTransform, lay out item
 * icons under uiRoot, and pack and unpack data with MessagePack. ReloadScene switches the fog to
 * red.
 */
using UnityEngine;
using System.Collections;

namespace Saga
{

    public class _TestEffectMain : MonoBehaviour
    {
        /** 表示親ノード */
        public Transform rootTransform;

        /** UIの親ノード */
        public RectTransform uiRoot;

        void Start()
        {
            // The coroutine only issues the load request and ends; the sprites arrive later, in
            // the callback.
            StartCoroutine(TestMultipleSprite());
            // The fog is set right away, without waiting for the sprite load.
            ShaderSetting.SetBackGroundFog(Color.black, 0.0f, 60.0f, 1.0f);
        }

        void Update()
        {

        }

        /**
         * キャラをロードして表示処理を行う.
         * ※これは確認用処理のためにプロセス側に作っていますが
         * 本来アプリに組み込む際はキャラ装備画面だったり各キャラが表示するシーン上に
         * この処理と同等の処理が入っていることになります
         */
        private void CreateCharacter()
        {
            string path = "Additional/Characters/Prefab/chr106_1";
            // The loaded prefab is handed to cbGetAssetBundleCharacter, which instantiates it.
            ResourceManager.Instance.GetAssetBundle(path, AssetType.COMMON, false, cbGetAssetBundleCharacter);
        }
        private void cbGetAssetBundleCharacter(Object _asset)
        {
            // ダウンロードセッション終了
            GameObject gameObject = Instantiate(_asset) as GameObject;

            // Without a root, the instance stays at the top level of the scene.
            if (rootTransform != null)
            {
                gameObject.transform.SetParent(rootTransform);
            }

            // アニメーション制御クラスのインスタンスを保持する
            CharacterBaseView view = gameObject.GetComponent<CharacterBaseView>();

            view.Init(null, null);
        }

        private void CreateField()
        {
        }

        private void cbGetAssetBundleField(Object _asset)
        {
            // ダウンロードセッション終了
            GameObject gameObject = Instantiate(_asset) as GameObject;

            if (rootTransform != null)
            {
                gameObject.transform.SetParent(rootTransform);
            }
        }

        private void CreateEffect()
        {
            string[] fxLabel = new string[]
            {
                null,
                "dmg_normal001",
                "dmg_normal002",
                "skill_trislash001",
                "atk_rear001",
                "death_normal001",
                "heal_normal001",
                null,
                null,
                "atk_front001",
                "atk_magic001",
                null
            };

            var fxName = fxLabel[10];

            if (fxName != null)
            {
            }
        }

        private void cbGetAssetBundleEffect(Object _asset)
        {
            // ダウンロードセッション終了
            GameObject gameObject = Instantiate(_asset) as GameObject;

            if (rootTransform != null)
            {
                gameObject.transform.SetParent(rootTransform);
            }
        }

        private IEnumerator TestMultipleSprite()
        {
            Saga.Singleton<ResourceManager>.Instance.GetAssetBundle("additional/images/icon_quest_001", AssetType.SPRITESHEET, false, (Object obj) =>
            {
                // Sub-assets are looked up by the sheet path and the sheet name, giving the
                // individual sprites cut from that sheet.
                var datas = ResourceManager.Instance.FetchWithSubAssets<Sprite>("additional/images/icon_quest_001", "icon_quest_001");

                foreach (var item in datas)
                {
                }
            });
            yield break;
        }

        private void DebugPrintItemHolder()
        {
            var itemHolder = GameManager.Instance.itemHolder;

            int count = 0;

            foreach (var itemId in itemHolder.GetOwnItemIds(ItemConst.Category.ORB_AND_CORE))
            {
                var item = itemHolder.Get(itemId);

                if (item.category == ItemConst.Category.ORB_AND_CORE)
                {
                }

                var icon = ItemHelper.CreateIcon(item, ItemIcon.DefineParts.AMOUNT);
                var go = icon.gameObject;

                go.transform.SetParent(uiRoot.transform, false);
                // count++ is read before it increments, so icons sit at x offsets 0, 100, 200 and
                // so on from their own local position.
                go.transform.localPosition += new Vector3(100 * count++, 0, 0);
            }
        }

        private void TestMsgPack()
        {
            // テスト実装
            // 本来はセーブ・ロードをしたいが、セーブ先がApplication.persistentDataPathなのでやりにくい
            var msgPack = new MsgPack.BoxingPacker();
            // Packs the nested array 1, 2, [3, 4] into MessagePack bytes, which the next step
            // unpacks again.
            var packed = msgPack.Pack(new object[] { 1, 2,
            new object[] {
                3,
                4,
                }
            });

            var unpacked = msgPack.Unpack(packed);
        }

        public void ReloadScene()
        {
            // Same fog range and weight as in Start; only the colour changes.
            ShaderSetting.SetBackGroundFog(Color.red, 0.0f, 60.0f, 1.0f);
        }
    }
}
