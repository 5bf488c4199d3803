/*
 * Shows a recommendation or confirmation popup whose message comes from a shared
 * "UI/Popup/Recommend" prefab and whose OK action depends on the chosen Type. Show only creates an
 * empty popup, so the caller must then call SetContents, which builds the prefab, passes the type
 * and parameters to UIRecommend, and wires OK for the MANA, GEM and STAMINA_NOT_ENOUGH types. The
 * gem shop and stamina-charge popups opened from OK are parented under the transform given to
 * SetTransformParent, so that call should also come before OK is pressed. Closing goes through the
 * overridden Hide, which sends SHOP_CLOSE popups back a scene.
 */
namespace Saga {
  using SimpleJSON;
  using UnityEngine;
  using UnityEngine.UI;
  using System;
  using System.Collections.Generic;
  using System.Collections;
  using UnityEngine.Events;

  public class RecommendPopup : Popup {
    /// <summary>
    /// Selects the message that UIRecommend shows. Only MANA, GEM and STAMINA_NOT_ENOUGH get an OK
    /// action inside this class; for every other value the caller supplies one through
    /// SetOnOKAction.
    /// </summary>
    public enum Type {
      MANA,
      GEM,
      TOKEN,
      AMOUNT,
      PLAYER_LEVEL,
      RANDOM,
      CHARACTER_STAR,
      SHOP_CLOSE,
      LIMIT_ITEM,
      LIMIT_GEM,
      LIMIT_STAMINA,
      LIMIT_EQUIPMENT,
      STAMINA_NOT_ENOUGH,
      CANCEL_EDIT_AVATAR,
      GUILD_JOIN_REQUEST,
      GUILD_CANCEL_JOIN_REQUEST,
      GUILD_INVITE_ONLY,
      GUILD_CANNOT_JOIN_WITH_MASTER,
      GUILD_CANNOT_JOIN_WITH_MAX,
      GUILD_CANNOT_APPROVE_WITH_MAX,
      GUILD_JOINED,
      GUILD_JOIN_REQUESTED,
      GUILD_LEFT_DONE,
      GUILD_LEFT,
      GUILD_LEFT_FOR_MASTER,
      GUILD_BREAK_UP_ONLY_MASTER,
      GUILD_CHANGE_ONLY_MASTER,
      GUILD_CONFIRM_BREAK_UP,
      GUILD_CONFIRM_BREAK_UP_AGAIN,
      GUILD_BREAK_UP,
      GUILD_CREATE,
      GUILD_CANCEL_ENROLL_PLAYER,
      GUILD_APPROVE_ENROLL,
      GUILD_APPROVED_ENROLL,
      GUILD_CONFIRM_REMOVE_ROLE,
      GUILD_REMOVE_ROLE,
      GUILD_APPOINTMENT_ROLE,
      GUILD_CHANGE_ROLE,
      GUILD_CONFIRM_REMOVE_MEMBER,
      GUILD_REMOVE_MEMBER,
      GUILD_CONFIRM_JOIN_REQUEST_WITH_CANCEL,
      GUILD_CONFIRM_JOIN_REQUEST_WITH_LEFT,
      GUILD_CONFIRM_JOIN_GUILD_WITH_CANCEL,
      GUILD_CONFIRM_CREATE_GUILD_WITH_CANCEL,
      GUILD_CONFIRM_LEFT_GUILD_AGAIN,
      GUILD_CHANGE_MASTER_TO_YOU,
      GUILD_CHANGE_MASTER_TO_OTHER,
      GUILD_CONFIRM_DELETE_WAITING_PLAYER,
      SHOP_LOCKED,
      SEND_MESSAGE,
      ARE_YOU_SURE,
      INVENTORY_NEED_5STAR,
      SOLD,
      SOLD_BLACKSMITH,
      CHARA_GO_TO_CHARACTER_QUEST,
      CHARA_GO_TO_CHARACTER_QUEST_PLUS,
      CHARA_GO_TO_SHOP,
      CHARA_DONT_OPEN_CHARACTER_QUEST,
      CHARA_EVOLUTION,
      ARENA_INCREASES_OVER_TIME,
      GUILD_CHANGE_MASTER,
      GUILD_CHANGE_MASTER_FAILED
    }

    /// <summary>
    /// Stays AMOUNT until SetContents runs; Hide reads it to decide between going back a scene and
    /// a normal close.
    /// </summary>
    private Type type = Type.AMOUNT;

