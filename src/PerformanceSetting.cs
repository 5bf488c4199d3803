/*
 * Holds the graphics quality, resolution and frame-rate settings. Initialize lowers the
 * resolution, applies the stored quality level and caps the frame rate at 30. The quality level is
 * kept in encrypted player prefs, so a choice made through SetQuality survives restarts.
 */
using UnityEngine;

namespace Saga {
    /** パフォーマンスに関する設定値。 */
    public static class PerformanceSetting {
        private const string PERFORMANCE_QUALITY              = "saga_performance_setting_quality";

        ////////////////////////////////
        // クオリティ
        public const int QUALITY_LOW = 0;
        public const int QUALITY_MIDDLE = 1;
        public const int QUALITY_HIGH = 2;

        /** 初期化処理 */
        public static void Initialize(){
            SetResolution();
            SetQuality( GetQuality() );
            SetFrameRate();
        }

        public static int GetQuality(){
            // Defaults to QUALITY_HIGH (2) when nothing has been stored yet.
            return EncryptedPlayerPrefs.GetInt( PERFORMANCE_QUALITY, QUALITY_HIGH );
        }

        public static void SetQuality( int _level = QUALITY_HIGH ){
            // Passing true makes Unity apply the costly parts of the level change too.
            QualitySettings.SetQualityLevel( _level, true );

            EncryptedPlayerPrefs.SetInt( PERFORMANCE_QUALITY, _level );
            EncryptedPlayerPrefs.Save();
        }

        public static void SetResolution() {
            // 描画負荷を下げるために解像度を下げる。
            float scale = 1136f / Screen.width;
            if( scale > 1.0f ){ scale = 1.0f; }
            int width   = (int)( Screen.width  * scale );
            int height  = (int)( Screen.height * scale );

            // Full screen at refresh rate 30; the int casts above drop fractional pixels.
            Screen.SetResolution( width, height, true, 30 );
        }

        public static void SetFrameRate() {
            Application.targetFrameRate = 30;
        }
    }
}
