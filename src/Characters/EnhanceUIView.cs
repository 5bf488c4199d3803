/*
 * Runs the hold-to-enhance interaction for one character: pressing starts an EnhanceProgress,
 * Update feeds it experience every frame while held, and releasing drains unfinished experience
 * back before the effect closes. EnhanceProgress holds the counts: experience, levels gained, and
 * the mana those levels cost, capped by the player's mana and level. The view draws a gauge, level
 * digits and particles from that state and shows the remaining mana. On release, gained levels go
 * to the server as a CHARA_ENHANCE packet; with no level gained, a popup explains why instead. The
 * level-up animation runs only once the reply arrives.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using Saga.Characters;

namespace Saga.Characters
{
/// <summary>
/// キャラクター強化UI
/// </summary>
public class EnhanceUIView : MonoBehaviour, IDisposable
{
  /// <summary>
  /// エンチャント状態
  /// </summary>
  private class EnhanceProgress
  {
    /// <summary>
    /// Outcome of one AddExp frame, read by Update to drive the gauge and kept for the release
    /// popup.
    /// </summary>
    public enum AddResult
    {
      NONE,
      LEVEL_UP,
      LEVEL_LIMIT,
      MANA_EMPTY,
    }
    /// <summary>
    /// Snapshots the character's level and experience at press time; the player's current mana and
    /// level become the spending and level caps.
    /// </summary>
    public EnhanceProgress(int _characterId, int _level, int _currentExp)
    {
      this.characterId = _characterId;
      // startLevel and startExp stay fixed so the code can tell whether any level was gained and
      // can restore the original gauge.
      this.currentLevel = this.startLevel = _level;
      this.currentExp = this.startExp = _currentExp;
      this.toNextExp = Character.GetToNextLevelExp(this.currentLevel);

      Player player = GameManager.GetPlayer();
      this.maxMana = player.mana;
      // A character can never be raised above the player's own level.
      this.maxLevel = player.level;
    }

    public int characterId { get; private set; }
    public int startLevel { get; private set; }
    public int currentLevel { get; private set; }
    public int maxLevel { get; private set; }
    public int startExp { get; private set; }
    public int currentExp { get; private set; }
    public int toNextExp { get; private set; }
    /// <summary>
    /// currentMana is the mana tied up so far, including the unfinished level; usedMana counts only
    /// completed levels.
    /// </summary>
    public int currentMana { get; private set; }
    public int usedMana { get; private set; }
    public int maxMana { get; private set; }
    public float progress
    {
      // Fraction of the current level filled, from 0 to 1; it reads 0 at the level cap or when no
      // experience is needed, so both count as an empty gauge.
      get { return (0 < toNextExp && maxLevel > currentLevel) ? ((float)currentExp / (float)toNextExp) : 0f; }
    }

    /// <summary>
    /// Adds about one level's worth of experience per _circlingSecond seconds, at least 1 per
    /// frame. Example: toNextExp 1000, deltaTime 0.016, _circlingSecond 0.5 gives size 0.032 and 32
    /// experience.
    /// </summary>
    public AddResult AddExp(float _circlingSecond)
    {
      float size = Time.deltaTime / _circlingSecond;
      int exp = Mathf.Max(1, Mathf.FloorToInt(this.toNextExp * size));

      // The level cap is checked before mana, so a capped character reports LEVEL_LIMIT even when
      // mana has also run out.
      if (this.maxLevel <= this.currentLevel)
      {
        return AddResult.LEVEL_LIMIT;
      }

      // When this frame's step would go over the player's mana, nothing is added, so the gauge
      // stops short rather than overspending.
      if (this.maxMana < this.currentMana + exp)
      {
        return AddResult.MANA_EMPTY;
      }

      this.currentExp += exp;
      // Each point of experience costs one point of mana, so the two counters rise together.
      this.currentMana += exp;

      if (this.toNextExp <= this.currentExp)
      {
        this.LevelUp();
        return AddResult.LEVEL_UP;
      }

      return AddResult.NONE;
    }

    /// <summary>
    /// Called every frame after release. It drains experience at the base CIRCLING_SECOND pace and
    /// lowers currentMana with it. It never goes below usedMana, so mana for completed levels stays
    /// committed.
    /// </summary>
    public void HabitSub()
    {
      float size = Time.deltaTime / CIRCLING_SECOND;
      int exp = Mathf.Max(1, Mathf.FloorToInt(this.toNextExp * size));
      this.currentExp = Mathf.Max(0, this.currentExp - exp);

      // An empty gauge, or the level cap, drops the held mana straight back to what completed
      // levels cost.
      if (this.progress <= 0)
      {
        this.currentMana = this.usedMana;
      }
      else
      {
        this.currentMana = Mathf.Max(this.usedMana, this.currentMana - exp);
      }
    }

    /// <summary>
    /// Charges the finished level into usedMana. The first level costs only its remainder: startExp
    /// 300 of toNextExp 1000 adds 700, while later levels add the full amount.
    /// </summary>
    public void LevelUp()
    {
      if (this.startLevel == this.currentLevel)
      {
        this.usedMana += this.toNextExp - this.startExp;
      }
      else
      {
        this.usedMana += this.toNextExp;
      }

      // Later levels start from zero, and any surplus experience carries over into the new level.
      this.startExp = 0;
      this.currentExp -= this.toNextExp;
      ++this.currentLevel;
      this.toNextExp = Character.GetToNextLevelExp(this.currentLevel);

      SoundPlayer.Instance.PlaySE(SoundPlayer.SE.LEVELUP_SE01);
    }

    /// <summary>
    /// True once at least one level has been gained, which is the only case in which a packet is
    /// sent.
    /// </summary>
    public bool IsSend()
    {
      return !(this.startLevel == this.currentLevel);
    }
  }

  #region Constant Fields
  // circle
  private const float ENHANCE_CIRCLE_WAIT_TIME = 0.6f;
  /// <summary>
  /// Seconds per level at the start of a press. After every MOD_CIRCLING_LEVEL levels it drops by
  /// SUB_CIRCLING_SECOND, down to a floor of MAX_CIRCLING_SECOND.
  /// </summary>
  private const float CIRCLING_SECOND = 0.5f;
  private const float MAX_CIRCLING_SECOND = 0.1f;
  private const float SUB_CIRCLING_SECOND = 0.1f;
  private const int MOD_CIRCLING_LEVEL = 2;
  #endregion

  #region Serialize Fields
  [SerializeField]
  private UnityEngine.ParticleSystem enhanceToParticle;
  [SerializeField]
  private UnityEngine.ParticleSystem enhanceToTail;
  [SerializeField]
  private UnityEngine.ParticleSystem enhanceFromParticle;
  [SerializeField]
  private UnityEngine.ParticleSystem enhanceTopParticle;
  #endregion

  #region Private Fields
  /// <summary>
  /// These are filled from the loaded effect prefab in InitEffect and stay null until that load
  /// finishes.
  /// </summary>
  private GameObject enhanceAnimGo;
  private Image enhanceCircle;
  private ImageChanger enhanceLevelOneDigitText;
  private ImageChanger enhanceLevelTwoDigitText;
  private ImageChanger enhanceLevelThreeDigitText;
  private Animator enhanceAnimator;
  /// <summary>
  /// Seconds left to hold the gauge full after a level-up before experience flows again.
  /// </summary>
  private float enhanceCircleWait;

  private float currentCirclingSecond = CIRCLING_SECOND;
  #endregion

  #region Serialize Fields
  [SerializeField]
  private Text manaValue;
  [SerializeField]
  private CharactersUIViewModel viewModel;
  [SerializeField]
  private CharacterStatusSummary statusSummary;
  [SerializeField]
  private GlobalPlayerHeader playerHeader;
  [SerializeField]
  private LevelUpCharacterUIView levelUpUiView;
  #endregion

  #region Private Fields
  // packet
  private SessionBase.EventHandler packetDispatchHandler;

  // multi-enhance
  private EnhanceProgress progress;
  /// <summary>
  /// Last limit hit during the press, used on release to choose a popup.
  /// </summary>
  private EnhanceProgress.AddResult enhanceResult;

  // input
  private bool isPress;

  // effect
  private bool isEffectInit;
  /// <summary>
  /// Set when the packet is sent and run by ReceiveCharacterEnhance once the server confirms.
  /// </summary>
  private System.Action enhancedAction;
  #endregion

  #region Unity Methods
  private void Awake()
  {
    // The handler is registered for this view's lifetime and removed in Dispose, which runs
    // because the view is registered as a disposable with the scene.
    this.packetDispatchHandler = Network.Instance.GetPacketHandler(this);
    Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);

    SceneManager.Instance.SetDisposable(this);
  }

  private void Start()
  {
    this.SetManaText(false);
    this.StopEffect();
  }

  private void OnEnable()
  {
    InitEffect();
  }
  #endregion

  #region Private Methods
  /// <summary>
  /// Loads the level-up effect prefab asynchronously and marks the view ready only inside the
  /// callback. Until then, and for good if the asset is missing, OnPointerDown ignores presses.
  /// </summary>
  private void InitEffect()
  {
    if(this.isEffectInit)
    {
      return;
    }

    if(this.enhanceAnimGo == null)
    {
      string modelPath = "Additional/Effects/Scenes/Characters/CharaLevelup";
      if(Singleton<ResourceManager>.Instance.IsExist(modelPath))
      {
        Singleton<ResourceManager>.Instance.GetAssetBundle(modelPath, AssetType.COMMON, false, (res) =>
        {
          // The load can finish after this component is destroyed; Unity's overloaded null check
          // catches that.
          if(this == null || this.gameObject == null)
          {
            return;
          }

          GameObject obj = Instantiate(res) as GameObject;
          obj.transform.SetParent(this.transform, false);
          this.enhanceAnimGo = obj;
          this.enhanceAnimator = this.enhanceAnimGo.GetComponent<Animator>();
          // The prefab must contain the children gage, level/Value1, level/Value2 and
          // level/Value3, or these lookups fail.
          this.enhanceCircle = this.enhanceAnimGo.transform.FindChild("gage").GetComponent<Image>();
          this.enhanceLevelOneDigitText = this.enhanceAnimGo.transform.FindChild("level/Value1").GetComponent<ImageChanger>();
          this.enhanceLevelTwoDigitText = this.enhanceAnimGo.transform.FindChild("level/Value2").GetComponent<ImageChanger>();
          this.enhanceLevelThreeDigitText = this.enhanceAnimGo.transform.FindChild("level/Value3").GetComponent<ImageChanger>();
          this.enhanceAnimGo.SetActive(false);

          this.isEffectInit = true;
        });
      }
    }
    else
    {
      this.isEffectInit = true;
    }
  }

  /// <summary>
  /// While pressed, Update waits out any level-up pause and then adds experience. After release, it
  /// drains experience until the gauge is empty or back at its starting point, and then finishes
  /// the effect.
  /// </summary>
  private void Update()
  {
    if(this.progress == null)
    {
      return;
    }

    if (this.isPress)
    {
      if (0 < this.enhanceCircleWait)
      {
        this.enhanceCircleWait = this.enhanceCircleWait - Time.deltaTime;
        this.UpdateEffect();
        return;
      }

      this.enhanceCircleWait = 0f;
      EnhanceProgress.AddResult result = this.progress.AddExp(this.currentCirclingSecond);
      switch (result)
      {
        case EnhanceProgress.AddResult.NONE:
        {
          if (this.enhanceCircle.color != Color.white)
          {
            this.enhanceCircle.color = Color.white;
          }
        } break;
        case EnhanceProgress.AddResult.LEVEL_UP:
        {
          this.enhanceAnimator.SetTrigger("LevelUp");
          // The pause scales with the current speed, so faster cycling pauses for less. At 0.3
          // seconds per level the wait is 0.6 * 0.6 = 0.36 seconds and the animator runs at about
          // 1.67 times.
          this.enhanceCircleWait = ENHANCE_CIRCLE_WAIT_TIME * (this.currentCirclingSecond / CIRCLING_SECOND);

          // アニメーション速度を強化速度に合わせる
          this.enhanceAnimator.speed = 1f * (CIRCLING_SECOND / this.currentCirclingSecond);

          // 強化途中のレベルをテキスト反映
          this.SetEhnahceLevelText(this.progress.currentLevel);

          // XレベルあがるごとにCirclingSecondの速度を上げる
          if ((this.progress.currentLevel - this.progress.startLevel) % MOD_CIRCLING_LEVEL == 0)
          {
            // Counted from the start level, this fires after the 2nd, 4th and later levels gained:
            // 0.5, then 0.4, 0.3, 0.2, and it holds at 0.1.
            this.currentCirclingSecond = Mathf.Max(MAX_CIRCLING_SECOND, (this.currentCirclingSecond - SUB_CIRCLING_SECOND));
          }
        } break;
        case EnhanceProgress.AddResult.LEVEL_LIMIT:
        case EnhanceProgress.AddResult.MANA_EMPTY:
        {
          // A yellow gauge signals that holding longer will do nothing. Experience is still
          // attempted on every later frame.
          this.enhanceCircle.color = Color.yellow;
          this.enhanceResult = result;
        } break;
        default:
        break;
      }
    }
    else
    {
      this.enhanceCircleWait = 0;
      this.progress.HabitSub();
      bool isSend = this.progress.IsSend();
      // With a level gained, draining continues until the gauge is empty. Without one, it also
      // stops once experience is back to its starting value.
      if (this.progress.progress <= 0 || (!isSend && this.progress.currentExp <= this.progress.startExp))
      {
        this.UpdateEffect();
        this.FinishEffect();
        return;
      }
    }

    this.UpdateEffect();
  }

  /// <summary>
  /// マナテキスト表示.
  /// </summary>
  /// <param name="_updateGlobalHeader">グローバルヘッダーを更新するかどうか.</param>
  private void SetManaText(bool _updateGlobalHeader = true)
  {
    // Shows the player's mana minus what the press has consumed. The "#,0" format groups
    // thousands, so 12345 appears as 12,345.
    int mana;

    Player player = GameManager.GetPlayer();
    if (this.progress == null)
    {
      mana = player.mana;
    }
    else
    {
      mana = player.mana - this.progress.currentMana;
    }

    this.manaValue.text = mana.ToString("#,0");

    if (_updateGlobalHeader)
    {
      this.playerHeader.ChangeMana(mana);
    }
  }

  /// <summary>
  /// マナテキスト更新（外部用).
  /// グローバルヘッダーは更新しない
  /// </summary>
  public void UpdateManaText()
  {
    this.SetManaText(false);
  }

  private void StartEffect()
  {
    this.SetEhnahceLevelText(this.progress.currentLevel);

    this.enhanceAnimGo.SetActive(true);
    this.enhanceAnimator.SetTrigger("Enhancing");

    this.enhanceCircle.fillAmount = 0f;
    this.enhanceCircle.gameObject.SetActive(true);

    this.enhanceToParticle.Play();
    this.enhanceToTail.Play();
    this.enhanceTopParticle.Play();

    this.currentCirclingSecond = CIRCLING_SECOND;
  }

  /// <summary>
  /// Shows up to three digit images. Level 123 sets ones to 3, tens to 2 and hundreds to 1, while
  /// level 7 hides the tens and hundreds images.
  /// </summary>
  private void SetEhnahceLevelText(int _level)
  {
    enhanceLevelOneDigitText.Change(_level % 10, false);
    if (_level >= 10)
    {
      this.enhanceLevelTwoDigitText.gameObject.SetActive(true);
      this.enhanceLevelTwoDigitText.Change((_level / 10) % 10, false);
    }
    else
    {
      this.enhanceLevelTwoDigitText.gameObject.SetActive(false);
    }

    if (_level >= 100)
    {
      this.enhanceLevelThreeDigitText.gameObject.SetActive(true);
      this.enhanceLevelThreeDigitText.Change((_level / 100) % 10, false);
    }
    else
    {
      this.enhanceLevelThreeDigitText.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// During a level-up pause the gauge is drawn full. Otherwise it is drawn at the progress
  /// fraction with a slight random jitter, pulled just below full at exactly 1 and up to 0.025
  /// above otherwise.
  /// </summary>
  private void UpdateEffect()
  {
    if (0 < this.enhanceCircleWait)
    {
      this.enhanceCircle.fillAmount = 1;
    }
    else if (this.progress.progress != 0)
    {
      this.enhanceCircle.fillAmount = (this.progress.progress == 1) ? (this.progress.progress + UnityEngine.Random.Range(0f, -0.01f)) : (this.progress.progress + UnityEngine.Random.Range(0f, 0.025f));
    }
    else
    {
      this.enhanceCircle.fillAmount = 0;
    }

    // Keeps the status summary and the header mana in step with the in-progress level each frame.
    this.statusSummary.SimulateEnhance(this.progress.currentLevel, this.progress.progress, false);
    this.SetManaText(true);
  }

  /// <summary>
  /// Stops the incoming particles. After a normal release, the outgoing particle plays for
  /// progress/2 seconds, found by method name through Invoke, so renaming StopFromEffect stops that
  /// timer from working. A forced stop also clears the particles already emitted.
  /// </summary>
  private void StopEffect(bool _force = false)
  {
    this.enhanceToParticle.Stop(true);
    this.enhanceToTail.Stop(true);
    this.enhanceTopParticle.Stop(true);
    if(this.progress == null)
    {
      this.enhanceFromParticle.Stop(true);
    }
    else if(_force == false)
    {
      this.enhanceFromParticle.Play(true);
      this.Invoke("StopFromEffect", this.progress.progress / 2);
    }

    if (_force == true)
    {
      this.enhanceToParticle.Clear(true);
      this.enhanceToTail.Clear(true);
      this.enhanceTopParticle.Clear(true);
    }
  }

  /// <summary>
  /// If a level was gained, the summary shows the new level with an empty gauge. Otherwise it
  /// restores the original fraction startExp / toNextExp. Clearing progress then ends Update's
  /// work.
  /// </summary>
  private void FinishEffect()
  {
    bool isSend = this.progress.IsSend();
    if (isSend)
    {
      this.statusSummary.SimulateEnhance(this.progress.currentLevel, 0, true);
    }
    else
    {
      float progress = (0 == this.progress.toNextExp) ? 0 : (float)this.progress.startExp / (float)this.progress.toNextExp;
      this.enhanceCircle.fillAmount = progress;
      this.statusSummary.SimulateEnhance(this.progress.currentLevel, progress, true);
    }

    this.progress = null;
    this.enhanceCircle.gameObject.SetActive(false);
    this.enhanceAnimGo.SetActive(false);
    this.SetManaText(true);
  }

  private void StopFromEffect()
  {
    this.enhanceFromParticle.Stop(true);
  }

  /// <summary>
  /// Only completed levels are paid for: usedMana is sent, while unfinished experience has already
  /// been drained back. The before-state of the character is recorded first so the level-up screen
  /// can compare against it.
  /// </summary>
  private void SendCharacterEnhance()
  {
    // レベルアップしていない場合
    if (this.progress != null && !this.progress.IsSend())
    {
      // No level gained: explain the stop with a popup instead of sending.
      OnPointeUpPopup(this.enhanceResult);
      return;
    }

    LoadingManager.Instance.ShowLoading(1f);

    int characterId = this.progress.characterId;
    LevelUpCharacterUIView.AddCharactersParamBeforeResult(characterId);

    this.enhancedAction = () =>
    {
      this.viewModel.OnEnhance(characterId);
      this.levelUpUiView.gameObject.SetActive(true);
      // レイキャストターゲットパネルが最前面に出てくるので、手前に表示するGameObjectに対して手動で再描画呼び出し
      this.levelUpUiView.Initialize();
      this.levelUpUiView.AddLevelUpCharacterId(characterId);
      this.levelUpUiView.StartAnimation();
      this.StartCoroutine(this.WaitForLevelUpAnimation());
    };

    Network.Instance.GameServer.Send2(PacketMessage.Create(Enums.PacketType.CHARA_ENHANCE, new Dictionary<string, object>
    {
      { "character_id", characterId },
      { "mana", this.progress.usedMana },
    }, 30));
  }


  // エンチャント（ときどきレベルアップ）
  [PacketDispatch(Enums.PacketType.CHARA_ENHANCE)]
  public PacketResult ReceiveCharacterEnhance(IMessage _msg)
  {
    // On failure, the recorded before-state is cleared and the packet layer is told to show its
    // failure popup.
    if(_msg.IsStateOK == false)
    {
      LevelUpCharacterUIView.Finalized();
      return PacketResult.POPUP_FAILURE;
    }

    this.enhancedAction();

    // ダイアログコンテナに表示しているマナの最新分が流れてこないので、送信済みを確認して受信したらマナテキストを更新
    if (this.progress == null)
    {
      // The draining may still be running when the reply arrives; only once it has finished is the
      // header refreshed here.
      this.SetManaText(true);
    }

    LoadingManager.Instance.HideLoading();
    return PacketResult.SUCCESS;
  }

  /// <summary>
  /// Polls once per frame until the level-up view reports it is done, then hides it and clears the
  /// recorded before-state.
  /// </summary>
  private IEnumerator WaitForLevelUpAnimation(Action _callback = null)
  {
    while (this.levelUpUiView.IsFinished() == false)
    {
      yield return null;
    }
    this.levelUpUiView.gameObject.SetActive(false);
    LevelUpCharacterUIView.Finalized();
    if(_callback != null)
    {
      _callback();
    }
  }
  #endregion

  #region Public Methods
  // タップ開始
  public void OnPointerDown(int _characterId)
  {
    // Ignores presses until the effect prefab is loaded, and ignores a second press while one is
    // active.
    if (isEffectInit == false || isPress == true)
    {
      return;
    }
    SoundPlayer.Instance.PlayButtonOK();

    Character character = GameManager.Instance.charactersHolder.Get(_characterId);
    // Each press starts a new progress from the character's stored level and experience.
    this.progress = new EnhanceProgress(_characterId, character.level, character.GetCurrentExp());
    this.isPress = true;
    this.enhanceResult = EnhanceProgress.AddResult.NONE;
    this.StartEffect();
  }

  // タップ終了
  public void OnPointerUp()
  {
    if (this.isPress == false)
    {
      return;
    }

    // 強化途中のレベルを送信しない場合
    if (this.progress != null && !this.progress.IsSend())
    {
      SoundPlayer.Instance.PlayButtonCancel();
    }

    // Running out of mana forces an immediate stop, which also clears the particles and skips the
    // outgoing effect.
    this.StopEffect(this.enhanceResult == EnhanceProgress.AddResult.MANA_EMPTY);
    this.isPress = false;
    this.SendCharacterEnhance();
  }

  private static void OnPointeUpPopup(EnhanceProgress.AddResult _result)
  {
    switch (_result)
    {
      case EnhanceProgress.AddResult.LEVEL_LIMIT:
      {
        Player player = GameManager.GetPlayer();
        // The highest player level is the number of entries in the player level table.
        int LIMIT_LEVEL = GameManager.Instance.master.PlayerMaster.Data.levels.Count;
        if(player.level < LIMIT_LEVEL) // まだレベルは上がる
        {
          MessageBox.Show(I18n.Instance.t("character_enhance_do_level_up", "character_list"));
        }
        else if(LIMIT_LEVEL <= player.level) // これ以上レベルは上がらない
        {
          MessageBox.Show(I18n.Instance.t("character_enhance_limited_level", "character_list"));
        }
        else
        {
          // 通常はここに来ない
        }
      } break;
      case EnhanceProgress.AddResult.MANA_EMPTY:
      {
        RecommendPopup rp = RecommendPopup.Show(600, 350);
        rp.SetContents(RecommendPopup.Type.MANA, null);
        rp.SetTransformParent(GameObject.Find("UIRoot").transform);
      } break;
      case EnhanceProgress.AddResult.NONE:
      case EnhanceProgress.AddResult.LEVEL_UP:
      default:
        break;
    }
  }

  // タップイベント
  public void OnClick()
  {
  }

  /// <summary>
  /// Destroys the loaded effect instance and unregisters the packet handler.
  /// </summary>
  public void Dispose()
  {
    Destroy(this.enhanceAnimGo);
    Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
  }
  #endregion
}
}
