/*
 * Switches the orb state display: index 0 shows goNone and any other index hides it, and the same
 * index is passed to the atlas image changer.
 */
using UnityEngine;

namespace Saga.Characters
{
    public class OrbStateUIView : MonoBehaviour
    {
        #region SerializeFields

        [SerializeField] private AtlasAssetImageChanger changer;
        [SerializeField] private GameObject goNone;

        #endregion


        #region UIController

        public void Change( int _index)
        {
        	switch (_index) {
        		case 0: // 未所持
		        	goNone.SetActive( true);
        			break;
	        	default:
		        	goNone.SetActive( false);
	        		break;
        	}
        	changer.Change(_index);
        }
        #endregion
    }
}
