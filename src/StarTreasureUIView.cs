/*
 * Shows a quest map's star total, a gauge of progress toward the star reward thresholds, and one
 * chest per reward. Initialize sizes the gauge and sets each chest to opened, claimable with an
 * effect, or locked, binding its tap to OnTreasureBox. When a chest is tapped with enough stars,
 * rewards of type 2 are checked against the gem limit; otherwise the main scene is asked to claim
 * the reward, with ShowResultPopup reading the returned state. treasureId carries the tapped chest
 * from the request to that callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Saga;

/// <summary>
/// スター宝箱UIView
/// </summary>
public class StarTreasureUIView : MonoBehaviour
{
   	[SerializeField]
	private QuestMapMain main = null;
    [SerializeField] Text textStarNum;
    [SerializeField]
    private RectTransform trnTreasureGauge = null;
    [SerializeField]
    private QuestMapTreasureUIView[] treasures;

    private QuestMap data;
    private int treasureId;

    private Vector2 trnTreasureGaugeSize = Vector2.zero;

    void Awake()
    {
        // The designed full size is kept so the gauge width can be rescaled on each Initialize.
        trnTreasureGaugeSize = trnTreasureGauge.sizeDelta;
    }

    public void Initialize(QuestMap _data)
    {
        data = _data;
        textStarNum.text = string.Format("{0}/{1}", data.starTotal, data.starLimit);

        var gauge = 0f;
        var index = 0;
        var prevStarNum = 0;
        var currentStarNum = data.starTotal;
        foreach (var receiveStarNum in data.GetNecessaryStarsToOpenTreasures())
        {
            if (currentStarNum <= receiveStarNum)
            {
                // Each threshold gets one third of the width. With thresholds 10, 20 and 30 and 15
                // stars, the first pass moves prev to 10 and index to 1; then 1 + 5/10 = 1.5, and
                // dividing by 3 gives 0.5. Once every threshold is passed the gauge stays at 1,
                // and with no thresholds it stays at 0.
                gauge = index + (float)(currentStarNum - prevStarNum) / (float)(receiveStarNum - prevStarNum);
                gauge /= 3f;
                break;
            }

            gauge = 1f;
            prevStarNum = receiveStarNum;
            ++index;
        }

        trnTreasureGauge.sizeDelta = new Vector2(trnTreasureGaugeSize.x * gauge, trnTreasureGaugeSize.y);

        int treasureCount = data.GetNecessaryStarsToOpenTreasures().Count;
        for (int i = 0; i < treasures.Length; ++i)
        {
            // Chest slots beyond the number of thresholds are hidden.
            if (i + 1 > treasureCount)
            {
                treasures[i].gameObject.SetActive(false);
                continue;
            }

            treasures[i].gameObject.SetActive(true);
            // The index is copied so each callback keeps its own chest id.
            int id = i;
            treasures[i].SetCallBack(() => OnTreasureBox(id));

            if (data.IsOpendStarReward(i))
            {
                treasures[i].ToOpend(true);
            }
            else
            {
                treasures[i].ToOpend(false);
                if (data.starTotal >= data.GetStarReward(id).starNum)
                {
                    treasures[i].SetTresureBoxEffect(true);
                }
                else
                {
                    treasures[i].SetTresureBoxEffect(false);
                }
            }
        }
    }

    void OnTreasureBox(int _id)
    {
        treasureId = _id;

        if (data.starTotal >= data.GetStarReward(_id).starNum)
        {
			// 音が再生されないので
			SoundPlayer.Instance.PlayButtonOK();

            var starRewards = data.GetStarRewards();
			bool isKakusei = false;
			foreach (var item in starRewards[_id].rewards)
			{
				if (item.type == 2)
				{

					if (LimitChecker.WillGemLimit(item.amount))
					{
						var popup = RecommendPopup.Show(600f, 350f);
                        popup.SetContents(RecommendPopup.Type.LIMIT_GEM, null);
                        popup.SetTransformParent(main.transform);
						// Any reward that would pass the gem limit shows the warning and blocks
						// the claim request.
						isKakusei = true;
					}
				}
			}
			if (!isKakusei)
			{
				main.RequestGetStarReward(data.chapterId, data.GetStarReward(treasureId).starNum, data.questMaps.characterId, ShowResultPopup);
			}
        }
    }

    void ShowResultPopup(int _state)
    {
        RecommendPopup popup = null;

        switch (_state)
        {
            // State 1 is treated as success: the chest is marked opened locally and the reward
            // effect plays.
            case 1:
                treasures[treasureId].ToOpend(true);
                data.AddOpendStarReward(treasureId);
                var starRewards = data.GetStarRewards();
                TresureBoxOpenEffect.Show(starRewards[treasureId].rewards, treasureId);
                break;

            case 502:
                // アイテム上限エラー
                popup = RecommendPopup.Show(600f, 350f);
                popup.SetContents(RecommendPopup.Type.LIMIT_ITEM, null);
                popup.SetTransformParent(main.transform);
                break;

            case 209:
                // どう考えても再生成時の魔石上限エラー
                popup = RecommendPopup.Show(600f, 350f);
                popup.SetContents(RecommendPopup.Type.LIMIT_GEM, null);
                popup.SetTransformParent(main.transform);
                break;

            case 204:
                // スタミナ上限
                popup = RecommendPopup.Show(600f, 350f);
                popup.SetContents(RecommendPopup.Type.LIMIT_STAMINA, null);
                popup.SetTransformParent(main.transform);
                break;

            default:
                // その他(エラーの時点でサーバー通信は行われないので成功はありえないが)
                MessageBox.Show(I18n.Instance.t("fail_item_receive"));
                break;
        }
		
		// This runs for every state, so the loading indicator closes on success and on each error.
		LoadingManager.Instance.HideLoading();
    }
}
