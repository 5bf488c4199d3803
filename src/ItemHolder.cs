/*
 * Keeps the player's items, orb details and the combine tree, and answers crafting questions from
 * them. Initialize requests the full item list from the game server, and ReceiveItemList fills the
 * items and sets the initialized flag. The make-status and craft-amount methods read item amounts
 * and the combine tree together. They need SetUpCombines to have run, because Kill clears the
 * tree. Orb sources come from a tab-separated master asset that is loaded on first lookup and
 * cached in orbHowToGetData; Kill does not clear this cache.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MiniJSON;

namespace Saga
{
  public class ItemHolder : GameManager.IStateChange, IDataHolder<Item, int>
	{
    public enum CombineState
    {
      NO_COMBINE  = 0,
      COMBINABLE  = 1
    }

    private Dictionary<int, Item> items = new Dictionary<int, Item>();
    private Dictionary<int, OrbDetail> orbDetails = new Dictionary<int, OrbDetail>();
    private CombineTree combines;
    private SessionBase.EventHandler packetDispatchHandler;
    private bool isInitialized = false;
    /// <summary>
    /// Maps an orb id to the distinct quest and chapter pairs where it can be obtained.
    /// </summary>
    private Dictionary<int, List<OrbHowToGetObject>> orbHowToGetData = new Dictionary<int, List<OrbHowToGetObject>>();

    /// <summary>
    /// The true argument makes any use of this property a compile error.
    /// </summary>
    [Obsolete("Please Use GameManager.Inatance.XXXXX", true)]
    public static ItemHolder Instance
    {
      get { return GameManager.Instance.itemHolder; }
    }

    public ItemHolder()
    {
      // Registered here and removed in Kill, so packets are dispatched to this instance for its
      // whole life.
      this.packetDispatchHandler = Network.Instance.GetPacketHandler(this);
      Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);

      I18n.Instance.Load("item");
    }

    public bool IsInitialized()
    {
      return this.isInitialized;
    }

    public bool IsInitializedCombines()
    {
      return this.combines != null && this.combines.isInitialized;
    }

    /// <summary>
    /// Clears the flag until ReceiveItemList runs for the new request.
    /// </summary>
    public void Initialize()
    {
      this.isInitialized = false;
      this.sendItemList();
      return;
    }

    public void Kill()
    {
      this.isInitialized = false;
      Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
      this.items.Clear();
      this.orbDetails.Clear();
      this.combines = null;
    }

    public Item Get(int _id)
    {
      if(!this.items.ContainsKey(_id))
      {
        // Unknown ids get a stored zero-amount item. After Get, Has returns true and the id
        // appears in Gets and GetOwnItemIds.
        this.items[_id] = Item.Create(_id, 0);
      }

      return this.items[_id];
    }

    public bool Has(int _id)
    {
      return this.items.ContainsKey(_id);
    }

    public Dictionary<int, Item> Gets()
    {
      return this.items;
    }

    public OrbDetail GetOrbDetail(int _itemId)
    {
      return orbDetails.ContainsKey(_itemId) ? orbDetails[_itemId] : null;
    }

    public void SetUpCombines()
    {
      this.combines = new CombineTree();
    }

    /// <summary>
    /// Needs SetUpCombines to have run. This applies to every method that reads combines.
    /// </summary>
    public CombineState GetCombineState(int _itemId)
    {
      return this.combines.HasChildren(_itemId) ? CombineState.COMBINABLE : CombineState.NO_COMBINE;
    }

    public Dictionary<int, int> GetChildren(int _itemId)
    {
      return this.combines.GetChildren(_itemId);
    }

    public Dictionary<int, int> GetChildrenRecursive(List<int> _itemIds)
    {
      return this.combines.GetChildrenRecursive(_itemIds);
    }

    /**
     * 合成状態を更新する.
     * 再帰処理であることに注意.(0で初期化するバグ解消のため、値を初期化できるタイミングで記録しておく必要がある)
     */
    public void UpdateMakeStatus(int _itemId, Action<Item.MakeStatus> _setAction, List<int> _ignoreList)
    {
      // The ignore list collects child ids whose status has already been refreshed during this
      // recursive pass, so each child is refreshed only once.
      if(_ignoreList.IndexOf(_itemId) != -1)
      {
        return;
      }

      Item item = this.Get(_itemId);

      // An owned item is HAVE regardless of its recipe.
      if(0 < item.amount)
      {
        _setAction(Item.MakeStatus.HAVE);
        return;
      }

      if (!this.combines.HasChildren(item.id))
      {
        _setAction(Item.MakeStatus.NONE);
        return;
      }

      Dictionary<int, int> children = this.combines.GetChildren(item.id);
      // Children still in NONE are re-evaluated first, so the loop below reads fresh statuses.
      foreach(int childId in children.Keys)
      {
        Item childItem = GameManager.Instance.itemHolder.Get(childId);

        if(childItem.makeState == Item.MakeStatus.NONE)
        {
          childItem.UpdateMakeStatus(null);
          _ignoreList.Add(childItem.id);
        }
      }

      foreach(KeyValuePair<int, int> data in children)
      {
        int childId = data.Key;
        int consumptionAmount = data.Value;
        Item childItem = this.Get(childId);

        // Any child in NONE, or short of the amount the recipe consumes, makes the parent NONE.
        // Statuses not listed here do not block.
        switch(childItem.makeState)
        {
          case Item.MakeStatus.NONE:
            _setAction(Item.MakeStatus.NONE);
            return;

          case Item.MakeStatus.CRAFTABLE:
          case Item.MakeStatus.HAVE:
            {
              // The owned amount plus the amount that can be crafted counts toward the recipe.
              int availableAmount = childItem.amount + childItem.craftableAmount;
              if(availableAmount < consumptionAmount)
              {
                _setAction(Item.MakeStatus.NONE);
                return;
              }
            }
            break;
        }
      }

      _setAction(Item.MakeStatus.CRAFTABLE);
    }

    /// <summary>
    /// Returns the number of times the recipe can be made, limited by its scarcest child. For
    /// example, child A has 3 owned and 2 craftable with 2 needed, so floor(5/2) = 2. Child B has 7
    /// owned with 3 needed, so floor(7/3) = 2. The result is 2. An item with no recipe gives 0.
    /// </summary>
    public int CalculateCraftAmount(int _itemId)
    {
      if(!this.combines.HasChildren(_itemId))
      {
        return 0;
      }

      int result = int.MaxValue;

      foreach(KeyValuePair<int, int> data in this.combines.GetChildren(_itemId))
      {
        int childId = data.Key;
        int consumptionAmount = data.Value;
        Item childItem = this.Get(childId);

        int availableAmount = childItem.amount + childItem.craftableAmount;

        result = UnityEngine.Mathf.Min(result, UnityEngine.Mathf.FloorToInt((float)availableAmount / (float)consumptionAmount));

        // Stops as soon as any child allows no craft.
        if(result <= 0)
        {
          return 0;
        }
      }

      return result;
    }

    public void UpdateParentMakeStatus(int _itemId)
    {
      if(!this.combines.HasParents(_itemId))
      {
        return;
      }

      // Parents in NONE are left unchanged; only the others are re-evaluated.
      foreach(int parent in this.combines.GetParents(_itemId))
      {
        Item item = this.Get(parent);

        if(item.makeState == Item.MakeStatus.NONE)
        {

        }
        else
        {
          item.UpdateMakeStatus(null);
        }
      }
    }

    public void UpdateMakeStatus(List<int> _itemIds)
    {
      foreach(int id in _itemIds)
      {
        this.Get(id).UpdateMakeStatus(null);
      }
    }

    // アイテムのIDリストを取得(全てのカテゴリを纏めたフォルダは、例外的に「ALL」で検索すること)
    public List<int> GetOwnItemIds(ItemConst.Category _category)
    {
      List<int> itemIds = null;

      if(_category == ItemConst.Category.ALL)
      {
        itemIds = this.items.Select(t => t.Key).ToList();
      }
      else
      {
        itemIds = this.items.Where(t => t.Value.category == _category).Select(t => t.Key).ToList();
      }
        
      return itemIds;
    }

    // アイテム一覧要求
    private void sendItemList()
    {
      Network.Instance.GameServer.Send2(PacketMessage.Create(
        PacketMessage.TYPE.GAME_ITEM_ITEM_LIST,
        null,
        (int)Network.DecodeMode.UN_SECURE
      ));
    }

    // アイテム一覧受信
    public void ReceiveItemList(IMessage _msg)
    {
      Dictionary<string, object> json = _msg.MessageData;
      // The items field holds a JSON string that is parsed a second time into a map of item
      // entries.
      Dictionary<string, object> itemsData = (Dictionary<string, object>)Json.Deserialize(json["items"].ToString());

      foreach (KeyValuePair<string, object> pair in itemsData)
      {
        this.AddItemInstance((Dictionary<string, object>)pair.Value);
      }

      this.isInitialized = true;
    }

    // リスト内のアイテム情報要求
    public void SendItemIds(List<int> _itemIds)
    {
      Dictionary<string, object> arg = new Dictionary<string, object>();
      arg["item_ids"] = _itemIds;

      Network.Instance.GameServer.Send2(PacketMessage.Create(
        PacketMessage.TYPE.GAME_ITEM_ITEM,
        arg,
        (int)Network.DecodeMode.UN_SECURE
      ));
    }

    public void AddItemInstance(Dictionary<string, object> _data)
    {
      int itemId = _data["item_id"].ToInt();
      Item item;

      // An existing item keeps its instance, and both branches apply the server parameters.
      if(this.Has(itemId))
      {
        item = this.Get(itemId);
      }
      else
      {
        item = Item.Create(itemId, _data["amount"].ToInt());
        this.items.Add(itemId, item);
      }

      item.UpdateByServerParameters(_data);
    }

    public List<Item> GetRedeemItems()
    {
      // Matches ids from 10001 through 10999 inclusive that have a positive amount.
      return this.Gets().Values.Where(item => 10001 <= item.id && item.id <= 10999 && item.amount > 0).ToList();
    }

    public List<Item> GetRedeemSoulItems()
    {
      // Collects the evolution item id of each final-evolution character and keeps the owned items
      // among them.
      var ids = GameManager.Instance.charactersHolder.GetFinalEvolutionCharacters().Select(character => character.GetEvolutionItemId()).ToList();

      return this.Gets().Values.Where(item => ids.Contains(item.id) && item.amount > 0).ToList();
    }

    public void SendOrbDetails(List<int> _itemIds)
    {
      // Only ids judged to be in the ORB category are requested. When none are left, nothing is
      // sent.
      List<int> orbs = _itemIds.FindAll(delegate(int _id)
      {
        return ResourceManager.JudgeOrbCategory(_id) == ItemConst.OrbCategory.ORB;
      });

      if(orbs.Count == 0)
      {
        return;
      }

      Dictionary<string, object> arg = new Dictionary<string, object>();
      arg["item_ids"] = orbs;

      Network.Instance.GameServer.Send2(PacketMessage.Create(
        PacketMessage.TYPE.GAME_ITEM_ORB_DETAIL,
        arg,
        (int)Network.DecodeMode.UN_SECURE
      ));
    }

    [PacketDispatch((int)PacketMessage.TYPE.GAME_ITEM_ORB_DETAIL)]
    public PacketResult ReceiveOrbDetails(IMessage _msg)
    {
      if(!_msg.IsStateOK)
      {
        // On a failed state, no stored detail is touched.
        return PacketResult.POPUP_FAILURE;
      }

      Dictionary<string, object> json = (Dictionary<string, object>)Json.Deserialize(_msg.MessageData["orb_masters"].ToString());

      foreach(KeyValuePair<string, object> pair in json)
      {
        int itemId = pair.Key.ToInt();
        Dictionary<string, object> detailData = pair.Value as Dictionary<string, object>;
        OrbDetail detail;

        // An existing detail object is updated in place, so references held elsewhere see the new
        // values.
        if(!this.orbDetails.TryGetValue(itemId, out detail))
        {
          detail = new OrbDetail();
          this.orbDetails.Add(itemId, detail);
        }

        detail.UpdateDetail(detailData);
      }

      return PacketResult.SUCCESS;
    }

    /* マスター解析コールバック */
    public void OrbHowToGetCallBack(object _ab)
    {
      // Each line holds quest id, chapter id and quest icon id, followed by orb ids. For example,
      // the line "5, 2, 7, 101, 0, 102" separated by tabs adds the entry (5, 2, 7) to orbs 101 and
      // 102.
      UnityEngine.TextAsset bytes = _ab as UnityEngine.TextAsset;
      System.IO.StringReader reader = new System.IO.StringReader(bytes.text);
      string tmp;

      while (reader.Peek() > -1)
      {
        tmp = reader.ReadLine();
        var splitName = tmp.Split('\t');
        var questId = splitName[0].ToInt();
        var chapterId = splitName[1].ToInt();
        var questIconId = splitName[2].ToInt();

        for (int i = 3; i < splitName.Length; i++)
        {
          var orbId = splitName[i].ToInt();
          // A zero in an orb column is skipped.
          if (orbId == 0)
          {
            continue;
          } 
          else if (!orbHowToGetData.ContainsKey(orbId))
          {
            List<OrbHowToGetObject> questList = new List<OrbHowToGetObject>();
            questList.Add(new OrbHowToGetObject(questId, chapterId, questIconId));
            orbHowToGetData.Add(orbId, questList);
          }
          else
          {
            List<OrbHowToGetObject> allot = orbHowToGetData[orbId];
            bool flag = false;

            for (int count = 0; count < allot.ToArray().Length; count++)
            {
              // Duplicates are detected on quest and chapter only. A repeated pair with a
              // different icon is dropped, and the first icon seen is kept.
              if (allot[count].questId == questId && allot[count].chapterId == chapterId)
              {
                flag = true;
                break;
              }
            }
            if (flag == false)
            {
              orbHowToGetData[orbId].Add(new OrbHowToGetObject(questId, chapterId, questIconId));
            }
          }
        };
      }
    }

    /** どこで入手できるか取得*/
    public void GetOrbHowToData(int _orbId, System.Action<List<OrbHowToGetObject>, bool> action)
    {
      // The master is loaded only while the cache is empty. If the asset yields no entries, each
      // call loads it again.
      if (orbHowToGetData.Count == 0)
      {
        Saga.Singleton<ResourceManager>.Instance.GetAssetBundle(
                string.Format("Additional/Masters/orb_howtoget_master"),
                AssetType.COMMON,
                true,
                (UnityEngine.Object _ab) =>
                  {
                    OrbHowToGetCallBack(_ab);
                    if (orbHowToGetData.ContainsKey(_orbId))
                    {
                      // The caller receives the cached list instance itself, not a copy.
                      action(orbHowToGetData[_orbId], true);
                    }
                    else
                    {
                      // An orb with no entry gets null with false.
                      action(null, false);
                    }
                    return;
                  });
      }
      else if (orbHowToGetData.ContainsKey(_orbId))
      {
        action(orbHowToGetData[_orbId], true);
      }
      else
      {
        action(null, false);
      }
    }
  }
}
