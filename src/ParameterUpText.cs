/*
 * Floating text that rises and then destroys itself. PlayRize loads the prefab and sets its Text
 * child and starting anchored position. Update then moves it up until its time runs out.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ParameterUpText : MonoBehaviour
    {
        #region memberVariables

        private float ttl;
        private float currentTtl;
        private float rizePixel;

        #endregion

        #region inheritance

        // Update is called once per frame
        private void Update()
        {
            if(currentTtl <= 0f)
            {
                Destroy(gameObject);
                return;
            }

            var pos = transform.position;
            // Moves by rizePixel times the frame's share of ttl, so the total rise is about
            // rizePixel. With ttl 0.5, a 0.1 frame covers a fifth.
            pos.y += rizePixel * (Time.deltaTime / ttl);

            transform.position = pos;
            currentTtl -= Time.deltaTime;
        }

        #endregion

        #region memberFunctions

        public static void PlayRize(float _ttl, float _rizePixel, string _text, Transform _parent, Vector3 _startLocalPos)
        {
            var resource = Resources.Load<GameObject>("Gacha/ParameterUpText");

            var go = (GameObject)Instantiate(resource);
            var com = go.AddComponent<ParameterUpText>();
            com.SetUp(_ttl, _rizePixel, _text);

            // Parented without keeping its world position, so the anchored position is relative to
            // the parent.
            com.transform.SetParent(_parent, false);

            var rect = com.transform as RectTransform;
            rect.anchoredPosition = _startLocalPos;
        }

        public void SetUp(float _ttl, float _rizePixel, string _text)
        {
            currentTtl = ttl = _ttl;
            rizePixel = _rizePixel;

            transform.Find("Text").GetComponent<Text>().text = _text;
        }

        #endregion
	}
}
