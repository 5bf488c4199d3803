/*
 * Shows a player's guild role as a coloured label and hides it for ordinary members and for no
 * role.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Saga
{
    public class GuildRole : MonoBehaviour
    {
        [SerializeField]
        private StyledText text;

        /// <summary>
        /// MASTER is red, SUB_MASTER blue and any other role yellow. The text and colour are set
        /// even after the object is hidden, with NONE as the colour in that case.
        /// </summary>
        public void Initialize(GuildConst.ROLE _role)
        {
            StyledText.COLORS color = StyledText.COLORS.NONE;

            gameObject.SetActive(true);
            switch (_role)
            {
                case GuildConst.ROLE.NONE:
                case GuildConst.ROLE.MEMBER:
                    gameObject.SetActive(false);
                    break;
                case GuildConst.ROLE.MASTER:
                    color = StyledText.COLORS.GUILD_RED;
                    break;
                case GuildConst.ROLE.SUB_MASTER:
                    color = StyledText.COLORS.GUILD_BLUE;
                    break;
                default:
                    color = StyledText.COLORS.GUILD_YELLOW;
                    break;
            }

            text.text = Guild.GetRoleName(_role);
            text.SetColor(color);
        }
    }
}
