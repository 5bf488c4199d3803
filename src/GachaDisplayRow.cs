/*
 * Fills one row of an infinite-scroll list with up to six lineup icons taken from the owning
 * display's model. UpdateItem clears the row, asks the display for the first content index, and
 * starts a chain. CreateIcons handles one content, and the callback it passes on calls CreateIcons
 * for the next index, so icons are built one after another and appended in list order. Character
 * and equipment contents load an icon in a coroutine and may add a badge prefab; item and unknown
 * contents add nothing and move on at once.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Saga.InfiniteScrolls;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
    public class GachaDisplayRow : UIBehaviour, InfiniteScrolls.Item
    {
        [SerializeField]
        private GachaDisplay display;

        /// <summary>
        /// 行リストの更新
        /// </summary>
        public void UpdateItem(int count)
        {
            // A recycled row gets UpdateItem again while an earlier chain may still be loading,
            // and stopping coroutines keeps that chain from appending icons for the old position
            // to this row.
            StopAllCoroutines();

            // 子オブジェクト削除
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }

            // 配置する行の位置を探る
            var contentIndex = display.CountToIndex(count, 0);

            // アイコン配置
            CreateIcons(contentIndex, contentIndex + 6 - 1);
        }

        /// <summary>
        /// コンテンツのアイコン生成
        /// </summary>
        /// <param name="_index">コンテンツの表示位置</param>
        private void CreateIcons(int _index, int _maxIndex)
        {
            // A row covers six consecutive contents, so for a first index of 12 the chain runs
            // over 12 to 17. This check ends it past the last slot or at the end of
            // displayContents, so a short final row just stops.
            if (_maxIndex < _index || display.gachaModel.displayContents.Count <= _index)
            {
                return;
            }

            var displayContent = display.gachaModel.displayContents[_index];
            // The callback is invoked only after this content's icon is fully built, which keeps
            // icon order equal to content order.
            Action callback = () =>
            {
                // 次のコンテンツの表示
                CreateIcons(_index + 1, _maxIndex);
            };

            switch (displayContent.contentType)
            {
                case 4:
                    {
                        // キャラクター
                        var data = display.gachaModel.charactersMaster[displayContent.contentId];
                        var chara = Character.Create(new Dictionary<string, object>{
                            {"character_id", data["character_id"].AsInt},
                            {"star", data["star"].AsInt},
                            {"type", data["type"].AsInt},
                        });
                        // アイコン生成
                        StartCoroutine(CreateCharacterIconCroutine(chara, displayContent, callback));
                    }
                    break;
                case 8:
                    {
                        // 装備
                        var data = display.gachaModel.equipmentsMaster[displayContent.contentId];
                        var equipment = Equipment.Create(new Dictionary<string, object>{
                            {"equipment_id", data["equipment_id"].AsInt},
                            {"star", data["star"].AsInt},
                            {"auto_skill_id", data["auto_skill_id"].AsInt},
                        });
                        // アイコン生成
                        StartCoroutine(CreateEquipmentIconCroutine(equipment, displayContent, callback));
                    }
                    break;
                // An item content starts no coroutine, so the callback is called directly to
                // continue with the later contents in this row; the same happens for any unknown
                // type.
                case 3:
                    {
                        // アイテム（表示なし）
                        callback();
                    }
                    break;
                default:
                    callback();
                    break;
            }
        }

        private IEnumerator CreateCharacterIconCroutine(Character _chara, GachaModel.DisplayContent _displayContent, Action _callback)
        {
            var charaIcon = CharacterHelper.CreateIcon(_chara, CharacterRawIcon.DefineParts.SIMPLE_ICON);
            while (charaIcon.isLoading)
            {
                yield return null;
            }

            charaIcon.ChangeScale(1.2f);
            charaIcon.transform.SetParent(transform, false);

            // AddGachaIcons is an iterator, and walking it here yields a frame each time it waits
            // on the badge load, so the callback fires only after the badge is attached.
            foreach (var _ in AddGachaIcons(charaIcon.transform, _displayContent))
            {
                yield return null;
            }

            if (_callback != null)
            {
                _callback();
            }
        }

        /// <summary>
        /// Mirrors the character coroutine, differing only in the helper and icon type used.
        /// </summary>
        private IEnumerator CreateEquipmentIconCroutine(Equipment _equipment, GachaModel.DisplayContent _displayContent, Action _callback)
        {
            var equipmentIcon = EquipmentHelper.CreateIcon(_equipment, EquipmentIcon.DefineParts.SIMPLE_ICON, false);
            while (equipmentIcon.isLoading)
            {
                yield return null;
            }

            equipmentIcon.ChangeScale(1.2f);
            equipmentIcon.transform.SetParent(transform, false);

            foreach (var _ in AddGachaIcons(equipmentIcon.transform, _displayContent))
            {
                yield return null;
            }

            if (_callback != null)
            {
                _callback();
            }
        }

        /// <summary>
        /// Adds the badge prefab under an icon when IsAddIcon is true, loading it from Resources
        /// and turning on only the New, Limited and RateUp children whose flags are set. When
        /// IsAddIcon is false nothing is loaded.
        /// </summary>
        private IEnumerable AddGachaIcons(Transform _parent, GachaModel.DisplayContent _displayContent)
        {
            if (!_displayContent.IsAddIcon())
            {
                yield break;
            }

            var loadOp = Resources.LoadAsync("Gacha/GachaIcons");
            while (!loadOp.isDone)
            {
                yield return null;
            }

            var prefab = loadOp.asset as GameObject;
            var go = UnityEngine.Object.Instantiate(prefab);

            if (_displayContent.isNew)
            {
                go.transform.Find("New").gameObject.SetActive (true);
            }
            if (_displayContent.isLimitedTime)
            {
                go.transform.Find("Limited").gameObject.SetActive (true);
            }
            if (_displayContent.isRateUp)
            {
                go.transform.Find("RateUp").gameObject.SetActive (true);
            }

            go.transform.SetParent(_parent, false);
        }
    }
}
