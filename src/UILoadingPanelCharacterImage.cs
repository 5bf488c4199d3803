/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;

namespace Saga
{
    public class UILoadingPanelCharacterImage : MonoBehaviour
    {
    }
}