    /// <summary>
    /// Stays null until SetTransformParent runs; the gem shop and stamina-charge popups are
    /// attached under it.
    /// </summary>
    private Transform transformParent;
    /// <summary>
    /// Set in SetContents. SetOnOKAction forwards to it, so SetContents must run before any OK
    /// action is set.
    /// </summary>
    private UIRecommend uiRecommend;

    /// <summary>
    /// Kept between presses of OK and reused only while it reports initilized; otherwise
    /// ShowStaminaShopProgress replaces it.
    /// </summary>
    private StaminaShop  staminaShop;
    /// <summary>
    /// Returns a popup with no contents yet; SetContents must be called next.
    /// </summary>
    public static RecommendPopup Show(float _width = 600, float _height = 350) {
      var popup = Popup.Create(_width, _height, (GameObject _gameObject) => {
          return _gameObject.AddComponent<RecommendPopup>();
      }) as RecommendPopup;

      return popup;
    }

    public void SetContents(Type _type, Dictionary<string, object> _params = null) {
      type = _type;

      // 中身取り込み
      var partsObject = Instantiate(Resources.Load<UnityEngine.GameObject>("UI/Popup/Recommend"));
      // Passing false keeps the prefab's local layout relative to the contents area instead of its
      // world position.
      partsObject.transform.SetParent(contents.transform, false);
      uiRecommend = partsObject.GetComponent<UIRecommend>();
      uiRecommend.Initilize(_type, _params);

      // UIRecommend closes the popup through this class's Hide, so the SHOP_CLOSE override also
      // applies to its buttons.
      uiRecommend.SetHideAction(Hide);
      switch(_type) {
      case Type.MANA:
        SetOnOKAction(() => {
            // Manaショップへ誘導
            SceneManager.Instance.LoadScene(SceneManager.SceneId.SHOP, null);
        });
        break;
      case Type.GEM:
        SetOnOKAction(ShowGemShop);
        break;
      case Type.STAMINA_NOT_ENOUGH:
        SetOnOKAction(ShowConfirmStaminaChargePopup);
        break;
      }
    }

    /// <summary>
    /// Stores the parent for later child popups and also moves this popup under it, keeping the
    /// local layout.
    /// </summary>
    public void SetTransformParent(Transform _transform) {
      transformParent = _transform;
      transform.SetParent(transformParent, false);
    }

    /// <summary>
    /// Shows the loading overlay, loads the gem shop asset bundle, and in the callback instantiates
    /// the fetched prefab, opens it under transformParent and removes the overlay. This popup
    /// itself is not hidden.
    /// </summary>
    public void ShowGemShop() {
      LoadingManager.Instance.ShowLoading(1.0f);
      Singleton<ResourceManager>.Instance.GetAssetBundle(GemShopPopup.gemShopPath, AssetType.COMMON, false,(_ab) => {
          var obj = GameObject.Instantiate<GameObject>((GameObject)Singleton<ResourceManager>.Instance.Fetch(GemShopPopup.gemShopPath));
          var gemShop = obj.GetComponent<UIGemShop>();
          GemShopPopup.Show(gemShop, transformParent);
          LoadingManager.Instance.HideLoading();
      });
    }

    public void ShowConfirmStaminaChargePopup(){
      StartCoroutine (ShowStaminaShopProgress());
    }

    /// <summary>
    /// Creates a new StaminaShop when there is none or the cached one is not initialized, then
    /// waits until it is ready. It shows the charge confirmation under transformParent, removes the
    /// overlay, and only then hides this popup.
    /// </summary>
    IEnumerator ShowStaminaShopProgress(){
      LoadingManager.Instance.ShowLoading (1.0f);
      if (staminaShop == null || !staminaShop.initilized) {
        this.staminaShop = new StaminaShop ();
      }
      // Yields once per frame; if the shop never becomes initialized, the overlay and this popup
      // stay up.
      while (!this.staminaShop.initilized) {
        yield return null;
      }
      var popup = ConfirmStaminaChargePopup.Create ();
      popup.transform.SetParent (transformParent, false);
      popup.SetContents (this.staminaShop);
      LoadingManager.Instance.HideLoading ();
      Hide ();
    }

    /// <summary>
    /// For SHOP_CLOSE, closing leaves the current scene and the base close is not run; every other
    /// type closes normally.
    /// </summary>
    protected override void Hide() {
      if (type == Type.SHOP_CLOSE) {
        SceneManager.Instance.BackScene();
      } else {
        base.Hide();
      }
    }

    public void SetOnOKAction(UnityAction _action) {
      uiRecommend.SetOnOKAction(_action);
    }
  }
}
