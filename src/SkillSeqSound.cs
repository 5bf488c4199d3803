/*
 * Skill sequence step that plays the sound effect named by sePath when it is initialized; Copy
 * carries the path to another instance.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Saga
{
    [System.Serializable]
    public class SkillSeqSound : SkillSequence
    {
        public string sePath = string.Empty;

		public SkillSeqSound() {}

		public override void Copy(SkillSequence _base)
		{ 
			base.Copy (_base);

			SkillSeqSound _target = (SkillSeqSound)_base;
			sePath = _target.sePath;
		}

        public override void Init(List<BattleCommand> _commandList)
        {
            if (sePath == null)
            {
                return;
            }

            SoundPlayer.Instance.PlaySE(sePath, null);
        }
    }
}
