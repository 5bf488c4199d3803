/*
 * Pushes the character id and star level chosen in the inspector into the linked TestMotion
 * whenever the editor validates the values; skillId is held but not copied.
 */
using UnityEngine;

namespace Saga
{
    public class TestMotionDefine : MonoBehaviour
    {
        [SerializeField]
        public TestMotion testMotion;

        [SerializeField]
        public int characterId = 103001;

        [SerializeField, Range(1, 3)]
        public int star = 1;

        [SerializeField]
        public int skillId = 10100;

        void OnValidate()
        {
            testMotion.characterId = characterId;
            testMotion.star = star;
        }
    }
}
