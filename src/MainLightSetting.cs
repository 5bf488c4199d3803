/*
 * Applies per-stage lighting when the object wakes. It loads a stage asset whose path is built
 * from the current scene name, then, in the load callback, fetches that asset as a
 * StageScriptableObject. From it the callback sets the background fog, and, if an object named
 * MainLight is found, the character ambient and the light's position. Nothing is applied if the
 * fetched asset is null.
 */
using UnityEngine;

namespace Saga
{
    public class MainLightSetting : MonoBehaviour
    {
        private const string StageLightPath = "Additional/Stages/{0}";

        private void Awake()
        {            
            string resPath = string.Format( StageLightPath, SceneManager.Instance.GetCurrentSceneName() );
            ResourceManager.Instance.GetAssetBundle( resPath, AssetType.COMMON, true, (asset)=> {

                // The direct cast throws if the fetched object has another type, so only a null
                // result is handled.
                StageScriptableObject soStage = (StageScriptableObject)ResourceManager.Instance.Fetch( resPath );        
                if ( soStage != null )
                {
                    /** フォグ初期設定 */
                    Color fogColor = soStage.fogColor;
                    float fogStart = soStage.fogStart;
                    float fogEnd = soStage.fogEnd;
                    float fogWeight = soStage.fogWeight;
                    ShaderSetting.SetBackGroundFog( fogColor, fogStart, fogEnd, fogWeight );

                    /** メインライト設定 */
                    GameObject mainLight = GameObject.Find( "MainLight" );
                    if ( mainLight != null ) {
                        if ( soStage.charAmbient != null ) {
                            ShaderSetting.SetAmbient( soStage.charAmbient );
                        }

                        mainLight.transform.position = soStage.lightPosition;
                    }
                }
            } );
        }
    }
}
