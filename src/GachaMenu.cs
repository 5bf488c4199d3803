/*
 * Keeps one gacha menu entry in step with its model. Initialize stores the model and refreshes,
 * and Update repeats the refresh every frame, so the free-roll badge and remaining-time label
 * follow changes to the model without further calls.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    public class GachaMenu : MonoBehaviour
    {

        [SerializeField]
        private GameObject rollableBadge;
        [SerializeField]
        private StyledText remainTimeText;

        private GachaModel model;

        public void Initialize(GachaModel _model)
        {
            model = _model;

            UpdateMenu();
        }

        public void Update()
        {
            UpdateMenu();
        }

        public void UpdateMenu()
        {
            if (model == null)
            {
                return;
            }

            ActivateRollableBadge();
            SetRemainTimeText();
        }

        private void ActivateRollableBadge()
        {
            if (rollableBadge == null)
            {
                return;
            }

            bool enableIncentive = false;

            foreach(var keyValue in model.gachas)
            {
                var gacha = keyValue.Value;

                // The badge is shown when at least one gacha is both free and rollable for free,
                // and the loop stops at the first such gacha.
                if (!gacha.IsFree() || !gacha.IsRollableFree())
                {
                    continue;
                }

                enableIncentive = true;
                break;
            }

            rollableBadge.SetActive(enableIncentive);
        }

        private void SetRemainTimeText()
        {
            if (remainTimeText == null)
            {
                return;
            }

            // A remainTime of 0 or a set fullTimeFlag hides the label rather than showing a zero
            // time.
            if (model.remainTime == 0 || model.fullTimeFlag)
            {
                remainTimeText.gameObject.SetActive(false);
                return;
            }

            remainTimeText.text = TimeUtil.SecondsToStringTimeRemaining(model.remainTime);
            remainTimeText.gameObject.SetActive(true);
        }
    }
}
