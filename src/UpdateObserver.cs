/*
 * Shows the asset bundle update state as debug text on the Text component of the same object. The
 * text is refreshed every frame once ResourceManager is ready. A state with no case, such as
 * UNCHECKED, leaves the previous text in place.
 */
using UnityEngine;
using UnityEngine.UI;
using Frog.AssetBundles;

namespace Saga
{
    public class UpdateObserver : MonoBehaviour
    {
        private Text text;
        
        void Awake()
        {
            this.text   = GetComponent<Text>();
        }
        
        void Update()
        {
    		if (!ResourceManager.ready) return;

            AssetBundleManager.UpdateInfomation _info = Singleton<ResourceManager>.Instance.GetUpdateState();
            
            switch (_info.state)
            {
                case AssetBundleManager.UpdateState.UPDATED:
                    text.text   = "UPDATED";
                    break;
                case AssetBundleManager.UpdateState.UPDATE:
                    text.text   = "START UPDATE";
                    break;
                case AssetBundleManager.UpdateState.UPDATE_CHECKING:
                    text.text   = "CHECKING UPDATE";
                    break;
                case AssetBundleManager.UpdateState.UPDATING:
                    // For example, progress 0.42 with 21 cached and 50 to update shows "42%
                    // (21/50)". The "#,0%" format multiplies by 100 and adds group separators.
                    text.text   = "{progress} ({u}/{d})"
                        .Replace("{progress}", _info.progress.ToString("#,0%"))
                        .Replace("{u}", _info.cachedCount.ToString())
                        .Replace("{d}", _info.updateCount.ToString());
                    break;
                case AssetBundleManager.UpdateState.ERROR:
                    text.text   = "UPDATE ERROR";
                    break;
            }
        }
    }
}
