/*
 * A Toggle that activates onObject when switched on and deactivates it when switched off, through
 * a listener it manages on its own onValueChanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
    /// <summary>
    /// オン時に指定オブジェクトを表示するトグル.
    /// </summary>
    public class CustomToggle : Toggle
    {
        public GameObject onObject = null;

        protected override void Awake()
        {
            // Removing before adding keeps a single registration even though both Awake and
            // OnEnable add the listener.
            onValueChanged.RemoveListener(ToggleAction);
            onValueChanged.AddListener(ToggleAction);

            base.Awake();
        }

        protected override void OnEnable()
        {
            onValueChanged.RemoveListener(ToggleAction);
            onValueChanged.AddListener(ToggleAction);

            base.OnEnable();
        }

        protected override void OnDisable()
        {
            // While disabled the listener is gone, so value changes then leave onObject as it is.
            onValueChanged.RemoveListener(ToggleAction);

            base.OnDisable();
        }

        public override void Rebuild(CanvasUpdate executing)
        {
            base.Rebuild(executing);
        }

        public void ToggleAction(bool _bool)
        {
            if (onObject != null)
            {
                if (onObject.gameObject.activeSelf != _bool)
                    onObject.gameObject.SetActive(_bool);
            }
        }

        public void SetOnObject(GameObject _object)
        {
            onObject = _object;
        }
    }
}
