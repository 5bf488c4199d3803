/*
 * Shows the quests where an orb can be obtained, as a list of rows cloned from a hidden template.
 * Initialize first destroys rows left from an earlier call. It then waits until the quest map
 * holder is ready, because CreateQuestList compares each quest against the player's current quest
 * progress. CreateQuestList asks the item holder for the orb's quest entries and builds one row
 * per entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
  public class HowToGet : MonoBehaviour
  {
    // eventMap UIシンボル
    private const string MAP_SYMBOL_PATH = "Additional/Images/icon_quest_001";

    // 見本
    [SerializeField] private OrbHowToGetObjectParts originalParts = null;
    // 親
    [SerializeField] private Transform listParent = null;
    // どこでも入手できない
    [SerializeField] private Text textNoQuest = null;

    // 作成したものを格納
    private List<GameObject> createdItems = new List<GameObject>();

    void Awake()
    {
      // The template stays hidden so that only its clones appear in the list.
      originalParts.gameObject.SetActive(false);
    }

    /**
     * 初期化
     */
    public IEnumerator Initialize(int _itemId)
    {
      this.textNoQuest.text = I18n.Instance.t("message_no_getable_place", "character_list");

      this.textNoQuest.gameObject.SetActive(false);

      SessionBase.EventHandler packetDispatchHandler = Network.Instance.GetPacketHandler(this);
      Network.Instance.RegisterPacketHandler(packetDispatchHandler);

      // Rows from a previous call are destroyed so that repeated calls do not stack lists.
      for (int i = 0; i < createdItems.Count; i++)
      {
        GameObject.Destroy(createdItems[i]);
      }
      createdItems.Clear();

      if (!GameManager.Instance.questMapHolder.IsInitialized())
      {
        GameManager.Instance.questMapHolder.Initialize();
        // Polls once per frame until the holder reports it is ready.
        while(!GameManager.Instance.questMapHolder.IsInitialized())
        {
          yield return null;
        }
      }

      CreateQuestList(_itemId);

      Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
      yield return null;
    }

    /**
     * クエストの作成
     */
    public void CreateQuestList(int _orbId)
    {
      GameManager.Instance.itemHolder.GetOrbHowToData(_orbId,(List<OrbHowToGetObject> _list, bool _flag) =>
      {
        if (_flag)
        {
          var currentData = GameManager.Instance.questMapHolder.GetQuestMaps();
          for (int i = 0; i < _list.Count; i++)
          {
            var create = Instantiate(originalParts);
            create.transform.SetParent(listParent, false);
            create.gameObject.SetActive(true);
            createdItems.Add(create.gameObject);
            // The first argument marks whether the quest has been reached. With a current quest of
            // 12, an entry for quest 10 gives true and an entry for quest 15 gives false.
            create.Initialize(
                              currentData.GetCurrentQuestId() >= _list[i].questId,
                              _list[i].questId,
                              _list[i].chapterId,
                              _list[i].questIconId,
                              string.Format(I18n.Instance.t("the_chapter", string.Empty), _list[i].chapterId.ToString().ToString()),
                              I18n.Instance.t("title_" + _list[i].questId, "quest")
                              );
          }
          // The rows and this text change only when the lookup reports data for the orb.
          textNoQuest.gameObject.SetActive(_list.Count == 0);
        }
      });
    }
  }
}
