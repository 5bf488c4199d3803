/*
 * Shows a debug list of skill buttons under a panel, filters them by skill type and sends the
 * clicked skill ID to clickCallback. Each entry's Text holds a name on the first line and an ID on
 * the second, in the format SkillAdd writes. Both Awake and Open parse that ID back out to decide
 * visibility by ID range. Awake wires clicks and icons for the children present at that moment,
 * while SkillClear and SkillAdd rebuild the children. The scroll resets to the top on first
 * activation and whenever Open switches the type.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
    public class DebugSkillList : MonoBehaviour
    {
        [SerializeField]
        private GameObject panel;

        //コールバック
        public System.Action<int> clickCallback;

        [SerializeField]
        private GameObject baseImage;

        private ScrollRect scrollRect;

        /// <summary>
        /// The current filter. Until Open sets it, it holds the enum's default value, and Awake
        /// filters with that default.
        /// </summary>
        private SkillConst.Type type;

        public void Open(SkillConst.Type _type)
        {
            gameObject.SetActive(true);
            // Compared before type is updated, so the scroll reset runs only when the filter
            // actually changes.
            if (type != _type)
            {
                StartCoroutine(SetScrollRect());
            }
            type = _type;

            foreach (Transform trans in panel.transform)
            {
                if (trans == null)
                {
                    continue;
                }

                Text text = trans.transform.FindChild("Text").GetComponent<Text>();
                string[] strs = text.text.Split('\n');
                // The second line of the label is the ID. For example, a label of "Slash" over
                // "21500" gives 21500.
                int id = strs[1].ToInt();

                // Entries whose ID reads as 0 keep their current visibility.
                if (id == 0)
                {
                    continue;
                }

                // Visibility follows ID ranges: ultimate 10000–19999, action 20000–29999 or
                // 200000–299999, auto 30000–39999 and passive 40000–49999. For example, 21500
                // shows only under TYPE_ACTION. Any other type value leaves visibility unchanged.
                switch (type)
                {
                    case SkillConst.Type.TYPE_ACTION:
                        trans.gameObject.SetActive(((20000 <= id && id < 30000) || (200000 <= id && id < 300000)));
                        break;
                    case SkillConst.Type.TYPE_AUTO:
                        trans.gameObject.SetActive((30000 <= id && id < 40000));
                        break;
                    case SkillConst.Type.TYPE_PASSIVE:
                        trans.gameObject.SetActive((40000 <= id && id < 50000));
                        break;
                    case SkillConst.Type.TYPE_ULTIMATE:
                        trans.gameObject.SetActive((10000 <= id && id < 20000));
                        break;
                }
            }

        }

        void Awake()
        {
            scrollRect = GetComponent<ScrollRect>();

            foreach (Transform trans in panel.transform)
            {
                if (trans == null)
                {
                    continue;
                }

                Button button = trans.GetComponent<Button>();
                Image image = trans.transform.FindChild("Image").GetComponent<Image>();
                Text text = trans.transform.FindChild("Text").GetComponent<Text>();

                string[] strs = text.text.Split('\n');
                int id = strs[1].ToInt();

                // The lambda captures this entry's parsed id, so each button reports its own ID.
                button.onClick.AddListener(() =>
                {
                    if (clickCallback != null)
                    {
                        clickCallback(id);
                    }

                });

                // Loads the icon into this entry's Image based on its parsed ID.
                Skill.GetSkillIconSprite(image, id, null);
                // Applies the same range filter as Open, using whatever type holds when Awake
                // runs.
                switch (type)
                {
                    case SkillConst.Type.TYPE_ACTION:
                        trans.gameObject.SetActive(((20000 <= id && id < 30000) || (200000 <= id && id < 300000)));
                        break;
                    case SkillConst.Type.TYPE_AUTO:
                        trans.gameObject.SetActive((30000 <= id && id < 40000));
                        break;
                    case SkillConst.Type.TYPE_PASSIVE:
                        trans.gameObject.SetActive((40000 <= id && id < 50000));
                        break;
                    case SkillConst.Type.TYPE_ULTIMATE:
                        trans.gameObject.SetActive((10000 <= id && id < 20000));
                        break;
                }
            }
            StartCoroutine(SetScrollRect());
        }

        private IEnumerator SetScrollRect()
        {
            // Waits one frame so the layout reflects entries that were just shown or hidden, then
            // scrolls to the top.
            yield return null;
            scrollRect.verticalNormalizedPosition = 1;
        }

        public void OnClose()
        {
            gameObject.SetActive(false);
        }

        public void SkillClear()
        {
            // Destroy only takes effect at the end of the frame, so the children would still be
            // counted. DetachChildren empties the panel immediately, which lets the loop end.
            while (panel.transform.childCount > 0)
            {
                foreach (Transform trans in panel.transform)
                {
                    GameObject.Destroy(trans.gameObject);
                }
                panel.transform.DetachChildren();
            }
        }
        /// <summary>
        /// Entries added here get neither a click listener nor an icon from this class, because
        /// Awake only wires the children present when it runs.
        /// </summary>
        public void SkillAdd(int _id, string _name)
        {
            GameObject obj = GameObject.Instantiate(baseImage);
            Text text = obj.transform.FindChild("Text").GetComponent<Text>();
            // Writes name and ID on separate lines, the format that Awake and Open split on the
            // newline.
            text.text = _name + "\n" + _id.ToString();

            obj.transform.SetParent(panel.transform, false);
            obj.gameObject.SetActive(true);
        }
    }
}
