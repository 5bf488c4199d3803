/*
 * Shows the guild landing view. When guild data is present, it is handed to a GuildListUIView
 * panel; otherwise a no-guild panel is shown. The search and create buttons both route to
 * GuildMain.
 */
using UnityEngine;
using UnityEngine.UI;
using WebSocketSharp;

namespace Saga
{
    public class GuildRecommendUIView : MonoBehaviour
    {
        private const int GUILD_CHARA_ID = 101001;

        [SerializeField]
        private GuildMain main;
        [SerializeField]
        private GameObject goDatas;
        [SerializeField]
        private GameObject goNoGuild;
        [SerializeField]
        private GuildListUIView view;

        [SerializeField]
        private Image charaBg;

        private GuildData data;
        private Guild guild;

        public void Initialize(GuildData _data)
        {
            // ギルド有無による表示切り替え
            data = _data;
            guild = GameManager.GetGuild();

            // Loads the standing art of the fixed character GUILD_CHARA_ID into a new outline-mask
            // material. The image is enabled only in the load callback, and only if charaBg still
            // exists by then.
            if (charaBg != null)
            {
                charaBg.material = Character.CreateStandingMaterialInstance("QuestBattle/CharacterOutline/character_mask");
                Character.CreateStandingMaterial(
                    GUILD_CHARA_ID,
                    1,
                    () =>
                    {
                        if (charaBg != null)
                        {
                            charaBg.enabled = true;
                        }
                    },
                    charaBg.material);
            }

            // ギルドデータがある場合
            if (data != null)
            {
                goDatas.SetActive(true);
                goNoGuild.SetActive(false);
                view.Initialize(_data, true);
            }
            else
            {
                // ギルドデータがない場合
                goDatas.SetActive(false);
                goNoGuild.SetActive(true);
            }
        }

        public void OnSearchGuild()
        {
            SoundPlayer.Instance.PlayButtonOK();
            main.ShowSearch();
        }

        public void OnGenerateGuild()
        {
            SoundPlayer.Instance.PlayButtonOK();
            main.ShowGenerate();
        }
    }
}
