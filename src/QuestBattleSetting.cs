/*
 * Keeps battle options in encrypted player prefs: the camera type, cached in a static field after
 * the first read, and a set of debug values. The damage debug value is stored only in debug builds
 * and reads as 0 elsewhere. The other debug getters and setters do nothing and always report 0.
 */
using UnityEngine;

namespace Saga
{
    public static class QuestBattleSetting
    {
        private const string CAMERA_TYPE                 = "saga_quest_battle_setting_camera";
        private const string DEBUG_DAMAGE1 = "saga_quest_battle_setting_debug_damage1";
        private const string DEBUG_SKILL_CHARGE = "saga_quest_battle_setting_debug_skillCharge";
        private const string DEBUG_ULTIMATE_CHARGE = "saga_quest_battle_setting_debug_ultimateCharge";
        private const string DEBUG_AUTO_SKILL = "saga_quest_battle_setting_debug_autoSkill";

        /// <summary>
        /// NONE means not yet loaded; GetCameraType replaces it with the stored value on its first
        /// call.
        /// </summary>
        private static BattleConst.CameraType cameraType = BattleConst.CameraType.NONE;


        // カメラ
        public static BattleConst.CameraType GetCameraType()
        {
            if (cameraType == BattleConst.CameraType.NONE)
            {
                // ACTIVE2 is used when nothing is stored. If NONE itself was stored, the cache
                // never fills and the prefs are read on each call.
                cameraType = (BattleConst.CameraType)EncryptedPlayerPrefs.GetInt(CAMERA_TYPE, (int)BattleConst.CameraType.ACTIVE2);
            }

            return cameraType;
        }

        public static void SetCameraType(BattleConst.CameraType _type = BattleConst.CameraType.ACTIVE2)
        {
            // The cache is updated first, so the next GetCameraType returns the new value without
            // reading the prefs.
            cameraType = _type;
            EncryptedPlayerPrefs.SetInt(CAMERA_TYPE, (int)_type);
        }

        public static int GetDebugDamage1()
        {
            // isDebugBuild is also true in the editor, so the stored value is used there too.
            if (Debug.isDebugBuild)
            {
                return EncryptedPlayerPrefs.GetInt(DEBUG_DAMAGE1, 0);
            }
            else
            {
                return 0;
            }
        }

        public static void SetDebugDamage1(int _flag)
        {
            if (Debug.isDebugBuild)
            {
                EncryptedPlayerPrefs.SetInt(DEBUG_DAMAGE1, _flag);
            }
        }

        public static void SetDebugSkillCharge(int _flag)
        {
            // 無効
        }

        public static int GetDebugSkillCharge()
        {
            // 無効
            return 0;
        }

        public static void SetDebugUltimateCharge(int _flag)
        {
            // 無効
        }

        public static int GetDebugUltimateCharge()
        {
            // 無効
            return 0; ;
        }

        public static void SetDebugAutoSkill(int _flag)
        {
            // 無効
        }

        public static int GetDebugAutoSkill()
        {
            // 無効
            return 0;
        }
    }
}
